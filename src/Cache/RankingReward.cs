/*
 * Loads the ranking reward table and returns all rows for an exact rank as a new list; a rank that
 * matches no row gives an empty list.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class RankingReward
    {
        public static List<RankingRewardData> data = new List<RankingRewardData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_RankingReward") as TextAsset);
            data = Function.XmlDeserialize<RankingRewardData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static List<RankingRewardData> GetList(int rank)
        {
            return data.FindAll(d => d.rank.Equals(rank));
        }
    }
}
