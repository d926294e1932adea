/*
 * Fills one shop or inventory row with an item's icon, name, description and either its price or
 * its quantity, and shows the button that fits the item. The shop Init overloads read ShopItemData
 * and pick the background and buy button by category. The inventory overloads read ItemData and,
 * when isUse is true, pick by item type. Awake hides all three buttons first, so only the one that
 * the category or type turns on is visible. Buy passes the row's data to ShopManager, and Use
 * passes it to InventoryManager.
 */
using UnityEngine;
using Packet2;
using System.Collections;

public class ListItemPackage : MonoBehaviour
{
	private ShopManager shopManager;
	
	public UITexture background;
	public UILabel goodsName;
	public UILabel goodsPrice;
	public UILabel goodsCount;
	public UILabel goodsExplanation;
	public UITexture goodsIcon;
	public UITexture priceIcon;
	
	public GameObject belongIcon;
	
	public GameObject buttons;
	public UIImageButton normalBuy;
	public UIImageButton elBuy;
	public UIImageButton use;
	
	private ShopItemData shopItemData;
	private ItemData itemData;
	
	private ShopCategotyEnum categotyEnum = ShopCategotyEnum.NULL;
	public ShopCategotyEnum categoty { get { return categotyEnum; } }
	
	private string itemID = string.Empty;
	/// <summary>
	/// Stays empty unless the three-argument Init was used, and is passed on to ShopManager.Buy.
	/// </summary>
	public string item_ID { get { return itemID; } }
	
	private void Awake ()
	{
		normalBuy.gameObject.SetActive (false);
		elBuy.gameObject.SetActive (false);
		use.gameObject.SetActive (false);
	}
	
	public void Init (ShopManager shopManager, ShopItemData shopItemData, string itemID)
	{
		this.itemID = itemID;
		Init (shopManager, shopItemData);
	}
	
	public void Init (ShopManager shopManager, ShopItemData shopItemData)
	{
		this.shopManager = shopManager;
		SetListItem (shopItemData);
		SetItemTypeInShop ((ShopCategotyEnum)shopItemData.shop_category_index);
	}
	
	public void Init (ItemData itemData)
	{
		Init (itemData, true);
	}
	
	public void Init (ItemData itemData, bool isUse)
	{
		SetListItem (itemData);
		
		if (isUse == true) {
			SetItemTypeInInventory ((ItemTypeEnum)Cache.Item.GetData (itemData.item_index).item_type_index);
		}
	}
	
	private void SetItemTypeInShop (ShopCategotyEnum categotyEnum)
	{
		this.categotyEnum = categotyEnum;
		
		// GOLD and EL share the gold background, but EL gets the el buy button; categories not
		// listed change nothing.
		switch (categotyEnum) {
		case ShopCategotyEnum.CARD:
		case ShopCategotyEnum.EQUIP:
		case ShopCategotyEnum.ITEM:
			background.mainTexture = Resources.Load <Texture> ("Texture/UI/ui_shop_BackRed");
			normalBuy.gameObject.SetActive (true);
			break;
		
		case ShopCategotyEnum.GOLD:
			background.mainTexture = Resources.Load <Texture> ("Texture/UI/ui_shop_BackGold");
			normalBuy .gameObject.SetActive (true);
			break;
			
		case ShopCategotyEnum.EL:
			background.mainTexture = Resources.Load <Texture> ("Texture/UI/ui_shop_BackGold");
			elBuy .gameObject.SetActive (true);
			break;
			
		case ShopCategotyEnum.ETC:
			background.mainTexture = Resources.Load <Texture> ("Texture/UI/ui_shop_BackBlue");
			normalBuy .gameObject.SetActive (true);
			break;
		default :
			break;
		}
		
	}
	
