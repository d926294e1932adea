/*
 * Shows one special-shop product. Init stores the manager and ID, fills the name and description
 * from localized keys built from the product index, shows the price and button state, then
 * rebuilds the row of reward entries. Buying passes the stored product and ID back to the manager.
 */
using UnityEngine;
using System.Collections.Generic;
using Packet2;
using System;
using Model;

public class ListItemSpecialShop : MonoBehaviour {
	
	/// <summary>
	/// 상품명.
	/// </summary>
	public UILabel mainTitle;
	
	/// <summary>
	/// 설명 텍스트
	/// </summary>
	public UILabel subTitle;
	
	/// <summary>
	/// 가격
	/// </summary>
	public UILabel price;
	
	/// <summary>
	/// 구매버튼
	/// </summary>
	public UIImageButton buyButton;
	
	public GameObject itemList;
	
	public SpecialShopManager manager;
	
	private ShopItemData shopItemData;
	
	private float offset = 336f;
	
	private string itemID = String.Empty;
	
	public string item_ID {
		get { return itemID; }
	}
	
	
	/// <summary>
	/// 리스트 아이템 초기화.
	/// </summary>
	public void Init(ShopItemData shopItemData, SpecialShopManager manager, bool isButtonActive, string itemID) {
		
		this.manager = manager;
		this.itemID = itemID;
		if(null != shopItemData) {
			this.shopItemData = shopItemData;
			mainTitle.text = LocalizeManager.Instance.GetItemString("N" + shopItemData.shop_item_index); //Localize.
			
			subTitle.text = LocalizeManager.Instance.GetItemString("T" + shopItemData.shop_item_index);
		}
		
		// A positive buy_price wins over price; for example, buy_price 0 and price 500 shows 500.
		int iPrice = shopItemData.buy_price > 0 ? shopItemData.buy_price : shopItemData.price;
		price.text = Function.MonetaryUnit(iPrice);
		buyButton.isEnabled = isButtonActive;
		SetList();
	}
	
	private void SetList() {
		if(null != shopItemData) {
			// Old reward entries are cleared first so that calling Init again does not stack them.
			Function.RemoveChilds(itemList.gameObject);
			List<SpecialShopRewardData> tmpList = Cache.SpecialShopReward.GetList(shopItemData.shop_item_index);
			if(null != tmpList) {
				// This centers the row on zero with offset 336; for example, three rewards give
				// tmpOffset 336 and x positions -336, 0 and 336.
				float tmpOffset = (offset / 2) * (tmpList.Count - 1);
				UnityEngine.Object tmp = Resources.Load("Prefab/UI/ListItem/UIListItemSpecialShopGetItem");
				for(int i = 0 ; i < tmpList.Count ; i++) {
					GameObject instance = Instantiate(tmp) as GameObject;
					instance.name = "UIListItemSpecialShopGetItem_" + i;
					Function.AttachChild(itemList, instance, false);
					instance.transform.localPosition = Vector3.left * (tmpOffset - (offset * i));
					// Only entries after the first show the plus icon.
					instance.GetComponent<ListItemSpecialShopGetItem>().Init((0 < i), tmpList[i].item_index, tmpList[i].quantity);
				}
			}
		}
	}
	
	/// <summary>
	/// 구매하기.
	/// </summary>
	private void Buy() {
		// With no manager set, buying does nothing.
		if(null != manager) {
			manager.Buy(shopItemData, itemID);
		}
	}
}
