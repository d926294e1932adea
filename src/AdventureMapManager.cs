/*
 * Builds and drives the adventure map screen. Start groups the user's "TRAVEL" completion records
 * by map area and creates one hidden map object per cached map. It marks which areas are unlocked
 * and how far each is cleared, and chains the maps into previous/next entries. It then shows one
 * map, fills the card deck and handles the scenario, resumed-area and level-open checks in that
 * order. Map switching, area popups and the item-use request all run as coroutines on this
 * component, sharing currentMapIndex, adventureMapPrefab, areaDetailList and mapIndexData. Gold,
 * cash and TP labels are refreshed from the cached user data at start and again through the
 * "UserData" listener.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adventure map manager.
/// </summary>
public class AdventureMapManager : MonoBehaviour
{
    /// <summary>
    /// Passed as the first argument to every DataInsert call in GetCardDeck; nothing in this class
    /// assigns it another value.
    /// </summary>
    private int buildingIndex = 0;

    /// <summary>
    /// The user gold.
    /// </summary>
    public UILabel userGold;

    /// <summary>
    /// The user cash.
    /// </summary>
    public UILabel userCash;

    /// <summary>
    /// The name of the adventure map.
    /// </summary>
    public Localizer adventureMapName;

    /// <summary>
    /// The adventure map object.
    /// </summary>
    public GameObject adventureMap;

    /// <summary>
    /// The adventure map prefab.
    /// </summary>
    private Hashtable adventureMapPrefab = new Hashtable();

    /// <summary>
    /// The progress bar.
    /// </summary>
    public UISlider progressBarTP;

    /// <summary>
    /// The UI popup area info.
    /// </summary>
    private Object uiPopupAreaInfo;

    /// <summary>
    /// The deck list item object.
    /// </summary>
    private Hashtable deckListItemObject = new Hashtable();

    /// <summary>
    /// The list card deck.
    /// </summary>
    public UIGrid listCardDeck;

    /// <summary>
    /// The map index data.
    /// </summary>
    private List<MapIndexData> mapIndexData = new List<MapIndexData>();

    /// <summary>
    /// The map area data.
    /// </summary>
    private Model.MapAreaData mapAreaData;

    /// <summary>
    /// The map area data.
    /// </summary>
    private Hashtable mapAreaDataList = new Hashtable();

    /// <summary>
    /// The area details.
    /// </summary>
    private Dictionary<int, List<Packet2.CompleteData>> areaDetailList = new Dictionary<int, List<Packet2.CompleteData>>();

    /// <summary>
    /// The current index of the map.
    /// </summary>
    public int currentMapIndex;

    /// <summary>
    /// The cursor.
    /// </summary>
    public Transform cursor;

    /// <summary>
    /// The button adventure map next.
    /// </summary>
    public GameObject buttonAdventureMapNext;

    /// <summary>
    /// The button adventure map previous.
    /// </summary>
    public GameObject buttonAdventureMapPre;

    /// <summary>
    /// The tool tip.
    /// </summary>
    public GameObject toolTip;

    /// <summary>
    /// Created in Awake and removed from ObserverManager in OnDestroy using this same instance, so
    /// the field must not be replaced in between.
    /// </summary>
    private ObserverListener userDataListener;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // Pairs this object with the "UserData" key and the method name "SetUserInfo", which is
        // the handler defined below.
        userDataListener = new ObserverListener(gameObject, "UserData", "SetUserInfo");

        // When no ObserverManager exists yet, registration is skipped and this screen only gets
        // the label values written in Start.
        if (null != ObserverManager.Instance)
        {
            ObserverManager.Instance.AddListner(userDataListener);
        }
    }

    /// <summary>
    /// Removes the user data listener.
    /// </summary>
    private void OnDestroy()
    {
        if (null != ObserverManager.Instance)
        {
            ObserverManager.Instance.RemoveListner(userDataListener);
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private IEnumerator Start()
    {
        // Loaded once here; AreaInfoDisplayProcess instantiates it for each area popup.
        uiPopupAreaInfo = Resources.Load("Prefab/UI/Popup/UIPopupAreaInfo");

        Download.Instance.DataListClear();

        this.SetUserInfo(ElhazData.userDataRenewal.data);

        // Deck slots are children named "1" through "8"; each is hidden and stored under its int
        // position, the key GetCardDeck later looks up.
        for (int i = 1; i < 9; ++i)
        {
            GameObject listCardObj = Function.FindChild(listCardDeck.gameObject, i.ToString());
            listCardObj.SetActive(false);
            deckListItemObject.Add(i, listCardObj);
        }

        int setMapIndex = 0;
        List<Packet2.CompleteData> mapAreaDetailList =
            ElhazData.userDataRenewal.complete.FindAll(
                delegate (Packet2.CompleteData data)
                {
                    return data.section.Equals("TRAVEL");
                }
            );

        List<int> userMapArea = new List<int>();
        for (int mapAreaIdx = 0; mapAreaIdx < mapAreaDetailList.Count; ++mapAreaIdx)
        {
            Packet2.CompleteData data = mapAreaDetailList[mapAreaIdx];

            // Only records with a non-empty active_time count. Example: two such records whose
            // details both belong to area 12 give areaDetailList[12] two entries and add 12 to
            // userMapArea once.
            if (!data.active_time.Equals(string.Empty))
            {
                // The record's index is a map area detail index, so the cache is used to find the
                // area that owns it.
                int mapAreaIndex = Cache.MapAreaDetail.GetData(data.index).map_area_index;
                if (areaDetailList.ContainsKey(mapAreaIndex))
                {
                    areaDetailList[mapAreaIndex].Add(data);
                }
                else
                {
                    List<Packet2.CompleteData> list = new List<Packet2.CompleteData>();

                    list.Add(data);

                    areaDetailList.Add(mapAreaIndex, list);
                }

                if (!userMapArea.Contains(mapAreaIndex))
                {
                    userMapArea.Add(mapAreaIndex);
                }
            }
        }

        int mapDataListCnt = Cache.Map.data.Count;
        for (int mapIdx = 0; mapIdx < mapDataListCnt; ++mapIdx)
        {
            Model.MapData mapData = Cache.Map.data[mapIdx];

            // setMapIndex still holds the previous map's index, so each chain entry is added one
            // iteration late, once its next index is known. With maps 1, 2, 3 this adds (1, pre 0,
            // next 2) and then (2, pre 1, next 3); map 3 is added after the loop.
            if (0 < setMapIndex)
            {
                int thisIndex = setMapIndex;

                // The previous link is the last entry added, or 0 for the first map; 0 means "no
                // neighbour" throughout.
                int preIndex = (0 < mapIndexData.Count) ? mapIndexData[mapIndexData.Count - 1].thisIndex : 0;
                int nextIndex = mapData.map_index;

                mapIndexData.Add(new MapIndexData(thisIndex, preIndex, nextIndex));
            }
            setMapIndex = mapData.map_index;

            // One copy of each map prefab is created, keyed by map_index, and parented under this
            // object.
            var adventureMapObj = Instantiate((Object)ElhazData.adventureMapObj[mapData.map_index]) as GameObject;
            Function.AttachChild(gameObject, adventureMapObj, false);
            List<Model.MapAreaData> mapAreaDataList = Cache.MapArea.GetMapAreaList(mapData.map_index);
            for (int areaIdx = 1; areaIdx <= mapAreaDataList.Count; ++areaIdx)
            {
                // Areas are matched by position: list item 0 goes to child "Area01", item 1 to
                // "Area02". A missing child is skipped.
                var areaObject = Function.FindChild(adventureMapObj, "Area0" + areaIdx);
                if (null != areaObject)
                {
                    ObjectArea objectArea = areaObject.GetComponent<ObjectArea>();
                    int mapAreaIndex = mapAreaDataList[areaIdx - 1].map_area_index;
                    // Assigning MapAreaIndex enables the area button and hides its level-limit
                    // label. Areas the user has no active record for stay in the disabled state
                    // ObjectArea.Awake sets.
                    if (userMapArea.Contains(mapAreaIndex))
                    {
                        objectArea.MapAreaIndex = mapAreaIndex;

                        if (areaDetailList.ContainsKey(mapAreaIndex))
                        {
                            //AreaClear Mode 난이도별 Setting
                            int modeAreaCount = Cache.MapAreaDetail.GetDataListForMode(mapAreaIndex, 0).Count;
                            
                            // Counts the area's records that have a completion time, then compares
                            // them with running totals of the details in modes 0, 0+1 and 0+1+2.
                            int clearCount = areaDetailList[mapAreaIndex].FindAll(delegate (Packet2.CompleteData d) { return !d.complete_time.Equals(string.Empty); }).Count;

                            // Example with 4 details per mode: 6 clears passes 4 but not 8, so
                            // Easy; 8 gives Normal; 12 gives Hard. Fewer than 4 sets no clear
                            // flag.
                            if (modeAreaCount <= clearCount)
                            {
                                modeAreaCount += Cache.MapAreaDetail.GetDataListForMode(mapAreaIndex, 1).Count;
                                if (modeAreaCount <= clearCount)
                                {
                                    modeAreaCount += Cache.MapAreaDetail.GetDataListForMode(mapAreaIndex, 2).Count;
                                    if (modeAreaCount <= clearCount)
                                    {
                                        objectArea.SetAreaHardClear = true;
                                    }
                                    else
                                    {
                                        objectArea.SetAreaNormalClear = true;
                                    }
                                }
                                else
                                {
                                    objectArea.SetAreaEasyClear = true;
                                }
                            }
                        }
                    }
                }
            }

            // Every map starts hidden; AdventureMapDisplayProcess activates the one requested.
            adventureMapObj.SetActive(false);
            adventureMapPrefab.Add(mapData.map_index, adventureMapObj);
        }

        // setMapIndex is still 0 only when the cache has no maps, in which case the screen closes
        // before any display work.
        if (0 >= setMapIndex)
        {
            Exit();
            yield break;
        }

        // 마지막 맵 정보 추가
        int lastPreIndex = (0 < mapIndexData.Count) ? mapIndexData[mapIndexData.Count - 1].thisIndex : 0;
        // The last map is added with next 0, which hides the Next button on it.
        mapIndexData.Add(new MapIndexData(setMapIndex, lastPreIndex, 0));

        // A nonzero preset value is treated as a map area index, not a map index.
        if (currentMapIndex.Equals(0))
        {
            mapAreaData = Cache.MapArea.GetMapAreaData(ElhazData.userDataRenewal.data.latest_map_area_index);
        }
        else
        {
            mapAreaData = Cache.MapArea.GetMapAreaData(currentMapIndex);
            // Reset so the early-return check in AdventureMapDisplayProcess compares against 0 and
            // does not skip showing the map.
            currentMapIndex = 0;
        }

        // Falls back to map 1 when the area lookup returns null.
        int mapIndex = (null != mapAreaData) ? mapAreaData.map_index : 1;
        AdventureMapDisplay(mapIndex);
        GetCardDeck();
        
        PopupSceneManger.Instance.ViewPopupScene();

        // 시나리오 동작체크
        int scenarioIndex = ElhazData.userDataRenewal.data.current_scenario_index;
        // Resolves to 0 when there is no current scenario or the cache has no entry for it.
        int eventConditionIndex = ( 0 < scenarioIndex && Cache.Scenario.GetData(scenarioIndex) != null ) ? Cache.Scenario.GetData(scenarioIndex).event_condition_index : 0;

        // Only condition 4 starts the scenario here. Start waits for it to finish before the
        // resumed-area and level-open checks run.
        if (eventConditionIndex == 4)
        {
            yield return StartCoroutine(CityManager.Instance.scenarioManager.StartScenario(ElhazData.userDataRenewal.data.current_scenario_index, ScenarioEventConditionEnum.ADVENTURE_MAP_ENTER));
        }

        // 진행하던 스테이지가 있는지 체크
        if (ElhazData.currentMapAreaIndex > 0)
        {
            // Reopens the area popup for an area left in progress; AreaInfoDisplayProcess clears
            // this value if the area cannot be entered.
            AreaInfoDisplay(ElhazData.currentMapAreaIndex);
        }

        // 신규 열린 맵/모드 체크
        int levelOpenMapIndex = PlayerPrefs.GetInt("NewLevelOpenMap", 0);
        int levelOpenMapMode = PlayerPrefs.GetInt("NewLevelOpenMode", 0);
        // Both stored values must be positive. The keys are deleted after the popup is created, so
        // it appears once per stored pair.
        if (levelOpenMapIndex > 0 && levelOpenMapMode > 0)
        {
            GameObject popupAdventureLevelOpen = (GameObject)Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupAdventureLevelOpen"));
            Function.AttachChild(CityManager.Instance.uiPopup, popupAdventureLevelOpen);
            popupAdventureLevelOpen.GetComponent<PopupAdventureLevelOpen>().SetPopup(levelOpenMapIndex, levelOpenMapMode);

            PlayerPrefs.DeleteKey("NewLevelOpenMap");
            PlayerPrefs.DeleteKey("NewLevelOpenMode");
        }
    }

    /// <summary>
    /// Sets the user info.
    /// </summary>
    /// <param name="obj">User data.</param>
    private void SetUserInfo(System.Object obj)
    {
        // Notifications carrying any other payload type are ignored.
        if (obj is Packet2.UserData)
        {
            Packet2.UserData userData = obj as Packet2.UserData;
            userGold.text = Function.MonetaryUnit(userData.gold);
            userCash.text = Function.MonetaryUnit(userData.cash);

            // TP drives the progress bar using the current value, the maximum and tp_per.
            Function.ProgressBar(progressBarTP.gameObject, userData.tp, userData.max_tp, userData.tp_per);
        }
    }
    
    /// <summary>
    /// Asks whether to use an energy item.
    /// </summary>
    public void CheckUseItem()
    {
        var popup = Resources.Load<GameObject>("Prefab/UI/Popup/UIPopupConfirmWindow");
        GameObject popupConfirmWindow = Instantiate(popup) as GameObject;
        Function.AttachChild(CityManager.Instance.uiPopup, popupConfirmWindow);
        PopupConfirmWindow popupConfirmWindowCpnt = popupConfirmWindow.GetComponent<PopupConfirmWindow>();

        // A missing inventory entry counts as 0. The count is clamped to 0..999 before display.
        Packet2.ItemData data = ElhazData.inventory.GetItemData(1044);
        int quantity = (data != null) ? data.quantity : 0;
        quantity = Mathf.Clamp(quantity, 0, 999);

        popupConfirmWindowCpnt.Init("OK");
        // Runs ButtonYesFuncUseItem when the user confirms.
        popupConfirmWindowCpnt.ButtonYesFunc = ButtonYesFuncUseItem;
        popupConfirmWindowCpnt.explanation = LocalizeManager.Instance.GetSystemString("NOT_ENOUGH_TP_USE_ITEM_CHECK_TOP");
        popupConfirmWindowCpnt.text = LocalizeManager.Instance.GetSystemString("NOT_ENOUGH_TP_USE_ITEM_CHECK_BOTTOM");

        popupConfirmWindowCpnt.SetIcon(ElhazData.itemIcon[1044] as Texture);
        popupConfirmWindowCpnt.SetCount(quantity);
        // With none of the item owned, the Yes button is disabled, so the request cannot be sent.
        if (quantity.Equals(0))
        {
            if (null != popupConfirmWindowCpnt.yesButton)
            {
                popupConfirmWindowCpnt.yesButton.isEnabled = false;
            }
        }

        popupConfirmWindowCpnt.SetItemType(2);
        // The title is set only when the item exists in the cache.
        Model.ItemData itemData = Cache.Item.GetData(1044);
        if (itemData != null)
        {
            popupConfirmWindowCpnt.SetTitle(itemData.name);
        }
    }

    /// <summary>
    /// Requests the use of an energy item.
    /// </summary>
    private IEnumerator ButtonYesFuncUseItem()
    {
        CityManager.Instance.EventReceive(false);

        // Posts a use of one unit of item 1044 and waits; the server reply goes to ItemUseSuccess
        // or Failure.
        yield return StartCoroutine(ClientManager.Instance.http.Request("/ItemUse")
            .AddParam("item_index", "1044")
            .AddParam("quantity", "1")
            .DoPost(ItemUseSuccess, Failure)
        );
        
        PopupSceneManger.Instance.EventReceiveOnly2DActive();
    }

    /// <summary>
    /// Itemuses the success.
    /// </summary>
    /// <returns>The success.</returns>
    /// <param name="text">Text.</param>
    private IEnumerator ItemUseSuccess(string text)
    {
        // The user data refresh is started but not awaited, so the inventory update below runs at
        // once.
        StartCoroutine(DataRequest.Instance.RequestUserData());

        var rewardResult = Function.JsonDeserialize<Packet2.RewardResult>(text);

        // Each item in the reward result is written into the local inventory.
        int itemCount = rewardResult.item.Count;
        for (int itemIdx = 0; itemIdx < itemCount; ++itemIdx)
        {
            ElhazData.inventory.SetInventoryData(rewardResult.item[itemIdx]);
        }

        PopupSceneManger.Instance.EventReceiveOnly2DActive();
        yield break;
    }

    /// <summary>
    /// Failure the specified text and result.
    /// </summary>
    /// <param name="text">Text.</param>
    /// <param name="result">Result.</param>
    private IEnumerator Failure(string text, Packet2.Result result)
    {
        // Shows the server's reason string, localized, as a system error popup.
        ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));

        PopupSceneManger.Instance.EventReceiveOnly2DActive();

        yield break;
    }

    /// <summary>
    /// Adventures the map display.
    /// </summary>
    public void AdventureMapDisplay(int mapIndex)
    {
        // StartCoroutine runs the process up to its first yield before returning, so the early
        // check there still sees the old currentMapIndex. Setting the field first would make every
        // call exit immediately.
        StartCoroutine(AdventureMapDisplayProcess(mapIndex));
        currentMapIndex = mapIndex;
    }

    /// <summary>
    /// Adventures the map display process.
    /// </summary>
    /// <returns>The map display process.</returns>
    /// <param name="mapIndex">Map index.</param>
    public IEnumerator AdventureMapDisplayProcess(int mapIndex)
    {
        // Requesting the map already shown does nothing.
        if (currentMapIndex == mapIndex)
        {
            yield break;
        }

        adventureMapName.textType = Localizer.TEXTTYPE.ADVENTURE;
        adventureMapName.Key = "MAP" + mapIndex;

        var adventureMapObj = adventureMapPrefab[mapIndex] as GameObject;
        adventureMapObj.SetActive(true);

        // The cursor stays hidden unless this map contains the area held in mapAreaData.
        cursor.gameObject.SetActive(false);

        if (null != mapAreaData && mapIndex.Equals(mapAreaData.map_index))
        {
            ObjectArea[] objectArea = adventureMapObj.GetComponentsInChildren<ObjectArea>();

            for (int cnt = 0; cnt < objectArea.Length; ++cnt)
            {
                if (objectArea[cnt].MapAreaIndex.Equals(mapAreaData.map_area_index))
                {
                    cursor.gameObject.SetActive(true);
                    // The cursor is placed on the area's "ButtonArea" child, then moved 20 units
                    // toward negative z in local space.
                    cursor.position = objectArea[cnt].transform.FindChild("ButtonArea").position;
                    cursor.localPosition += Vector3.back * 20;
                }
            }
        }

        // A 0 in next or pre hides the matching arrow button.
        MapIndexData mapIndexData = GetMapIndexData(mapIndex);
        buttonAdventureMapNext.SetActive(!(0 == mapIndexData.next));
        buttonAdventureMapPre.SetActive(!(0 == mapIndexData.pre));

        // Waits one frame, so the new map is active before the previous one is hidden.
        yield return null;

        if (null != adventureMap)
        {
            adventureMap.SetActive(false);
        }

        // Remembered so the next switch can hide this map.
        adventureMap = adventureMapObj;
    }

    /// <summary>
    /// Areas the info display.
    /// </summary>
    public void AreaInfoDisplay(int mapAreaIndex)
    {
        StartCoroutine(AreaInfoDisplayProcess(mapAreaIndex));
    }

    /// <summary>
    /// Areas the info display process.
    /// </summary>
    /// <returns>The info display process.</returns>
    private IEnumerator AreaInfoDisplayProcess(int mapAreaIndex)
    {
        // Defers the popup by one frame.
        yield return null;

        int parentMapAreaIndex = Cache.MapArea.GetMapAreaData(mapAreaIndex).map_area_index;
        if (parentMapAreaIndex == 0)
        {
            parentMapAreaIndex = mapAreaIndex;
        }

        List<Packet2.CompleteData> mapAreaDetailList;
        // TryGetValue leaves the list null for areas with no active records, which sends control
        // to the error branch.
        areaDetailList.TryGetValue(mapAreaIndex, out mapAreaDetailList);
        if (null != mapAreaDetailList)
        {
            GameObject popupAreaInfo = Instantiate(uiPopupAreaInfo) as GameObject;
            Function.AttachChild(CityManager.Instance.uiPopup, popupAreaInfo);
            PopupAreaInfo popupAreaInfoCpnt = popupAreaInfo.GetComponent<PopupAreaInfo>();
            // The popup gets this manager and the area's records to build its rank list.
            popupAreaInfoCpnt.manager = this;
            popupAreaInfoCpnt.mapAreaDetailList = mapAreaDetailList;
        }
        else
        {
            ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("DONT_ENTER_AREA"));
            // Clears the pending area index that Start checks, so the same failing area is not
            // reopened on the next entry.
            ElhazData.currentMapAreaIndex = 0;
        }
        yield return null;
    }
    
    /// <summary>
    /// Gets the index of the map.
    /// </summary>
    /// <returns>The map index.</returns>
    /// <param name="mapIndex">Map index.</param>
    private MapIndexData GetMapIndexData(int mapIndex)
    {
        // Linear search returning the first entry whose thisIndex matches.
        return mapIndexData.Find(
            delegate (MapIndexData data)
            {
                return data.thisIndex == mapIndex;
            }
        );
    }

    /// <summary>
    /// Adventures the map next.
    /// </summary>
    private void AdventureMapNext()
    {
        // Follows the shown map's next link; the Next button is only active when that link is
        // nonzero.
        MapIndexData mapIndexData = GetMapIndexData(currentMapIndex);
        AdventureMapDisplay(mapIndexData.next);
        currentMapIndex = mapIndexData.next;
    }

    /// <summary>
    /// Adventures the map previous.
    /// </summary>
    private void AdventureMapPre()
    {
        // Follows the shown map's previous link; the Previous button is only active when that link
        // is nonzero.
        MapIndexData mapIndexData = GetMapIndexData(currentMapIndex);
        AdventureMapDisplay(mapIndexData.pre);
        currentMapIndex = mapIndexData.pre;
    }

    /// <summary>
    /// Gets the card deck information.
    /// </summary>
    public void GetCardDeck()
    {
        // Each team1 entry fills the slot stored in Start under its position.
        foreach (Packet2.TeamData teamData in ElhazData.userDataRenewal.team1)
        {
            GameObject listCardObj = deckListItemObject[teamData.position] as GameObject;
            ListItemCardSlot listCardSlotCpnt = listCardObj.GetComponent<ListItemCardSlot>();
            listCardSlotCpnt.DataInsert(buildingIndex, teamData.user_item_index);
        }

        // Re-lays out the grid after the slots change.
        listCardDeck.Reposition();
    }

    /// <summary>
    /// Goes to building deck scene.
    /// </summary>
    private IEnumerator GoToBuildingDeckScene()
    {
        // Creates the deck scene popup and hands it to PopupSceneManger to show.
        var popup = Resources.Load<GameObject>("Prefab/UI/PopupScene/PopupBuildingDeckScene");
        GameObject popupObject = Instantiate(popup) as GameObject;
        PopupSceneManger.Instance.InitPopupScene(popupObject);
        yield break;
    }

    /// <summary>
    /// Exit this instance.
    /// </summary>
    private void Exit()
    {
        // Clears the download list, as Start does on entry, and resets the entered building before
        // closing the scene.
        Download.Instance.DataListClear();
        ElhazData.enterBuildingEnum = BuildingEnum.NONE;

        PopupSceneManger.Instance.CloseScene();
    }

    /// <summary>
    /// Option this instance.
    /// </summary>
    private IEnumerator Option()
    {
        CityManager.Instance.Option();
        yield break;
    }

    /// <summary>
    /// Message this instance.
    /// </summary>
    private void Message()
    {
        CityManager.Instance.Message();
    }

    /// <summary>
    /// Golds the charge.
    /// </summary>
    private void GoldCharge()
    {
        CityManager.Instance.Shop(3);
    }

    /// <summary>
    /// Cashs the charge.
    /// </summary>
    private void CashCharge()
    {
        CityManager.Instance.Shop(4);
    }

    /// <summary>
    /// Progresses the bar tooltip.
    /// </summary>
    private void ProgressBarTooltip()
    {
        // Runs only when a tooltip object is assigned.
        if (toolTip)
        {
            CityManager.Instance.ProgressBarTooltip(toolTip);
        }
    }
}
