/*
 * Displays one equipment entry in an item list and runs its equip, sale and promotion actions.
 * Init stores the item, its kind, the callbacks and the owning ItemListManager, then builds labels
 * and buttons from the item's cache row plus its own bonuses. CheckCompare can then mark the entry
 * against a card's gear of the same kind. Equip posts for the manager's base equip card and, on
 * success, updates the lock flags, the card's slot and the shared data before firing RenewalEvent.
 * Sale and Promotion pass the item on through shared fields, then call the callbacks from Init.
 */
using UnityEngine;
using Packet2;
using System.Collections;

public class ListItemEquipment : MonoBehaviour
{
	private ItemListManager itemListManager;
	
	public UISprite thumbnail;
	public UILabel equipName;
	public UILabel equipState;
	public UILabel equipEffect;
	public Localizer limitPart;
	public Localizer limitJob;
	
	/// <summary>
	/// 장착중 표시
	/// </summary>
	public GameObject lockObj;
	public GameObject disableObj;
	
	/// <summary>
	/// 선택한 카드의 같은 부위 장비와 비교
	/// </summary>
	public GameObject compareUp;
	public GameObject compareDown;
	
	public GameObject buttonEquip;
	public GameObject buttonSale;
	public GameObject buttonPromotion;
	
	public ItemListManager.EventFunc RenewalEvent;
	private ItemListManager.EventFunc SaleEventFunc;
	private ItemListManager.EventFunc PromotionEventFunc;
	
	private ItemData itemData;
	
	/// <summary>
	/// 0 : 무기, 1 : 방어구, 2 : 전용장비, 3 : 정령
	/// </summary>
	private int itemType;
	private bool isVisible = true;
	private bool isEquipPossible = false;
	/// <summary>
	/// Cleared while an equip request runs, so a second Equip call exits at once; set again once
	/// the request finishes.
	/// </summary>
	private bool isEvent = true;
	
	public void Init (ItemData itemData, int itemType, ItemListManager.EventFunc SaleEventFunc, ItemListManager.EventFunc PromotionEventFunc, bool isVisible, bool isEquipPossible, ItemListManager manager)
	{
		this.itemData = itemData;
		this.itemType = itemType;
		this.SaleEventFunc = SaleEventFunc;
		this.PromotionEventFunc = PromotionEventFunc;
		this.isVisible = isVisible;
		this.isEquipPossible = isEquipPossible;
		itemListManager = manager;
		
		Model.ItemData cache = Cache.Item.GetData (itemData.item_index);
		if (null == cache) {
			return;
		}
		
		SetThumbnail (cache);
		
		// Grades not matched below keep the white N tag; the bracketed codes are NGUI color tags
		// closed by [-].
		string grade = "[FFFFFF]N[-]";
		switch ((GradeEnum)cache.grade_index) {
		case GradeEnum.RARE:
			grade = "[7AFF66]R[-]";
			break;
		case GradeEnum.SPECIAL:
			grade = "[3EB8FF]S[-]";
			break;
		case GradeEnum.HERO:
			grade = "[BA8AFF]H[-]";
			break;
		case GradeEnum.SUPER_HERO:
			grade = "[FF661A]SH[-]";
			break;
		case GradeEnum.LEGEND:
			grade = "[FCE610]L[-]";
			break;
		}
		
		// Level 1 shows no suffix, and level 3 shows +2, because the suffix is the level minus
		// one.
		string level = (1 < itemData.level) ? " [BC95FE]+" + (itemData.level - 1) + "[-]" : string.Empty;
		equipName.text = grade + " [E6C69B]" + LocalizeManager.Instance.GetEquipString ("N" + itemData.item_index) + "[-]" + level;
		
		string state = string.Empty;
		// Each shown stat is the base value plus the item's bonus, so damage 10 with bonus 5 shows
		// +15; totals of zero or less are left out.
		int damage = cache.damage + itemData.damage;
		if (0 < damage) {
			state = LocalizeManager.Instance.GetUIString ("STRIKING_POWER") + " +" + damage;
		}
		
		int health = cache.health + itemData.health;
		if (0 < health) {
			state += (string.IsNullOrEmpty (state) ? string.Empty : "\n") + LocalizeManager.Instance.GetUIString ("HEALTH") + " +" + health;
		}
		equipState.text = state;
		
		equipEffect.text = (0 < cache.effect_set_index) ? LocalizeManager.Instance.GetEffectString ("T" + cache.effect_set_index) : string.Empty;
		
		limitPart.Key = ((ItemTypeEnum)cache.item_type_index).ToString ();
		limitJob.Key = ((JobEnum)cache.job_index).ToString ();
		
		// is_lock above zero marks an item worn on a card; worn items get neither the equip nor
		// the sale button.
		bool isEquip = 0 < itemData.is_lock;
		lockObj.SetActive (isEquip);
		disableObj.SetActive (!isVisible);
		
		// 카드에 장착할 때는 장착 버튼, 그 외는 판매/강화 버튼
		buttonEquip.SetActive (isEquipPossible && isVisible && !isEquip);
		buttonSale.SetActive (!isEquipPossible && !isEquip);
		buttonPromotion.SetActive (!isEquipPossible);
		
		compareUp.SetActive (false);
		compareDown.SetActive (false);
	}
	
