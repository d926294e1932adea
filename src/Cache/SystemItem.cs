/*
 * Loads system items and finds them by system item index or by team.
 */
using System.Collections.Generic;
using Packet2;
using UnityEngine;

namespace Cache
{
    public class SystemItem
    {
        public static List<ItemData> data = new List<ItemData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_SystemItem") as TextAsset);
            data = Function.XmlDeserialize<ItemData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static ItemData GetData(long systemItemIndex)
        {
            return data.Find(d => d.system_item_index.Equals(systemItemIndex));
        }

        /// <summary>
        /// An int argument binds to this overload, so a system item index held in an int must be
        /// cast to long to search by it; this returns only the first of GetList's rows.
        /// </summary>
        public static ItemData GetData(int teamIndex)
        {
            return data.Find(d => d.team_index.Equals(teamIndex));
        }

        public static List<ItemData> GetList(int teamIndex)
        {
            return data.FindAll(d => d.team_index.Equals(teamIndex));
        }
    }
}
