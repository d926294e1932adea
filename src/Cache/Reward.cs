/*
 * Loads the reward table at startup and returns the first reward row with the given reward index,
 * or the default value when the index is missing.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class Reward
    {
        public static List<RewardData> data = new List<RewardData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_Reward") as TextAsset);
            data = Function.XmlDeserialize<RewardData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static RewardData GetData(int rewardIndex)
        {
            return data.Find(rewardData => rewardData.reward_index == rewardIndex);
        }
    }
}
