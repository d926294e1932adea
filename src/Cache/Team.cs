/*
 * Loads the team table at startup and returns the first team whose team index matches, or the
 * default value when none does.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class Team
    {
        public static List<TeamData> data = new List<TeamData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_Team") as TextAsset);
            data = Function.XmlDeserialize<TeamData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static TeamData GetData(int teamIndex)
        {
            return data.Find(d => d.team_index.Equals(teamIndex));
        }
    }
}
