/*
 * Holds the area-team table, decrypted and deserialized from the "Xml_AreaTeam" asset, and looks
 * rows up by area_team_index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cache
{
    public class AreaTeam
    {
        public static List<Model.AreaTeamData> data = new List<Model.AreaTeamData>();

        public static void Initialize()
        {
            data = Function.XmlDeserialize<Model.AreaTeamData>(RijndaelAES.DecryptString((Download.Instance.GetData("Xml_AreaTeam") as TextAsset).text, "YOUR_32_CHARACTER_DATA_KEY_HERE!"), "Elhaz/data");
        }

        public static Model.AreaTeamData GetData(int areaTeamIndex)
        {
            // Linear scan that returns the first matching row, or null if none matches or
            // Initialize has not run.
            return data.Find(delegate(Model.AreaTeamData areaTeamData)
            {
                return areaTeamData.area_team_index == areaTeamIndex;
            });
        }
    }
}
