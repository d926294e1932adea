/*
 * Manages one equipment slot of a card. Init sets the owning card's user item index and the slot
 * priority. SetData checks that the item's type matches the slot and opens a confirm popup; on
 * confirm, EquipAdd posts /EquipAdd and EquipAddSuccess updates the card in ElhazData.inventory,
 * locks the item, notifies target and shows the thumbnail. Remove opens a popup with a grade-based
 * gold cost; on confirm, EquipRemove posts /EquipRemove with the priority, and EquipRemoveSuccess
 * clears the card's equip field, unlocks the item and empties the slot. data, cache and
 * isSetEquipment are shared by these steps, and SlotClear resets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Model;
using UnityEngine;

class State
{
    public int damage { get; set; }
    public int health { get; set; }
}

public class EquipmentSlotData : MonoBehaviour
{
    /// <summary>
    /// SetData casts its int to this enum, so 0 matches WEAPON and 1 matches ARMOR, while NONE (-1)
    /// matches no item type above -1.
    /// </summary>
    public enum ITEMTYPE
    {
        NONE = -1, WEAPON, ARMOR, EMBLEM, SPIRIT
    }

    public bool isSelect { get; set; }

	public UISprite thumbnail = null;
	public GameObject target = null;
	public string selectFunctionName = string.Empty;
    public string removeFunctionName = string.Empty;
    public string setDataFunctionName = string.Empty;
    /// <summary>
    /// The static item record from Cache.Item, filled by SetImage; damage, health and the removal
    /// cost read it.
    /// </summary>
    private ItemData cache = null;
    private Packet2.ItemData data = null;
    /// <summary>
    /// Set by SetImage and cleared only by SlotClear. While it is true, SetData ignores new items.
    /// </summary>
    private bool isSetEquipment = false;
    public GameObject closeButton = null;
    /// <summary>
    /// User item index of the card that owns this slot. Both server calls stop early unless Init
    /// set it above zero.
    /// </summary>
    private long baseCardUserItemIndex = 0;

    /// <summary>
    /// Slot number 1 to 4, selecting equip1 to equip4 and the weapon, armor, tabard or elemental
    /// dictionary.
    /// </summary>
    private int priority = 0;
    public ITEMTYPE itemType = ITEMTYPE.NONE;

	public void SlotClear()
	{
        data = null;
        cache = null;
        isSetEquipment = false;
        isSelect = false;
        if (thumbnail)
            thumbnail.gameObject.SetActive(false);

        if (null != closeButton)
        {
            closeButton.SetActive(false);
        }
	}

    public int damage
    {
        get 
        {
            // Returns 0 unless both the static and the per-item records are present, so an empty
            // or cancelled slot adds no stats.
            if (null != cache && null != data)
            {
                // Total is the base stat plus the item's own stat, e.g. 30 plus 5 gives 35.
                return cache.damage + data.damage;
            }
            return 0;
        }
    }

    public int health
    {
        get
        {
            if (null != cache && null != data)
            {
                return cache.health + data.health;
            }
            return 0;
        }
    }

    public void Init(long baseCardUserItemIndex, int priority)
    {
        this.baseCardUserItemIndex = baseCardUserItemIndex;
        this.priority = priority;

        if (null != closeButton)
        {
            closeButton.SetActive(false);
        }
    }

    /// <summary>
    /// Shows an item that is already equipped without a server call; SetImage also sets
    /// isSetEquipment.
    /// </summary>
    public void InitSet(Packet2.ItemData data)
    {
        this.data = data;
        StartCoroutine(SetImage(data));
        if (null != closeButton)
        {
            closeButton.SetActive(true);
        }
    }

    public void SetData(Packet2.ItemData data, int itemType)
    {
        if (!isSetEquipment)
        {
            // A drop whose type does not match the slot only shows an error, and data is left
            // unchanged.
            if (!(this.itemType).Equals((ITEMTYPE)itemType))
            {
                ClientManager.Instance.SystemErrorMessage(Function.Find("UIPopup"), LocalizeManager.Instance.GetSystemString("WRONG_EQUIP_PART"));
                return;
            }
            // data is stored before confirmation so that SetDataExecute can send it; SetDataCancle
            // clears it again.
            this.data = data;
            GameObject prefab = Resources.Load<GameObject>("Prefab/UI/Popup/UIPopupEquipmentConfirm");
            GameObject popup = Instantiate(prefab) as GameObject;
            Function.AttachChild(CityManager.Instance.uiPopup, popup);

            PopupEquipmentConfirm popupEquipmentConfirm = popup.GetComponent<PopupEquipmentConfirm>();
            popupEquipmentConfirm.Init(LocalizeManager.Instance.GetUIString("EQUIPMENT_ARM"), 
                LocalizeManager.Instance.GetSystemString("WARNNING_SET_EQUIP"), 
                LocalizeManager.Instance.GetSystemString("SET_EQUIP_CHECK_TEXT"));
            popupEquipmentConfirm.ExecuteEvent = this.SetDataExecute;
            popupEquipmentConfirm.CancleEvent = this.SetDataCancle;
        }
    }

    public Packet2.ItemData GetData()
    {
        return data;
    }

    private IEnumerator SetDataExecute()
    {          
        StartCoroutine(EquipAdd(data));
        yield break;
    }

    private IEnumerator SetDataCancle()
    {
        data = null;
        yield break;
    }

    private IEnumerator EquipAdd(Packet2.ItemData data)
    {
        // Nothing is sent when there is no item or when Init has not set a positive card index.
        if (null == data || 0L >= baseCardUserItemIndex) yield break;

		// Input is turned off here; success and failure both turn 2D input back on through
		// EventReceiveOnly2DActive.
		CityManager.Instance.EventReceive(false);

		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);

		yield return StartCoroutine(ClientManager.Instance.http.Request("/EquipAdd")
			.AddParam("user_item_index", baseCardUserItemIndex.ToString())
			.AddParam("equip_user_item_index", data.user_item_index.ToString())
			.DoPost(this.EquipAddSuccess, this.RequestFailure));
    }

    private IEnumerator EquipAddSuccess(string text)
    {
        ElhazData.itemData = ElhazData.inventory.GetCardData(baseCardUserItemIndex).variableData;

		if (null != ElhazData.itemData)
		{
			// The card entry is removed and added again below as a new CardData built from the
			// updated data.
			ElhazData.inventory.card.Remove(baseCardUserItemIndex);

            // The priority picks the equip field and the dictionary whose entry is locked. Any
            // other value changes neither, but data.is_lock is still set.
            switch (priority)
            {
                case 1:
                    ElhazData.itemData.equip1 = data.user_item_index;
                    if (ElhazData.inventory.weapon.ContainsKey(data.user_item_index))
                    {
                        ElhazData.inventory.weapon[data.user_item_index].is_lock = 1;
                    }
                    break;
                case 2:
                    ElhazData.itemData.equip2 = data.user_item_index;
                    if (ElhazData.inventory.armor.ContainsKey(data.user_item_index))
                    {
                        ElhazData.inventory.armor[data.user_item_index].is_lock = 1;
                    }
                    break;
                case 3:
                    ElhazData.itemData.equip3 = data.user_item_index;
                    if (ElhazData.inventory.tabard.ContainsKey(data.user_item_index))
                    {
                        ElhazData.inventory.tabard[data.user_item_index].is_lock = 1;
                    }
                    break;
                case 4:
                    ElhazData.itemData.equip4 = data.user_item_index;
                    if (ElhazData.inventory.elemental.ContainsKey(data.user_item_index))
                    {
                        ElhazData.inventory.elemental[data.user_item_index].is_lock = 1;
                    }
                    break;
            }
            data.is_lock = 1;

            ElhazData.inventory.card.Add(baseCardUserItemIndex, new CardData(ElhazData.itemData));

            // target gets this slot's GameObject, so the receiver can read the item through
            // GetData.
            if (null != data && target && !string.IsNullOrEmpty(setDataFunctionName))
            {
                target.SendMessage(setDataFunctionName, this.gameObject, SendMessageOptions.DontRequireReceiver);
            }

            StartCoroutine(SetImage(data));

            if (null != closeButton)
            {
                closeButton.SetActive(true);
            }
		}

        ClientManager.Instance.DestroyCommonLoading();
        PopupSceneManger.Instance.EventReceiveOnly2DActive();
        yield break;
    }

    private IEnumerator RequestFailure(string text, Packet2.Result result)
    {
		// The server's reason code is looked up as a localized string before it is shown.
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
        ClientManager.Instance.DestroyCommonLoading();
        PopupSceneManger.Instance.EventReceiveOnly2DActive();
        yield break;
    }

    private IEnumerator SetImage(Packet2.ItemData data)
    {
        isSetEquipment = true;
        // cache is set here, so damage, health and Remove work only after an image has been set.
        cache = Cache.Item.GetData(data.item_index);
        switch ((ItemTypeEnum)cache.item_type_index)
        {
            case ItemTypeEnum.WEAPON:
                thumbnail.atlas = ElhazData.itemWeapon;
                break;
            case ItemTypeEnum.ARMOR:
                thumbnail.atlas = ElhazData.itemArmor;
                break;
            default:
                break;
        }
        // The thumbnail sprite name is the item index, as with the upgrade effect sprites.
        thumbnail.spriteName = data.item_index.ToString();
        thumbnail.gameObject.SetActive(true);
        yield break;
    }

	public void OnClick()
	{
		// 데이터의 존재 여부 확인하여 이벤트 처리
		if (data != null && target && !string.IsNullOrEmpty(selectFunctionName) && !isSelect)
		{
			target.SendMessage(selectFunctionName, this.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

    private void Remove()
    {
        GameObject prefab = Resources.Load<GameObject>("Prefab/UI/Popup/UIPopupEquipmentConfirm");
        GameObject popup = Instantiate(prefab) as GameObject;
        Function.AttachChild(CityManager.Instance.uiPopup, popup);

        PopupEquipmentConfirm popupEquipmentConfirm = popup.GetComponent<PopupEquipmentConfirm>();

        // Removal cost by grade_index: 2 gives 100, 3 gives 300, 4 gives 700, 5 gives 1500, 6
        // gives 3200, and any other value stays at 20.
        int gold = 20;
        switch(cache.grade_index)
        {
            case 2:
                gold = 100;
                break;
            case 3:
                gold = 300;
                break;
            case 4:
                gold = 700;
                break;
            case 5:
                gold = 1500;
                break;
            case 6:
                gold = 3200;
                break;
        }
        popupEquipmentConfirm.Init(LocalizeManager.Instance.GetUIString("EQUIPMENT_RETRIEVE"), 
            LocalizeManager.Instance.GetSystemString("WARNNING_EQUIPMENT_RETRIEVE"),
            LocalizeManager.Instance.GetSystemString("EQUIPMENT_RETRIEVE_CHECK_TEXT"));
	    popupEquipmentConfirm.SetChargeData(Function.MonetaryUnit(gold), LocalizeManager.Instance.GetUIString("RETRIEVE_COST"));
        popupEquipmentConfirm.ExecuteEvent = this.RemoveExecute;
    }

    private IEnumerator RemoveExecute()
    {
        // Waits for the whole request, success or failure, before this coroutine ends.
        yield return StartCoroutine(EquipRemove(data));
    }

    private IEnumerator EquipRemove(Packet2.ItemData data)
    {
        if (null == data || 0L >= baseCardUserItemIndex) yield break;

		CityManager.Instance.EventReceive(false);

        ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);

        this.data = data;

        yield return StartCoroutine(ClientManager.Instance.http.Request("/EquipRemove")
            .AddParam("user_item_index", baseCardUserItemIndex.ToString())
            .AddParam("priority", priority.ToString())
			.DoPost(this.EquipRemoveSuccess, this.RequestFailure));
    }

    private IEnumerator EquipRemoveSuccess(string text)
    {
        // The response is parsed only for identity, which is the key of the item to unlock.
        Packet2.Result result = Function.JsonDeserialize<Packet2.Result>(text);
        if (ElhazData.inventory.card.ContainsKey(baseCardUserItemIndex))
        {
            CardData cardData = ElhazData.inventory.GetCardData(baseCardUserItemIndex);
            switch (priority)
            {
                case 1:
                    cardData.variableData.equip1 = 0L;
                    if (ElhazData.inventory.weapon.ContainsKey(result.identity))
                    {
                        ElhazData.inventory.weapon[result.identity].is_lock = 0;
                    }
                    break;
                case 2:
                    cardData.variableData.equip2 = 0L;
                    if (ElhazData.inventory.armor.ContainsKey(result.identity))
                    {
                        ElhazData.inventory.armor[result.identity].is_lock = 0;
                    }
                    break;
                case 3:
                    cardData.variableData.equip3 = 0L;
                    if (ElhazData.inventory.tabard.ContainsKey(result.identity))
                    {
                        ElhazData.inventory.tabard[result.identity].is_lock = 0;
                    }
                    break;
                case 4:
                    cardData.variableData.equip4 = 0L;
                    if (ElhazData.inventory.elemental.ContainsKey(result.identity))
                    {
                        ElhazData.inventory.elemental[result.identity].is_lock = 0;
                    }
                    break;
            }
            // The entry is replaced with a new CardData built from the changed data, and
            // ElhazData.itemData is pointed at that same data.
            ElhazData.inventory.card[baseCardUserItemIndex] = new CardData(cardData.variableData);
            ElhazData.itemData = cardData.variableData;
        }

        // Runs before SlotClear because SlotClear sets data to null, and this check needs data to
        // still be set.
        if (null != data && target && !string.IsNullOrEmpty(removeFunctionName))
        {
            target.SendMessage(removeFunctionName, this.gameObject, SendMessageOptions.DontRequireReceiver);
        }
        SlotClear();

        ClientManager.Instance.DestroyCommonLoading();
        PopupSceneManger.Instance.EventReceiveOnly2DActive();
        yield break;
    }
}
