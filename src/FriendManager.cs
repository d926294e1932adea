/*
 * Runs the friends screen. Start loads the row prefab, finds both scroll panels and fetches the
 * friend list. It sorts the list into friends, sent requests and received requests, then shows the
 * friends tab. List items report actions through OnButtonEvent, which starts one coroutine per
 * action: it blocks input, posts to the server and, on success, updates the cached lists and
 * rebuilds the visible tab. eventFuncValue carries the target user index from each request
 * coroutine to its success handler. isInit keeps the tab and menu handlers idle until Start has
 * built the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Packet2;

public class FriendManager : MonoBehaviour {
	/// <summary>
	/// Button types passed to OnButtonEvent.
	/// </summary>
	public static class BtnType {
		public const int REQUEST = 1;
		public const int ACCEPT = 2;
		public const int CANCEL = 3;
		public const int REJECT = 4;
		public const int REMOVE = 5;
	}

	/// <summary>
	/// Friend row prefab, loaded in Start and instantiated both for the friend tabs and for the
	/// search results.
	/// </summary>
	private Object uiListItemFriendList;
	
	public UILabel labelUserGold;
	public UILabel labelUserCash;
	public UICheckbox checkboxFriendList;
	public UICheckbox checkboxFriendRequest;
	public UICheckbox checkboxFriendInvite;
	public UICheckbox checkboxFriendSearch;

	public GameObject uiFriendList;
	public GameObject uiFriendSearch;
	
	public UILabel userFriendCount;
	public UILabel userFriendMaxCount;
	public UILabel labelInviteCount;
	
	public UILabel searchName;
	public UIImageButton friendSearchBtn;

	/// <summary>
	/// Friends have friend_index 1. Pending requests have friend_index 2 and go to
	/// _friendRequestList when invite is "TO", otherwise to _friendAcceptList. Entries with any
	/// other friend_index are dropped.
	/// </summary>
	List<UserData> _friendList = new List<UserData>();
	List<UserData> _friendRequestList = new List<UserData>();
	List<UserData> _friendAcceptList = new List<UserData>();
	
	GameObject friendList;
	GameObject friendSearchList;
	UIGrid friendListGrid;
	UIGrid friendSearchListGrid;
	UIDraggablePanel friendListUIDraggablePanel;
	UIDraggablePanel findFriendListUIDraggablePanel;

	/// <summary>
	/// User index of the action in flight. It is set before the request and cleared to 0 after it.
	/// The success handlers look the user up by this value, so it must stay set until the request
	/// coroutine ends.
	/// </summary>
	int eventFuncValue;
	string beforeSearchStr = string.Empty;
	/// <summary>
	/// Set at the end of Start. The tab and menu handlers do nothing while it is false.
	/// </summary>
	bool isInit = false;
	/// <summary>
	/// Set by Init and applied in Start's last step, so Init has to run before Start reaches that
	/// step.
	/// </summary>
	bool isFriedSearchStart = false;
	
	ObserverListener userDataListener;

	public void Init(bool isFriedSearchStart){
		this.isFriedSearchStart = isFriedSearchStart;
	}

	private void Awake(){
		// Pairs this object with the "UserData" key and the UserDataUpdateUI method. The accept,
		// reject and remove handlers publish fresh user data under that same key.
		userDataListener = new ObserverListener(gameObject, "UserData", "UserDataUpdateUI");
		if(null != ObserverManager.Instance) {
			ObserverManager.Instance.AddListner(userDataListener);
		}
	}

	private void OnDestroy() {
		// Unregisters the listener so that messages published after this object is destroyed no
		// longer target it.
		if(null != ObserverManager.Instance) {
			ObserverManager.Instance.RemoveListner(userDataListener);
		}
	}
	
	private IEnumerator Start () {
		uiListItemFriendList = Resources.Load("Prefab/UI/ListItem/UIListItemFriendList");
	
		// The panels and grids are looked up before the request because its callback rebuilds the
		// list through SetList, which uses them.
		friendListUIDraggablePanel = uiFriendList.GetComponentInChildren<UIDraggablePanel>();
		findFriendListUIDraggablePanel = uiFriendSearch.GetComponentInChildren<UIDraggablePanel>();
		friendList = Function.FindChild(friendListUIDraggablePanel.gameObject, "List");
		friendSearchList = Function.FindChild(findFriendListUIDraggablePanel.gameObject, "List");
		friendListGrid = friendList.GetComponent<UIGrid>();
		friendSearchListGrid = friendSearchList.GetComponent<UIGrid>();
		
		yield return StartCoroutine( ClientManager.Instance.http.Request("/FriendList").DoPostVoidFunction(
																							  delegate (string json) {
			List<UserData> friendData = Function.JsonDeserializeList<UserData>(json);
			// Sorted by user_index ascending so that rows keep a stable order; FriendAddSuccess
			// sorts the same way.
			friendData.Sort(delegate (UserData x, UserData y) {
				return x.user_index.CompareTo(y.user_index);
			});
			ElhazData.userDataRenewal.friend = friendData;
			FriendListUpdateUI(ElhazData.userDataRenewal.friend);
			userFriendCount.text = _friendList.Count.ToString();
			// The achievement is reported at 100 percent once there are more than 10 friends, for
			// example 11.
			if (10< _friendList.Count)
			{
				Social.Active.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER", 100, null /* Action<bool> */);
			}
		}));
		// Uses the cached user data for gold, cash and the friend limit; later changes arrive
		// through the observer.
		UserDataUpdateUI (ElhazData.userDataRenewal.data);           
		SetInviteCount();
        PopupSceneManger.Instance.ViewPopupScene();
        yield return null; 
        // Shows the friends tab after one frame whatever the checkboxes say. isInit is set only
        // after this, so tab handlers fired in the meantime are ignored.
        SetList(1, _friendList);
		isInit = true;
		yield return null;
		// Applied one frame after isInit is set, because ShowFriendSearch does nothing before
		// that.
		checkboxFriendSearch.isChecked = isFriedSearchStart;
	}
	
	private void UserDataUpdateUI (object obj) {
		// Observer messages carry a plain object, so anything other than UserData is ignored.
		if(obj is UserData) {
			UserData user = obj as UserData;

			labelUserGold.text = Function.MonetaryUnit(user.gold);
			labelUserCash.text = Function.MonetaryUnit(user.cash);
			userFriendMaxCount.text = user.max_friend_count.ToString();
		}
	}

	private void FriendListUpdateUI (object obj) {
		if(obj is List<UserData>) {
			List<UserData> friendData = obj as List<UserData>;
			
			List<UserData> tempFriendList = new List<UserData>();			
			List<UserData> tempFriendRequestList = new List<UserData>();			
			List<UserData> tempFriendAcceptList = new List<UserData>();
			
			UserData data = null;
			// Builds new lists and swaps them in together, then rebuilds only the tab whose
			// checkbox is checked.
			for(int i=0; i<friendData.Count; ++i) {
				data = friendData[i];
				if(data.friend_index.Equals(1)) {

					tempFriendList.Add(data);
				} else if(data.friend_index.Equals(2)) {
					if(data.invite.Equals("TO")) {
						tempFriendRequestList.Add(data);
					} else {
						tempFriendAcceptList.Add(data);
					}
				}
			}
			_friendList = tempFriendList;
			_friendRequestList = tempFriendRequestList;
			_friendAcceptList = tempFriendAcceptList;
			if(checkboxFriendList.isChecked) {
				SetList(1, _friendList);
			}
			if(checkboxFriendRequest.isChecked) {
				SetList(2, _friendRequestList);
			}
			if(checkboxFriendInvite.isChecked) {
				SetList(3, _friendAcceptList);
			}
		}
	}

	private void SetInviteCount() {
		// The badge counts received requests. At 50 or more a warning popup is also shown, and at
		// zero the label's parent object is hidden.
		int inviteCount = _friendAcceptList.Count;
		if(0 < inviteCount) {
			labelInviteCount.text = inviteCount.ToString();
			if(50 <= inviteCount) {
				ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("WARNNING_THIS_USER_BE_FULL_OF_FRIEND_COUNT"));
			}
		} else {
			labelInviteCount.transform.parent.gameObject.SetActive(false);
		}
	}

	private void UserListInit() {
		// Clears only while the panel is active, so callers must activate the panel first.
		if(uiFriendList.activeSelf) {
			Function.RemoveChilds(friendList);
			friendListUIDraggablePanel.ResetPosition();
		}
	}

	private void SearchListInit() {
		if(uiFriendSearch.activeSelf) {
			Function.RemoveChilds(friendSearchList);
			findFriendListUIDraggablePanel.ResetPosition();
		}
	}

	private void SetList(int type, List<UserData> list) {
		// Clears the search results while the search panel is still active, then swaps panels. It
		// clears the friends grid only after that grid has been activated.
		SearchListInit();
		uiFriendSearch.SetActive(false);
		uiFriendList.SetActive(true);
		UserListInit();
		
		foreach(UserData data in list) {
			GameObject GO = Instantiate(uiListItemFriendList) as GameObject;
			Function.AttachChild(friendList, GO, false);
			ListItemFriend obj = GO.GetComponent<ListItemFriend>();
			// type is 1 for friends, 2 for sent requests and 3 for received requests, matching the
			// Get* handlers below.
			obj.SetListItem((BtnListItemType)type, data);
		}

		friendListGrid.Reposition();
		friendListUIDraggablePanel.ResetPosition();
		// After ResetPosition the grid is moved down by 2 units.
		friendListGrid.transform.localPosition += (Vector3.up * -2f);
	}

	private void GetFriendList() {
		// Each tab handler rebuilds only when its own checkbox is checked, so a refresh after a
		// server action leaves the other tabs alone.
		if(isInit && checkboxFriendList.isChecked) {
			SetList(1, _friendList);
		}
	}
	private void GetFriendRequestList() {
		if(isInit && checkboxFriendRequest.isChecked) {
			SetList(2, _friendRequestList);
		}
	}
	private void GetFriendInviteList() {
		if(isInit && checkboxFriendInvite.isChecked) {
			SetList(3, _friendAcceptList);
		}
	}
	private void ShowFriendSearch() {
		if(isInit && checkboxFriendSearch.isChecked) {
			// Clears the friends grid while it is still active, then shows the search panel with
			// its placeholder text.
			UserListInit();
			uiFriendList.SetActive(false);
			uiFriendSearch.SetActive(true);

			searchName.text	= LocalizeManager.Instance.GetSystemString("SEARCH_FRIENDS_ID_INPUT");
		}
	}
	
	private delegate IEnumerator EventFunc(int value);
	private IEnumerator GetFriendSearchList() {
		// User-started search; unlike a refresh, it warns when the input is empty.
		yield return StartCoroutine(GetFriendSearchList(false));
	}
	private IEnumerator GetFriendSearchList(bool isRefresh) {
		string inputText = searchName.text.Trim();
		// The placeholder text counts as empty input. The search still runs with an empty name,
		// and only a non-refresh call shows the warning.
		if(string.IsNullOrEmpty(inputText) || inputText.Equals(LocalizeManager.Instance.GetSystemString("SEARCH_FRIENDS_ID_INPUT"))) {
			if(false == isRefresh) {
				ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("INPUT_SEARCH_WORD"));
			}
			inputText = string.Empty;
		}
		// The button stays disabled until the response arrives, so a second search cannot start in
		// the meantime.
		friendSearchBtn.isEnabled = false;
		
		SearchListInit();
		
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		
		List<UserData> searchFriendList = new List<UserData>();
		// Asks for page 1 with up to 50 results. If the callback never runs, searchFriendList
		// stays the empty list made above and no rows are shown.
		yield return StartCoroutine( ClientManager.Instance.http.Request("/FriendSearchList")
		                            .AddParam("name", inputText)
		                            .AddParam("page", "1")
		                            .AddParam("count", "50")
		                            .DoPostVoidFunction(
																						 delegate (string json) {
			searchFriendList = Function.JsonDeserializeList<UserData>(json);
		}));
		
		ClientManager.Instance.DestroyCommonLoading();
		
		friendSearchBtn.isEnabled = true;
		
		searchFriendList.Sort(delegate (UserData a, UserData b) {
			return a.user_index.CompareTo(b.user_index);
		});
		
		foreach(UserData data in searchFriendList) {
			GameObject obj = Instantiate(uiListItemFriendList) as GameObject;
			// Rows are named by user_index. The one-argument SetListItem sets the row up as a
			// search result.
			obj.name = "SearchList_" + data.user_index;
			Function.AttachChild(friendSearchList, obj, false);
			ListItemFriend listItemFriend = obj.GetComponent<ListItemFriend>();
			listItemFriend.SetListItem (data);
		}
		
		friendSearchListGrid.Reposition();
		findFriendListUIDraggablePanel.ResetPosition();
	}
	
		
	public void OnButtonEvent(int type, int value) {
		// Maps button types to actions: REQUEST adds, ACCEPT accepts, CANCEL cancels a sent request,
		// REJECT rejects a received one and REMOVE removes a friend. value is the target user index,
		// and any other type is ignored.
		EventFunc eventFunc = null;
		switch(type) {
		case BtnType.REQUEST:
			eventFunc = FriendAddProcess;
			break;
		case BtnType.ACCEPT:
			eventFunc = FriendAcceptProcess;
			break;
		case BtnType.CANCEL:
			eventFunc = FriendRequestCancelProcess;
			break;
		case BtnType.REJECT:
			eventFunc = FriendRejectProcess;
			break;
		case BtnType.REMOVE:
			eventFunc = FriendRemoveProcess;
			break;
		default:
			return;
		}
		
		StartCoroutine(eventFunc(value));
	}
	
	IEnumerator RequestFailure(string text, Result result) {
		// Shows the server's reason text and restores 2D input. The calling coroutine then clears
		// the loading indicator.
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));		
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
		yield break;
	}

	private IEnumerator FriendAddProcess(int userIndex) {
		// Input is blocked and loading is shown for the whole request. Both are undone at the end
		// whatever the outcome.
		PopupSceneManger.Instance.EventReceive(false);

		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);

		eventFuncValue = userIndex;
		// Sending is refused at 50 or more pending sent requests: only the warning is shown and no
		// request is made.
		if(50 > _friendRequestList.Count) {
			yield return StartCoroutine( ClientManager.Instance.http.Request("/FriendAdd")
			                            .AddParam("user_index", userIndex.ToString())
			                            .DoPost(FriendAddSuccess, RequestFailure));
		} else {
			ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("WARNNING_BE_FULL_OF_FRIEND_COUNT"));
		}
		eventFuncValue = 0;
		
		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
	}
	private IEnumerator FriendAddSuccess(string text) {		
		// Re-fetches the whole friend list instead of editing it locally, then publishes it under
		// "FriendList".
		yield return StartCoroutine( ClientManager.Instance.http.Request("/FriendList").DoPostVoidFunction(delegate (string json) {
			List<UserData> friendData = Function.JsonDeserializeList<UserData>(json);
			friendData.Sort(delegate (UserData x, UserData y) {
				return x.user_index.CompareTo(y.user_index);
			});
			ElhazData.userDataRenewal.friend = friendData;
			FriendListUpdateUI(ElhazData.userDataRenewal.friend);
			userFriendCount.text = _friendList.Count.ToString();
			ObserverManager.Instance.ExecuteListner(new ObserverMessage(null, "FriendList", ElhazData.userDataRenewal.friend));
		}));
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("SEND_FRIEND_REQUSET"));

		// Refreshes the search results with isRefresh true, so an empty search box gives no
		// warning here.
		yield return StartCoroutine(GetFriendSearchList(true));
	}
	
	
	private IEnumerator FriendAcceptProcess(int userIndex) {
		PopupSceneManger.Instance.EventReceive(false);
		
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		
		eventFuncValue = userIndex;
		yield return StartCoroutine( ClientManager.Instance.http.Request("/FriendAccept")
		                            .AddParam("user_index", userIndex.ToString())
		                            .DoPost(FriendAcceptSuccess, RequestFailure));
		eventFuncValue = 0;
		
		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
	}
	private IEnumerator FriendAcceptSuccess(string text) {
		// Fresh user data is published under "UserData". That message also reaches this screen's
		// own UserDataUpdateUI, updating gold, cash and the friend limit.
		yield return StartCoroutine( ClientManager.Instance.http.Request("/UserData").DoPostVoidFunction(delegate (string json) {
			ElhazData.userDataRenewal.data = Function.JsonDeserialize<UserData>(json);
			ObserverManager.Instance.ExecuteListner(new ObserverMessage(null, "UserData", ElhazData.userDataRenewal.data));
		}));
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("ACCEPT_FRIEND_REQUSET"));
		
		// Moves the accepted user from the received list to the friends list. It then updates the
		// badge and rebuilds the received tab if it is showing.
		UserData friendData = _friendAcceptList.Find(delegate(UserData data) {
			return data.user_index.Equals(eventFuncValue);
		});
		_friendList.Add(friendData);
		_friendAcceptList.Remove(friendData);
		userFriendCount.text = _friendList.Count.ToString();
		SetInviteCount();
		GetFriendInviteList();
	}
	
	
	private IEnumerator FriendRequestCancelProcess(int userIndex) {
		PopupSceneManger.Instance.EventReceive(false);
		
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		
		eventFuncValue = userIndex;
		yield return StartCoroutine( ClientManager.Instance.http.Request("/FriendCancel")
		                            .AddParam("user_index", userIndex.ToString())
		                            .DoPost(FriendRequestCancelSuccess, RequestFailure));
		eventFuncValue = 0;
		
		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
	}
	private IEnumerator FriendRequestCancelSuccess(string text) {
		// Cancelling is local cleanup only: the sent request is dropped from _friendRequestList
		// without re-fetching anything.
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("CANCEL_FRIEND_REQUSET"));
		
		UserData friendData = _friendRequestList.Find(delegate(UserData data) {
			return data.user_index.Equals(eventFuncValue);
		});
		_friendRequestList.Remove(friendData);
		GetFriendRequestList();
		yield break;
	}
	
		
	private IEnumerator FriendRejectProcess(int userIndex) {
		PopupSceneManger.Instance.EventReceive(false);
		
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		
		eventFuncValue = userIndex;
		yield return StartCoroutine( ClientManager.Instance.http.Request("/FriendDeny")
		                            .AddParam("user_index", userIndex.ToString())
		                            .DoPost(FriendRejectSuccess, RequestFailure));
		eventFuncValue = 0;
		
		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
	}
	private IEnumerator FriendRejectSuccess(string text) {
		yield return StartCoroutine( ClientManager.Instance.http.Request("/UserData").DoPostVoidFunction(delegate (string json) {
			ElhazData.userDataRenewal.data = Function.JsonDeserialize<UserData>(json);
			ObserverManager.Instance.ExecuteListner(new ObserverMessage(null, "UserData", ElhazData.userDataRenewal.data));
		}));
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("REFUSAL_FRIEND_REQUSET"));
		
		// Removes the rejected user from the received list, then updates the badge and the
		// received tab.
		UserData friendData = _friendAcceptList.Find(delegate(UserData data) {
			return data.user_index.Equals(eventFuncValue);
		});
		_friendAcceptList.Remove(friendData);
		SetInviteCount();
		GetFriendInviteList();
		yield break;
	}
	
	private IEnumerator FriendRemoveProcess(int userIndex) {
		PopupSceneManger.Instance.EventReceive(false);
		
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		
		eventFuncValue = userIndex;
		yield return StartCoroutine( ClientManager.Instance.http.Request("/FriendRemove")
		                            .AddParam("user_index", userIndex.ToString())
		                            .DoPost(FriendRemoveSuccess, RequestFailure));
		eventFuncValue = 0;
		
		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
	}
	private IEnumerator FriendRemoveSuccess(string text) {
		yield return StartCoroutine( ClientManager.Instance.http.Request("/UserData").DoPostVoidFunction(delegate (string json) {
			ElhazData.userDataRenewal.data = Function.JsonDeserialize<UserData>(json);
			ObserverManager.Instance.ExecuteListner(new ObserverMessage(null, "UserData", ElhazData.userDataRenewal.data));
		}));
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("REMOVE_FRIEND"));
		
		// Removes the friend locally and updates the count label before rebuilding the friends
		// tab.
		UserData friendData = _friendList.Find(delegate(UserData data) {
			return data.user_index.Equals(eventFuncValue);
		});
		_friendList.Remove(friendData);
		userFriendCount.text = _friendList.Count.ToString();
		GetFriendList();
		yield break;
	}
	
	IEnumerator Option ()
	{
		// The menu handlers below do nothing until Start has finished; Help is the only one not
		// gated by isInit.
		if( !isInit ) yield break;
		
		CityManager.Instance.Option ();
	}
	
	private void Message() {
		if( !isInit ) return;
		
		CityManager.Instance.Message();
	}
	
	private void GoldCharge() {
		if( !isInit ) return;
		
		CityManager.Instance.Shop( 3 );
	}
	
	private void CashCharge() {		
		if( !isInit ) return;
		
		CityManager.Instance.Shop( 4 );
	}

	IEnumerator Help() {
		yield return StartCoroutine(CityManager.Instance.SelectTypeTutorial(SelectionTypeTutorialEnum.FRIEND_MANAGEMENT));
	}

	private void Exit() {
		if(isInit) {
			// Closes the popup scene, but only after Start has finished.
			PopupSceneManger.Instance.CloseScene();
		}
	}
}

class FriendUserData {
	public int index { get; set; }
	public int thumbnail { get; set; }
	public string name { get; set; }
	public string guild_name { get; set; }
	public string user_last_update_time { get; set; }
	public int match_point { get; set; }
	public int friends_count {get; set;}
	public int max_friends_count {get; set;}
}
