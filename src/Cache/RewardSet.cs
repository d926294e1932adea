/*
 * Loads reward set rows and gathers every row belonging to one reward into a fresh list.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public static class RewardSet
    {
        public static List<RewardSetData> data = new List<RewardSetData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_RewardSet") as TextAsset);
            data = Function.XmlDeserialize<RewardSetData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        /// <summary>
        /// The argument is compared with each row's reward_index, keeping table order; an index
        /// with no rows gives an empty list, never null.
        /// </summary>
        public static List<RewardSetData> GetData(int rewardSetIndex)
        {
            List<RewardSetData> list = new List<RewardSetData>();

            foreach(var rewardSetData in data)
            {
                if(rewardSetData.reward_index == rewardSetIndex)
                {
                    list.Add(rewardSetData);
                }
            }

            return list;
        }
    }
}
