/*
 * Shows the player's cards or equipment as a scrollable list, chosen by sortType, built from
 * ElhazData.inventory into ListItemData entries and drawn with pooled rows under a UIGrid. Callers
 * first run CardInit or EquipmentInit, which set the mode and the tab index and mark the list
 * ready. CardListRefresh or EquipmentListRefresh then rebuilds the data, SelectSort orders it by
 * the popup choice, and SetObjList binds rows and keys them in objList before the tab filter hides
 * some of them. Base, offer, equip and sale selections use the same keys and are mirrored onto the
 * row components. Flipping swaps to a second panel and row pool and rebuilds the list.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Most methods find a row through objList, so they only affect items bound by the most recent
/// SetObjList call. Items that were filtered out before binding are silently skipped. The grid,
/// scroll and row pools are the shared state that the flip and the rebuild paths keep in step.
/// </summary>
public class ItemListManager : MonoBehaviour
{
    /// <summary>
    /// Only Init sets this flag. SelectCardSort, SelectEquipmentSort, SetCardJobSort and
    /// SetItemTypeSort all return at once while it is false, so popup and tab changes do nothing
    /// before CardInit or EquipmentInit has run.
    /// </summary>
    private bool isInit;

    /// <summary>
    /// The mode name, followed by "_" and the user item index, forms every objList and saleList
    /// key. For example, card 42 has the key "Card_42" and equipment 42 has the key "Equipment_42".
    /// </summary>
    public enum SORTTYPE
    {
        Card = 0/**< 카드 */,
        Equipment /**< 장비 */
    }
    /// <summary>
    /// Chooses between the card path and the equipment path in nearly every method below. It is set
    /// only by CardInit and EquipmentInit, and every key lookup uses its current value.
    /// </summary>
    public SORTTYPE sortType;

    /// <summary>
    /// Parameterless callback used for the sale and promotion notices. FlipEventFunc receives the
    /// flip state after OnFlip has toggled it.
    /// </summary>
    public delegate void EventFunc();
    public delegate void FlipEventFunc(bool isFlip);

    /// <summary>
    /// SelectSort fills this label from currMaxCount. SaleSuccess parses its text as an integer and
    /// subtracts from it, so the text must stay a plain number.
    /// </summary>
    public UILabel currentCount;
    public UILabel maxCount;

    /// <summary>
    /// Awake replaces each item with its localized text. After that, the current selection string
    /// is the lookup key into localPopupList.
    /// </summary>
    public UIPopupList popupList;
    /// <summary>
    /// Indexed by currentSortIndex, and SetObjList reads sortTab[currentSortIndex], so that index
    /// has to stay below the array length. SetSort takes the first checked tab as the filter index.
    /// </summary>
    public UICheckbox[] sortTab = new UICheckbox[5];
    /// <summary>
    /// Tab filter index. In both SetCardJobSort and SetItemTypeSort, the value 4 shows every row.
    /// OnRenewalEvent resets the index to 4 before it rebuilds.
    /// </summary>
    private int currentSortIndex;

    /// <summary>
    /// draggablePanel is the normal view and fullSizDraggablePanel is the view used while flipped.
    /// currDraggablePanel returns the normal panel whenever it exists and is active, and falls back
    /// to the full-size one otherwise.
    /// </summary>
    public UIDraggablePanel draggablePanel, fullSizDraggablePanel;
    public UIDraggablePanel currDraggablePanel { get { return (draggablePanel != null && draggablePanel.gameObject.activeSelf) ? draggablePanel : fullSizDraggablePanel; } }
    /// <summary>
    /// Scrollbar of the panel that is currently in use, horizontal first and vertical as the
    /// fallback. OnFlip replaces it, InitFlip writes its value, and the tooltip close checker
    /// watches it.
    /// </summary>
    public UIScrollBar scroll { get; set; }
    /// <summary>
    /// Rows are instantiated as children of this grid, and Reposition lays out the active ones.
    /// OnFlip switches it to the grid of the panel that becomes active.
    /// </summary>
    private UIGrid grid;

    /// <summary>
    /// 유저가 가지고 있는 장비 리스트
    /// </summary>
    private List<ListItemData> equipmentDataList = new List<ListItemData>();

    /// <summary>
    /// 유저가 가지고 있는 카드 리스트
    /// </summary>
    private List<ListItemData> cardDataList = new List<ListItemData>();

	/// <summary>
	/// Maps a key to its bound row. SetObjList clears it and refills it, and SaleSuccess removes
	/// the keys of sold items.
	/// </summary>
	private Dictionary<string, GameObject> objList = new Dictionary<string, GameObject>();

    /// <summary>
    /// Card rows marked for sale, under the same keys as objList. SetCardJobSort empties it each
    /// time the job filter runs.
    /// </summary>
    private Dictionary<string, ListItemCard> saleList = new Dictionary<string, ListItemCard>();

    private string tootipEquip = string.Empty;

    /// <summary>
    /// Counts entries that are still usable. For equipment, an entry that is locked (is_lock above
    /// 0) is also left out. For example, three usable weapons, one of them with is_lock 1, give 2.
    /// </summary>
    public int currMaxCount
    {
        get
        {
            int count = 0;
            if (sortType.Equals(SORTTYPE.Card))
            {
                count = cardDataList.FindAll(d => d.isAble).Count;
            }
            else
            {
                count = equipmentDataList.FindAll(d => d.isAble && !(0 < d.data.is_lock)).Count;
            }
            return count;
        }
    }

    public int saleListCount { get { return saleList.Count; } }
    /// <summary>
    /// Row names follow "ListItemCard_&lt;index&gt;" only for card rows bound by SetObjList, so
    /// only active card rows are counted. A row counts when it is being dragged or is already in
    /// saleList. SetSaleCard caps the sale list at this number or 10, whichever is smaller.
    /// </summary>
    public int maxSaleCount
    {
        get
        {
            int count = 0;
            foreach (string key in objList.Keys)
            {
                GameObject obj = objList[key];
                if (obj.activeSelf
                    && obj.name.Contains("ListItemCard_"))
                {
                    ListItemCard item = obj.GetComponent<ListItemCard>();
                    if (null != item)
                    {
                        if (item.isDrag || saleList.ContainsKey(key))
                        {
                            count++;
                        }
                    }
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Sums a fixed amount per grade over the sale list, and grades outside 1 to 6 add nothing. For
    /// example, two grade-1 cards and one grade-5 card give 20 + 20 + 1500 = 1540.
    /// </summary>
    public int currSalePrice
    {
        get
        {
            int price = 0;
            foreach (ListItemCard data in saleList.Values)
            {
                switch (data.itemData.baseData.grade_index)
                {
                    case 1: price += 20; break;
                    case 2: price += 100; break;
                    case 3: price += 300; break;
                    case 4: price += 700; break;
                    case 5: price += 1500; break;
                    case 6: price += 3200; break;
                }
            }

            return price;
        }
    }

    /// <summary>
    /// Builds a new list on each call. That lets SaleSuccess append an extra index without touching
    /// saleList.
    /// </summary>
    public List<long> saleUserItemIndexList
    {
        get
        {
            List<long> userItemIndex = new List<long>();
            foreach (ListItemCard data in saleList.Values)
            {
                userItemIndex.Add(data.itemData.variableData.user_item_index);
            }
            return userItemIndex;
        }
    }

    /// <summary>
    /// Set by SetBase and cleared by RemoveBase. While it is set, its own row is hidden and
    /// RemakeCardList and EquipmentListRefresh filter the candidates against it.
    /// </summary>
    private Packet2.ItemData baseData;
    /// <summary>
    /// RemoveOffer sets this back to null once it empties, so every reader checks for null before
    /// using it.
    /// </summary>
    private Dictionary<long, Packet2.ItemData> offerDataList;
    /// <summary>
    /// Items recorded through SetEquip. SetItemTypeSort leaves their rows untouched. Like
    /// offerDataList, it becomes null when emptied.
    /// </summary>
    private Dictionary<long, Packet2.ItemData> setEqupDataList;
    /// <summary>
    /// Set only in CardListRefresh. It selects the deck rules or the default rules in
    /// RemakeCardList, RefreshCardData and CardEvent, and its integer value is compared with
    /// team_index.
    /// </summary>
    private CardSelectTypeEnum selectTypeEnum { get; set; }
    /// <summary>
    /// RemakeCardList uses it to pick the upgrade, awake or promotion material rules. In
    /// SetObjList, the deck and training drop types skip offer marking.
    /// </summary>
    public CardDropTypeEnum dropTypeEnum { get; set; }

    /// <summary>
    /// Set on every EquipmentListRefresh call. When it is non-null, entries whose job does not
    /// match it become invisible, and EquipCompareCheck compares rows against it.
    /// </summary>
    private CardData equipCardData;

    public bool IsFlip { get { return isFlip; } }
    /// <summary>
    /// Selects the active panel and the row pool. It is toggled in OnFlip before the list is
    /// rebuilt.
    /// </summary>
    private bool isFlip;
    public FlipEventFunc FlipEvent;

    /// <summary>
    /// Set by EquipmentInit. A pool built while it is true uses the thumbnail prefab; otherwise it
    /// uses the full equipment prefab.
    /// </summary>
    private bool isEquipThumbnail;
    private bool isEquipPossible;

    /// <summary>
    /// Only the initializer sets it to false. RemakeCardList and RefreshCardData set it to true for
    /// the deck select types, and CardEvent then keeps using the deck visibility rule.
    /// </summary>
    private bool isDeck = false;

    /// <summary>
    /// Stored by the Init overloads. EquipSaleEventFunc and EquipPromitionEventFunc wrap these
    /// callbacks, so rows always receive a delegate even when none was given.
    /// </summary>
    private EventFunc SaleEventFunc;
    private EventFunc PromitionEventFunc;

    /// <summary>
    /// Created on the first thumbnail click, reused afterwards, and destroyed in OnDisable.
    /// </summary>
    private GameObject equipThumbnailTooltip;

    /// <summary>
    /// OnFlip moves the bar to flipOffset on y when entering the flipped view and back to 0 when
    /// leaving it.
    /// </summary>
    public UnityEngine.Transform sortBar;
    public float flipOffset;

    /// <summary>
    /// Grow-only pools of rows. listItemObj serves the normal card view and equipment, and
    /// multiListItemObj serves flipped cards. Each row index matches the position in the sorted
    /// data list.
    /// </summary>
    private GameObject[] listItemObj;
    private GameObject[] multiListItemObj;

    public long saleEquipmentUserItemIndex;

    /// <summary>
    /// Row prefabs: one for cards, one for equipment thumbnails and one for full equipment rows.
    /// </summary>
    public GameObject uiListItemCard;
    public GameObject uiListItemEquip;
    public GameObject uiListItemEquipment;

    /// <summary>
    /// Maps the localized popup text to its 1-based position, so the third item maps to 3. That
    /// number is what PlayerPrefs stores and what the sort switches test.
    /// </summary>
    private Dictionary<string, int> localPopupList = new Dictionary<string, int>();

    public CardData baseEquipCard
    {
        get { return equipCardData; }
    }
	
    /// <summary>
    /// Cleared while GetCardData waits on the server, so a second tap during that wait starts no
    /// new request.
    /// </summary>
    private bool eventTrigger = true;

    /// <summary>
    /// Runs before any Init call. It rewrites the popup items, picks the first one as the default
    /// selection, and takes grid and scroll from the normal panel.
    /// </summary>
    private void Awake()
    {
        // 팝업 리스트로 사용하고 있는 UIPopupList 안에 현재 선택한 값이 나오기 때문에 다국어 코드를 그대로 팝업 리스트에 저장함
        for (int ix = 0; popupList.items.Count > ix; ix++)
        {
            string uiKey = popupList.items[ix];
            string localizeKey = LocalizeManager.Instance.GetUIString(uiKey);
            popupList.items[ix] = localizeKey;
            // Dictionary.Add throws if two popup keys localize to the same text, which stops Awake
            // partway through.
            localPopupList.Add(localizeKey, ix + 1);
        }
		
        if (0 < popupList.items.Count)
        {
            popupList.selection = popupList.items[0];
        }

        popupList.font = LocalizeManager.Instance.Font;

        // The full-size panel is not touched here. Its grid and scrollbar are taken only when
        // OnFlip switches to it.
        if (null != draggablePanel)
        {
            draggablePanel.gameObject.SetActive(true);
            grid = draggablePanel.GetComponentInChildren<UIGrid>();

            scroll = (null != draggablePanel.horizontalScrollBar) ? draggablePanel.horizontalScrollBar : draggablePanel.verticalScrollBar;
            if (null != scroll)
            {
                scroll.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Restores the saved 1-based sort choice, defaulting to 1. First() throws if no popup item has
    /// that number, for example a saved 8 with only five items.
    /// </summary>
    public void CardInit(int sortIndex)
    {
        int selectedIndex = PlayerPrefs.GetInt("CardSortSelected", 1);
        popupList.selection = localPopupList.Where(d => d.Value.Equals(selectedIndex)).Select(d => d.Key).First();

        sortType = SORTTYPE.Card;
        Init(sortIndex);
    }

    /// <summary>
    /// The callback is stored after CardInit, so nothing inside CardInit can see it yet.
    /// </summary>
    public void CardInit(int sortIndex, EventFunc SaleEventFunc)
    {
        CardInit(sortIndex);

        this.SaleEventFunc = SaleEventFunc;
    }

    /// <summary>
    /// Uses its own PlayerPrefs key, so card and equipment lists keep separate sort choices. A pool
    /// that is already large enough keeps its rows, so a new isThumbnail value only takes effect
    /// when the pool is rebuilt.
    /// </summary>
    public void EquipmentInit(int sortIndex, bool isThumbnail)
    {
        int selectedIndex = PlayerPrefs.GetInt("EquipSortSelected", 1);
        popupList.selection = localPopupList.Where(d => d.Value.Equals(selectedIndex)).Select(d => d.Key).First();

        sortType = SORTTYPE.Equipment;
        isEquipThumbnail = isThumbnail;
        Init(sortIndex);
    }

    public void EquipmentInit(int sortIndex, bool isThumbnail, bool isEquipPossible,
                              EventFunc SaleEventFunc, EventFunc PromitionEventFunc)
    {
        EquipmentInit(sortIndex, isThumbnail);

        this.isEquipPossible = isEquipPossible;
        this.SaleEventFunc = SaleEventFunc;
        this.PromitionEventFunc = PromitionEventFunc;
    }

    /// <summary>
    /// Records the tab index used by the next bind and allows sorting and filtering from then on.
    /// </summary>
    private void Init(int sortIndex)
    {
        currentSortIndex = sortIndex;
        isInit = true;
    }

    /// <summary>
    /// Hides the base item's row and relays out the list. If the row is not bound yet, only
    /// baseData is stored, and the next refresh applies the base filters.
    /// </summary>
    public void SetBase(Packet2.ItemData baseData)
    {
        this.baseData = baseData;

        string key = (sortType.ToString() + "_" + baseData.user_item_index);
		
        if (objList.ContainsKey(key))
        {
            objList[key].SetActive(false);

            if (null != grid)
            {
                grid.Reposition();
            }

            if (null != currDraggablePanel)
            {
                currDraggablePanel.ResetPosition();
            }
        }
    }

    /// <summary>
    /// Shows the base row again and clears baseData, even when no row was found for it.
    /// </summary>
    public void RemoveBase()
    {
        if (baseData != null)
        {
            string key = (sortType.ToString() + "_" + baseData.user_item_index);

            if (objList.ContainsKey(key))
            {
                objList[key].SetActive(true);

                if (null != grid)
                {
                    grid.Reposition();
                }

                if (null != currDraggablePanel)
                {
                    currDraggablePanel.ResetPosition();
                }
            }

            baseData = null;
        }
    }

    /// <summary>
    /// Applies SetOffer to each item in order, so a repeated index keeps the last value.
    /// </summary>
    public void SetOfferList(List<Packet2.ItemData> offerDataList)
    {
        foreach (Packet2.ItemData offerData in offerDataList)
        {
            SetOffer(offerData);
        }
    }

    /// <summary>
    /// Removes an existing entry before adding, so the same index can be offered twice without
    /// Dictionary.Add throwing. A card row is marked as offered. An equipment row is marked only
    /// when it is a thumbnail and not locked; otherwise it is hidden and the grid is relaid out.
    /// </summary>
    public void SetOffer(Packet2.ItemData offerData)
    {
        if (offerDataList == null)
        {
            offerDataList = new Dictionary<long, Packet2.ItemData>();
        }

        Packet2.ItemData preData = offerDataList.ContainsKey(offerData.user_item_index) ? offerDataList[offerData.user_item_index] : null;

        if (preData != null)
        {
            offerDataList.Remove(offerData.user_item_index);
        }

        offerDataList.Add(offerData.user_item_index, offerData);

        string key = (sortType.ToString() + "_" + offerData.user_item_index);
		
        if (objList.ContainsKey(key))
        {
            switch (sortType)
            {
                case SORTTYPE.Card:
                    ListItemCard item = objList[key].GetComponent<ListItemCard>();

                    if (null != item)
                    {
                        item.SetOffer(true);
                    }
                    break;

                case SORTTYPE.Equipment:
                    ListItemEquipmentThumbnail ntem = objList[key].GetComponent<ListItemEquipmentThumbnail>();

                    if (null != ntem && offerData.is_lock <= 0)
                    {
                        ntem.SetOffer(true);
                    }
                    else
                    {
                        // 장착된 장비라면
                        objList[key].SetActive(false);
                        grid.Reposition();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Reverses SetOffer. The dictionary drops back to null once empty. A card row is unmarked. An
    /// equipment row stays hidden while locked, is unmarked if it is a thumbnail, and otherwise is
    /// shown again only if it fits the current tab.
    /// </summary>
    public void RemoveOffer(long userItemIndex)
    {
        if (offerDataList == null)
            return;

        Packet2.ItemData offerData = offerDataList.ContainsKey(userItemIndex) ? offerDataList[userItemIndex] : null;

        if (offerData != null)
        {
            offerDataList.Remove(userItemIndex);

            if (offerDataList.Count.Equals(0))
            {
                offerDataList = null;
            }

            string key = (sortType.ToString() + "_" + offerData.user_item_index);
			
            if (objList.ContainsKey(key))
            {
                switch (sortType)
                {
                    case SORTTYPE.Card:
                        ListItemCard item = objList[key].GetComponent<ListItemCard>();

                        if (null != item)
                        {
                            item.SetOffer(false);
                        }
                        break;

                    case SORTTYPE.Equipment:
                        if (0 < offerData.is_lock)
                        {
                            objList[key].SetActive(false);
                            grid.Reposition();
                        }
                        else
                        {
                            ListItemEquipmentThumbnail ntem = objList[key].GetComponent<ListItemEquipmentThumbnail>();

                            if (null != ntem)
                            {
                                ntem.SetOffer(false);
                            }
                            else
                            {
                                ListItemData removeData = equipmentDataList.Find(d => d.data.user_item_index.Equals(userItemIndex));

                                // For example, with tab 1 an armor entry (itemType 1) comes back,
                                // a weapon entry (itemType 0) stays hidden, and tab 4 brings back
                                // any entry.
                                if (currentSortIndex.Equals(removeData.itemType) || currentSortIndex.Equals(4))
                                {
                                    objList[key].SetActive(true);
                                    grid.Reposition();
                                }
                            }
                        }
                        break;
                }
            }

            // Restores usability on the matching card entry. In equipment mode, cardDataList finds
            // nothing here.
            ListItemData data = cardDataList.Find(d => d.data.user_item_index.Equals(userItemIndex));

            if (data != null)
            {
                data.isAble = true;
            }
        }
    }

    /// <summary>
    /// Puts a card into the deck chosen by selectTypeEnum. The card's team_index is set to that
    /// enum's integer value, the card goes through SetOffer, and the inventory card copy gets the
    /// same team and position. When no list entry matches, the new entry is used only to carry the
    /// data and is not added to cardDataList.
    /// </summary>
    public void SetCardDeck(CardData offerData)
    {
        if (offerData == null)
        {
            return;
        }

        ListItemData data = cardDataList.Find(d => d.data.user_item_index.Equals(offerData.variableData.user_item_index));

        if (data == null)
        {
            data = new ListItemData();
        }

        data.data = offerData.variableData;
        data.data.team_index = (int)selectTypeEnum;

        SetOffer(data.data);

        CardData temData = ElhazData.inventory.GetCardData(offerData.variableData.user_item_index);
        temData.variableData.team_index = (int)selectTypeEnum;
        temData.variableData.position = offerData.variableData.position;
    }

    /// <summary>
    /// Indexes of zero or below are ignored. Team and position are reset on the list entry, when
    /// one exists, and on the inventory card. RemoveOffer runs only when the entry is in
    /// cardDataList.
    /// </summary>
    public void SetCardRemove(long userItemIndex)
    {
        if (0L >= userItemIndex)
        {
            return;
        }

        ListItemData data = cardDataList.Find(d => d.data.user_item_index.Equals(userItemIndex));

        if (data != null)
        {
            data.data.position = 0;
            data.data.team_index = 0;

            RemoveOffer(userItemIndex);
        }

        CardData temData = ElhazData.inventory.GetCardData(userItemIndex);
        temData.variableData.team_index = 0;
        temData.variableData.position = 0;
    }

    /// <summary>
    /// Records the item as equipped by forcing is_lock to 1 and replacing any earlier entry. A card
    /// entry that belongs to a team other than the current one becomes unusable.
    /// </summary>
    public void SetEquip(Packet2.ItemData offerData)
    {
        offerData.is_lock = 1;

        if (setEqupDataList == null)
        {
            setEqupDataList = new Dictionary<long, Packet2.ItemData>();
        }

        Packet2.ItemData preData = setEqupDataList.ContainsKey(offerData.user_item_index) ? setEqupDataList[offerData.user_item_index] : null;

        if (preData != null)
        {
            setEqupDataList.Remove(offerData.user_item_index);
        }

        setEqupDataList.Add(offerData.user_item_index, offerData);

        ListItemData data = cardDataList.Find(d => d.data.user_item_index.Equals(offerData.user_item_index));

        if (data != null)
        {
            if (!data.data.team_index.Equals((int)selectTypeEnum))
            {
                data.isAble = false;
            }
        }

        string key = (sortType.ToString() + "_" + offerData.user_item_index);
        if (objList.ContainsKey(key))
        {
            switch (sortType)
            {
                case SORTTYPE.Card:
                    ListItemCard item = objList[key].GetComponent<ListItemCard>();

                    if (null != item)
                    {
                        item.SetOffer(true);
                    }
                    break;

                case SORTTYPE.Equipment:
                    ListItemEquipmentThumbnail ntem = objList[key].GetComponent<ListItemEquipmentThumbnail>();

                    if (null != ntem && offerData.is_lock <= 0)
                    {
                        ntem.SetOffer(true);
                    }
                    else
                    {
                        // 장착된 장비라면
                        objList[key].SetActive(false);
                        grid.Reposition();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Clears is_lock on the stored entry and removes it. The dictionary becomes null once it is
    /// empty, and the matching card entry becomes usable again.
    /// </summary>
    public void RemoveEquip(long userItemIndex)
    {
        if (setEqupDataList == null)
            return;

        if (setEqupDataList.ContainsKey(userItemIndex))
        {
            setEqupDataList[userItemIndex].is_lock = 0;
        }

        Packet2.ItemData offerData = setEqupDataList.ContainsKey(userItemIndex) ? setEqupDataList[userItemIndex] : null;
        if (offerData != null)
        {
            setEqupDataList.Remove(userItemIndex);

            if (setEqupDataList.Count.Equals(0))
            {
                setEqupDataList = null;
            }

            string key = (sortType.ToString() + "_" + offerData.user_item_index);
            if (objList.ContainsKey(key))
            {
                switch (sortType)
                {
                    case SORTTYPE.Card:
                        ListItemCard item = objList[key].GetComponent<ListItemCard>();

                        if (null != item)
                        {
                            item.SetOffer(false);
                        }
                        break;

                    case SORTTYPE.Equipment:
                        if (0 < offerData.is_lock)
                        {
                            objList[key].SetActive(false);
                            grid.Reposition();
                        }
                        else
                        {
                            ListItemEquipmentThumbnail ntem = objList[key].GetComponent<ListItemEquipmentThumbnail>();

                            if (null != ntem)
                            {
                                ntem.SetOffer(false);
                            }
                            else
                            {
                                ListItemData removeData = equipmentDataList.Find(d => d.data.user_item_index.Equals(userItemIndex));

                                if (currentSortIndex.Equals(removeData.itemType) || currentSortIndex.Equals(4))
                                {
                                    objList[key].SetActive(true);
                                    grid.Reposition();
                                }
                            }
                        }
                        break;
                }
            }

            ListItemData data = cardDataList.Find(d => d.data.user_item_index.Equals(userItemIndex));

            if (data != null)
            {
                data.isAble = true;
            }
        }
    }

    /// <summary>
    /// Does nothing without a base card. Otherwise every bound row that has a ListItemEquipment
    /// component compares itself with that card.
    /// </summary>
    public void EquipCompareCheck()
    {
        if (equipCardData != null)
        {
            foreach (GameObject obj in objList.Values)
            {
                ListItemEquipment item = obj.GetComponent<ListItemEquipment>();
                if (null != item)
                {
                    item.CheckCompare(equipCardData);
                }
            }
        }
    }

    /// <summary>
    /// Recomputes one bound card row after its data changed, using the same deck and default rules
    /// as RemakeCardList. The row is re-initialized with the result, and if the card sits on the
    /// current team it is offered again.
    /// </summary>
    public void RefreshCardData(Packet2.ItemData data)
    {
        string key = (sortType.ToString() + "_" + data.user_item_index);
        if (objList.ContainsKey(key))
        {
            /*
             * 해당 아이템 활성화 여부
             */
            bool isAble = true;
            switch (selectTypeEnum)
            {
                // For deck types, a card on another team (team_index above 0 and not the current
                // one) becomes unusable. A card whose cached job_index is 0 has its row hidden
                // outright.
                case CardSelectTypeEnum.HUNTER_POST_DECK:
                case CardSelectTypeEnum.ATTACK_POST_DECK:
                case CardSelectTypeEnum.DEFENSE_POST_DECK:
                case CardSelectTypeEnum.TRAINING_POST_DECK:
                    isDeck = true;
                    int teamIndex = data.team_index;
                    if (!teamIndex.Equals((int)selectTypeEnum))
                    {
                        if (0 < data.team_index)
                        {
                            isAble = false;
                        }
                    }

                    int jobIndex = Cache.Item.GetData(data.item_index).job_index;
                    if (jobIndex.Equals(0))
                    {
                        objList[key].SetActive(false);
                    }
                    break;

                // Outside deck selection, the leader, the sub leader, a card with is_lock exactly
                // 1 and any card on a team are all unusable.
                default:
                    if (ElhazData.userDataRenewal.data.leader.Equals(data.user_item_index))
                    {
                        isAble = false;
                    }

                    if (ElhazData.userDataRenewal.data.sub_leader.Equals(data.user_item_index))
                    {
                        isAble = false;
                    }

                    if (data.is_lock.Equals(1))
                    {
                        isAble = false;
                    }

                    if (0 < data.team_index)
                    {
                        isAble = false;
                    }
                    break;
            }

            ListItemCard item = objList[key].GetComponent<ListItemCard>();

            item.Init(this, ElhazData.inventory.GetCardData(data.user_item_index), isAble);

            item.CardLock();
            item.CardDeck();

            if (data.team_index.Equals((int)selectTypeEnum))
            {
                SetOffer(data);
            }
        }
    }

    /// <summary>
    /// Only acts in card mode. All rows are hidden and the data is rebuilt. currentCount first
    /// shows the inventory card count and is then replaced by SelectSort with the usable count. An
    /// empty list returns before that, leaving the inventory count on the label.
    /// </summary>
    public void CardListRefresh(CardSelectTypeEnum selectTypeEnum, CardDropTypeEnum dropTypeEnum)
    {
        if (sortType.Equals(SORTTYPE.Card))
        {
            foreach (GameObject obj in objList.Values) { obj.SetActive(false); }
            this.selectTypeEnum = selectTypeEnum;
            this.dropTypeEnum = dropTypeEnum;

            RemakeCardList();

            currentCount.text = ElhazData.inventory.card.Count.ToString();
            maxCount.text = ElhazData.userDataRenewal.data.max_card_count.ToString();

            if (0 >= cardDataList.Count)
            {
                return;
            }

            SelectSort();
        }
    }

    /// <summary>
    /// Passes null, which also clears equipCardData and skips the job visibility pass.
    /// </summary>
    public void EquipmentListRefresh()
    {
        EquipmentListRefresh(null);
    }

    /// <summary>
    /// Rebuilds the equipment data from the four inventory maps, tagging weapon 0, armor 1, tabard
    /// 2 and elemental 3. SaleSuccess relies on these tags. With a base set, only entries of the
    /// base's item type are kept, the base itself is dropped, and entries more than three grades
    /// below the base are dropped.
    /// </summary>
    public void EquipmentListRefresh(CardData baseCard)
    {
        equipCardData = baseCard;

        if (sortType.Equals(SORTTYPE.Equipment))
        {
            foreach (GameObject obj in objList.Values) { obj.SetActive(false); }

            equipmentDataList.Clear();
            foreach (Packet2.ItemData weapon in ElhazData.inventory.weapon.Values)
            {
                equipmentDataList.Add(new ListItemData(weapon, 0));
            }

            foreach (Packet2.ItemData armor in ElhazData.inventory.armor.Values)
            {
                equipmentDataList.Add(new ListItemData(armor, 1));
            }

            foreach (Packet2.ItemData tabard in ElhazData.inventory.tabard.Values)
            {
                equipmentDataList.Add(new ListItemData(tabard, 2));
            }

            foreach (Packet2.ItemData elemental in ElhazData.inventory.elemental.Values)
            {
                equipmentDataList.Add(new ListItemData(elemental, 3));
            }

            // Stays "0" when the method returns early. Otherwise SelectSort overwrites it.
            currentCount.text = "0";
            maxCount.text = ElhazData.userDataRenewal.data.max_equip_count.ToString();

            if (baseData != null)
            {
                Model.ItemData cache = Cache.Item.GetData(baseData.item_index);
                List<ListItemData> removeDataList;

                removeDataList = equipmentDataList.FindAll(data => !Cache.Item.GetData(data.data.item_index).item_type_index.Equals(cache.item_type_index));

                foreach (ListItemData data in removeDataList)
                {
                    equipmentDataList.Remove(data);
                }

                ListItemData removeData = equipmentDataList.Find(data => data.data.user_item_index.Equals(baseData.user_item_index));

                if (removeData != null)
                {
                    equipmentDataList.Remove(removeData);
                }

                // For example, with a base of grade 6, entries of grade 2 are removed because 6 -
                // 3 = 3 > 2, while grade 3 and above stay.
                removeDataList = equipmentDataList.FindAll(data => cache.grade_index - 3 > Cache.Item.GetData(data.data.item_index).grade_index);

                foreach (ListItemData data in removeDataList)
                {
                    equipmentDataList.Remove(data);
                }
            }

            // Returning here leaves every row hidden and objList holding the keys from the
            // previous bind.
            if (0 >= currMaxCount)
            {
                return;
            }

            // With a base card, an entry is visible only when its cached job_index equals the
            // card's job_index.
            if (baseCard != null)
            {
                foreach (ListItemData data in equipmentDataList)
                {
                    data.isVisible = (Cache.Item.GetData(data.data.item_index).job_index.Equals(baseCard.baseData.job_index));
                }
            }

            SelectSort();
        }
    }

    /// <summary>
    /// Refreshes the label from the live count without rebuilding anything.
    /// </summary>
    public void EquipmentListCount()
    {
        currentCount.text = currMaxCount.ToString();
    }

    /// <summary>
    /// Sorts and binds only when the current mode's list has entries, but always refreshes the
    /// count label.
    /// </summary>
    private void SelectSort()
    {
        switch (sortType)
        {
            case SORTTYPE.Card:
                if (0 < cardDataList.Count)
                {
                    SelectCardSort(true);
                }
                break;

            case SORTTYPE.Equipment:
                if (0 < equipmentDataList.Count)
                {
                    SelectEquipmentSort(true);
                }
                break;
        }

        currentCount.text = currMaxCount.ToString();
    }

    /// <summary>
    /// Sorts cardDataList in place, since tempDataList refers to the same list. The popup text is
    /// looked up in localPopupList, which throws if the selection is not one of the localized
    /// items. The chosen number is saved for the next CardInit.
    /// </summary>
    private void SelectCardSort(bool isReposition)
    {
        if (!isInit)
        {
            return;
        }

        if (!sortType.Equals(SORTTYPE.Card))
        {
            return;
        }

        string sortKey = popupList.selection.Trim();
        int selectedIndex = localPopupList[sortKey];
        
        PlayerPrefs.SetInt("CardSortSelected", selectedIndex);
        List<ListItemData> tempDataList = cardDataList;
        switch (selectedIndex)
        {
            case 1:   // 등록순
                // Newest first: a larger user_item_index sorts earlier, so 120 comes before 80.
                tempDataList.Sort((x, y) => 
                {
                    return (x.data.user_item_index.Equals(y.data.user_item_index)) ? 0 : (x.data.user_item_index < y.data.user_item_index) ? 1 : -1;
                });
                break;

            case 2:   // 비용순
                // The stat-based cases share one pattern: the stat descending, then grade
                // descending, then item_index ascending. For example, cost 5 before cost 3; at
                // equal cost, grade 4 before grade 2; at equal grade too, item_index 100 before
                // 200.
                tempDataList.Sort((x, y) => 
                {
                    Model.ItemData xData = Cache.Item.GetData(x.data.item_index);
                    Model.ItemData yData = Cache.Item.GetData(y.data.item_index);
                    return (xData.cost.Equals(yData.cost)) ? (xData.grade_index.Equals(yData.grade_index)) ? (x.data.item_index.Equals(y.data.item_index)) ? 0 : (x.data.item_index < y.data.item_index) ? -1 : 1 : (xData.grade_index < yData.grade_index) ? 1 : -1 : (xData.cost < yData.cost) ? 1 : -1;
                });
                break;

            case 3:   // 타수순
                tempDataList.Sort((x, y) => 
                {
                    // Damage, health, defense, speed and dexterity come from the inventory
                    // CardData. Cost and grade in cases 2 and 8 come from the item cache.
                    CardData xData = ElhazData.inventory.GetCardData(x.data.user_item_index);
                    CardData yData = ElhazData.inventory.GetCardData(y.data.user_item_index);
                    return (xData.damage.Equals(yData.damage)) ? (xData.baseData.grade_index.Equals(yData.baseData.grade_index)) ? (x.data.item_index.Equals(y.data.item_index)) ? 0 : (x.data.item_index < y.data.item_index) ? -1 : 1 : (xData.baseData.grade_index < yData.baseData.grade_index) ? 1 : -1 : (xData.damage < yData.damage) ? 1 : -1;
                });
                break;

            case 4:   // 체력순
                tempDataList.Sort((x, y) => 
                {
                    CardData xData = ElhazData.inventory.GetCardData(x.data.user_item_index);
                    CardData yData = ElhazData.inventory.GetCardData(y.data.user_item_index);
                    return (xData.health.Equals(yData.health)) ? (xData.baseData.grade_index.Equals(yData.baseData.grade_index)) ? (x.data.item_index.Equals(y.data.item_index)) ? 0 : (x.data.item_index < y.data.item_index) ? -1 : 1 : (xData.baseData.grade_index < yData.baseData.grade_index) ? 1 : -1 : (xData.health < yData.health) ? 1 : -1;
                });
                break;

            case 5:   // 방어력순
                tempDataList.Sort((x, y) => 
                {
                    CardData xData = ElhazData.inventory.GetCardData(x.data.user_item_index);
                    CardData yData = ElhazData.inventory.GetCardData(y.data.user_item_index);
                    return (xData.defense.Equals(yData.defense)) ? (xData.baseData.grade_index.Equals(yData.baseData.grade_index)) ? (x.data.item_index.Equals(y.data.item_index)) ? 0 : (x.data.item_index < y.data.item_index) ? -1 : 1 : (xData.baseData.grade_index < yData.baseData.grade_index) ? 1 : -1 : (xData.defense < yData.defense) ? 1 : -1;
                });
                break;

            case 6:   // 속도순
                tempDataList.Sort((x, y) => 
                {
                    CardData xData = ElhazData.inventory.GetCardData(x.data.user_item_index);
                    CardData yData = ElhazData.inventory.GetCardData(y.data.user_item_index);
                    return (xData.speed.Equals(yData.speed)) ? (xData.baseData.grade_index.Equals(yData.baseData.grade_index)) ? (x.data.item_index.Equals(y.data.item_index)) ? 0 : (x.data.item_index < y.data.item_index) ? -1 : 1 : (xData.baseData.grade_index < yData.baseData.grade_index) ? 1 : -1 : (xData.speed < yData.speed) ? 1 : -1;
                });
                break;

            case 7:   // 민첩순
                tempDataList.Sort((x, y) => 
                {
                    CardData xData = ElhazData.inventory.GetCardData(x.data.user_item_index);
                    CardData yData = ElhazData.inventory.GetCardData(y.data.user_item_index);
                    return (xData.dexterity.Equals(yData.dexterity)) ? (xData.baseData.grade_index.Equals(yData.baseData.grade_index)) ? (x.data.item_index.Equals(y.data.item_index)) ? 0 : (x.data.item_index < y.data.item_index) ? -1 : 1 : (xData.baseData.grade_index < yData.baseData.grade_index) ? 1 : -1 : (xData.dexterity < yData.dexterity) ? 1 : -1;
                });
                break;

            case 8:   // 등급순
                tempDataList.Sort((x, y) => 
                {
                    Model.ItemData xData = Cache.Item.GetData(x.data.item_index);
                    Model.ItemData yData = Cache.Item.GetData(y.data.item_index);
                    return (xData.grade_index.Equals(yData.grade_index)) ? (x.data.item_index.Equals(y.data.item_index)) ? 0 : (x.data.item_index < y.data.item_index) ? -1 : 1 : (xData.grade_index < yData.grade_index) ? 1 : -1;
                });
                break;
        }

        // Binds the rows in the sorted order. The reposition flag becomes the scroll reset in
        // SetObjList.
        SetObjList(tempDataList, isReposition);
    }

    /// <summary>
    /// Sorts equipmentDataList in place and saves the choice under the equipment key. The
    /// tie-breaks match the card sorts: grade descending, then item_index ascending.
    /// </summary>
    private void SelectEquipmentSort(bool isReposition)
    {
        if (!isInit)
        {
            return;
        }

        if (!sortType.Equals(SORTTYPE.Equipment))
        {
            return;
        }

        string sortKey = popupList.selection.Trim();
        int selectedIndex = localPopupList[sortKey];

        PlayerPrefs.SetInt("EquipSortSelected", selectedIndex);
        switch (selectedIndex)
        {
            case 1:   // 등록순
                equipmentDataList.Sort((x, y) => 
                {
                    return (x.data.user_item_index.Equals(y.data.user_item_index)) 
                        ? 0 
                        : (x.data.user_item_index < y.data.user_item_index) 
                            ? 1 
                            : -1;
                });
                break;

            case 2:   // 타수순
                equipmentDataList.Sort((x, y) => 
                {
                    Model.ItemData xData = Cache.Item.GetData(x.data.item_index);
                    Model.ItemData yData = Cache.Item.GetData(y.data.item_index);

                    // The total is the item's own bonus plus the cached base value. For example, 5
                    // + 20 = 25 sorts after 10 + 20 = 30.
                    int xAttack = x.data.damage + xData.damage;
                    int yAttack = y.data.damage + yData.damage;
                    
                    return (xAttack.Equals(yAttack)) 
                        ? (xData.grade_index.Equals(yData.grade_index))
                            ? (x.data.item_index.Equals(y.data.item_index))
                                ? 0 
                                : (x.data.item_index < y.data.item_index) ? -1 : 1
                            : (xData.grade_index < yData.grade_index) 
                                ? 1 
                                : -1
                        : (xAttack < yAttack) 
                            ? 1 
                            : -1;
                });
                break;

            case 3:   // 체력순
                equipmentDataList.Sort((x, y) => 
                {
                    Model.ItemData xData = Cache.Item.GetData(x.data.item_index);
                    Model.ItemData yData = Cache.Item.GetData(y.data.item_index);

                    int xHealth = x.data.health + xData.health;
                    int yHealth = y.data.health + yData.health;

                    return (xHealth.Equals(yHealth)) 
                        ? (xData.grade_index.Equals(yData.grade_index))
                            ? (x.data.item_index.Equals(y.data.item_index)) 
                                ? 0 
                                : (x.data.item_index < y.data.item_index) ? -1 : 1
                            : (xData.grade_index < yData.grade_index) 
                                ? 1 
                                : -1
                        : (xHealth < yHealth) 
                            ? 1 
                            : -1;
                });
                break;

            case 4:   // 등급순
                equipmentDataList.Sort((x, y) => 
                {
                    Model.ItemData xData = Cache.Item.GetData(x.data.item_index);
                    Model.ItemData yData = Cache.Item.GetData(y.data.item_index);
                    return (xData.grade_index.Equals(yData.grade_index)) 
                        ? (x.data.item_index.Equals(y.data.item_index)) 
                            ? 0 
                            : (x.data.item_index < y.data.item_index) ? -1 : 1
                        : (xData.grade_index < yData.grade_index) 
                            ? 1
                            : -1;
                });
                break;
        }

        SetObjList(equipmentDataList, isReposition);
    }

    // The rows of a list that is made again, larger.
    private void DestroyRows(GameObject[] rows)
    {
        if (rows == null)
        {
            return;
        }

        foreach (GameObject row in rows)
        {
            // Null slots are skipped. Unity's Destroy removes the object at the end of the frame,
            // so the old rows still exist during this frame.
            if (row != null)
            {
                Destroy(row);
            }
        }
    }

    /// <summary>
    /// Clears the keys and then binds the data to pooled rows by position. A pool grows only when
    /// it is smaller than the list: 30 rows for 25 items are reused, while 40 items replace them
    /// with 40 new rows. Rows left over past the list are hidden, the grid is relaid out, and the
    /// current tab filter is applied.
    /// </summary>
    private void SetObjList(List<ListItemData> itemDataList, bool isResetPosition)
    {
        objList.Clear();

        if (sortType.Equals(SORTTYPE.Card))
        {
            if (!isFlip)
            {
                if (listItemObj == null || listItemObj.Length < itemDataList.Count)
                {
                    DestroyRows(listItemObj);
                    listItemObj = new GameObject[itemDataList.Count];

                    GameObject obj = null;
                    GameObject popupObj = grid.gameObject;
                    for (int ix = 0; itemDataList.Count > ix; ix++)
                    {
                        // New rows are parented under the current grid. A pool built under one
                        // panel's grid stays there after a flip, which is why each flip state has
                        // its own card pool.
                        obj = Instantiate(uiListItemCard) as GameObject;
                        Function.AttachChild(popupObj, obj, false);
                        listItemObj[ix] = obj;
                    }
                }
            }
            else
            {
                if (multiListItemObj == null || multiListItemObj.Length < itemDataList.Count)
                {
                    DestroyRows(multiListItemObj);
                    multiListItemObj = new GameObject[itemDataList.Count];

                    GameObject obj = null;
                    GameObject popupObj = grid.gameObject;
                    for (int ix = 0; itemDataList.Count > ix; ix++)
                    {
                        obj = Instantiate(uiListItemCard) as GameObject;
                        Function.AttachChild(popupObj, obj, false);
                        multiListItemObj[ix] = obj;
                    }
                }
            }
        }
        else
        {
            if (listItemObj == null || listItemObj.Length < itemDataList.Count)
            {
                DestroyRows(listItemObj);
                listItemObj = new GameObject[itemDataList.Count];

                GameObject obj = null;
                GameObject popupObj = grid.gameObject;
                for (int ix = 0; itemDataList.Count > ix; ix++)
                {
                    if (isEquipThumbnail)
                    {
                        obj = Instantiate(uiListItemEquip) as GameObject;
                    }
                    else
                    {
                        obj = Instantiate(uiListItemEquipment) as GameObject;
                    }

                    Function.AttachChild(popupObj, obj, false);
                    listItemObj[ix] = obj;
                }
            }
        }

        // Counts every bound row, including rows hidden because they are unusable, so the loop
        // that follows hides only the pool rows past the end of the data.
        int activeCount = 0;
        for (int ix = 0; itemDataList.Count > ix; ix++)
        {
            ListItemData data = itemDataList[ix];
            Packet2.ItemData item = itemDataList[ix].data;
            long userItemIndex = item.user_item_index;
            string key = (sortType.ToString() + "_" + userItemIndex);
            // Row ix always takes data entry ix, so the row order in the grid follows the sorted
            // order.
            GameObject obj = isFlip ? multiListItemObj[ix] : listItemObj[ix];
            obj.SetActive(true);

            if (!objList.ContainsKey(key))
            {
                // Gives card rows names such as "ListItemCard_42", which is the pattern
                // maxSaleCount searches for.
                obj.name = "ListItem" + sortType.ToString() + "_" + userItemIndex;
                objList.Add(key, obj);

                UIPanel panel = obj.GetComponent<UIPanel>();
                if (null != panel)
                {
                    Destroy(panel);
                }
            }

            switch (sortType)
            {
                case SORTTYPE.Card:
                    ListItemCard itemCard = obj.GetComponent<ListItemCard>();
                    itemCard.Init(this, ElhazData.inventory.GetCardData(item.user_item_index), data.isVisible, SelectSaleCardCancel);
                    itemCard.CardLock();
                    itemCard.CardDeck();
                    if (!dropTypeEnum.Equals(CardDropTypeEnum.CARD_DECK)
                        && !dropTypeEnum.Equals(CardDropTypeEnum.CARD_TRAINING)) // 덱에 있는 카드는 선택 불가능하게 변경 요청
                    {
                        // The offer mark matches whether the card is in offerDataList, and a card
                        // not in it is explicitly unmarked.
                        itemCard.SetOffer((null != offerDataList && offerDataList.ContainsKey(userItemIndex)));
                    }
                    // An unusable card is bound but hidden. The tab filter in SetCardJobSort skips
                    // such entries, so they stay hidden.
                    obj.SetActive(data.isAble);
                    break;

                case SORTTYPE.Equipment:
                    bool isEquip = (null != offerDataList && offerDataList.ContainsKey(userItemIndex));

                    if (false == isEquipThumbnail)
                    {
                        ListItemEquipment itemEquip = obj.GetComponent<ListItemEquipment>();

                        if (null != itemEquip)
                        {
                            itemEquip.Init(data.data, data.itemType, EquipSaleEventFunc, EquipPromitionEventFunc, data.isVisible, isEquipPossible, this);
                            itemEquip.RenewalEvent = OnRenewalEvent;
                            // Full equipment rows become unusable while offered, so currMaxCount
                            // no longer counts them.
                            data.isAble = !isEquip;
                        }
                    }
                    else
                    {
                        ListItemEquipmentThumbnail itemEquip = obj.GetComponent<ListItemEquipmentThumbnail>();

                        if (null != itemEquip)
                        {
                            itemEquip.Init(data.data, ListItemEquipmentThumbnail.ObjectType.Select, data.itemType, this);
                            itemEquip.SetOffer(isEquip);
                        }
                    }

                    // Locked equipment is recorded through SetEquip, which puts it in
                    // setEqupDataList so the type filter leaves its row alone.
                    if (0 < data.data.is_lock)
                    {
                        SetEquip(data.data);
                    }
                    break;
            }

            activeCount++;
        }

        if (isFlip)
        {
            for (int ix = activeCount; multiListItemObj.Length > ix; ix++)
            {
                multiListItemObj[ix].SetActive(false);
            }
        }
        else
        {
            for (int ix = activeCount; listItemObj.Length > ix; ix++)
            {
                listItemObj[ix].SetActive(false);
            }
        }

        grid.Reposition();
        if (isResetPosition)
        {
            currDraggablePanel.ResetPosition();
        }

        // An unchecked current tab is checked here. When it is already checked, the job or item
        // type filter is applied directly, with a scroll reset.
        if (!sortTab[currentSortIndex].isChecked)
        {
            sortTab[currentSortIndex].isChecked = true;
        }
        else
        {
            switch (sortType)
            {
                case SORTTYPE.Card:
                    SetCardJobSort(currentSortIndex, true);
                    break;

                case SORTTYPE.Equipment:
                    SetItemTypeSort(currentSortIndex, true);
                    break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the card entries from the inventory, keeping only cards whose item_type_index is 1.
    /// With a base set, the drop type chooses the material rules, and failing them makes an entry
    /// both unusable and invisible. The base card itself always fails. The select type then adds
    /// team, leader and lock rules.
    /// </summary>
    public void RemakeCardList()
    {
        if (!sortType.Equals(SORTTYPE.Card))
        {
            return;
        }

        cardDataList.Clear();
		
        Model.ItemData baseCache = null;

        if (null != baseData)
        {
            baseCache = Cache.Item.GetData(baseData.item_index);
        }

        foreach (CardData cardData in ElhazData.inventory.card.Values)
        {
            if (cardData.baseData.item_type_index.Equals(1))
            {
                var ableFlag = true;
                var visibleFlag = true;

                if (baseCache != null)
                {
                    bool isAble = !baseData.user_item_index.Equals(cardData.variableData.user_item_index);

                    if (dropTypeEnum.Equals((CardDropTypeEnum.CARD_UPGRADE_OFFER)))
                    {
                        // For example, a grade 5 base accepts grade 3 and above, because 5 - 2 = 3
                        // > 2 rules out grade 2.
                        if (baseCache.grade_index - 2 > cardData.baseData.grade_index)
                        {
                            isAble = false;
                        }

                        // 동일 카드 재료 사용 불가
                        if (baseData.item_index == cardData.baseData.item_index)
                            isAble = false;
                    }

                    // Awake material must have a job, the same grade and the same item as the
                    // base, and must not already be at max_awake.
                    if (dropTypeEnum.Equals(CardDropTypeEnum.CARD_AWAKE_OFFER))
                    {
                        if (cardData.baseData.job_index.Equals(0))
                        {
                            isAble = false;
                        }

                        if (!baseCache.grade_index.Equals(cardData.baseData.grade_index))
                        {
                            isAble = false;
                        }

                        if (!baseData.item_index.Equals(cardData.baseData.item_index))
                        {
                            isAble = false;
                        }

                        if (cardData.baseData.max_awake.Equals(cardData.variableData.awake))
                        {
                            isAble = false;
                        }
                    }

                    // Promotion material must have a job, the same grade, and both level and soul
                    // at their maximums.
                    if (dropTypeEnum.Equals(CardDropTypeEnum.CARD_PROMOTION_OFFER))
                    {
                        if (cardData.baseData.job_index.Equals(0))
                        {
                            isAble = false;
                        }

                        if (!baseCache.grade_index.Equals(cardData.baseData.grade_index))
                        {
                            isAble = false;
                        }

                        if (!cardData.baseData.max_level.Equals(cardData.variableData.level)
                            || !cardData.variableData.max_soul.Equals(cardData.variableData.soul))
                        {
                            isAble = false;
                        }
                    }

                    ableFlag = isAble;
                    visibleFlag = isAble;
                }

                switch (selectTypeEnum)
                {
                    case CardSelectTypeEnum.HUNTER_POST_DECK:
                    case CardSelectTypeEnum.ATTACK_POST_DECK:
                    case CardSelectTypeEnum.DEFENSE_POST_DECK:
                    case CardSelectTypeEnum.TRAINING_POST_DECK:
                        isDeck = true;
				
                        int teamIndex = cardData.variableData.team_index;
                        // A card on the current team is offered right away. A card on another team
                        // becomes invisible, and a card without a job becomes unusable, so
                        // SetObjList hides its row.
                        if (teamIndex.Equals((int)selectTypeEnum))
                        {
                            SetOffer(cardData.variableData);
                        }
                        else if (0 < cardData.variableData.team_index)
                        {
                            visibleFlag = false;
                        }

                        int jobIndex = cardData.baseData.job_index;
                        if (jobIndex.Equals(0))
                        {
                            ableFlag = false;
                        }

                        break;

                    case CardSelectTypeEnum.CARD_STORAGE: // 카드 창고 (카드 관리): 모든 카드 선택 가능
                        break;

                    // These cards stay usable, so their rows are still shown, but they are marked
                    // invisible when they are the leader or sub leader, are locked, or are on any
                    // team.
                    default:
                        if (ElhazData.userDataRenewal.data.leader.Equals(cardData.variableData.user_item_index))
                        {
                            visibleFlag = false;
                        }

                        if (ElhazData.userDataRenewal.data.sub_leader.Equals(cardData.variableData.user_item_index))
                        {
                            visibleFlag = false;
                        }

                        if (cardData.variableData.is_lock.Equals(1))
                        {
                            visibleFlag = false;
                        }

                        if (0 < cardData.variableData.team_index)
                        {
                            visibleFlag = false;
                        }
                        break;
                }

                ListItemData data = new ListItemData();
                data.data = cardData.variableData;
                data.isVisible = visibleFlag;
                data.isAble = ableFlag;

                cardDataList.Add(data);
            }
        }
    }

    /// <summary>
    /// Clears every sale selection and notifies the sale callback, then shows or hides each usable
    /// card row by job. Whichever tab index casts to KNIGHT shows rows with job_index 1. Index 4
    /// shows every usable row, and an index that matches none of the cases compares against job 0.
    /// </summary>
    private void SetCardJobSort(int jobSortIndex, bool isResetPosition)
    {
        if (!isInit)
        {
            return;
        }

        if (!sortType.Equals(SORTTYPE.Card))
        {
            return;
        }

        foreach (ListItemCard card in saleList.Values)
        {
            card.SetSale(false);
        }
        saleList.Clear();

        if (null != SaleEventFunc)
        {
            SaleEventFunc();
        }

        currentSortIndex = jobSortIndex;
        foreach (ListItemData data in cardDataList)
        {
            if (data.isAble)
            {
                string key = (sortType.ToString() + "_" + data.data.user_item_index);

                if (objList.ContainsKey(key))
                {
                    GameObject obj = objList[key];
                    int sort = 0;

                    switch ((CardListSortEnum)jobSortIndex)
                    {
                        case CardListSortEnum.KNIGHT: sort = 1; break;
                        case CardListSortEnum.HUNTER: sort = 2; break;
                        case CardListSortEnum.SCHOLAR: sort = 3; break;
                        case CardListSortEnum.ENCHANT: sort = 0; break;
                    }

                    bool isActive = jobSortIndex.Equals(4) || sort.Equals(Cache.Item.GetData(data.data.item_index).job_index);
                    obj.SetActive(isActive);
                }
            }
        }

        grid.Reposition();
        if (isResetPosition)
        {
            currDraggablePanel.ResetPosition();
        }
    }

    /// <summary>
    /// Rows of equipped items are skipped and keep their current state. Tab 4 shows every other
    /// row, including locked ones. Any other tab shows only entries of that itemType with is_lock 0
    /// or below, so tab 2 shows unlocked tabards.
    /// </summary>
    private void SetItemTypeSort(int sortIndex, bool isResetPosition)
    {
        if (!isInit)
        {
            return;
        }

        if (!sortType.Equals(SORTTYPE.Equipment))
        {
            return;
        }

        currentSortIndex = sortIndex;
        foreach (ListItemData data in equipmentDataList)
        {
            long userItemIndex = data.data.user_item_index;
            bool containsSetEquipment = (null != setEqupDataList && setEqupDataList.ContainsKey(userItemIndex));

            if (!containsSetEquipment)
            {
                string key = (sortType.ToString() + "_" + userItemIndex);

                if (objList.ContainsKey(key))
                {
                    GameObject obj = objList[key];
                    obj.SetActive(sortIndex.Equals(4) || (sortIndex.Equals(data.itemType) && 0 >= data.data.is_lock));
                }
            }
        }

        grid.Reposition();
        if (isResetPosition)
        {
            draggablePanel.ResetPosition();
        }
    }

    /// <summary>
    /// Returns at once for an uncheck. Otherwise the first checked tab becomes the filter index,
    /// and if no tab is checked the index stays as it was. The filter runs synchronously before the
    /// single yield.
    /// </summary>
    private IEnumerator SetSort(bool isChecked)
    {
        if (!isChecked)
        {
            yield break;
        }

        int index = 0;
        while (sortTab.Length > index)
        {
            if (sortTab[index].isChecked)
            {
                currentSortIndex = index;
                break;
            }

            index++;
        }

        if (0 < sortTab.Length)
        {
            switch (sortType)
            {
                case SORTTYPE.Card:
                    if (0 < cardDataList.Count)
                    {
                        SetCardJobSort(currentSortIndex, true);
                    }
                    break;

                case SORTTYPE.Equipment:
                    if (0 < equipmentDataList.Count)
                    {
                        SetItemTypeSort(currentSortIndex, true);
                    }
                    break;
            }
        }

        yield return null;
    }

    /// <summary>
    /// Forwards to the stored promotion callback only when one was given.
    /// </summary>
    private void EquipPromitionEventFunc()
    {
        if (null != PromitionEventFunc)
        {
            PromitionEventFunc();
        }
    }

    /// <summary>
    /// Forwards to the stored sale callback only when one was given.
    /// </summary>
    private void EquipSaleEventFunc()
    {
        if (null != SaleEventFunc)
        {
            SaleEventFunc();
        }
    }

    /// <summary>
    /// Passed to each card row in SetObjList as its cancel callback.
    /// </summary>
    public void SelectSaleCardCancel(long userItemIndex)
    {
        SetSaleCard(userItemIndex, false);
    }

    public void SelectSaleCard(long userItemIndex)
    {
        SetSaleCard(userItemIndex, true);
    }

    /// <summary>
    /// Adding is refused with an error message once saleList reaches the cap, which is the smaller
    /// of 10 and maxSaleCount. With four eligible rows the cap is 4, so a fifth add is refused.
    /// Removing is never capped. Every call that gets past the cap notifies the sale callback.
    /// </summary>
    private void SetSaleCard(long userItemIndex, bool isSale)
    {
        if (0 < objList.Count)
        {
            string key = (sortType.ToString() + "_" + userItemIndex);
            if (objList.ContainsKey(key))
            {
                ListItemCard item = objList[key].GetComponent<ListItemCard>();

                if (null != item)
                {
                    int max = Mathf.Min(10, maxSaleCount);
                    if (isSale && saleList.Count >= max)
                    {
                        ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("MAX_SALE_COUNT_ERROR"));

                        return;
                    }

                    if (isSale && !saleList.ContainsKey(key))
                    {
                        saleList.Add(key, item);
                        item.SetSale(true);
                    }
                    else if (!isSale && saleList.ContainsKey(key))
                    {
                        saleList.Remove(key);
                        item.SetSale(false);
                    }

                    if (null != SaleEventFunc)
                    {
                        SaleEventFunc();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs GetCardData as a coroutine on this component, so disabling the component stops it.
    /// </summary>
    public void SelectCard(CardData data)
    {
        StartCoroutine(GetCardData(data));
    }
	
    /// <summary>
    /// Only one request runs at a time. Popup input is disabled and a loading view is shown while
    /// /ItemData is posted with the card's index. The reply's team_index is replaced with the local
    /// card's value before the tooltip opens. Input, loading view and eventTrigger are restored
    /// after the request coroutine ends.
    /// </summary>
    private IEnumerator GetCardData(CardData data)
    {
        if (false == eventTrigger)
        {
            yield break;
        }
        eventTrigger = false;

        PopupSceneManger.Instance.EventReceive(false);
        ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
        ElhazData.itemData = new Packet2.ItemData();

        yield return StartCoroutine(ClientManager.Instance.http.Request("/ItemData")
            .AddParam("user_item_index", data.variableData.user_item_index.ToString())
            .DoPostVoidFunction((string json) =>
            {
                ElhazData.itemData = Function.JsonDeserialize<Packet2.ItemData>(json);

                if (null != ElhazData.itemData)
                {
                    ElhazData.itemData.team_index = data.variableData.team_index;
                    OnCardInfo(ElhazData.itemData);
                }
            }));

        ClientManager.Instance.DestroyCommonLoading();
        PopupSceneManger.Instance.EventReceiveOnly2DActive();

        eventTrigger = true;
    }

    /// <summary>
    /// Loads and instantiates the tooltip prefab on every call and attaches it under the UIPopup
    /// object. The second SetToolTip argument is true only when no base is set.
    /// </summary>
    private void OnCardInfo(Packet2.ItemData data)
    {
        var toolTipPrefab = Resources.Load<GameObject>("Prefab/UI/Popup/UICardToolTip");
        var toolTip = Instantiate(toolTipPrefab) as GameObject;
        toolTip.name = "CardInfo_" + data.item_index;
        var cardToolTip = toolTip.GetComponent<CardToolTip>();
        Function.AttachChild(Function.Find("UIPopup"), toolTip);
        cardToolTip.SetToolTip(data, null == baseData);
        cardToolTip.CardEvent = CardEvent;
        cardToolTip.RenewalEvent = OnRenewalEvent;
    }

    /// <summary>
    /// Runs after the tooltip changes a card. The matching entry and row take the new lock value,
    /// and every bound row's visibility is recomputed. In deck mode a card is hidden only while it
    /// is on another team. Outside deck mode and storage it must be unlocked, not the leader or sub
    /// leader, and on no team. Storage leaves visibility as it was.
    /// </summary>
    private void CardEvent(CardData itemData)
    {
        /**
         * list에서 lock상태 변경, UI 업데이트
         */
        foreach (ListItemData data in cardDataList)
        {
            string key = (sortType.ToString() + "_" + data.data.user_item_index);
            if (objList.ContainsKey(key))
            {
                ListItemCard item = objList[key].GetComponent<ListItemCard>();
                if (null != item)
                {
                    if (item.itemData.variableData.user_item_index.Equals(itemData.variableData.user_item_index))
                    {
                        data.data.is_lock = itemData.variableData.is_lock;
                        item.itemData.variableData.is_lock = itemData.variableData.is_lock;
                    }

                    if (isDeck)
                    {
                        // For example, team_index 2 while selecting the deck whose value is 1
                        // gives false, while team_index 0 or 1 gives true.
                        data.isVisible = !(!item.itemData.variableData.team_index.Equals((int)selectTypeEnum) && 0 < item.itemData.variableData.team_index);
                    }
                    else if (!selectTypeEnum.Equals(CardSelectTypeEnum.CARD_STORAGE))
                    {
                        data.isVisible = (0 >= item.itemData.variableData.is_lock && !item.itemData.variableData.user_item_index.Equals(ElhazData.userDataRenewal.data.leader)
                            && !item.itemData.variableData.user_item_index.Equals(ElhazData.userDataRenewal.data.sub_leader))
                            && 0 >= item.itemData.variableData.team_index;
                    }
                    item.CardAble(data.isVisible);
                    item.CardLock();
                }
            }
        }
    }

    /// <summary>
    /// Finds how many active rows come up to and including the target key, in objList's enumeration
    /// order, then flips and scrolls to that fraction. For example, the third of ten active rows
    /// gives 3 / 10 = 0.3. The position is computed before the flip rebuilds the rows.
    /// </summary>
    public void InitFlip(long userItemIndex)
    {
        int index = 0;
        int count = 0;
        foreach (string key in objList.Keys)
        {
            if (objList[key].activeSelf)
            {
                count++;
            }

            if (key.Equals(sortType.ToString() + "_" + userItemIndex))
            {
                index = count;
            }
        }

        UnityEngine.Transform flipButton = sortBar.FindChild("ButtonFlip");

        OnFlip(flipButton.gameObject);

        scroll.scrollValue = ((float)index / (float)count);
    }

    /// <summary>
    /// Closes the equipment tooltip, switches panel, grid and scrollbar to the other view, mirrors
    /// the button, moves the sort bar, toggles isFlip, rebuilds the list with the stored select and
    /// drop types, and notifies FlipEvent.
    /// </summary>
    private void OnFlip(GameObject button)
    {
        if (null != scroll)
        {
            scroll.gameObject.SetActive(false);
        }

        EquipThumbnailTooltipClose();

        if (!isFlip)
        {
            draggablePanel.gameObject.SetActive(false);
            fullSizDraggablePanel.gameObject.SetActive(true);

            if (null != fullSizDraggablePanel)
            {
                grid = fullSizDraggablePanel.GetComponentInChildren<UIGrid>();

                scroll = (null != fullSizDraggablePanel.horizontalScrollBar) ? fullSizDraggablePanel.horizontalScrollBar : fullSizDraggablePanel.verticalScrollBar;
            }
        }
        else
        {
            fullSizDraggablePanel.gameObject.SetActive(false);
            draggablePanel.gameObject.SetActive(true);

            if (null != draggablePanel)
            {
                grid = draggablePanel.GetComponentInChildren<UIGrid>();

                scroll = (null != draggablePanel.horizontalScrollBar) ? draggablePanel.horizontalScrollBar : draggablePanel.verticalScrollBar;
            }
        }

        if (null != scroll)
        {
            scroll.gameObject.SetActive(true);
        }

        if (null != button)
        {
            Vector3 scale = button.transform.localScale;
            // Negating the y scale mirrors the button, and a second flip restores it.
            button.transform.localScale = new Vector3(scale.x, scale.y * -1, scale.z);
        }

        /*// 위치 보정
        //要はflipしたら一番上の名前バーが消えるので上部に上がります
        //なので一番上のガジェットの名前バーの幅ぶん下げます
        */
        sortBar.localPosition = (!isFlip) ? new Vector3(sortBar.localPosition.x, flipOffset, sortBar.localPosition.z)
                                          : new Vector3(sortBar.localPosition.x, 0.0f, sortBar.localPosition.z);

        // Toggled after the sort bar has used the old value and before the refresh, so SetObjList
        // already binds into the new view's pool.
        isFlip = !isFlip;

        switch (sortType)
        {
            case SORTTYPE.Card:
                CardListRefresh(selectTypeEnum, dropTypeEnum);
                break;

            case SORTTYPE.Equipment:
                EquipmentListRefresh();
                break;
        }

        if (null != FlipEvent)
        {
            FlipEvent(isFlip);
        }
    }

    /// <summary>
    /// Resets the tab filter to 4, so every row can show again, then rebuilds with the stored
    /// select types or base card.
    /// </summary>
    private void OnRenewalEvent()
    {
        currentSortIndex = 4;

        switch (sortType)
        {
            case SORTTYPE.Card:
                CardListRefresh(selectTypeEnum, dropTypeEnum);
                break;

            case SORTTYPE.Equipment:
                EquipmentListRefresh(equipCardData);
                break;
        }
    }

    /// <summary>
    /// Creates the tooltip once, restarts its animation, and keeps it inside the panel's horizontal
    /// clip area. The clip center is found by placing a temporary object at
    /// relativePositionOnReset, and the tooltip's half width is 232 times the root scale. With root
    /// scale 1, a clip center of 0 and a width of 800, a tap at x = -300 spans -532 to -68, which
    /// crosses -400, so the tooltip is pinned to -400 and shifted right.
    /// </summary>
    public void EquipThumbnailOnClick(Vector3 tooltipPos, Packet2.ItemData data)
    {
        if (!equipThumbnailTooltip)
        {
            equipThumbnailTooltip = Instantiate(Resources.Load<GameObject>("Prefab/UI/Popup/UIEquipTooltip")) as GameObject;
            Function.AttachChild(CityManager.Instance.uiPopup, equipThumbnailTooltip);
        }

        StopCoroutine("EquipThumbnailTooltipCloseChecker");

        //★ tooltip
        equipThumbnailTooltip.SetActive(true);
        equipThumbnailTooltip.animation.Rewind();
        equipThumbnailTooltip.animation.Play();

        /*
         * Clipping 영역 체크
         */
        GameObject temObj = new GameObject();
        Function.AttachChild(draggablePanel.transform.parent.gameObject, temObj);
        temObj.transform.localPosition = draggablePanel.relativePositionOnReset;

        float clippingOrigin = temObj.transform.position.x;
        Destroy(temObj);

        float rootScale = draggablePanel.transform.root.localScale.x;
        float clippingSize = draggablePanel.panel.clipRange.z * rootScale;
        float softness = (draggablePanel.panel.clipping.Equals(UIDrawCall.Clipping.SoftClip)) ? draggablePanel.panel.clipSoftness.x : 0.0f;
        float movePos = softness * rootScale;
        var range = new Vector2(tooltipPos.x - (232.0f * rootScale), tooltipPos.x + (232.0f * rootScale));
        var clippingRange = new Vector2(clippingOrigin - (clippingSize / 2.0f), clippingOrigin + (clippingSize / 2.0f));
        int moveFlag = 0;       // -1 : right 1 : left
        float movePlus = 0.0f;

        // left
        if (range.x < clippingRange.x)
        {
            moveFlag = 1;
            tooltipPos.x = clippingRange.x;
        }

        else if (range.y > clippingRange.y)
        {
            moveFlag = -1;
            tooltipPos.x = clippingRange.y;
        }

        equipThumbnailTooltip.transform.position = tooltipPos;
        if (!moveFlag.Equals(0))
        {
            // The shift moves the tooltip inward by its half width plus the soft clip edge, in the
            // direction set by moveFlag.
            equipThumbnailTooltip.transform.localPosition += Vector3.right * (232.0f + movePos) * moveFlag;
        }

        equipThumbnailTooltip.transform.localPosition += Vector3.back * 100f;

        // Started by name because StopCoroutine with a string stops only coroutines that were
        // started with that same string.
        StartCoroutine("EquipThumbnailTooltipCloseChecker");

        EquipToolTip tooltip = equipThumbnailTooltip.GetComponent<EquipToolTip>();
        string strength = string.Empty;
        string effect = string.Empty;

        // Strength lines appear only for positive totals and are joined by a newline; for example,
        // a base damage of 10 plus 5 gives "+15". A level above 1 is shown minus one, so level 3
        // reads 2. An effect line appears only when effect_set_index is above 0.
        Model.ItemData itemData = Cache.Item.GetData(data.item_index);

        if (null != itemData)
        {           
            int tmp = itemData.damage + data.damage;
            if (0 < tmp)
            {
                strength = (LocalizeManager.Instance.GetUIString("STRIKING_POWER") + " +" + tmp);
            }

            tmp = itemData.health + data.health;
            if (0 < tmp)
            {
                strength += (string.IsNullOrEmpty(strength) ? string.Empty : "\n") + (LocalizeManager.Instance.GetUIString("HEALTH") + " +" + tmp);
            }

            if (0 < itemData.effect_set_index)
            {
                effect = LocalizeManager.Instance.GetEffectString("T" + itemData.effect_set_index);
            }

            tooltip.SetToolTip(LocalizeManager.Instance.GetEquipString("N" + data.item_index), 
                               (GradeEnum)itemData.grade_index,
                               (1 < data.level) ? (data.level - 1).ToString() : string.Empty,
                               ((ItemTypeEnum)itemData.item_type_index).ToString(),
                               ((JobEnum)itemData.job_index).ToString(),
                               strength,
                               effect);
        }
    }

    /// <summary>
    /// The next thumbnail click builds a new tooltip, because a destroyed Unity object tests as
    /// false.
    /// </summary>
    private void OnDisable()
    {
        EquipThumbnailTooltipClose();

        Destroy(equipThumbnailTooltip);
    }

    /// <summary>
    /// Closes the tooltip once the scroll value moves. The check runs only while the open animation
    /// plays, so after the animation ends, scrolling no longer closes it.
    /// </summary>
    private IEnumerator EquipThumbnailTooltipCloseChecker()
    {
        if (!equipThumbnailTooltip)
        {
            yield break;
        }

        float currValue = scroll.scrollValue;

        while (equipThumbnailTooltip.animation.isPlaying)
        {
            if (!currValue.Equals(scroll.scrollValue))
            {
                EquipThumbnailTooltipClose();
            }

            yield return null;
        }
    }

    /// <summary>
    /// Does nothing before the tooltip exists. Otherwise it stops the checker and the animation and
    /// hides the tooltip.
    /// </summary>
    private void EquipThumbnailTooltipClose()
    {
        if (!equipThumbnailTooltip)
        {
            return;
        }

        StopCoroutine("EquipThumbnailTooltipCloseChecker");

        //★ tooltip close
        equipThumbnailTooltip.animation.Stop();
        equipThumbnailTooltip.SetActive(false);
    }

    /// <summary>
    /// Uses 0, which adds no extra index because only positive values are appended.
    /// </summary>
    public void SaleSuccess()
    {
        SaleSuccess(0L);
    }

    /// <summary>
    /// Removes each sold item, together with an optional extra index, from objList, the data list
    /// and the matching inventory map, then hides its row. Equipment uses the itemType tags set in
    /// EquipmentListRefresh. repositionNow asks the grid to lay out again on its next update. The
    /// count label drops by the total number of indices, so "25" with three sold becomes "22".
    /// </summary>
    public void SaleSuccess(long removeUserItemIndex)
    {
        List<long> saleItemIndexList = saleUserItemIndexList;
        if (0 < removeUserItemIndex)
        {
            saleItemIndexList.Add(removeUserItemIndex);
        }

        for (int ix = 0; saleItemIndexList.Count > ix; ix++)
        {
            long userItemIndex = saleItemIndexList[ix];
            string key = (sortType.ToString() + "_" + userItemIndex);

            //찾는 아이템이 리스트에 있다면
            if (objList.ContainsKey(key))
            {
                //obj 제거
                GameObject obj = objList[key];
                objList.Remove(key);

                switch (sortType)
                {
                    case SORTTYPE.Card:
                        var removeCardData = cardDataList.Find(data => data.data.user_item_index == userItemIndex);

                        if (removeCardData != null)
                        {
                            cardDataList.Remove(removeCardData);
                        }

                        if (ElhazData.inventory.card.ContainsKey(userItemIndex))
                        {
                            ElhazData.inventory.card.Remove(userItemIndex);
                        }
                        break;

                    case SORTTYPE.Equipment:
                        var removeEquipmentData = equipmentDataList.Find(data => data.data.user_item_index == userItemIndex);

                        if (removeEquipmentData != null)
                        {
                            equipmentDataList.Remove(removeEquipmentData);
                        }

                        /**
                         * 인덱스로 강제 변환하여 처리
                         */
                        int itemType = removeEquipmentData.itemType;
                        switch (itemType)
                        {
                            case 0:
                                if (ElhazData.inventory.weapon.ContainsKey(userItemIndex))
                                {
                                    ElhazData.inventory.weapon.Remove(userItemIndex);
                                }
                                break;

                            case 1:
                                if (ElhazData.inventory.armor.ContainsKey(userItemIndex))
                                {
                                    ElhazData.inventory.armor.Remove(userItemIndex);
                                }
                                break;

                            case 2:
                                if (ElhazData.inventory.tabard.ContainsKey(userItemIndex))
                                {
                                    ElhazData.inventory.tabard.Remove(userItemIndex);
                                }
                                break;

                            case 3:
                                if (ElhazData.inventory.elemental.ContainsKey(userItemIndex))
                                {
                                    ElhazData.inventory.elemental.Remove(userItemIndex);
                                }
                                break;
                        }
                        break;
                }

                //obj 비활성화를 통해. 목록에서 지운다
                obj.SetActive(false);
            }

            // Drops the sale mark even when no row was bound for this key.
            if (saleList.ContainsKey(key))
            {
                saleList.Remove(key);
            }
        }
        grid.repositionNow = true;
        currentCount.text = (((Int32.Parse(currentCount.text.Trim())) - saleItemIndexList.Count)).ToString();
    }
}
