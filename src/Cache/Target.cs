/*
 * Loads the target table at startup and returns the first target row with the given target index,
 * or the default value when none matches.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class Target
    {
        public static List<TargetData> data = new List<TargetData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_Target") as TextAsset);
            data = Function.XmlDeserialize<TargetData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static TargetData GetData(int targetIndex)
        {
            return data.Find(targetData => targetData.target_index == targetIndex);
        }
    }
}
