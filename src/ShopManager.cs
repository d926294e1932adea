/*
 * Runs the shop screen: it lists the available items of the chosen category tab and buys them with
 * game currency through /ItemBuy or through the in-app store. Start loads the prefabs and sets
 * isInit, and tab and purchase actions before that are ignored; SetMenuTab called early only
 * records the tab for Start to open. Buy keeps the product in fields, because the confirm window's
 * callback takes no arguments, and BuyProcess reads them to pick the path. For store payments,
 * isPurchasing is set before the store call, lets store events through, blocks Exit and Buy, and
 * is cleared by whichever outcome arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Torvevan;
using Torvevan.Models;

/// <summary>
/// 상점 Manager
/// </summary>
public class ShopManager : MonoBehaviour 
{
	public UIDraggablePanel draggablePanel = null;

	public UILabel userCoin = null;
	public UILabel userGold = null;
	public UILabel userCash = null;

	public UICheckbox cardTab;		// 카드
	public UICheckbox equipTab;		// 장비
	public UICheckbox itemTab;		// 아이템
	public UICheckbox elTab;		// 캐시 (과금)
	public UICheckbox goldTab;		// 골드
	public UICheckbox etcTab;		// 기타

	public GameObject toolTip = null;

	Object uiListItemPackage;
	Object uiPopupConfirmWindow;

	/// <summary>
	/// The tab currently shown; NULL until the first OnTab.
	/// </summary>
	ShopCategotyEnum shopMenuTab = ShopCategotyEnum.NULL;
	/// <summary>
	/// The tab requested through SetMenuTab and opened by Start; NULL means the card tab.
	/// </summary>
	ShopCategotyEnum tempMenuTab = ShopCategotyEnum.NULL;

	/// <summary>
	/// 구매 확인중인 상품
	/// </summary>
	Packet2.ShopItemData buyItemData = null;
	ShopCategotyEnum buyCategoty = ShopCategotyEnum.NULL;
	/// <summary>
	/// Empty for game-currency products; a store item id sends the purchase to the store instead.
	/// </summary>
	string buyItemID = string.Empty;

	/// <summary>
	/// 스토어 결제 대기중
	/// </summary>
	bool isPurchasing = false;
	/// <summary>
	/// Kept while the server grant request runs so CashItemSuccess can consume it.
	/// </summary>
	PurchaseBuyItem purchaseItem = null;

	bool isInit = false;
	ObserverListener listener = null;

	void Awake()
	{
		// The listener and the three store handlers are removed again in OnDestroy, so a destroyed
		// shop stops receiving store events.
		this.listener = new ObserverListener( gameObject, "UserData", "UserDataUpdateUI" );
		if (null != ObserverManager.Instance)
			ObserverManager.Instance.AddListner(listener);

		InappStore.OnMarketPurchase += OnMarketPurchase;
		InappStore.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
		InappStore.OnMarketPurchaseFailed += OnMarketPurchaseFailed;
	}

	void OnDestroy()
	{
		if (null != ObserverManager.Instance)
			ObserverManager.Instance.RemoveListner(listener);

		InappStore.OnMarketPurchase -= OnMarketPurchase;
		InappStore.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
		InappStore.OnMarketPurchaseFailed -= OnMarketPurchaseFailed;
	}

	IEnumerator Start()
	{
		uiListItemPackage = Resources.Load("Prefab/UI/ListItem/UIListItemPackage");
		uiPopupConfirmWindow = Resources.Load("Prefab/UI/Popup/UIPopupConfirmWindow");

		this.UserDataUpdateUI( ElhazData.userDataRenewal.data );

		PopupSceneManger.Instance.ViewPopupScene();

		// isInit is set one frame later, so OnTab calls before then return early.
		yield return null;

		this.isInit = true;
		OnTab( tempMenuTab.Equals(ShopCategotyEnum.NULL) ? ShopCategotyEnum.CARD : tempMenuTab );
	}

	/// <summary>
	/// 처음 열 탭. CityManager.Shop(tab) : 3 골드, 4 캐시, 그 외 카드
	/// </summary>
	public void SetMenuTab(int tab)
	{
		// Tab 3 opens gold, tab 4 opens cash, and 0 or any other value opens the card tab.
		switch (tab)
		{
		case 3:
			tempMenuTab = ShopCategotyEnum.GOLD;
			break;
		case 4:
			tempMenuTab = ShopCategotyEnum.EL;
			break;
		default:
			tempMenuTab = ShopCategotyEnum.CARD;
			break;
		}

		// Once the shop is running the tab switches at once; before that, Start picks it up.
		if (this.isInit)
			OnTab(tempMenuTab);
	}

	void UserDataUpdateUI( object obj )
	{
		// Anything other than Packet2.UserData is ignored.
		if( obj is Packet2.UserData )
		{
			Packet2.UserData data = obj as Packet2.UserData;

			this.userCoin.text = Function.MonetaryUnit(data.coin);
			this.userGold.text = Function.MonetaryUnit(data.gold);
			this.userCash.text = Function.MonetaryUnit(data.cash);
		}
	}

	#region 탭

	UICheckbox GetTab(ShopCategotyEnum tab)
	{
		switch (tab)
		{
		case ShopCategotyEnum.CARD:		return cardTab;
		case ShopCategotyEnum.EQUIP:	return equipTab;
		case ShopCategotyEnum.ITEM:		return itemTab;
		case ShopCategotyEnum.EL:		return elTab;
		case ShopCategotyEnum.GOLD:		return goldTab;
		case ShopCategotyEnum.ETC:		return etcTab;
		}
		// NULL and unlisted categories have no checkbox, so OnTab then only rebuilds the list.
		return null;
	}

	void OnTab(ShopCategotyEnum tab)
	{
		// Reselecting the tab already shown does not rebuild the list.
		if (!this.isInit || shopMenuTab.Equals(tab))
			return;

		// shopMenuTab changes before the checkbox is checked, so a call back into OnTab for the
		// same tab stops at the guard.
		shopMenuTab = tab;

		UICheckbox checkbox = GetTab(tab);
		if (null != checkbox && !checkbox.isChecked)
			checkbox.isChecked = true;

		SetItemList(tab);
	}

	void CardTab()
	{
		// Each tab handler acts only when its checkbox is now checked, so unchecking a tab does
		// nothing.
		if (cardTab.isChecked) OnTab(ShopCategotyEnum.CARD);
	}

	void EquipTab()
	{
		if (equipTab.isChecked) OnTab(ShopCategotyEnum.EQUIP);
	}

	void ItemTab()
	{
		if (itemTab.isChecked) OnTab(ShopCategotyEnum.ITEM);
	}

	void ElTab()
	{
		if (elTab.isChecked) OnTab(ShopCategotyEnum.EL);
	}

	void GoldTab()
	{
		if (goldTab.isChecked) OnTab(ShopCategotyEnum.GOLD);
	}

	void EtcTab()
	{
		if (etcTab.isChecked) OnTab(ShopCategotyEnum.ETC);
	}

	#endregion

	/// <summary>
	/// 탭의 상품 목록. 과금(EL) 상품은 현재 스토어에 등록된 상품만 보여준다.
	/// </summary>
	void SetItemList(ShopCategotyEnum categoty)
	{
		UIGrid grid = draggablePanel.GetComponentInChildren<UIGrid>();
		Function.RemoveChilds(grid.gameObject);

		// Keeps the available items of this category, ordered by shop_item_index ascending.
		List<Packet2.ShopItemData> shopItemList = ElhazData.totalShopItemList.FindAll((Packet2.ShopItemData d) =>
		{
			return d.available && d.shop_category_index.Equals((int)categoty);
		});
		shopItemList.Sort((Packet2.ShopItemData x, Packet2.ShopItemData y) => { return x.shop_item_index.CompareTo(y.shop_item_index); });

		int count = 0;
		foreach (Packet2.ShopItemData data in shopItemList)
		{
			string itemID = string.Empty;
			if (categoty.Equals(ShopCategotyEnum.EL))
			{
				// Cash products without a billing entry are skipped and are not counted.
				Model.BillingItemData billingItem = Cache.BillingItem.GetData(data.shop_item_index);
				if (null == billingItem)
					continue;

				itemID = billingItem.item_id;
			}

			GameObject listItem = Instantiate(this.uiListItemPackage) as GameObject;
			listItem.name = "shop_" + data.shop_item_index;
			Function.AttachChild( grid.gameObject, listItem );

			ListItemPackage listItemPackage = listItem.GetComponent<ListItemPackage>();
			// Only cash products use the overload that takes the store item id.
			if (string.IsNullOrEmpty(itemID))
				listItemPackage.Init( this, data );
			else
				listItemPackage.Init( this, data, itemID );

			count++;
		}

		grid.Reposition();
		draggablePanel.ResetPosition();
		// More than three items gives a scale of (1, 0, 0), which allows horizontal dragging only.
		// Three or fewer gives zero, so the list cannot be dragged.
		draggablePanel.scale = ( (3 < count) ? Vector3.right : Vector3.zero );
	}

	#region 구매

	/// <summary>
	/// 구매 확인 후 구매. itemID 가 있으면 스토어 결제, 없으면 게임 재화로 /ItemBuy
	/// </summary>
	public void Buy(Packet2.ShopItemData shopItemData, ShopCategotyEnum categotyEnum, string itemID)
	{
		// Ignored before Start finishes, while a store payment is pending, or when there is no
		// product.
		if (!this.isInit || this.isPurchasing || null == shopItemData)
			return;

		this.buyItemData = shopItemData;
		this.buyCategoty = categotyEnum;
		this.buyItemID = itemID;

		GameObject uiPopupConfirmWindow = Instantiate(this.uiPopupConfirmWindow) as GameObject;
		PopupSceneManger.Instance.AttachChildOnUIPanel(uiPopupConfirmWindow);
		PopupConfirmWindow popupConfirmWindow = uiPopupConfirmWindow.GetComponent<PopupConfirmWindow>();
		popupConfirmWindow.Init("BUY");
		popupConfirmWindow.SetBuy(shopItemData, categotyEnum);

		// Nothing is bought unless the player confirms; the popup then runs BuyProcess.
		popupConfirmWindow.ButtonYesFunc = BuyProcess;
	}

	IEnumerator BuyProcess()
	{
		if (string.IsNullOrEmpty(this.buyItemID))
			yield return StartCoroutine(ItemBuyProcess());
		else
			yield return StartCoroutine(StoreBuyProcess());
	}

	IEnumerator ItemBuyProcess()
	{
		// Input stays blocked and the loading indicator stays up until the request returns,
		// whether it succeeds or fails.
		PopupSceneManger.Instance.EventReceive(false);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);

		yield return StartCoroutine(ClientManager.Instance.http.Request("/ItemBuy")
		                            .AddParam("shop_item_index", this.buyItemData.shop_item_index.ToString())
		                            .DoPost(new Module.Http.Success(ItemBuySuccess), new Module.Http.Failure(RequestFailure)));

		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
	}

	IEnumerator ItemBuySuccess(string text)
	{
		Packet2.RewardResult rewardResult = Function.JsonDeserialize<Packet2.RewardResult>(text);

		// 유저 데이터 갱신 (재화)
		StartCoroutine(DataRequest.Instance.RequestUserData());

		// 인벤토리 갱신
		if (null != rewardResult && null != rewardResult.item)
		{
			// Each granted item is written into the inventory.
			foreach (Packet2.ItemData item in rewardResult.item)
				ElhazData.inventory.SetInventoryData(item);
		}

		// Only card and equipment purchases that return at least one reward run the gacha;
		// everything else shows the success message.
		bool isGacha = (this.buyCategoty.Equals(ShopCategotyEnum.CARD) || this.buyCategoty.Equals(ShopCategotyEnum.EQUIP))
			&& null != rewardResult && null != rewardResult.reward && 0 < rewardResult.reward.Count;

		if (isGacha)
		{
			//Gacha 아이템상점 리스트 갱신
			StartCoroutine(ClientManager.Instance.http.Request("/ShopItemList")
				.DoPostVoidFunction((string json) =>
				{
					ElhazData.shopItemList = Function.JsonDeserializeList<Packet2.ShopItemData>(json);
				} ));

			// The shop list refresh started above runs alongside the gacha rather than before it.
			// The last RunGacha argument is true only for card purchases.
			GameObject gacha = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupGacha")) as GameObject;
			Function.AttachChild(CityManager.Instance.uiPopup, gacha, false);

			yield return StartCoroutine(gacha.GetComponent<CardDrawManager>().RunGacha(rewardResult.reward, this.buyCategoty.Equals(ShopCategotyEnum.CARD)));
		}
		else
		{
			PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetSystemString("ITEM_BUY_SUCCESS"));
		}
	}

	/// <summary>
	/// 스토어 결제. 결과는 스토어 이벤트(OnMarketPurchase / Failed / Cancelled)로 온다.
	/// </summary>
	IEnumerator StoreBuyProcess()
	{
		PopupSceneManger.Instance.EventReceive(false);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);

		// Set before the store call so that outcome events arriving afterwards are accepted.
		this.isPurchasing = true;
		InappStore.BuyItem(this.buyItemID, ElhazData.userDataRenewal.data.user_index.ToString());

		// Waits until a failure, a cancel or the end of RequestCashItem clears the flag, and the
		// loading indicator stays up all that time.
		while (this.isPurchasing)
			yield return null;

		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
	}

	void OnMarketPurchase(PurchaseBuyItem buyItem)
	{
		// Store events that arrive while no purchase is pending are ignored.
		if (!this.isPurchasing)
			return;

		StartCoroutine(RequestCashItem(buyItem));
	}

	/// <summary>
	/// 결제된 상품을 서버에 지급 요청하고, 지급되면 스토어에서 소비한다.
	/// </summary>
	IEnumerator RequestCashItem(PurchaseBuyItem buyItem)
	{
		this.purchaseItem = buyItem;

		StringBuilder builder = new StringBuilder();
		bool is_first = true;

		// Builds a JSON object from the extra pairs, for example {"a":"1","b":"2"}. Only values
		// pass through EncodeJsString, and an empty extra gives "{}".
		foreach (KeyValuePair<string, string> item in buyItem.extra)
		{
			if (is_first)
			{
				builder.Append("{");
				is_first = false;
			}
			else
			{
				builder.Append(",");
			}

			builder.AppendFormat("\"{0}\":\"{1}\"", item.Key, JSONObject.EncodeJsString(item.Value));
		}

		if (is_first)
			builder.Append("{");
		builder.Append("}");

		yield return StartCoroutine(ClientManager.Instance.http.Request("/RequestCashItem")
			.AddParam("store", buyItem.storeType.ToString())
			.AddParam("item_id", buyItem.itemId)
			.AddParam("payload", buyItem.payLoad)
			.AddParam("extra", builder.ToString())
			.DoPost(new Module.Http.Success(CashItemSuccess), new Module.Http.Failure(RequestFailure)));

		// Cleared after the request returns, whether it succeeded or failed, which ends the wait
		// in StoreBuyProcess.
		this.purchaseItem = null;
		this.isPurchasing = false;
	}

	IEnumerator CashItemSuccess(string text)
	{
		// The store purchase is consumed only after the server has granted it, using the purchase
		// RequestCashItem holds until its request finishes.
		InappStore.RequestConsume(this.purchaseItem);

		yield return StartCoroutine(DataRequest.Instance.RequestUserData(true));

		PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetSystemString("ITEM_BUY_SUCCESS"));
	}

	void OnMarketPurchaseFailed(string errorMessage)
	{
		if (!this.isPurchasing)
			return;

		Debug.Log("OnMarketPurchaseFailed : " + errorMessage);

		// Clearing the flag ends StoreBuyProcess, which then removes the loading indicator.
		this.isPurchasing = false;
		PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetSystemString("PURCHASE_FAILED"));
	}

	void OnMarketPurchaseCancelled()
	{
		if (!this.isPurchasing)
			return;

		this.isPurchasing = false;
		PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetSystemString("PURCHASE_CANCELLED"));
	}

	/// <summary>
	/// Shared by both /ItemBuy and /RequestCashItem.
	/// </summary>
	IEnumerator RequestFailure(string text, Packet2.Result result)
	{
		// 서버의 reason을 갖고 Localize에서 검색 후 알림 반환.
		PopupSceneManger.Instance.SystemErrorMessageOnUIPanel( LocalizeManager.Instance.GetServerSystemString(result.reason) );
		yield break;
	}

	#endregion

	IEnumerator Option()
	{
		CityManager.Instance.Option();
		yield break;
	}

	void Message()
	{
		// Opens messages only after Start has finished.
		if (this.isInit)
			CityManager.Instance.Message();
	}

	void GoldCharge()
	{
		// The charge buttons jump straight to the gold or cash tab, subject to OnTab's guards.
		OnTab(ShopCategotyEnum.GOLD);
	}

	void CashCharge()
	{
		OnTab(ShopCategotyEnum.EL);
	}

	void Exit()
	{
		// The shop cannot close while a store payment is pending.
		if (this.isInit && !this.isPurchasing)
			PopupSceneManger.Instance.CloseScene();
	}

	void ProgressBarTooltip()
	{
		// Does nothing when no tooltip object is assigned.
		if (toolTip)
			CityManager.Instance.ProgressBarTooltip(toolTip);
	}
}
