/*
 * Holds the building table, decrypted and deserialized from the "Xml_Building" asset, and looks
 * rows up by building_index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cache
{
    public class Building
    {
        public static List<Model.BuildingData> data = new List<Model.BuildingData>();

        public static void Initialize()
        {
            data = Function.XmlDeserialize<Model.BuildingData>(RijndaelAES.DecryptString((Download.Instance.GetData("Xml_Building") as TextAsset).text, "YOUR_32_CHARACTER_DATA_KEY_HERE!"), "Elhaz/data");
        }

        public static Model.BuildingData GetData(int buildingIndex)
        {
            // Initialize replaces the list wholesale, so lookups only see the latest load; an
            // unmatched index returns null.
            return data.Find(delegate(Model.BuildingData buildingData)
            {
                return buildingData.building_index == buildingIndex;
            });
        }
    }
}