	/// <summary>
	/// Only weapon and armor switch the atlas; other kinds keep the sprite's current atlas, and the
	/// sprite name is always the item index.
	/// </summary>
	private void SetThumbnail (Model.ItemData cache)
	{
		switch ((ItemTypeEnum)cache.item_type_index) {
		case ItemTypeEnum.WEAPON:
			thumbnail.atlas = ElhazData.itemWeapon;
			break;
		case ItemTypeEnum.ARMOR:
			thumbnail.atlas = ElhazData.itemArmor;
			break;
		default:
			break;
		}
		thumbnail.spriteName = cache.item_index.ToString ();
		thumbnail.gameObject.SetActive (true);
	}
	
	/// <summary>
	/// Compares this item's score with the card's worn item of the same kind; an empty slot scores
	/// 0, so any item with a positive score shows the up arrow. Equal scores or disabled entries
	/// show neither arrow.
	/// </summary>
	public void CheckCompare (CardData cardData)
	{
		if (null == itemData || null == cardData) {
			return;
		}
		
		ItemData equipData = null;
		switch (itemType) {
		case 0:
			equipData = ElhazData.inventory.GetWeaponData (cardData.variableData.equip1);
			break;
		case 1:
			equipData = ElhazData.inventory.GetArmorData (cardData.variableData.equip2);
			break;
		case 2:
			equipData = ElhazData.inventory.GetTabardData (cardData.variableData.equip3);
			break;
		case 3:
			equipData = ElhazData.inventory.GetElementalData (cardData.variableData.equip4);
			break;
		}
		
		// 장착중인 장비 자신은 비교하지 않는다
		if (null != equipData && equipData.user_item_index.Equals (itemData.user_item_index)) {
			compareUp.SetActive (false);
			compareDown.SetActive (false);
			return;
		}
		
		int value = GetStatus (itemData);
		int equipValue = (null != equipData) ? GetStatus (equipData) : 0;
		
		compareUp.SetActive (isVisible && value > equipValue);
		compareDown.SetActive (isVisible && value < equipValue);
	}
	
	/// <summary>
	/// Adds base plus bonus damage and health into one score, so damage 12 and health 30 give 42; a
	/// missing cache row scores 0.
	/// </summary>
	private int GetStatus (ItemData data)
	{
		Model.ItemData cache = Cache.Item.GetData (data.item_index);
		if (null == cache) {
			return 0;
		}
		return (cache.damage + data.damage) + (cache.health + data.health);
	}
	
