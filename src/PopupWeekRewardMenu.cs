/*
 * Fills each rank's popup row from cached reward entries on awake; closing only hides it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Model;

[Serializable]
public class PopupWeekRewardMenu : MonoBehaviour
{
    /// <summary>
    /// Indexed by rank minus one, so rank 1 fills element 0.
    /// </summary>
    public List<ListItemWeekReward> rewardList = new List<ListItemWeekReward>();

    private void Awake()
    {
        List<RankingRewardData> rankingRewardData = Cache.RankingReward.data;

        for (int i = 0; i < rankingRewardData.Count; i++)
        {
            // pos picks the row slot; other pos values are skipped.
            if (rankingRewardData[i].pos.Equals(1))
            {
                rewardList[rankingRewardData[i].rank - 1].SetFirstItem(rankingRewardData[i]);
            }
            else if (rankingRewardData[i].pos.Equals(2))
            {
                rewardList[rankingRewardData[i].rank - 1].SetSecondItem(rankingRewardData[i]);
            }
        }
    }

    private void Close()
    {
        // Rows stay filled, since Awake runs once.
        gameObject.SetActive(false);
    }
}
