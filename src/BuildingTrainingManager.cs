/*
 * Runs the training-post popup. Start loads the row and popup prefabs, fills the currency labels,
 * tags cards already in training, builds the training list from TimerController, shows the scene
 * and then fills the card list. Player actions open confirmation popups whose callbacks post to
 * the server through TrainingRequest or TrainingBuyProcess. TrainingRequest keeps the requested
 * card and slot in fields so the success handlers can read them. The handlers refresh the card
 * list, request user data and call TimerController.CallContinueList, and a "TrainingUpdate"
 * notification rebuilds the list. Most entry points do nothing until isInit is set at the end of
 * Start.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 훈련소 (PopupBuildingTrainingScene)
/// </summary>
public class BuildingTrainingManager : MonoBehaviour {
	public UILabel userCoin;
	public UILabel userGold;
	public UILabel userCash;

	// 수련 목록.
	public UIDraggablePanel draggablePanel;
	// 카드 목록. (수련 슬롯으로 드래그)
	public ItemListManager cardListManager;
	public GameObject toolTip;

	/// <summary>
	/// Prefabs loaded once in Start and instantiated for each list row or popup.
	/// </summary>
	private Object uiListItemTraining			= null;
	private Object uiPopupSetTraining			= null;
	private Object uiPopupTrainingSelect		= null;
	private Object uiPopupTrainingComplete		= null;

	/// <summary>
	/// The "UserData" notification calls UserDataUpdateUI and "TrainingUpdate" calls TrainingUpdate
	/// on this object; both are removed again in OnDestroy.
	/// </summary>
	private ObserverListener userDataListener	= null;
	private ObserverListener trainingListener	= null;

	/// <summary>
	/// Training post level, read in Start and passed to TimerController for sorting and to IsLimit
	/// to decide which slots are open; 0 when the building data is missing.
	/// </summary>
	private int buildingLevel					= 0;
	/// <summary>
	/// Set only after Start has built the list, so events and notifications that arrive earlier are
	/// ignored.
	/// </summary>
	private bool isInit							= false;

	// 요청중인 수련 카드.
	private Packet2.ItemData requestCardData	= null;
	/// <summary>
	/// Held only while one request is posted, and reset to null and 0 once the post coroutine
	/// returns.
	/// </summary>
	private int requestTrainingIndex			= 0;

	#region MonoBehaviour
	private void Awake() {
		userDataListener	= new ObserverListener(gameObject, "UserData", "UserDataUpdateUI");
		trainingListener	= new ObserverListener(gameObject, "TrainingUpdate", "TrainingUpdate");

		// With no ObserverManager instance, nothing registers and no updates arrive.
		if (null != ObserverManager.Instance) {
			ObserverManager.Instance.AddListner(userDataListener);
			ObserverManager.Instance.AddListner(trainingListener);
		}
	}

	private void OnDestroy() {
		if (null != ObserverManager.Instance) {
			ObserverManager.Instance.RemoveListner(userDataListener);
			ObserverManager.Instance.RemoveListner(trainingListener);
		}
	}

	private IEnumerator Start() {
		uiListItemTraining			= Resources.Load("Prefab/UI/ListItem/UIListItemTraining");
		uiPopupSetTraining			= Resources.Load("Prefab/UI/Popup/UIPopupSetTraining");
		uiPopupTrainingSelect		= Resources.Load("Prefab/UI/Popup/UIPopupTrainingSelect");
		uiPopupTrainingComplete		= Resources.Load("Prefab/UI/Popup/UIPopupTrainingComplete");

		// Fills the currency labels once up front, before any "UserData" notification.
		UserDataUpdateUI(ElhazData.userDataRenewal.data);

		Packet2.BuildingData buildingData	= ElhazData.GetBuildingData((int)BuildingEnum.TRAINING_POST);
		buildingLevel	= (null != buildingData) ? buildingData.level : 0;

		// 수련중인 카드는 훈련소 카드로 표시.
		foreach (TrainingInfo info in TimerController.Instance.GetSortTrainingList(buildingLevel)) {
			CardData cardData	= ElhazData.inventory.GetCardData(info.userItemIndex);
			if (null != cardData) {
				// Tags each card sitting in a training slot with the training-post deck index
				// before the card list below is built.
				cardData.variableData.team_index	= (int)CardSelectTypeEnum.TRAINING_POST_DECK;
			}
		}

		yield return StartCoroutine(SetTrainingList());

		// The popup scene becomes visible only after the training list is built.
		PopupSceneManger.Instance.ViewPopupScene();
		isInit	= true;

		cardListManager.CardInit((int)CardListSortEnum.ALL);
		cardListManager.CardListRefresh(CardSelectTypeEnum.TRAINING_POST_DECK, CardDropTypeEnum.CARD_TRAINING);
	}
	#endregion

	#region function
	private void UserDataUpdateUI(object obj) {
		if (obj is Packet2.UserData) {
			Packet2.UserData data	= obj as Packet2.UserData;

			userCoin.text	= Function.MonetaryUnit(data.coin);
			userGold.text	= Function.MonetaryUnit(data.gold);
			userCash.text	= Function.MonetaryUnit(data.cash);
		}
	}

	// TimerController 에서 수련 정보가 갱신되면 목록을 다시 만든다.
	private void TrainingUpdate(object obj) {
		// Updates arriving before Start finishes are dropped; Start builds the list itself.
		if (isInit) {
			StartCoroutine(SetTrainingList());
		}
	}

	private IEnumerator SetTrainingList() {
		UIGrid grid		= draggablePanel.GetComponentInChildren<UIGrid>();
		// Old rows are removed first, so each call rebuilds the whole list instead of appending to
		// it.
		Function.RemoveChilds(grid.gameObject);

		List<TrainingInfo> trainingList	= TimerController.Instance.GetSortTrainingList(buildingLevel);

		for (int i = 0; i < trainingList.Count; i++) {
			TrainingInfo info	= trainingList[i];

			GameObject obj		= Instantiate(uiListItemTraining) as GameObject;
			// Rows are named with a two-digit index, for example index 5 becomes
			// "ListItemTraining_05".
			obj.name			= "ListItemTraining_" + i.ToString("00");
			Function.AttachChild(grid.gameObject, obj);

			// 캐시로 여는 수련 지역의 상품.
			Packet2.ShopItemData shopData	= ElhazData.totalShopItemList.Find((Packet2.ShopItemData d) => {
				// Matches only when the slot has a positive shop item index; for a slot with 0,
				// shopData stays null.
				return 0 < d.shop_item_index && d.shop_item_index.Equals(info.shopItemIndex);
			});

			ListItemTraining item	= obj.GetComponent<ListItemTraining>();
			item.Init(shopData, this);
			item.SetTrainingData(info, buildingLevel);
		}

		// Lays out the new rows and moves the scroll panel back to its start position.
		grid.Reposition();
		draggablePanel.ResetPosition();
		yield return null;
	}

	/// <summary>
	/// A slot accepts a card only if it exists, is not limited at the current building level, and
	/// holds no card (userItemIndex 0 or less).
	/// </summary>
	private bool IsTrainingPossible(int trainingIndex) {
		TrainingInfo info	= TimerController.Instance.GetTrainingData(trainingIndex);

		return null != info && !info.IsLimit(buildingLevel) && 0 >= info.userItemIndex;
	}
	#endregion

	#region training
	/// <summary>
	/// isSet : 수련 슬롯에 카드를 넣는다(true) / 수련을 취소한다(false).
	/// </summary>
	public void SetTrainee(bool isSet, Packet2.ItemData data, int trainingIndex) {
		// Placing and cancelling both need a card.
		if (!isInit || null == data) {
			return;
		}

		if (isSet) {
			// Checked here before the popup opens, and again in TrainingAdd after confirmation, in
			// case the slot state changed while the popup was open.
			if (!IsTrainingPossible(trainingIndex)) {
				return;
			}

			GameObject popup	= Instantiate(uiPopupSetTraining) as GameObject;
			PopupSceneManger.Instance.AttachChildOnUIPanel(popup);
			// Confirming calls TrainingAdd with the same card and slot.
			popup.GetComponent<PopupSetTraining>().SetData(TrainingAdd, data, trainingIndex);
		}
		else {
			GameObject popup	= Instantiate(uiPopupTrainingSelect) as GameObject;
			PopupSceneManger.Instance.AttachChildOnUIPanel(popup);
			// Confirming calls TrainingCancel with the same card and slot.
			popup.GetComponent<PopupTrainingSelect>().Init(TrainingCancel, false, data, trainingIndex);
		}
	}

	public void SetTrainingComplete(Packet2.ItemData data, int trainingIndex) {
		if (!isInit) {
			return;
		}

		// Completion posts immediately, with no confirmation popup.
		StartCoroutine(TrainingRequest("/TrainingComplete", data, trainingIndex, TrainingCompleteSuccess));
	}

	/// <summary>
	/// isBuy : 캐시로 수련 지역 구매(true) / 캐시로 즉시 완료(false).
	/// </summary>
	public void CashCheck(Packet2.ItemData data, int trainingIndex, bool isBuy, ListItemTraining listItem) {
		if (!isInit) {
			return;
		}

		// Buying a slot needs no card; completing immediately needs one.
		if (!isBuy && null == data) {
			return;
		}

		GameObject popup	= Instantiate(uiPopupTrainingSelect) as GameObject;
		PopupSceneManger.Instance.AttachChildOnUIPanel(popup);

		if (isBuy) {
			// The buy popup passes false and calls TrainingBuy; the immediate-complete popup below
			// passes true and calls TrainingImmediatelyComplete.
			popup.GetComponent<PopupTrainingSelect>().InitCashButton(TrainingBuy, false, data, trainingIndex, listItem);
		}
		else {
			popup.GetComponent<PopupTrainingSelect>().InitCashButton(TrainingImmediatelyComplete, true, data, trainingIndex, listItem);
		}
	}

	private void TrainingAdd(Packet2.ItemData data, int trainingIndex) {
		if (null == data || !IsTrainingPossible(trainingIndex)) {
			return;
		}

		StartCoroutine(TrainingRequest("/TrainingAdd", data, trainingIndex, TrainingAddSuccess));
	}

	private void TrainingCancel(Packet2.ItemData data, int trainingIndex) {
		StartCoroutine(TrainingRequest("/TrainingCancel", data, trainingIndex, TrainingCancelSuccess));
	}

	private void TrainingImmediatelyComplete(Packet2.ItemData data, int trainingIndex) {
		StartCoroutine(TrainingRequest("/TrainingImmediatelyComplete", data, trainingIndex, TrainingCompleteSuccess));
	}

	private void TrainingBuy(Packet2.ItemData data, int trainingIndex) {
		// Uses only the slot index; the card argument is ignored.
		StartCoroutine(TrainingBuyProcess(trainingIndex));
	}

	private IEnumerator TrainingRequest(string url, Packet2.ItemData data, int trainingIndex, Module.Http.Success success) {
		// Blocks popup input and shows a loading indicator; both are undone after the post
		// coroutine ends, whichever handler ran.
		PopupSceneManger.Instance.EventReceive(false);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);

		// Stored before posting because the success handlers receive only the response text.
		requestCardData			= data;
		requestTrainingIndex	= trainingIndex;

		Module.Http request		= ClientManager.Instance.http.Request(url).AddParam("training_index", trainingIndex.ToString());
		// user_item_index is sent only when a card is given; training_index is always sent.
		if (null != data) {
			request.AddParam("user_item_index", data.user_item_index.ToString());
		}

		yield return StartCoroutine(request.DoPost(success, new Module.Http.Failure(RequestFailure)));

		// Cleared after the post coroutine returns, so they describe only the request in progress.
		requestCardData			= null;
		requestTrainingIndex	= 0;

		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
	}

	private IEnumerator TrainingAddSuccess(string text) {
		// 수련중 표시.
		CardData cardData	= ElhazData.inventory.GetCardData(requestCardData.user_item_index);
		if (null != cardData) {
			cardListManager.SetCardDeck(cardData);
		}

		// Refreshes user data in a separate coroutine without waiting, then asks TimerController
		// to continue its list.
		StartCoroutine(DataRequest.Instance.RequestUserData());
		TimerController.Instance.CallContinueList();
		yield break;
	}

	private IEnumerator TrainingCancelSuccess(string text) {
		// The card is unmarked in the card list only if it is still in the inventory.
		if (null != requestCardData && ElhazData.inventory.card.ContainsKey(requestCardData.user_item_index)) {
			cardListManager.SetCardRemove(requestCardData.user_item_index);
		}

		StartCoroutine(DataRequest.Instance.RequestUserData());
		TimerController.Instance.CallContinueList();
		yield break;
	}

	private IEnumerator TrainingCompleteSuccess(string text) {
		Packet2.TrainingResult result	= Function.JsonDeserialize<Packet2.TrainingResult>(text);

		// Both start as the requested card. nextCardData switches to the server copy when
		// result.item has the same user_item_index, so the popup gets the before and after
		// versions. For example, a level 3 request with result item at level 5 gives pre level 3
		// and next level 5.
		Packet2.ItemData preCardData	= requestCardData;
		Packet2.ItemData nextCardData	= requestCardData;

		if (null != result && null != result.item) {
			foreach (Packet2.ItemData item in result.item) {
				// Replaces only cards already in the inventory; returned items that are not owned
				// are not added.
				if (ElhazData.inventory.card.ContainsKey(item.user_item_index)) {
					ElhazData.inventory.card[item.user_item_index]	= new CardData(item);
				}

				if (null != preCardData && item.user_item_index.Equals(preCardData.user_item_index)) {
					nextCardData	= item;
				}
			}
		}

		if (null != nextCardData) {
			// 수련 종료 : 카드 목록에서 다시 선택 가능.
			if (ElhazData.inventory.card.ContainsKey(nextCardData.user_item_index)) {
				cardListManager.SetCardRemove(nextCardData.user_item_index);
				cardListManager.RefreshCardData(nextCardData);
			}

			GameObject popup	= Instantiate(uiPopupTrainingComplete) as GameObject;
			PopupSceneManger.Instance.AttachChildOnUIPanel(popup);
			// The reward is null when the response did not parse; preCardData falls back to
			// nextCardData when no request card was stored.
			popup.GetComponent<PopupTrainingComplete>().SetData((null != result) ? result.reward : null, (null != preCardData) ? preCardData : nextCardData, nextCardData, requestTrainingIndex);
		}

		StartCoroutine(DataRequest.Instance.RequestUserData());
		TimerController.Instance.CallContinueList();
		yield break;
	}

	// 캐시 수련 지역 구매.
	private IEnumerator TrainingBuyProcess(int trainingIndex) {
		TrainingInfo info	= TimerController.Instance.GetTrainingData(trainingIndex);
		// Slots without a positive shop item index cannot be bought, and the coroutine ends before
		// any input is blocked.
		if (null == info || 0 >= info.shopItemIndex) {
			yield break;
		}

		PopupSceneManger.Instance.EventReceive(false);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);

		yield return StartCoroutine(ClientManager.Instance.http.Request("/ItemBuy")
			.AddParam("shop_item_index", info.shopItemIndex.ToString())
			.DoPost(new Module.Http.Success(TrainingBuySuccess), new Module.Http.Failure(RequestFailure)));

		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
	}

	private IEnumerator TrainingBuySuccess(string text) {
		// User data is refreshed in the background, while the score list is awaited.
		StartCoroutine(DataRequest.Instance.RequestUserData());

		// 구매한 수련 지역은 점수(ref_score_index)로 열린다.
		yield return StartCoroutine(ClientManager.Instance.http.Request("/ScoreList").DoPostVoidFunction((string json) => {
			ElhazData.userDataRenewal.score	= Function.JsonDeserializeList<Packet2.ScoreData>(json);
		}));

		// Runs only after the new score list has been stored in userDataRenewal.score.
		TimerController.Instance.CallContinueList();
	}

	private IEnumerator RequestFailure(string text, Packet2.Result result) {
		// Shows the localized server reason as a system error inside the popup panel.
		PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetServerSystemString(result.reason));
		yield break;
	}
	#endregion

	#region event
	/// <summary>
	/// Unlike the other button handlers, this one does not check isInit.
	/// </summary>
	private IEnumerator Option() {
		CityManager.Instance.Option();
		yield break;
	}

	private void Message() {
		if (isInit) {
			CityManager.Instance.Message();
		}
	}

	private void GoldCharge() {
		if (isInit) {
			CityManager.Instance.Shop(3);
		}
	}

	private void CashCharge() {
		if (isInit) {
			CityManager.Instance.Shop(4);
		}
	}

	private void Exit() {
		if (isInit) {
			// Clears the entered building before closing the popup scene.
			ElhazData.enterBuildingEnum	= BuildingEnum.NONE;
			PopupSceneManger.Instance.CloseScene();
		}
	}

	private void ProgressBarTooltip() {
		// Does nothing when no tooltip object is assigned.
		if (toolTip) {
			CityManager.Instance.ProgressBarTooltip(toolTip);
		}
	}
	#endregion
}
