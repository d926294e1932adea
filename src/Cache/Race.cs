/*
 * Loads the race table once and finds a race by its race index, returning the first match or the
 * default value when none exists.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class Race
    {
        public static List<RaceData> data = new List<RaceData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_Race") as TextAsset);
            data = Function.XmlDeserialize<RaceData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static RaceData GetData(int raceIndex)
        {
            return data.Find(raceData => raceData.race_index == raceIndex);
        }
    }
}
