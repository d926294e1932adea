/*
 * Shows the special shop and runs its purchases. Start loads the user's shop list from the server
 * and fills a grid with each available shop item that has special-shop rewards. Buy remembers the
 * chosen item and opens a confirm popup, whose yes button runs BuyProcess. An item without a
 * billing id is bought with game currency through /ItemBuy. Otherwise BuyProcess starts a store
 * payment and waits until the store callbacks or RequestCashItem clear isPurchasing. After a
 * successful buy, BuyComplete requests the list again and rebuilds the grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Packet2;
using Model;
using Torvevan;
using Torvevan.Models;

/// <summary>
/// 스페셜 상점 Manager. 상품 구성은 Cache.SpecialShopReward.
/// </summary>
public class SpecialShopManager : MonoBehaviour {
	
	public UIDraggablePanel draggablePanel;
	
	public UILabel userCoin;
	public UILabel userGold;
	public UILabel userCash;
	
	public GameObject toolTip;
	
	private Object uiListItemSpecialShop;
	private Object uiPopupConfirmWindow;
	
	/// <summary>
	/// 구매 확인중인 상품.
	/// </summary>
	private ShopItemData buyItemData;
	/// <summary>
	/// Empty selects the game-currency path in BuyProcess; it is set together with buyItemData in
	/// Buy.
	/// </summary>
	private string buyItemID = string.Empty;
	
	/// <summary>
	/// 스토어 결제 대기중.
	/// </summary>
	private bool isPurchasing = false;
	/// <summary>
	/// Held from OnMarketPurchase until the grant request ends, because CashItemSuccess consumes
	/// this purchase; it is nulled afterwards.
	/// </summary>
	private PurchaseBuyItem purchaseItem;
	
	/// <summary>
	/// Set only at the end of Start, after the grid is built; Buy and the button handlers ignore
	/// input until then.
	/// </summary>
	private bool isInit = false;
	private ObserverListener listener;
	
	void Awake() {
		listener = new ObserverListener(gameObject, "UserData", "UserDataUpdateUI");
		if(null != ObserverManager.Instance) {
			ObserverManager.Instance.AddListner(listener);
		}
		
		// These handlers are removed again in OnDestroy, so a destroyed shop receives no store
		// callbacks.
		InappStore.OnMarketPurchase += OnMarketPurchase;
		InappStore.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
		InappStore.OnMarketPurchaseFailed += OnMarketPurchaseFailed;
	}
	
	void OnDestroy() {
		if(null != ObserverManager.Instance) {
			ObserverManager.Instance.RemoveListner(listener);
		}
		
		InappStore.OnMarketPurchase -= OnMarketPurchase;
		InappStore.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
		InappStore.OnMarketPurchaseFailed -= OnMarketPurchaseFailed;
	}
	
	IEnumerator Start() {
		uiListItemSpecialShop = Resources.Load("Prefab/UI/ListItem/UIListItemSpecialShop");
		uiPopupConfirmWindow = Resources.Load("Prefab/UI/Popup/UIPopupConfirmWindow");
		
		// Fills the currency labels from cached data before the server list arrives.
		UserDataUpdateUI(ElhazData.userDataRenewal.data);
		
		// 유저별 구매 가능 여부.
		yield return StartCoroutine(RequestShopItemList());
		
		SetItemList();
		
		PopupSceneManger.Instance.ViewPopupScene();
		isInit = true;
	}
	
	void UserDataUpdateUI(object obj) {
		// Any object that is not UserData is ignored, and the labels keep their text.
		if(obj is UserData) {
			UserData data = obj as UserData;
			
			userCoin.text = Function.MonetaryUnit(data.coin);
			userGold.text = Function.MonetaryUnit(data.gold);
			userCash.text = Function.MonetaryUnit(data.cash);
		}
	}
	
	private IEnumerator RequestShopItemList() {
		// Replaces ElhazData.shopItemList as a whole; SetItemList reads it for per-user
		// availability.
		yield return StartCoroutine(ClientManager.Instance.http.Request("/ShopItemList").DoPostVoidFunction((string json) => {
			ElhazData.shopItemList = Function.JsonDeserializeList<ShopItemData>(json);
		}));
	}
	
	/// <summary>
	/// 보상 구성(SpecialShopReward)이 있는 상품이 스페셜 상품.
	/// </summary>
	private void SetItemList() {
		UIGrid grid = draggablePanel.GetComponentInChildren<UIGrid>();
		Function.RemoveChilds(grid.gameObject);
		
		// An item qualifies only if it is available and has at least one reward row; an item whose
		// reward list is null or empty is left out.
		List<ShopItemData> specialList = ElhazData.totalShopItemList.FindAll((ShopItemData d) => {
			List<SpecialShopRewardData> rewardList = Cache.SpecialShopReward.GetList(d.shop_item_index);
			return d.available && null != rewardList && 0 < rewardList.Count;
		});
		// Ascending by shop_item_index, so items with indexes 12, 7 and 30 are shown as 7, 12, 30.
		specialList.Sort((ShopItemData x, ShopItemData y) => { return x.shop_item_index.CompareTo(y.shop_item_index); });
		
		foreach(ShopItemData data in specialList) {
			// 구매 가능 여부는 유저 상점 정보 우선.
			ShopItemData userData = ElhazData.shopItemList.Find((ShopItemData d) => { return d.shop_item_index.Equals(data.shop_item_index); });
			// The user's entry wins when one exists: if the total list says is_usable true but the
			// user entry says false, the button is inactive.
			bool isButtonActive = (null != userData) ? userData.is_usable : data.is_usable;
			
			BillingItemData billingItem = Cache.BillingItem.GetData(data.shop_item_index);
			// An item without a billing entry gets an empty id, which sends Buy down the
			// game-currency path.
			string itemID = (null != billingItem) ? billingItem.item_id : string.Empty;
			
			GameObject instance = Instantiate(uiListItemSpecialShop) as GameObject;
			instance.name = "UIListItemSpecialShop_" + data.shop_item_index;
			Function.AttachChild(grid.gameObject, instance);
			instance.GetComponent<ListItemSpecialShop>().Init(data, this, isButtonActive, itemID);
		}
		
		// Runs after all rows are attached, so the grid lays them out together, and the panel
		// scrolls back to its start.
		grid.Reposition();
		draggablePanel.ResetPosition();
	}
	
	/// <summary>
	/// 구매 확인 후 구매. itemID 가 있으면 스토어 결제, 없으면 게임 재화로 /ItemBuy.
	/// </summary>
	public void Buy(ShopItemData shopItemData, string itemID) {
		// Returns early before Start finishes, during a pending store payment, or for a null item,
		// so buyItemData cannot be replaced mid-purchase.
		if(!isInit || isPurchasing || null == shopItemData) {
			return;
		}
		
		buyItemData = shopItemData;
		buyItemID = itemID;
		
		GameObject popup = Instantiate(uiPopupConfirmWindow) as GameObject;
		PopupSceneManger.Instance.AttachChildOnUIPanel(popup);
		PopupConfirmWindow popupConfirmWindow = popup.GetComponent<PopupConfirmWindow>();
		popupConfirmWindow.Init("BUY");
		popupConfirmWindow.SetBuy(shopItemData, (ShopCategotyEnum)shopItemData.shop_category_index);
		
		popupConfirmWindow.ButtonYesFunc = BuyProcess;
	}
	
	private IEnumerator BuyProcess() {
		// Input is blocked and a loading view is shown; both are restored at the end on either
		// path.
		PopupSceneManger.Instance.EventReceive(false);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		
		if(string.IsNullOrEmpty(buyItemID)) {
			yield return StartCoroutine(ClientManager.Instance.http.Request("/ItemBuy")
				.AddParam("shop_item_index", buyItemData.shop_item_index.ToString())
				.DoPost(new Module.Http.Success(ItemBuySuccess), new Module.Http.Failure(RequestFailure)));
		}
		else {
			// Set before BuyItem, so a store callback raised during the call passes the
			// isPurchasing guards.
			isPurchasing = true;
			InappStore.BuyItem(buyItemID, ElhazData.userDataRenewal.data.user_index.ToString());
			
			// Waits frame by frame until cancel, failure, or the end of the grant request clears
			// the flag.
			while(isPurchasing) {
				yield return null;
			}
		}
		
		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
	}
	
	private IEnumerator ItemBuySuccess(string text) {
		RewardResult rewardResult = Function.JsonDeserialize<RewardResult>(text);
		
		// Started without waiting, so the user-data refresh runs alongside the inventory update
		// and the list reload.
		StartCoroutine(DataRequest.Instance.RequestUserData());
		
		if(null != rewardResult && null != rewardResult.item) {
			foreach(Packet2.ItemData item in rewardResult.item) {
				ElhazData.inventory.SetInventoryData(item);
			}
		}
		
		yield return StartCoroutine(BuyComplete());
	}
	
	/// <summary>
	/// 구매 후 상품 목록(구매 가능 여부) 갱신.
	/// </summary>
	private IEnumerator BuyComplete() {
		yield return StartCoroutine(RequestShopItemList());
		SetItemList();
		
		PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetSystemString("ITEM_BUY_SUCCESS"));
	}
	
	private void OnMarketPurchase(PurchaseBuyItem buyItem) {
		if(!isPurchasing) {
			return;
		}
		
		StartCoroutine(RequestCashItem(buyItem));
	}
	
	/// <summary>
	/// 결제된 상품을 서버에 지급 요청하고, 지급되면 스토어에서 소비한다.
	/// </summary>
	private IEnumerator RequestCashItem(PurchaseBuyItem buyItem) {
		purchaseItem = buyItem;
		
		// Builds the extra map as a JSON object by hand, escaping values but not keys: entries a=1
		// and b=x"y give {"a":"1","b":"x\"y"}, and an empty map gives {}.
		StringBuilder builder = new StringBuilder();
		bool is_first = true;
		
		foreach(KeyValuePair<string, string> item in buyItem.extra) {
			if(is_first) {
				builder.Append("{");
				is_first = false;
			}
			else {
				builder.Append(",");
			}
			
			builder.AppendFormat("\"{0}\":\"{1}\"", item.Key, JSONObject.EncodeJsString(item.Value));
		}
		
		// If is_first is still true, there were no entries and the opening brace was never
		// written.
		if(is_first) {
			builder.Append("{");
		}
		builder.Append("}");
		
		yield return StartCoroutine(ClientManager.Instance.http.Request("/RequestCashItem")
			.AddParam("store", buyItem.storeType.ToString())
			.AddParam("item_id", buyItem.itemId)
			.AddParam("payload", buyItem.payLoad)
			.AddParam("extra", builder.ToString())
			.DoPost(new Module.Http.Success(CashItemSuccess), new Module.Http.Failure(RequestFailure)));
		
		// Cleared whether the server granted the item or failed, which ends the wait loop in
		// BuyProcess.
		purchaseItem = null;
		isPurchasing = false;
	}
	
	private IEnumerator CashItemSuccess(string text) {
		// Reached only when the server granted the item; on RequestFailure the purchase is not
		// consumed.
		InappStore.RequestConsume(purchaseItem);
		
		yield return StartCoroutine(DataRequest.Instance.RequestUserData(true));
		yield return StartCoroutine(BuyComplete());
	}
	
	private void OnMarketPurchaseFailed(string errorMessage) {
		// Ignores store events when no purchase from this shop is pending.
		if(!isPurchasing) {
			return;
		}
		
		Debug.Log("OnMarketPurchaseFailed : " + errorMessage);
		
		isPurchasing = false;
		PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetSystemString("PURCHASE_FAILED"));
	}
	
	private void OnMarketPurchaseCancelled() {
		if(!isPurchasing) {
			return;
		}
		
		isPurchasing = false;
		PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetSystemString("PURCHASE_CANCELLED"));
	}
	
	private IEnumerator RequestFailure(string text, Result result) {
		// Shows the server's reason in localized text; isPurchasing is reset by RequestCashItem,
		// not here.
		PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetServerSystemString(result.reason));
		yield break;
	}
	
	private IEnumerator Option() {
		CityManager.Instance.Option();
		yield break;
	}
	
	private void Message() {
		if(isInit) {
			CityManager.Instance.Message();
		}
	}
	
	private void GoldCharge() {
		if(isInit) {
			CityManager.Instance.Shop(3);
		}
	}
	
	private void CashCharge() {
		if(isInit) {
			CityManager.Instance.Shop(4);
		}
	}
	
	private void Exit() {
		// Closing is refused while a store payment is pending, because BuyProcess is still waiting
		// on it.
		if(isInit && !isPurchasing) {
			PopupSceneManger.Instance.CloseScene();
		}
	}
	
	private void ProgressBarTooltip() {
		// Does nothing when no tooltip object is assigned.
		if(toolTip) {
			CityManager.Instance.ProgressBarTooltip(toolTip);
		}
	}
}
