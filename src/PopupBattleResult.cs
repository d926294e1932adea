/*
 * Shows the outcome of an adventure battle, then moves the player on to another scene. Init must
 * run first: it picks which buttons show, centres the button row, plays the win or lose clip and
 * stores the rewards. Start waits for those rewards before it merges and lists them. Each
 * navigation coroutine goes through EventController, whose controllerTrigger flag lets only one
 * route run at a time. Every route ends in one of two places: GotoPreScene, which resets the
 * shared ElhazData battle state and loads CityScene, or AdventureCheck, which asks the server to
 * enter an area and loads AdventureScene on success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Module;
using Packet;
using Packet2;
using UnityEngine;
using RewardData = Packet2.RewardData;
using Result = Packet2.Result;

public class PopupBattleResult : MonoBehaviour
{
    public GameObject win;
    public GameObject lose;
    public UILabel playerTotalDamage;
    public UILabel otherTotalDamage;
    public UIGrid rewardItemList;

    public Transform buttonGroup;
    public GameObject gotoCityBtn;
    public GameObject gotoAdventureMapBtn;
    public GameObject againBtn;
    public GameObject nextAreaBtn;
    public GameObject returnAttackPostBtn;

    /// <summary>
    /// Number of visible buttons, which Init uses to shift the row left. It stays 1 unless Init's
    /// HUNTER_POST branch sets it to 3 or 4.
    /// </summary>
    private int buttonCount = 1;

    /// <summary>
    /// Stays null until Init runs. Start polls it and treats null as not ready yet.
    /// </summary>
    private List<RewardData> rewardList;

    /// <summary>
    /// Close sets isClickCloseButton, but only after isPossibleClose has been set by a first read
    /// of isClose. Until some caller polls isClose, Close has no effect.
    /// </summary>
    private bool isClickCloseButton = false;
    private bool isPossibleClose = false;

    public GameObject collapseWinType;
    public GameObject collapseLoseType;

    /// <summary>
    /// Held by EventController while a navigation coroutine runs, so further button presses are
    /// ignored until that route ends.
    /// </summary>
    private bool controllerTrigger = false;

    public AudioSource audioSource;
    public AudioClip battleWinAudioClip;
    public AudioClip battleLoseAudioClip;
    /// <summary>
    /// Star icons in order; Init shows the first rating of them.
    /// </summary>
    public GameObject[] starObject;

    void Awake()
    {
        win.SetActive(false);
        lose.SetActive(false);   
    }
    
    /// <summary>
    /// Runs as a coroutine and checks once per frame until the list's parent object is active and
    /// Init has supplied the rewards. If either never happens, it keeps waiting.
    /// </summary>
    IEnumerator Start()
    {
        while (!rewardItemList.transform.parent.gameObject.activeSelf || null == rewardList)
        {
            yield return null;
        }

        // An empty list gets past the wait but builds nothing.
        if (null != rewardList && 0 < rewardList.Count)
        {
            // Rewards are summed per index so duplicates show as one entry. For example, index 7
            // with values 100 and 50 becomes one item showing 150.
            Dictionary<int, int> rewardListData = new Dictionary<int, int>();
            GameObject rewardListItem = Resources.Load("Prefab/UI/ListItem/UIListItemReward") as GameObject;
            foreach (RewardData rewardData in rewardList)
            {
                if (rewardListData.ContainsKey(rewardData.index))
                {
                    rewardListData[rewardData.index] += rewardData.value;
                }
                else
                {
                    rewardListData.Add(rewardData.index, rewardData.value);
                }
            }

            // One prefab instance is made per distinct index, in the dictionary's key enumeration
            // order rather than the order of the server list.
            foreach (int index in rewardListData.Keys)
            {
                GameObject rewardObject = Instantiate(rewardListItem) as GameObject;
                Function.AttachChild(rewardItemList.gameObject, rewardObject, false);
                rewardObject.GetComponent<ListItemReward>().SetItem(index, rewardListData[index]);
            }

            // Lays out all the newly attached children in the grid at once.
            rewardItemList.Reposition();
        }
    }
    
    /// <summary>
    /// Passes a rating of 0, which hides every star on a HUNTER_POST win.
    /// </summary>
    public void Init(bool isWin, List<RewardData> rewards)
    {
        this.Init(isWin, rewards, 0);
    }

    /// <summary>
    /// Only the HUNTER_POST entry point changes which buttons are active. From any other building
    /// the buttons keep their scene state and buttonCount keeps its current value.
    /// </summary>
    public void Init(bool isWin, List<RewardData> rewards, int rating)
    {
        if (ElhazData.enterBuildingEnum == BuildingEnum.HUNTER_POST)
        {
            if (isWin)
            {
                this.gotoCityBtn.SetActive(true);
                this.gotoAdventureMapBtn.SetActive(true);
                this.againBtn.SetActive(true);
                // A next area index of 0 or less means there is no next area, so only three
                // buttons show.
                if (ElhazData.currentMapAreaData.next_map_area_detail_index > 0)
                {
                    this.nextAreaBtn.SetActive(true);
                    this.buttonCount = 4;
                }
                else
                {
                    this.nextAreaBtn.SetActive(false);
                    this.buttonCount = 3;
                }
                this.returnAttackPostBtn.SetActive(false);


                // Star i shows when rating is greater than i. For example, rating 2 lights stars 0
                // and 1 and hides the rest.
                for (int i = 0; i < this.starObject.Length; i++)
                {
                    starObject[i].SetActive(rating > i);
                }
            }
            else
            {
                this.gotoCityBtn.SetActive(true);
                this.gotoAdventureMapBtn.SetActive(true);
                this.againBtn.SetActive(true);
                this.nextAreaBtn.SetActive(false);
                this.returnAttackPostBtn.SetActive(false);
                this.buttonCount = 3;
            }
        }
        
        // The grid is laid out before the group is shifted by -230 per extra button. For example,
        // four buttons move the group to x = -690 and one button leaves it at 0.
        this.buttonGroup.GetComponent<UIGrid>().Reposition();
        Vector3 position = this.buttonGroup.localPosition;
        position.x = -230 * (this.buttonCount - 1);
        this.buttonGroup.localPosition = position;

        this.win.SetActive(isWin);
        this.lose.SetActive(!isWin);
        audioSource.clip = isWin ? battleWinAudioClip : battleLoseAudioClip;
        audioSource.Play();

        // Storing the rewards is what releases the wait loop in Start. A null rewards list keeps
        // Start waiting.
        this.rewardList = new List<RewardData>();
        this.rewardList = rewards;
    }

    /// <summary>
    /// Reading this property also arms Close, so the popup can only be closed after its owner
    /// starts polling it.
    /// </summary>
    public bool isClose
    {
        get
        {
            isPossibleClose = true;
            return isClickCloseButton;
        }
    }

    /// <summary>
    /// Does nothing until isClose has been read. After that, it only raises the flag the poller
    /// sees.
    /// </summary>
    void Close()
    {
        if (isPossibleClose)
        {
            ListItemReward toolTipObject = null;
            for (int i = 0, count = this.rewardItemList.transform.childCount; i < count; ++i)
            {
                ListItemReward item = this.rewardItemList.transform.GetChild(i).GetComponent<ListItemReward>();
                if (null != item && item.isToolTipActive)
                {
                    toolTipObject = item;
                }
            }

            isClickCloseButton = true;
        }
    }

    /// <summary>
    /// Clears the shared PvP and adventure result objects so the next scene starts from empty data,
    /// then fades to CityScene in black.
    /// </summary>
    IEnumerator GotoPreScene()
    {
        ElhazData.battlePvpUserData = new Packet2.UserData();
        ElhazData.battlePvpCheck = new BattlePvpCheck();
	    ElhazData.battlePvpProcess = new BattlePvpProcess();
	    ElhazData.adventureProcess = new TravelResult();

        FadeInOut.LoadLevel("CityScene", 0.8f, 0, Color.black);
        yield break;
    }

    /// <summary>
    /// The five button coroutines only pass an event number to EventController: 1 city, 2 adventure
    /// map, 3 retry, 4 next area, 5 return to attack post.
    /// </summary>
    IEnumerator GotoCity()
    {
        yield return StartCoroutine(EventController(1));
    }

    IEnumerator GotoAdventureMap()
    {
        yield return StartCoroutine(EventController(2));
    }

    IEnumerator AdventureAgain()
    {
        yield return StartCoroutine(EventController(3));
    }
    IEnumerator NextArea()
    {
        yield return StartCoroutine(EventController(4));
    }
    IEnumerator ReturnAttackPost()
    {
        yield return StartCoroutine(EventController(5));
    }

    /// <summary>
    /// Sets the entered building to NONE before leaving. GotoAdventureMapProcess instead sets
    /// HUNTER_POST, and both go through the same CityScene load.
    /// </summary>
    IEnumerator GotoCityProcess()
    {
        AdventureManager.Instance.camera2d.enabled = false;
        ElhazData.enterBuildingEnum = BuildingEnum.NONE;
        yield return StartCoroutine(GotoPreScene());
    }

    IEnumerator GotoAdventureMapProcess()
    {
        AdventureManager.Instance.camera2d.enabled = false;
        ElhazData.enterBuildingEnum = BuildingEnum.HUNTER_POST;
        yield return StartCoroutine(GotoPreScene());
    }

    /// <summary>
    /// When isScenarioCheck is false, the same area is re-entered through the server. Otherwise the
    /// player is sent back through CityScene.
    /// </summary>
    IEnumerator AdventureAgainProcess()
    {
        AdventureManager.Instance.camera2d.enabled = false;
        if (!AdventureManager.Instance.isScenarioCheck)
        {
            yield return StartCoroutine(AdventureCheck(ElhazData.currentMapAreaData.map_area_detail_index));
        }
        else
        {
            yield return StartCoroutine(GotoPreScene());
        }
    }

    /// <summary>
    /// Same as AdventureAgainProcess but with the next area's index. Init only shows this button
    /// when that index is positive.
    /// </summary>
    IEnumerator NextAreaProcess()
    {
        AdventureManager.Instance.camera2d.enabled = false;
        if (!AdventureManager.Instance.isScenarioCheck)
        {
            Debug.Log(ElhazData.currentMapAreaData.next_map_area_detail_index);
            yield return StartCoroutine(AdventureCheck(ElhazData.currentMapAreaData.next_map_area_detail_index));
        }
        else
        {
            yield return StartCoroutine(GotoPreScene());
        }
    }

    /// <summary>
    /// The building and the battle log are reset only when the log holds at least one character.
    /// Otherwise the current building is kept for CityScene.
    /// </summary>
    IEnumerator ReturnAttackPostProcess()
    {
        AdventureManager.Instance.camera2d.enabled = false;

        // 어드벤쳐 모드에서 신청한 필드로 공격할 경우 LogData를 받는 경우가 발생
        // 살짝 코드가 더럽지만.. 아래처럼 처리.
        if (ElhazData.battleLog != null)
        {
            if (ElhazData.battleLog.character != null && ElhazData.battleLog.character.Count > 0)
            {
                ElhazData.enterBuildingEnum = BuildingEnum.NONE;
                ElhazData.battleLog = null;
            }
        }
        yield return StartCoroutine(GotoPreScene());
    }

    /// <summary>
    /// Refreshes user data from the server first. A card or equipment count equal to its maximum
    /// blocks entry: for example, 100 of 100 shows the warning and gives back the camera. Otherwise
    /// it posts /Update and then /TravelEnter, whose reply is handled by SetAdventureEnter or
    /// TravelEnterFailure.
    /// </summary>
    IEnumerator AdventureCheck(int mapAreaDetailIndex)
    {
        AdventureManager.Instance.camera2d.enabled = false;

        yield return StartCoroutine(DataRequest.Instance.RequestUserData(true));
        int cardCount = ElhazData.userDataRenewal.data.card_count;
        int maxCardCount = ElhazData.userDataRenewal.data.max_card_count;
        int equipCount = ElhazData.userDataRenewal.data.equip_count;
        int maxEquipCount = ElhazData.userDataRenewal.data.max_equip_count;
        if (maxCardCount <= cardCount)
        {
            ClientManager.Instance.SystemErrorMessage(AdventureManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("WARNNING_CARD_POSSESSION_QUANTITIES_LIMIT"));
            AdventureManager.Instance.camera2d.enabled = true;
            yield break;
        }

        if (maxEquipCount <= equipCount)
        {
            ClientManager.Instance.SystemErrorMessage(AdventureManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("WARNNING_EQUIP_POSSESSION_QUANTITIES_LIMIT"));
            AdventureManager.Instance.camera2d.enabled = true;
            yield break;
        }

        // Cleared first so that a success from an earlier entry cannot trigger the scene load when
        // this request fails.
        ElhazData.adventureEnter.success = false;
        yield return StartCoroutine(ClientManager.Instance.http.Request("/Update").DoPost());
        yield return StartCoroutine(ClientManager.Instance.http.Request("/TravelEnter").AddParam("map_area_detail_index", mapAreaDetailIndex.ToString()).DoPost(ElhazData.SetAdventureEnter, this.TravelEnterFailure));
        if (ElhazData.adventureEnter.success)
        {
            // The current area is switched only after the server accepts, so a failed entry leaves
            // currentMapAreaData unchanged.
            ElhazData.currentMapAreaData = Cache.MapAreaDetail.GetData(mapAreaDetailIndex);
            FadeInOut.LoadLevel("AdventureScene", 0.8f, 0, Color.black);
        }
    }

    /// <summary>
    /// Failure callback for /TravelEnter: logs the stored reason, calls CheckUseItem and re-enables
    /// the camera that AdventureCheck disabled.
    /// </summary>
    IEnumerator TravelEnterFailure(string text, Result result)
    {
        Debug.LogError(ElhazData.adventureEnter.reason);
        AdventureManager.Instance.CheckUseItem();
        AdventureManager.Instance.camera2d.enabled = true;
        yield break;
    }

    /// <summary>
    /// Returns at once while another event is running. The flag is cleared only after the chosen
    /// process finishes, so the buttons work again after a failed entry. An index outside 1 to 5
    /// just sets and clears the flag.
    /// </summary>
    IEnumerator EventController(int eventIndex)
    {
        if (this.controllerTrigger)
        {
            yield break;
        }

        this.controllerTrigger = true;

        switch (eventIndex)
        {
            case 1:
                yield return StartCoroutine(GotoCityProcess());
                break;
            case 2:
                yield return StartCoroutine(GotoAdventureMapProcess());
                break;
            case 3:
                yield return StartCoroutine(AdventureAgainProcess());
                break;
            case 4:
                yield return StartCoroutine(NextAreaProcess());
                break;
            case 5:
                yield return StartCoroutine(ReturnAttackPostProcess());
                break;
        }

        this.controllerTrigger = false;
        
        yield break;
    }
}