	private void SetItemTypeInInventory (ItemTypeEnum typeEnum)
	{
		// CARD gets only the red background, ITEM also shows the use button, and other types keep
		// their defaults.
		switch (typeEnum) {
		case ItemTypeEnum.CARD:
			background.mainTexture = Resources.Load <Texture> ("Texture/UI/ui_shop_BackRed");
			break;
			
		case ItemTypeEnum.ITEM:
			background.mainTexture = Resources.Load <Texture> ("Texture/UI/ui_shop_BackRed");
			use .gameObject.SetActive (true);
			break;
			
		default :
			break;
		}
	}
	
	private void SetListItem (ShopItemData shopItemData)
	{
		this.shopItemData = shopItemData;
		// Category 4 is treated as a card, so its icon and localisation keys use shop_item_index
		// instead of item_index.
		bool isCard = shopItemData.shop_category_index.Equals (4);
		int iconIndex = isCard == true ? shopItemData.shop_item_index : shopItemData.item_index;
		
		Texture tmpIcon = ElhazData.itemIcon [iconIndex] as Texture;
		if (tmpIcon != null) {
			goodsIcon.mainTexture = tmpIcon;
		}
		
		// A positive buy_cash_item_index selects buy_price and that item's icon; a value of 0
		// falls back to price and cash_item_index.
		int cashIconIndex = 0 < shopItemData.buy_cash_item_index ? shopItemData.buy_cash_item_index : shopItemData.cash_item_index;
		int price = 0 < shopItemData.buy_cash_item_index ? shopItemData.buy_price : shopItemData.price;
		
		tmpIcon = ElhazData.itemIcon [cashIconIndex] as Texture;
		if (tmpIcon != null) {
			priceIcon.mainTexture = tmpIcon;
		}
		
		goodsName.text = LocalizeManager.Instance.GetItemString ("N" + iconIndex.ToString ());
		goodsExplanation.text = LocalizeManager.Instance.GetItemString ("T" + iconIndex.ToString ());
		
		goodsPrice.gameObject.SetActive (true);
		goodsPrice.text = Function.MonetaryUnit (price);
	}
	
	private IEnumerator SetItemImage (int itemIndex)
	{
		// Runs as a coroutine but finishes in its first step.
		Texture itemImage = (Texture)ElhazData.itemIcon [itemIndex];
		if (null != itemImage) {
			goodsIcon.mainTexture = itemImage;
		}
		yield break;
	}
	
	private void SetListItem (ItemData itemData)
	{
		this.itemData = itemData;
		
		StartCoroutine (SetItemImage (itemData.item_index));
				
		goodsName.text = LocalizeManager.Instance.GetItemString ("N" + itemData.item_index.ToString ());
		goodsExplanation.text = LocalizeManager.Instance.GetItemString ("T" + itemData.item_index.ToString ());
		
		goodsCount.gameObject.SetActive (true);
		// The count shows clamped to 0..999, so 1500 displays as 999 and -3 as 0.
		goodsCount.text = Mathf.Clamp (itemData.quantity, 0, 999).ToString ();
		
		if (null != belongIcon) {
			// The belong icon shows only when the item's property index is 2.
			belongIcon.SetActive (Cache.Item.GetData (itemData.item_index).item_property_index.Equals (2));		
		}
			
		
	}
	
	public void SetQuantity (int quantity)
	{
		// Updates only while the count label is active, which SetListItem(ItemData) ensures.
		if (goodsCount.gameObject.activeSelf) {
			goodsCount.text = Mathf.Clamp (quantity, 0, 999).ToString ();
		}
	}
	
	private void Buy ()
	{	
		if (null != shopManager) {
			// A purchase goes through only with a shop manager and either a positive
			// shop_item_index or category 4.
			if (0 < shopItemData.shop_item_index || shopItemData.shop_category_index.Equals (4)) {
				shopManager.Buy (shopItemData, categotyEnum, itemID);
			}
		}
	}
	
	private void Use ()
	{
		PopupSceneManger.Instance.Manager<InventoryManager> ().UseItem (itemData);	
	}
}
