/*
 * Loads the building level table once at startup and serves lookups either by the row's own level
 * index or by building plus level, plus the highest level listed for a building.
 */
using System.Collections.Generic;
using UnityEngine;
using Model;

namespace Cache
{
    public class BuildingLevel
    {
        public static List<BuildingLevelData> data = new List<BuildingLevelData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_BuildingLevel") as TextAsset);
            data = Function.XmlDeserialize<BuildingLevelData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static BuildingLevelData GetData(int buildingLevelIndex)
        {
            return data.Find(buildingLevelData => buildingLevelData.building_level_index == buildingLevelIndex);
        }

        public static BuildingLevelData GetData(int buildingIndex, int level)
        {
            return data.Find(buildingLevelData => buildingLevelData.building_index == buildingIndex && buildingLevelData.level == level);
        }

        /// <summary>
        /// Scans every row and keeps the largest level seen for the building; with levels 1, 2 and
        /// 3 listed it returns 3, and with no rows for the building it returns 0.
        /// </summary>
        public static int GetMaxLevel(int buildingIndex)
        {
            int max = 0;

            foreach (var buildingLevelData in data)
            {
                if (buildingLevelData.building_index == buildingIndex && buildingLevelData.level > max)
                {
                    max = buildingLevelData.level;
                }
            }

            return max;
        }
    }
}
