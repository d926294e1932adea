/*
 * Loads the area monster table and lists every monster row placed in one map area detail, as a new
 * list that is empty when the detail has none.
 */
namespace Cache
{
    using System.Collections.Generic;
    using Model;
    using UnityEngine;

    public class AreaMonster
    {
        public static List<AreaMonsterData> data = new List<AreaMonsterData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_AreaMonster") as TextAsset);
            data = Function.XmlDeserialize<AreaMonsterData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static List<AreaMonsterData> GetList(int mapAreaDetailIndex)
        {
            return data.FindAll(areaMonsterData => areaMonsterData.map_area_detail_index.Equals(mapAreaDetailIndex));
        }
    }
}
