/*
 * Builds a two-tab dictionary screen. On start it loads the list-item prefabs and fills the card
 * table grouped by race. It then requests the server's card dictionary, marks the listed entries
 * and fills the synergy table. The cardItemList map, keyed by item index, is shared by the card
 * builder and ExistCardCheck, so the card table is built before the server reply is applied. OnTab
 * switches which table is visible, and the checkbox callbacks reach it only after isInit is set.
 * One synergy tooltip reference is tracked, so it is hidden when another opens, when tabs switch,
 * or when the list scrolls while the mouse is held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Packet;
using Model;
using ItemData = Model.ItemData;

public class CardDictionaryManager : MonoBehaviour
{
    /// <summary>
    /// NONE is only the starting value; Start passes CARD instead while no tab has been chosen.
    /// </summary>
    enum DICTIONARYMENUTAB { NONE, CARD, SYNERGY };

    /// <summary>
    /// Defaults to NONE, so the first real OnTab call never returns early on the equality check.
    /// </summary>
    DICTIONARYMENUTAB dictionaryMenuTab;

    /// <summary>
    /// Prefab references are loaded in Start and stay null until then, so the list builders must
    /// not run earlier.
    /// </summary>
    private Object uiListItemCardDictionary;
    private Object uiListItemSynergyDictionary;
    private Object uiListItemCardThumbnail;
    private Object uiCardTooltip;

    public UIDraggablePanel itemListDraggablePanel;

    public UILabel userCoin;
    public UILabel userGold;
    public UILabel userCash;

    public UICheckbox cardDictionaryTab;                    // 카드 도감 탭
    public UICheckbox synergyDictionaryTab;                 // 시너지 도감 탭

    public UITable cardListTable;
    public UITable synergyListTable;

    /// <summary>
    /// Maps item index to its thumbnail. It also stops a thumbnail from being created twice when
    /// upgrade chains overlap.
    /// </summary>
    public Dictionary<int, ListItemCardThumbnail> cardItemList = new Dictionary<int, ListItemCardThumbnail>();

    /// <summary>
    /// Holds the tooltip currently shown, if any. SynergyTooltipOn replaces it; SynergyTooltipOff
    /// hides it but does not clear it.
    /// </summary>
    private ListItemSynergyThumbnail synergyTooltip;

    /// <summary>
    /// Holds the last scroll bar value read while the mouse was held. Its starting value of zero
    /// disables the hide check until a positive value has been stored.
    /// </summary>
    private float scrollOffset;

    /// <summary>
    /// Set at the end of Start; OnTab and both tab callbacks do nothing before this.
    /// </summary>
    bool isInit = false;

    /// <summary>
    /// Marks each thumbnail whose index appears in the server list. Indices without a thumbnail are
    /// skipped, and a duplicate index just sets the flag again.
    /// </summary>
    private void ExistCardCheck(List<CardDictionaryData> list)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            int itemIndex = list[i].item_index;
            if (cardItemList.ContainsKey(itemIndex))
            {
				cardItemList[itemIndex].SetExist(true);
            }
        }
    }

    private IEnumerator Start()
    {
        uiListItemCardDictionary = Resources.Load<GameObject>("Prefab/UI/ListItem/UIListItemCardDictionary");
        uiListItemSynergyDictionary = Resources.Load<GameObject>("Prefab/UI/ListItem/UIListItemSynergyDictionary");
        uiListItemCardThumbnail = Resources.Load<GameObject>("Prefab/UI/ListItem/UIListItemCardThumbnail");
        uiCardTooltip = Resources.Load<GameObject>("Prefab/UI/Popup/UICardToolTip");

        // Waits for the card table, so cardItemList is filled before the reply handler looks
        // entries up.
        yield return StartCoroutine(SetCardDictionaryList());

        // This request is not awaited. The currency labels and the first tab are set without its
        // reply, and the synergy table is built only inside the callback.
        StartCoroutine(ClientManager.Instance.http.Request("/CardDictionary").DoPostVoidFunction((string json) =>
        {
            ExistCardCheck(Function.JsonDeserializeList<Packet.CardDictionaryData>(json));
            SetSynergyDictionaryList();
        }));

        userCoin.text = Function.MonetaryUnit(ElhazData.userDataRenewal.data.coin);
        userGold.text = Function.MonetaryUnit(ElhazData.userDataRenewal.data.gold);
        userCash.text = Function.MonetaryUnit(ElhazData.userDataRenewal.data.cash);
        yield return null;

        isInit = true;

        // While no tab has been chosen, this opens the card tab.
        OnTab(dictionaryMenuTab.Equals(DICTIONARYMENUTAB.NONE) ? DICTIONARYMENUTAB.CARD : dictionaryMenuTab);
        PopupSceneManger.Instance.ViewPopupScene();
    }

    /// <summary>
    /// 카드별 리스트를 셋팅
    /// </summary>
    IEnumerator SetCardDictionaryList()
    {
        UITable table = cardListTable;
        table.gameObject.SetActive(true);

        Function.RemoveChilds(table.gameObject);

        // Keeps only items with item_type_index 1; this filtered list is then split by race.
        List<ItemData> cardList = Cache.Item.data.FindAll(data => data.item_type_index.Equals(1));

        // Adds one category row per race, in Cache.Race order. Each row receives the thumbnail
        // prefab and its localized race title.
        foreach (RaceData currentRaceData in Cache.Race.data)
        {
            int raceIndex = currentRaceData.race_index;
            GameObject listItem = Instantiate(uiListItemCardDictionary) as GameObject;
            Function.AttachChild(table.gameObject, listItem, false);

            ListItemCardDictionary listItemCardDictionary = listItem.GetComponent<ListItemCardDictionary>();
            listItemCardDictionary.uiListItemCardThumbnail = uiListItemCardThumbnail;
            listItemCardDictionary.categoryTitle.text = LocalizeManager.Instance.GetRaceString("RACE" + Cache.Race.GetData(raceIndex).race_index);

            List<ItemData> categoryCardList = cardList.FindAll(data => data.race_index.Equals(raceIndex));
            // Sorts by grade, then by item index, both ascending. For example, (grade 2, index 5),
            // (grade 1, index 9), (grade 1, index 3) become indices 3, 9, 5.
            categoryCardList.Sort((ItemData x, ItemData y) => {
                if (x.grade_index.Equals(y.grade_index)) {
                    if (x.item_index.Equals(y.item_index)) return 0;
                    return (x.item_index < y.item_index) ? -1 : 1;
                }
                return (x.grade_index < y.grade_index) ? -1 : 1;
            });

            for (int index = 0; index < categoryCardList.Count; ++index)
            {
                int itemIndex = categoryCardList[index].item_index;
                // Follows the next_item_index chain from each card, adding one thumbnail per link.
                // It stops at an index of zero or less, or at one that already has a thumbnail.
                // For example, 10 -> 11 -> 0 adds 10 and 11, and a later start at 11 adds nothing.
                // Chain members go under the row of the card that started the chain.
                while (0 < itemIndex)
                {
                    if (!cardItemList.ContainsKey(itemIndex))
                    {
                        GameObject cardThumbanil = Instantiate(uiListItemCardThumbnail) as GameObject;
                        Function.AttachChild(listItemCardDictionary.cardList, cardThumbanil, false);
                        ListItemCardThumbnail listItemCardThumbnailCpnt = cardThumbanil.GetComponent<ListItemCardThumbnail>();
                        
                        cardItemList.Add(itemIndex, listItemCardThumbnailCpnt);
                        listItemCardThumbnailCpnt.SetData(new Packet2.ItemData(itemIndex), this, ListItemCardThumbnail.THUMBNAIL_TYPE.CARD_DICTIONARY, false);
                    }
                    else break;

                    itemIndex = Cache.Item.GetData(itemIndex).next_item_index;
                }
            }
            // Lays out the row's thumbnails once all of them are attached.
            listItemCardDictionary.cardList.GetComponent<UITable>().Reposition();
        }
        // The outer table is repositioned one frame after its rows were added.
        yield return null;
        table.Reposition();
    }

    /// <summary>
    /// 시너지 리스트를 셋팅
    /// </summary>
    private void SetSynergyDictionaryList()
    {
        UITable table = synergyListTable;
        table.gameObject.SetActive(true);
        // Clears old rows, so repeated calls do not stack entries.
        Function.RemoveChilds(table.gameObject);

        List<GroupData> synergyList = Cache.Group.data;

        for (int index = 0; index < synergyList.Count; ++index)
        {
            GroupData synergyData = synergyList[index];

            GameObject listItem = Instantiate(uiListItemSynergyDictionary) as GameObject;
            Function.AttachChild(table.gameObject, listItem, false);
            ListItemSynergyDictionary listItemSynergyDictionary = listItem.GetComponent<ListItemSynergyDictionary>();
            // A row whose prefab lacks this component stays attached but uninitialized.
            if (null != listItemSynergyDictionary) {
                listItemSynergyDictionary.Init(this, synergyData);
            }
        }
        table.Reposition();
        // The table is left hidden; OnTab activates it when the synergy tab is selected.
        table.gameObject.SetActive(false);
    }

    /// <summary>
    /// 대분류 탭의 선택에 따른 중분류 탭 변경
    /// </summary>
    /// <param name="tab">대분류 탭의 선택값</param>
    private void OnTab(DICTIONARYMENUTAB tab)
    {
        // Ignores a repeat selection of the current tab and any call made before Start finishes.
        if (dictionaryMenuTab.Equals(tab) || !isInit)
            return;

        SynergyTooltipOff();

        cardListTable.gameObject.SetActive(false);
        synergyListTable.gameObject.SetActive(false);

        UITable dictionaryTable = null;

        switch (tab)
        {
            case DICTIONARYMENUTAB.CARD:
                // When the box is unchecked, this call only checks it and returns. The actual
                // switch happens in a later OnTab call made with the box checked, and both tables
                // stay hidden until then.
                if (!cardDictionaryTab.isChecked)
                {
                    cardDictionaryTab.isChecked = true;
                    return;
                }
                dictionaryMenuTab = tab;
                dictionaryTable = cardListTable;
                break;
            case DICTIONARYMENUTAB.SYNERGY:
                if (!synergyDictionaryTab.isChecked)
                {
                    synergyDictionaryTab.isChecked = true;
                    return;
                }
                dictionaryMenuTab = tab;
                dictionaryTable = synergyListTable;
                break;
        }

		// Shows the chosen table, lays it out again and resets the scroll panel to its start.
		dictionaryTable.gameObject.SetActive(true);
		dictionaryTable.Reposition();
		itemListDraggablePanel.ResetPosition();
    }

    public void CardDictionaryTab()
    {
        // Only a checked box switches tabs, so the unchecking side of a toggle does nothing.
        if (isInit && cardDictionaryTab.isChecked)
        {
            OnTab(DICTIONARYMENUTAB.CARD);
        }
    }

    public void SynergyDictionaryTab()
    {
        if (isInit && synergyDictionaryTab.isChecked)
        {
            OnTab(DICTIONARYMENUTAB.SYNERGY);
        }
    }

    /// <summary>
    /// 시너지 툴팁 출력
    /// </summary>
    /// <param name="listItemSynergyThumbnail">툴팁을 출력할 시너지 항목</param>
    public void SynergyTooltipOn(ListItemSynergyThumbnail listItemSynergyThumbnail)
    {
        // Hides a different item's tooltip and zeroes its waitTime before taking over. If the same
        // item is passed again, its tooltip is only moved.
        if (synergyTooltip != null && synergyTooltip != listItemSynergyThumbnail)
        {
            synergyTooltip.waitTime = 0f;
            synergyTooltip.tooltip.SetActive(false);
        }
        synergyTooltip = listItemSynergyThumbnail;

        Transform tooltipTransform = listItemSynergyThumbnail.tooltip.transform;

        // Places the tooltip at the mouse's world point, then sets its local z to -80 while
        // keeping its local x and y.
        Vector3 vec = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        tooltipTransform.position = vec;
        vec = tooltipTransform.localPosition;
        vec.z = -80;
        tooltipTransform.localPosition = vec;
    }

    /// <summary>
    /// 스크롤뷰의 움직임에 따른 툴팁 제거
    /// </summary>
    void LateUpdate()
    {
        // Any change in the vertical scroll value since the last held frame hides the tooltip. For
        // example, a stored 0.4 and a current 0.35 hide it, while a stored 0 never does.
        if (Input.GetMouseButton(0)) // 마우스를 클릭하고 있을때
        {
            float dragOffset = itemListDraggablePanel.verticalScrollBar.scrollValue;
            if (0 < scrollOffset && scrollOffset != dragOffset)
            {
                SynergyTooltipOff();
            }
            scrollOffset = dragOffset;
        }
    }

    private void SynergyTooltipOff()
    {
        // The reference is not cleared, so later calls hide the same item again.
        if (null != synergyTooltip)
        {
            synergyTooltip.waitTime = 0f;
            synergyTooltip.tooltip.SetActive(false);
        }
    }

	#region CityButton

	private IEnumerator Option()
	{
		// Forwards to CityManager; the coroutine ends at once.
		CityManager.Instance.Option();
		yield break;
	}
	
	private void Message()
	{
		CityManager.Instance.Message();
	}

	private void GoldCharge()
	{
		// Opens CityManager's shop with argument 3; CashCharge passes 4.
		CityManager.Instance.Shop(3);
	}

	private void CashCharge()
	{
		CityManager.Instance.Shop(4);
	}

	#endregion

    /// <summary>
    /// 상세 카드
    /// </summary>
    public void ShowCardInfoToolTip(int itemIndex)
    {
        // Creates a new tooltip under CityManager's popup root on each call; earlier tooltips are
        // not removed here.
        GameObject item = Instantiate(uiCardTooltip) as GameObject;
        Function.AttachChild(CityManager.Instance.uiPopup, item);
        item.GetComponent<CardToolTip>().SetToolTip(new Packet2.ItemData(itemIndex));
    }

    void Exit()
    {
        // Closes the popup scene that Start showed through ViewPopupScene.
        PopupSceneManger.Instance.CloseScene();
    }

    private void ProgressBarTooltip()
    {
        // Forwards only when a toolTip object has been assigned.
        if (toolTip)
        {
            CityManager.Instance.ProgressBarTooltip(toolTip);
        }
    }

    public GameObject toolTip;
}
