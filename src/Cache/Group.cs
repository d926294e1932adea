/*
 * Loads the group table at startup and returns the first group with the given group index, or the
 * default value when none matches.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class Group
    {
        public static List<GroupData> data = new List<GroupData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_Group") as TextAsset);
            data = Function.XmlDeserialize<GroupData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static GroupData GetData(int groupIndex)
        {
            return data.Find(groupData => groupData.group_index == groupIndex);
        }
    }
}
