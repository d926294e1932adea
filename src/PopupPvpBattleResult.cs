/*
 * Shows the outcome of a PvP battle and then moves the player on. The screen has the win or lose
 * panel, a collapse banner, a result sound and a merged list of the items won or lost. Init must
 * come first, since Start waits until Init has stored a list. Navigation runs through
 * EventController, whose controllerTrigger flag lets one route run at a time. Each route ends
 * either in GotoPreScene, which clears the shared ElhazData battle state and loads CityScene, or
 * in AdventureCheck, which asks the server to enter an area.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Module;
using Packet;
using Packet2;
using UnityEngine;
using Result = Packet2.Result;

public class PopupPvpBattleResult : MonoBehaviour
{
    public GameObject win;
    public GameObject lose;
    public UILabel playerTotalDamage;
    public UILabel otherTotalDamage;
    public Localizer itemListLabel;
    public UIGrid itemList;

    /// <summary>
    /// Null until Init stores either the rewards or the spends. Start polls it.
    /// </summary>
    private List<Packet2.RewardData> resultItemList;

    /// <summary>
    /// Close only sets isClickCloseButton after isClose has been read once, since that read is what
    /// sets isPossibleClose.
    /// </summary>
    private bool isClickCloseButton = false;
    private bool isPossibleClose = false;

    public GameObject collapseWinType;
    public GameObject collapseLoseType;

    private bool controllerTrigger = false;

    public AudioSource audioSource;
    public AudioClip battleWinAudioClip;
    public AudioClip battleLoseAudioClip;

    private int buttonCount = 1;

    void Awake()
    {
        win.SetActive(false);
        lose.SetActive(false);   
    }
    
    /// <summary>
    /// Waits each frame until the list's parent is active and a list is stored. It then merges
    /// entries with the same index by summing their values. For example, two entries for index 3
    /// with values 300 and 200 show as one item of 500.
    /// </summary>
    IEnumerator Start()
    {
        while (!itemList.transform.parent.gameObject.activeSelf || null == resultItemList)
        {
            yield return null;
        }

        if (null != resultItemList && 0 < resultItemList.Count)
        {
            Dictionary<int, int> listData = new Dictionary<int, int>();
            GameObject rewardListItem = Resources.Load("Prefab/UI/ListItem/UIListItemReward") as GameObject;
            foreach (Packet2.RewardData rewardData in resultItemList)
            {
                if (listData.ContainsKey(rewardData.index))
                {
                    listData[rewardData.index] += rewardData.value;
                }
                else
                {
                    listData.Add(rewardData.index, rewardData.value);
                }
            }

            foreach (int index in listData.Keys)
            {
                GameObject listItem = Instantiate(rewardListItem) as GameObject;
                Function.AttachChild(itemList.gameObject, listItem, false);
                listItem.GetComponent<ListItemReward>().SetItem(index, listData[index]);
            }

            itemList.Reposition();
        }
    }
    
    /// <summary>
    /// An attacker sees what was gained under GET_REWARD, and a defender sees what was taken under
    /// MISSING_WEALTH; only one of the two lists is kept. The collapse banner matching the outcome
    /// shows only when collapse is true. Unlike PopupBattleResult, this method does not lay out the
    /// button row.
    /// </summary>
    public void Init(bool isWin, List<Packet2.RewardData> rewards, List<Packet2.RewardData> spends, bool collapse, bool isAttack)
    {
        this.collapseWinType.SetActive(collapse && isWin);
        this.collapseLoseType.SetActive(collapse && !isWin);

        this.win.SetActive(isWin);
        this.lose.SetActive(!isWin);
        audioSource.clip = isWin ? battleWinAudioClip : battleLoseAudioClip;
        audioSource.Play();

        this.itemListLabel.Key = isAttack ? "GET_REWARD" : "MISSING_WEALTH";
        this.resultItemList = isAttack ? rewards : spends;
    }

    /// <summary>
    /// Reading this property is what arms Close.
    /// </summary>
    public bool isClose
    {
        get
        {
            isPossibleClose = true;
            return isClickCloseButton;
        }
    }

    void Close()
    {
        if (isPossibleClose)
        {
            ListItemReward toolTipObject = null;
            for (int i = 0, count = this.itemList.transform.childCount; i < count; ++i)
            {
                ListItemReward item = this.itemList.transform.GetChild(i).GetComponent<ListItemReward>();
                if (null != item && item.isToolTipActive)
                {
                    toolTipObject = item;
                }
            }

            isClickCloseButton = true;
        }
    }

    /// <summary>
    /// Resets the shared PvP and adventure result objects, then fades to CityScene in black.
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
    /// Each button coroutine forwards an event number to EventController: 1 city, 2 map, 3 retry, 4
    /// next area, 5 attack post.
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
    /// Clears the entered building. GotoAdventureMapProcess leaves the building unchanged before
    /// the same CityScene load.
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
        yield return StartCoroutine(GotoPreScene());
    }

    /// <summary>
    /// Outside scenario mode, the current area is re-entered through the server. In scenario mode,
    /// the player returns through CityScene.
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

    IEnumerator NextAreaProcess()
    {
        AdventureManager.Instance.camera2d.enabled = false;
        if (!AdventureManager.Instance.isScenarioCheck)
        {
            yield return StartCoroutine(AdventureCheck(ElhazData.currentMapAreaData.next_map_area_detail_index));
        }
        else
        {
            yield return StartCoroutine(GotoPreScene());
        }
    }

    /// <summary>
    /// The building and the battle log are reset only when the log lists at least one character.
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
    /// Checks only the card limit, using the user data already held. A count equal to the maximum
    /// blocks entry and gives the camera back. Otherwise it posts /Update, then /TravelEnter with
    /// the index sent as map_area_index, and loads AdventureScene only if SetAdventureEnter marked
    /// success.
    /// </summary>
    IEnumerator AdventureCheck(int mapAreaDetailIndex)
    {
        AdventureManager.Instance.camera2d.enabled = false;
        int cardCount = ElhazData.userDataRenewal.data.card_count;
        int maxCount = ElhazData.userDataRenewal.data.max_card_count;
        if (maxCount <= cardCount)
        {
            ClientManager.Instance.SystemErrorMessage(AdventureManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("WARNNING_CARD_POSSESSION_QUANTITIES_LIMIT"));
            AdventureManager.Instance.camera2d.enabled = true;
            yield break;
        }

        // Cleared first so that only this request's reply can allow the scene change.
        ElhazData.adventureEnter.success = false;
        yield return StartCoroutine(ClientManager.Instance.http.Request("/Update").DoPost());
        yield return StartCoroutine(ClientManager.Instance.http.Request("/TravelEnter").AddParam("map_area_index", mapAreaDetailIndex.ToString()).DoPost(ElhazData.SetAdventureEnter, this.TravelEnterFailure));
        if (ElhazData.adventureEnter.success)
        {
            ElhazData.currentMapAreaData = Cache.MapAreaDetail.GetData(mapAreaDetailIndex);
            FadeInOut.LoadLevel("AdventureScene", 0.8f, 0, Color.black);
        }
    }

    /// <summary>
    /// Failure callback for /TravelEnter: calls CheckUseItem and re-enables the camera so the popup
    /// can be used again.
    /// </summary>
    IEnumerator TravelEnterFailure(string text, Result result)
    {
        AdventureManager.Instance.CheckUseItem();
        AdventureManager.Instance.camera2d.enabled = true;
        yield break;
    }

    /// <summary>
    /// Ignores calls while a route is running. The flag is released when that route's coroutine
    /// ends, including after a failed entry.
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
