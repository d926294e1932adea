/*
 * Runs the ranking popup: a player summary, total and friend rank lists, grade reward rows, and a
 * tab bar that shows one list grid at a time. Awake registers each child grid of the draggable
 * panel by GameObject name and empties it. Start fills the summary, the season countdown and the
 * grids, waits a frame, then sets isInit and opens the first tab. OnTab ignores calls made before
 * that point. The grid names "TotalRank", "FriendRank", "GuildRank" and "RankReward" are looked up
 * directly, so children with those names must exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupRankManager : MonoBehaviour
{
    enum RankMenuTabEnum
    {
        NONE,
        TOTAL_RANK,
        FRIEND_RANK,
        GUILD_RANK,
        RANK_REWARD
    }

    /// <summary>
    /// Keyed by child GameObject name; Awake adds every panel child, so two children sharing a name
    /// would make Dictionary.Add throw.
    /// </summary>
    Dictionary<string, UIGrid> gridMap = new Dictionary<string, UIGrid>();
    /// <summary>
    /// The tab currently shown; it stays NONE until OnTab first shows a grid, so the first real tab
    /// is never treated as a repeat.
    /// </summary>
    RankMenuTabEnum shopMenuTab = RankMenuTabEnum.NONE;
    RankMenuTabEnum tempMenuTab = RankMenuTabEnum.NONE;

    public UILabel userGold;
    public UILabel userCash;    
    public UILabel rankSeasonTime;

    public UILabel rankGrade; // UIRankScorePersonalInfoRankGradeLabel
    public UISprite rankIconSprite; // UIRankScorePersonalInfoRankIconSprite
    public UILabel battlePoint;  // UIRankScorePersonalInfoBattlePointLabel
    public UILabel rank; // UIRankScorePersonalInfoRankNumberLabel
    public UILabel score; // UIRankScorePersonalInfoPVPScoreLabel
    public UICheckbox totalRankTab; // 전체 랭킹/유저
    public UICheckbox friendRankTab; // 친구
    public UICheckbox guildRankTab; // 길드
    public UICheckbox rankRewardTab; // 보상

    public UIDraggablePanel itemListDraggablePanel;
    Object uiListItemRank;
    Object uiListItemRankReward;
    public GameObject rewardNewMark;
	public PopupWeekRewardMenu rankWeekRewardPopup;
    bool isInit = false;
    void Awake()
    {
        // Every child must carry a UIGrid, and each is hidden and emptied so only rows built in
        // Start appear.
        for (int i = 0, max = itemListDraggablePanel.transform.childCount; max > i; i++)
        {
            string name = itemListDraggablePanel.transform.GetChild(i).name;
            UIGrid grid = itemListDraggablePanel.transform.GetChild(i).GetComponent<UIGrid>();
            grid.gameObject.SetActive(false);
            Function.RemoveChilds(grid.gameObject);

            gridMap.Add(name, grid);
        }
        uiListItemRank = Resources.Load("Prefab/UI/ListItem/UIListItemRank");
        uiListItemRankReward = Resources.Load("Prefab/UI/ListItem/UIListItemRankReward");
    }

    private IEnumerator Start()
    {
        SetUserInfo();
		SetUserRankInfo();
        SetRankList();        

        SetRankingSeasonTime();
        PopupSceneManger.Instance.ViewPopupScene();

        // Netural Destroy Function에 대한 참조시간을 위해 1Frame Skip
        yield return null;

        isInit = true;
        // tempMenuTab picks the opening tab, and the total rank tab opens when it is still NONE.
        OnTab((tempMenuTab.Equals(RankMenuTabEnum.NONE) ? RankMenuTabEnum.TOTAL_RANK : tempMenuTab));    
	}

    public void SetRankingSeasonTime()
    {
        // An empty end_time counts as now, which gives a zero span and therefore the minutes
        // branch showing 0.
        System.DateTime endTime = string.IsNullOrEmpty(ElhazData.rankingAbout.end_time) ? System.DateTime.Now : System.DateTime.Parse(ElhazData.rankingAbout.end_time);
        System.TimeSpan currentTime = endTime - System.DateTime.Now;

        // Only the largest unit leads: 2 days 5 hours shows just "2" plus DAYS, 3 hours 20 minutes
        // shows hours and minutes, and anything under an hour shows minutes alone.
        if (0 < currentTime.Days)
        {
            rankSeasonTime.text =currentTime.Days + LocalizeManager.Instance.GetSystemString("DAYS");
        }
        else if (0 < currentTime.Hours)
        {
            rankSeasonTime.text = currentTime.Hours + LocalizeManager.Instance.GetSystemString("HOURS") + currentTime.Minutes + LocalizeManager.Instance.GetSystemString("MINUTE");
        }
        else
        {
			rankSeasonTime.text = currentTime.Minutes + LocalizeManager.Instance.GetSystemString("MINUTES");
        }
    }

    public void SetUserInfo()
    {
        userGold.text = Function.MonetaryUnit(ElhazData.userDataRenewal.data.gold);
        userCash.text = Function.MonetaryUnit(ElhazData.userDataRenewal.data.cash);
    }

    void SetUserRankInfo()
    {
        int rankGradeKey = 0;
        // Battle score thresholds give grade keys 0 to 9, so 2700 is at least 2600 but below 3600
        // and gets key 4. The key picks the trophy sprite and, read as a RankGradeEnum value, the
        // localized grade name. ListItemRankReward's string overload uses the same thresholds.
        if (10000 <= ElhazData.rankingData.battle_score) rankGradeKey = 9;
        else if (8000 <= ElhazData.rankingData.battle_score) rankGradeKey = 8;
        else if (6000 <= ElhazData.rankingData.battle_score) rankGradeKey = 7;
        else if (4800 <= ElhazData.rankingData.battle_score) rankGradeKey = 6;
        else if (3600 <= ElhazData.rankingData.battle_score) rankGradeKey = 5;
        else if (2600 <= ElhazData.rankingData.battle_score) rankGradeKey = 4;
        else if (1800 <= ElhazData.rankingData.battle_score) rankGradeKey = 3;
        else if (1000 <= ElhazData.rankingData.battle_score) rankGradeKey = 2;
        else if (500 <= ElhazData.rankingData.battle_score) rankGradeKey = 1;

		rankIconSprite.spriteName = "trophy_" + rankGradeKey;
		rankGrade.text = LocalizeManager.Instance.GetUIString(System.Enum.GetName(typeof(RankGradeEnum), rankGradeKey));
		battlePoint.text = ElhazData.rankingData.battle_score.ToString();
        rank.text = ElhazData.rankingData.rank.ToString() + " " + LocalizeManager.Instance.GetUIString("_RANK") +" (" + ElhazData.rankingData.percent_rank + "%)";
		
		double re = 0;
		// The win rate stays 0 when there are no wins, which also avoids dividing by zero games.
		// For example, 3 wins and 1 loss give 75 and "(75%)", rounded to one decimal.
		if(ElhazData.rankingData.victory_count + ElhazData.rankingData.defeat_count > 0 && ElhazData.rankingData.victory_count > 0)
        	re = (double)ElhazData.rankingData.victory_count / (double)(ElhazData.rankingData.victory_count + ElhazData.rankingData.defeat_count) * 100;
        string winRate = "(" + System.Math.Round(re, 1) + "%)";
       	score.text = ElhazData.rankingData.victory_count + LocalizeManager.Instance.GetUIString("WIN") + " / "
            		 + ElhazData.rankingData.defeat_count + LocalizeManager.Instance.GetUIString("LOSE") + " " + winRate;
    }

    void SetRankList()
    {
        for (int i = 0; i < ElhazData.rankingList.Count; i++)
        {
            GameObject o = Instantiate(uiListItemRank) as GameObject;
            Function.AttachChild(gridMap["TotalRank"].gameObject, o, false);
            o.GetComponent<ListItemRank>().SetRankItem(ElhazData.rankingList[i]);
        }

        for (int i = 0; i < ElhazData.friendsRankingList.Count; i++)
        {
            GameObject o = Instantiate(uiListItemRank) as GameObject;
            Function.AttachChild(gridMap["FriendRank"].gameObject, o, false);
            o.GetComponent<ListItemRank>().SetRankItem(ElhazData.friendsRankingList[i]);
        }

        // Reward rows come from cached grade data. Each row first gets the cache overload, and a
        // "TIER" complete record with the same grade index then applies server state on top, in
        // the order ListItemRankReward needs.
        List<Model.RankGradeRewardData> rewardList = Cache.RankGradeReward.data;
        bool hasNewReward = false;
        for (int i = 0; i < rewardList.Count; i++)
        {
            GameObject o = Instantiate(uiListItemRankReward) as GameObject;
            Function.AttachChild(gridMap["RankReward"].gameObject, o, false);
            o.GetComponent<ListItemRankReward>().SetRankReward(this, rewardList[i]);

            Packet2.CompleteData data = ElhazData.userDataRenewal.complete.Find((d) =>
            {
                return d.section.Equals("TIER") && d.index.Equals(rewardList[i].rank_grade_index);
            });

            if (data != null)
            {
                o.GetComponent<ListItemRankReward>().SetRankReward(data);

                // Uses the same claimable test as ListItemRankReward, and any claimable row turns
                // on the new mark.
                bool isComplete = !string.IsNullOrEmpty(data.active_time) && string.IsNullOrEmpty(data.complete_time);
                hasNewReward |= isComplete;
            }

        }
        rewardNewMark.SetActive(hasNewReward);
    }

    void OnTab(RankMenuTabEnum tab)
    {
        if (!isInit)
            return;

        // Asking for the tab already shown returns before any grid is hidden.
        if (shopMenuTab.Equals(tab))
            return;

        // All grids are hidden before the switch, so the early returns below leave no grid
        // visible.
        foreach (UIGrid grid in gridMap.Values)
        {            
            grid.gameObject.SetActive(false);
        }

        UIGrid selectGrid = null;
        switch (tab)
        {
            case RankMenuTabEnum.TOTAL_RANK:
                // An unchecked tab checkbox is checked and the method returns without changing
                // shopMenuTab or showing a grid. The grid is shown only on a call made while the
                // box is already checked.
                if (!totalRankTab.isChecked)
                {
                    totalRankTab.isChecked = true;
                    return;
                }
                shopMenuTab = tab;
                selectGrid = gridMap["TotalRank"];                
                break;
            case RankMenuTabEnum.FRIEND_RANK:
                if (!friendRankTab.isChecked)
                {
                    friendRankTab.isChecked = true;
                    return;
                }
                shopMenuTab = tab;
                selectGrid = gridMap["FriendRank"];                
                break;
            case RankMenuTabEnum.GUILD_RANK:
                if (!guildRankTab.isChecked)
                {
                    guildRankTab.isChecked = true;
                    return;
                }
                shopMenuTab = tab;
                selectGrid = gridMap["GuildRank"];                
                break;
            case RankMenuTabEnum.RANK_REWARD:
                if (!rankRewardTab.isChecked)
                {
                    rankRewardTab.isChecked = true;
                    return;
                }
                shopMenuTab = tab;
                selectGrid = gridMap["RankReward"];                
                break;
        }

        selectGrid.gameObject.SetActive(true);
        selectGrid.Reposition();
        // Resets the panel's scroll position for the newly shown list.
        itemListDraggablePanel.ResetPosition();
    }

    void TotalRankTab()
    {
        // Acts only while the box is checked, so only the tab that became checked switches grids;
        // the other three handlers follow the same rule.
        if (totalRankTab.isChecked)
        {
            OnTab(RankMenuTabEnum.TOTAL_RANK);
        }
    }

    void FriendRankTab()
    {
        if (friendRankTab.isChecked)
        {
            OnTab(RankMenuTabEnum.FRIEND_RANK);
        }
    }

    void GuildRankTab()
    {
        if (guildRankTab.isChecked)
        {
            OnTab(RankMenuTabEnum.GUILD_RANK);
        }
    }

    void RankRewardTab()
    {
        if (rankRewardTab.isChecked)
        {
            OnTab(RankMenuTabEnum.RANK_REWARD);
        }
    }

    void Exit()
    {
        // Goes back by building the attack post scene from its prefab and handing it to
        // InitPopupScene; nothing happens if the prefab does not load.
        GameObject obj = Resources.Load<GameObject>("Prefab/UI/PopupScene/PopupAttackPostScene");
        if (null != obj)
        {
            GameObject newObj = Instantiate(obj) as GameObject;
            PopupSceneManger.Instance.InitPopupScene(newObj);
        }
    }

    void GoldCharge()
    {
        CityManager.Instance.Shop(3);
    }

    void CashCharge()
    {
        CityManager.Instance.Shop(4);
    }
	
	void WeekendRewardCheck(){
		rankWeekRewardPopup.gameObject.SetActive(true);
	}
}
