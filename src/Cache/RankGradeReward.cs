/*
 * Loads the rank grade reward table and returns the single first row whose rank grade index
 * matches; any further rows with the same index are never returned by this lookup.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class RankGradeReward
    {
        public static List<RankGradeRewardData> data = new List<RankGradeRewardData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_RankGradeReward") as TextAsset);
            data = Function.XmlDeserialize<RankGradeRewardData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static RankGradeRewardData GetData(int rankGradeIndex)
        {
            return data.Find(rewardData => rewardData.rank_grade_index == rankGradeIndex);
        }
    }
}
