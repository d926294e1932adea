/*
 * Loads the map area table and finds areas either by their own index or by map plus area index,
 * and lists all areas of a map.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;


namespace Cache
{
    public class MapArea
    {
        public static List<MapAreaData> data = new List<MapAreaData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_MapArea") as TextAsset);
            data = Function.XmlDeserialize<MapAreaData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static MapAreaData GetMapAreaData(int mapIndex, int areaIndex)
        {
            return data.Find(mapAreaData => mapAreaData.map_index == mapIndex && mapAreaData.area_index == areaIndex);
        }

        public static MapAreaData GetMapAreaData(int mapAreaIndex)
        {
            return data.Find(mapAreaData => mapAreaData.map_area_index == mapAreaIndex);
        }

        /// <summary>
        /// Sorting happens on the new list FindAll returns, so the shared table keeps its order;
        /// List.Sort is unstable, so areas sharing a map_area_index may come back in any order.
        /// </summary>
        public static List<MapAreaData> GetMapAreaList(int mapIndex)
        {
            List<MapAreaData> mapAreaList = data.FindAll(mapAreaData => mapAreaData.map_index.Equals(mapIndex));
            mapAreaList.Sort((x, y) => x.map_area_index.CompareTo(y.map_area_index));
            return mapAreaList;
        }
    }
}
