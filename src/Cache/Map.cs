/*
 * Loads the map table once at startup and returns the first map row whose map index matches, or
 * the default value when none does.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;


namespace Cache
{
    public class Map
    {
        public static List<MapData> data = new List<MapData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_Map") as TextAsset);
            data = Function.XmlDeserialize<MapData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static MapData GetData(int mapIndex)
        {
            return data.Find(mapData => mapData.map_index == mapIndex);
        }
    }
}
