/*
 * Loads the map area detail table and returns all details of a map area, narrowed to one mode if
 * asked, or a single detail by its own index.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;


namespace Cache
{
    public class MapAreaDetail
    {
        public static List<MapAreaDetailData> data = new List<MapAreaDetailData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_MapAreaDetail") as TextAsset);
            data = Function.XmlDeserialize<MapAreaDetailData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static List<MapAreaDetailData> GetDataList(int mapAreaIndex)
        {
            return data.FindAll(d => d.map_area_index.Equals(mapAreaIndex));
        }

        /// <summary>
        /// Both conditions must hold, so a detail in the right area but another mode is left out;
        /// no match gives an empty list.
        /// </summary>
        public static List<MapAreaDetailData> GetDataListForMode(int mapAreaIndex, int mode)
        {
            return data.FindAll(d => d.map_area_index.Equals(mapAreaIndex) && d.mode.Equals(mode));
        }

        public static MapAreaDetailData GetData(int mapAreaDetailIndex)
        {
            return data.Find(d => d.map_area_detail_index.Equals(mapAreaDetailIndex));
        }
    }
}