	/// <summary>
	/// 선택한 카드에 장착
	/// </summary>
	private IEnumerator Equip ()
	{
		// Nothing is sent unless equip mode is on and the manager has a base card selected.
		if (!isEvent || !isEquipPossible || null == itemListManager || null == itemListManager.baseEquipCard) {
			yield break;
		}
		isEvent = false;
		
		CardData baseCard = itemListManager.baseEquipCard;
		
		// Input is blocked and a loading indicator shown for the whole request, then both are
		// undone after DoPost finishes, whichever callback ran.
		PopupSceneManger.Instance.EventReceive (false);
		ClientManager.Instance.GetCommonLoading (CityManager.Instance.uiPopup);
		
		yield return StartCoroutine (ClientManager.Instance.http.Request ("/EquipAdd")
			.AddParam ("user_item_index", baseCard.variableData.user_item_index.ToString ())
			.AddParam ("equip_user_item_index", itemData.user_item_index.ToString ())
			.DoPost (EquipSuccess, RequestFailure));
		
		ClientManager.Instance.DestroyCommonLoading ();
		PopupSceneManger.Instance.EventReceiveOnly2DActive ();
		isEvent = true;
	}
	
	private IEnumerator EquipSuccess (string text)
	{
		ItemData cardItem = itemListManager.baseEquipCard.variableData;
		
		// 같은 부위에 장착되어 있던 장비는 해제
		ItemData preEquip = null;
		switch (itemType) {
		case 0:
			preEquip = ElhazData.inventory.GetWeaponData (cardItem.equip1);
			cardItem.equip1 = itemData.user_item_index;
			break;
		case 1:
			preEquip = ElhazData.inventory.GetArmorData (cardItem.equip2);
			cardItem.equip2 = itemData.user_item_index;
			break;
		case 2:
			preEquip = ElhazData.inventory.GetTabardData (cardItem.equip3);
			cardItem.equip3 = itemData.user_item_index;
			break;
		case 3:
			preEquip = ElhazData.inventory.GetElementalData (cardItem.equip4);
			cardItem.equip4 = itemData.user_item_index;
			break;
		}
		
		if (null != preEquip) {
			// The replaced item is unlocked and this one locked, so the lock rule used by Init and
			// Sale follows the new state.
			preEquip.is_lock = 0;
		}
		itemData.is_lock = 1;
		
		if (ElhazData.inventory.card.ContainsKey (cardItem.user_item_index)) {
			// The inventory entry is replaced with a new CardData built from the updated data, but
			// only when the card is already listed.
			ElhazData.inventory.card [cardItem.user_item_index] = new CardData (cardItem);
		}
		ElhazData.itemData = cardItem;
		
		if (null != RenewalEvent) {
			RenewalEvent ();
		}
		yield break;
	}
	
	private IEnumerator RequestFailure (string text, Result result)
	{
		ClientManager.Instance.SystemErrorMessage (CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString (result.reason));
		yield break;
	}
	
	/// <summary>
	/// 판매 - 판매할 장비는 ItemListManager.saleEquipmentUserItemIndex
	/// </summary>
	private void Sale ()
	{
		// Worn items cannot be sold; the index is stored on the manager so the sale callback can
		// find the item.
		if (null == itemData || 0 < itemData.is_lock) {
			return;
		}
		
		if (null != itemListManager) {
			itemListManager.saleEquipmentUserItemIndex = itemData.user_item_index;
		}
		
		if (null != SaleEventFunc) {
			SaleEventFunc ();
		}
	}
	
	/// <summary>
	/// 강화 - 대상 장비는 ElhazData.itemData
	/// </summary>
	private void Promotion ()
	{
		if (null == itemData) {
			return;
		}
		
		ElhazData.itemData = itemData;
		
		if (null != PromotionEventFunc) {
			PromotionEventFunc ();
		}
	}
}
