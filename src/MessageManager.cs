/*
 * Runs a city message screen with two tabs: a talk board of messages left on a user's page, and a
 * post box of received items. Start picks whose board to show, loads it from /TalkList and, in the
 * player's own city, also loads the item box. Listeners registered in Awake push user data and
 * item box updates into the currency labels and the post list. The isInit flag and the two tab
 * checkboxes decide when either list is rebuilt. Board edits and reward claims post to the server
 * and then reload the affected data, blocking input behind a shared loading overlay while they
 * run.
 */
using UnityEngine;
using System.Collections;
using Packet2;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Pathfinding.Serialization.JsonFx;

public class MessageManager : MonoBehaviour 
{
	public UILabel labelUserCoin;
	public UILabel labelUserGold;
	public UILabel labelUserCash;
	
	public UIButtonMessage listItemBoardAdd;
	public GameObject boardGroup;
	public UITexture boardUserThumbnail;
	public UILabel boardUserName;
	public UILabel boardUserGuildName;
	public UILabel boardUserSay;
	public GameObject boardList;
	/// <summary>
	/// The user whose board is shown, assigned in Start; every board request and ownership check
	/// reads it.
	/// </summary>
	Packet2.UserInfo boardUserInfo;
	public GameObject postGroup;
	public GameObject postList;
	public GameObject functionTab;
	public UILabel postCount;
	public UICheckbox boardCheckBox;
	public UICheckbox postCheckBox;
	
	UnityEngine.Object uiListItemBoard;
	UnityEngine.Object uiListItemPost;
	
	UnityEngine.Object uiPopupNoticeBoard;
	UnityEngine.Object uiPopupUserInfo;
	
	GameObject deleteTarget;

	public PostReceiveMoneyConfirmWindow postCW;

	/// <summary>
	/// Stays false until Start finishes, so observer callbacks that arrive earlier do not build
	/// lists; GetBoardList also sets it when called with non-empty text.
	/// </summary>
	bool isInit = false;

	public GameObject toolTip;

	ObserverListener userDataListener = null;
	ObserverListener postListener = null;

	void Awake()
	{
		// Each listener pairs an observer key with the name of a method on this object: "UserData"
		// with UserDataUpdateUI, "ItemBoxList" with SetPostList.
		userDataListener = new ObserverListener(gameObject, "UserData", "UserDataUpdateUI");
		postListener = new ObserverListener(gameObject, "ItemBoxList", "SetPostList");

		if(null != ObserverManager.Instance)
			ObserverManager.Instance.AddListner(userDataListener);
		if(null != ObserverManager.Instance)
			ObserverManager.Instance.AddListner(postListener);
	}

	void OnDestroy()
	{
		// Removes the same listener instances added in Awake, so updates stop reaching this object
		// after it is destroyed.
		if(null != ObserverManager.Instance)
			ObserverManager.Instance.RemoveListner(userDataListener);
		if(null != ObserverManager.Instance)
			ObserverManager.Instance.RemoveListner(postListener);
	}

	IEnumerator Start ()
	{
		uiListItemBoard = Resources.Load("Prefab/UI/ListItem/UIListItemBoard");
		uiListItemPost = Resources.Load("Prefab/UI/ListItem/UIListItemPost");
		uiPopupNoticeBoard = Resources.Load("Prefab/UI/Popup/UIPopupNoticeBoard");
		uiPopupUserInfo = Resources.Load("Prefab/UI/Popup/UIPopupUserInfo");

		// A positive user_index in otherUserData marks that another user's city is being visited.
		bool isOtherCity = (ElhazData.otherUserData.data.user_index > 0);

		// Boards are loaded only once the player's own data has a positive user_index.
		if(ElhazData.userDataRenewal.data.user_index > 0)
		{
			if(isOtherCity == true)
			{
				boardUserInfo = ElhazData.otherUserData;
				// For another user's city only the board is requested; the post badge and item box
				// are not touched, and the function tab is hidden below.
				StartCoroutine(GetBoardList("other"));
			}
			else
			{
				boardUserInfo = ElhazData.userDataRenewal;
				PostCountCheck(ElhazData.userDataRenewal.itembox);
				// An empty text makes the /TalkList callback cache the talks without building
				// rows; Start waits only for the item box request.
				StartCoroutine(GetBoardList(string.Empty));
				yield return StartCoroutine(DataRequest.Instance.RequestItemBoxList(true, true));
			}
		}

		UserDataUpdateUI(ElhazData.userDataRenewal.data);
		
		Texture thumbnail = ElhazData.cardThumbnail[boardUserInfo.data.thumbnail] as Texture;
		// Falls back to the texture named "0" under Texture/UI when the lookup yields no Texture.
		if(thumbnail == null)
			thumbnail = (Texture) Resources.Load("Texture/UI/" + "0");
		boardUserThumbnail.GetComponent<UITexture>().mainTexture = thumbnail;
		boardUserName.text = boardUserInfo.data.name;
		boardUserSay.text = boardUserInfo.data.say;
		
		yield return null;

		// Set one frame after the labels are filled, so lists are built only from then on.
		isInit = true;
		// The function tab is shown only in the player's own city.
		functionTab.SetActive(!isOtherCity);
		PopupSceneManger.Instance.ViewPopupScene();
	}

	void UserDataUpdateUI(System.Object obj)
	{
		// Any object that is not a UserData is ignored.
		if(obj is Packet2.UserData)
		{
			Packet2.UserData userData = obj as Packet2.UserData;
			labelUserCoin.text = Function.MonetaryUnit(userData.coin);
			labelUserGold.text = Function.MonetaryUnit(userData.gold);
			labelUserCash.text = Function.MonetaryUnit(userData.cash);
		}
	}

	void PostCountCheck(System.Object obj)
	{
		if (obj is List<Packet2.ItemBoxData>)
		{
			List<Packet2.ItemBoxData> list = obj as List<Packet2.ItemBoxData>;
			// The badge count is capped at 50, the same cap SetPostList uses for rows; for
			// example, 73 items show "50", and 0 items hide the badge's parent object.
			int count = Mathf.Min(list.Count, 50);
			
			postCount.text = count.ToString();
			postCount.transform.parent.gameObject.SetActive(0 < count);
		}
	}

	IEnumerator UserInfoRefresh()
	{
		PopupSceneManger.Instance.EventReceive(false);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);

		// Waits for /Update, then starts the user data and achievement refreshes without waiting,
		// so the overlay is removed before they return.
		yield return StartCoroutine(ClientManager.Instance.http.Request("/Update").DoPost());
		
		StartCoroutine(DataRequest.Instance.RequestUserData());
		StartCoroutine(DataRequest.Instance.RequestCompleteList("ACHIEVEMENT"));
		
		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
	}

	#region Board
	/// <summary>
	/// Its signature fits DoPost's success callback, so BoardAddProcess and BoardRemoveProcess pass
	/// it in and it receives their response text. The /TalkList request is started without being
	/// awaited, so this method returns in the same frame.
	/// </summary>
	IEnumerator GetBoardList(string text)
	{
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		
		StartCoroutine(ClientManager.Instance.http.Request("/TalkList")
		               .AddParam("user_index", boardUserInfo.data.user_index.ToString())
		               .AddParam("page", "1")
		               .AddParam("count", "50")
		               .DoPostVoidFunction((json) =>
		                                   {
			// The list is cached on boardUserInfo so the parameterless SetBoardList can rebuild it
			// later.
			boardUserInfo.talk = Function.JsonDeserializeList<TalkData>(json);
			// Only non-empty text marks the screen initialised and builds the rows; Start passes
			// an empty string to cache the talks only.
			if(String.IsNullOrEmpty(text) == false)
			{
				isInit = true;
				SetBoardList(boardUserInfo.talk);
			}
		}));

		ClientManager.Instance.DestroyCommonLoading();
		yield break;
	}

	/// <summary>
	/// Rebuilds from the cached talk list, but only after initialisation and while the board tab is
	/// checked.
	/// </summary>
	void SetBoardList()
	{
		if(isInit == true && boardCheckBox.isChecked == true)
			SetBoardList(boardUserInfo.talk);
	}

	void SetBoardList(System.Object obj)
	{
		if(obj is List<TalkData> && isInit == true && boardCheckBox.isChecked == true)
		{
			List<TalkData> list = obj as List<TalkData>;

			// Clears the post rows too, because only one group is shown at a time.
			Function.RemoveChilds(postList);

			postGroup.SetActive(false);
			boardGroup.SetActive(true);

			Function.RemoveChilds(boardList);

			listItemBoardAdd.target = gameObject;
			listItemBoardAdd.functionName = "ShowBoardWrite";


			// Sorts in place by user_talk_index ascending, which also reorders the cached
			// boardUserInfo.talk.
			list.Sort ((TalkData x, TalkData y) => x.user_talk_index.CompareTo(y.user_talk_index));
			
			for (int i = 0; i < list.Count; i++)
			{
				TalkData talkData = list[i];
				GameObject listItemBoard = GameObject.Instantiate(uiListItemBoard) as GameObject;
				// Names count down; with three talks the rows are ListItemBoard3, ListItemBoard2,
				// ListItemBoard1 in sorted order.
				listItemBoard.name = "ListItemBoard" + (list.Count - i);
				Function.AttachChild(boardList, listItemBoard, false);
				// The row counts as mine when the player wrote the talk or owns the board being
				// viewed.
				bool isMineBoard = (ElhazData.userDataRenewal.data.user_index.Equals(talkData.say_user_index) || boardUserInfo.data.user_index.Equals(ElhazData.userDataRenewal.data.user_index));
				listItemBoard.GetComponent<ListItemBoard>().Initialize(talkData ,isMineBoard);
			}
							
			// The table is repositioned after all rows are attached, then the scroll panel is
			// reset to its start.
			boardList.GetComponent<UITable>().Reposition();
			boardList.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		}
	}
	
	IEnumerator RequestFailure(string text, Result result)
	{
		// Shows the localized server reason only; the calling process removes the overlay after
		// the request coroutine ends.
		PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetServerSystemString(result.reason));
		yield break;
	}

	void ShowBoardWrite()
	{
		GameObject uiPopupNoticeBoard = GameObject.Instantiate(this.uiPopupNoticeBoard) as GameObject;
		Function.AttachChild(CityManager.Instance.uiPopup, uiPopupNoticeBoard, false);
		// Opens the text popup in BOARD_ADD mode; the popup later calls BoardAdd with the typed
		// text.
		uiPopupNoticeBoard.GetComponent<PopupNoticeBoard>().noticeBoardType = NoticeBoardType.BOARD_ADD;
	}

	public void BoardAdd(string talkText)
	{
		StartCoroutine(BoardAddProcess(talkText));
	}

	IEnumerator BoardAddProcess(string talkText)
	{
		PopupSceneManger.Instance.EventReceive(false);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);

		// On success GetBoardList reloads the board with the response text, which must be
		// non-empty for rows to be rebuilt.
		yield return StartCoroutine(ClientManager.Instance.http.Request("/TalkAdd")
		                            .AddParam("user_index", boardUserInfo.data.user_index.ToString())
		                            .AddParam("text", talkText)
		                            .DoPost(GetBoardList, RequestFailure));
		
		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
	}

	public void BoardRemove(long userTalkIndex)
	{
		StartCoroutine(BoardRemoveProcess(userTalkIndex));
	}

	IEnumerator BoardRemoveProcess(long userTalkIndex)
	{
		PopupSceneManger.Instance.EventReceive(false);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);

		// Deletes by talk index alone; ownership is not checked in this method.
		yield return StartCoroutine(ClientManager.Instance.http.Request("/TalkRemove")
		                            .AddParam("user_talk_index", Convert.ToString(userTalkIndex))
		                            .DoPost(GetBoardList, RequestFailure));
		
		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
	}

	void ShowSayModify()
	{
		// The edit popup opens only when the player is viewing their own board.
		if(boardUserInfo.data.user_index.Equals(ElhazData.userDataRenewal.data.user_index))
		{
			GameObject noticeBoardWrite = GameObject.Instantiate(uiPopupNoticeBoard) as GameObject;
			Function.AttachChild(CityManager.Instance.uiPopup, noticeBoardWrite, false);
			noticeBoardWrite.GetComponent<PopupNoticeBoard>().noticeBoardType = NoticeBoardType.SAY_MODIFY;
		}
	}

	public void SayModify(string sayText)
	{
		StartCoroutine(SayModifyProcess(sayText));
	}

	IEnumerator SayModifyProcess(string sayText)
	{
		PopupSceneManger.Instance.EventReceive(false);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);

		// Repeats the ownership check; if it fails, no request is sent, but the overlay is still
		// shown and removed.
		if(boardUserInfo.data.user_index.Equals(ElhazData.userDataRenewal.data.user_index))
		{
			yield return StartCoroutine(ClientManager.Instance.http.Request("/UserSayModify")
			       .AddParam("say", sayText)
			       .DoPost(SayModifySucccess, RequestFailure));
		}

		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
	}

	IEnumerator SayModifySucccess(string text)
	{
		// Re-fetches /UserData without waiting; the callback replaces the player's cached data and
		// updates the say label.
		StartCoroutine(ClientManager.Instance.http.Request("/UserData")
		               .DoPostVoidFunction((json) =>
		                                   {
			ElhazData.userDataRenewal.data = Function.JsonDeserialize<UserData> (json);
			boardUserSay.text = ElhazData.userDataRenewal.data.say;
		}));
		
		yield break;
	}

	public void ShowUserInfo(int userIndex)
	{
		// Clicks on the player or the board owner are ignored; only other users open a profile
		// popup.
		if(!userIndex.Equals(ElhazData.userDataRenewal.data.user_index) && !userIndex.Equals(boardUserInfo.data.user_index))
			StartCoroutine(ShowUserInfoProcess(userIndex));
	}

	IEnumerator ShowUserInfoProcess(int userIndex)
	{
		PopupSceneManger.Instance.EventReceive(false);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		
		yield return StartCoroutine(ClientManager.Instance.http.Request("/UserData")
		       .AddParam("user_index", userIndex.ToString())
		       .DoPostVoidFunction((json) =>
		                           ShowUserInfoSuccess(Function.JsonDeserialize<UserData>(json))));
		
		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
	}

	void ShowUserInfoSuccess(UserData userData)
	{
		GameObject userboardObj = GameObject.Instantiate(uiPopupUserInfo) as GameObject;
		Function.AttachChild(CityManager.Instance.uiPopup, userboardObj);
		PopupUserInfo popupUserInfo = userboardObj.GetComponent<PopupUserInfo>();
		popupUserInfo.userData = userData;
		userboardObj.GetComponent<PopupUserInfo>().userInfoDisplay();
	}
	#endregion

	#region Post
	void SetPostList()
	{
		// Rebuilds from the player's cached item box list.
		SetPostList(ElhazData.userDataRenewal.itembox);
	}

	void SetPostList(System.Object obj)
	{
		// The badge is refreshed even when the list itself is not rebuilt.
		PostCountCheck(obj);

		if(obj is List<ItemBoxData> && isInit == true && postCheckBox.isChecked == true)
		{
			List<ItemBoxData> itemBoxList = obj as List<ItemBoxData>;
			Function.RemoveChilds(boardList);

			boardGroup.SetActive(false);
			postGroup.SetActive(true);
			
			Function.RemoveChilds(postList);

			// Entries with an expire_time sort before those without; within each group, newer
			// register_time comes first. For example, A (expiring, registered day 1), B (no
			// expiry, day 3) and C (expiring, day 2) sort as C, A, B.
			itemBoxList.Sort (
					delegate(ItemBoxData x, ItemBoxData y)
					{
						if(string.IsNullOrEmpty(x.expire_time))
						{
							if(string.IsNullOrEmpty(y.expire_time))
							{
								if(DateTime.Parse(x.register_time) < DateTime.Parse(y.register_time))
									return 1;
								else if(DateTime.Parse(x.register_time) > DateTime.Parse(y.register_time))
									return -1;
								else
									return 0;
							}
							else
							{
								return 1;
							}
						}
						else
						{
							if(string.IsNullOrEmpty(y.expire_time))
							{
								return -1;
							}
							else
							{
								if(DateTime.Parse(x.register_time) < DateTime.Parse(y.register_time))
									return 1;
								else if(DateTime.Parse(x.register_time) > DateTime.Parse(y.register_time))
									return -1;
								else
									return 0;
							}
						}
					}
					);
			
			// Only the first 50 entries after sorting get rows.
			int loopCount = Mathf.Min(itemBoxList.Count, 50);
			
			for (int i = 0; i < loopCount; i++)
			{
				ItemBoxData itembos = itemBoxList[i];
				GameObject listItemPost = GameObject.Instantiate(uiListItemPost) as GameObject;
				listItemPost.name = "ListItemPost" + itembos.user_item_box_index;
				Function.AttachChild(postList, listItemPost, false);
				ListItemPost listItem = listItemPost.GetComponent<ListItemPost>();
				// Passes this manager so the row can call ReceiveItem.
				listItem.Init(itembos, this);
			}
			
			postList.GetComponent<UIGrid>().Reposition();
			postList.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		}
	}

	public void ReceiveItem(ListItemPost target)
	{
		// Starts the server refresh, then removes the entry locally and rebuilds without waiting;
		// if no entry matches, Find returns null and nothing is removed.
		StartCoroutine(UserInfoRefresh());
		ItemBoxData itemBoxData = ElhazData.userDataRenewal.itembox.Find (delegate(ItemBoxData data) {return data.user_item_box_index.Equals(target.UserItemBoxIndex);});
		ElhazData.userDataRenewal.itembox.Remove(itemBoxData);
		SetPostList(ElhazData.userDataRenewal.itembox);
		
		PostCountCheck(ElhazData.userDataRenewal.itembox);

	}

	IEnumerator ReceiveGold()
	{
		// Each Receive method blocks input and shows the overlay; Success or Failure clears both.
		PopupSceneManger.Instance.EventReceive(false);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		
		yield return StartCoroutine(ClientManager.Instance.http.Request("/ItemBoxReceiveGold")
		       	.DoPost(Success, Failure));
	}

	IEnumerator ReceiveCash()
	{
		PopupSceneManger.Instance.EventReceive(false);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		
		yield return StartCoroutine(ClientManager.Instance.http.Request("/ItemBoxReceiveCash")
		       	.DoPost(Success, Failure));
	}

	IEnumerator ReceiveCoin()
	{
		PopupSceneManger.Instance.EventReceive(false);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		
		yield return StartCoroutine(ClientManager.Instance.http.Request("/ItemBoxReceiveCoin")
		       	.DoPost(Success, Failure));
	}


	IEnumerator Success(string text)
	{
		// Waits for /Update before starting the refreshes, which themselves are not awaited.
		yield return StartCoroutine(ClientManager.Instance.http.Request("/Update").DoPost());
		
		StartCoroutine(DataRequest.Instance.RequestUserData());
		StartCoroutine(DataRequest.Instance.RequestBuildingList());
		StartCoroutine(DataRequest.Instance.RequestItemBoxList());
		StartCoroutine(DataRequest.Instance.RequestCompleteList("ACHIEVEMENT"));

		// Only the first reward entry is shown in the confirm window.
		RewardResult reward = JsonReader.Deserialize<RewardResult>(text);

		if(reward != null && reward.reward != null && 0 < reward.reward.Count)
		{
			postCW.Init(reward.reward[0].index, reward.reward[0].value);
		}

		ClientManager.Instance.DestroyCommonLoading ();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
		
	}
	
	IEnumerator Failure(string text, Result result)
	{
		// Unlike RequestFailure, this clears the overlay and restores input itself, because the
		// Receive methods do not after their request.
		PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetServerSystemString(result.reason));
		
		ClientManager.Instance.DestroyCommonLoading ();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
		yield break;
	}
	#endregion

	IEnumerator Option()
	{
		CityManager.Instance.Option();
		yield break;
	}

	IEnumerator Message()
	{
		// Switches to the board tab by checking its checkbox.
		boardCheckBox.isChecked = true;
		yield break;
	}
	
	void GoldCharge()
	{
		CityManager.Instance.Shop(3);
	}

	void CashCharge()
	{
		CityManager.Instance.Shop(4);
	}

	void Exit()
	{
		PopupSceneManger.Instance.CloseScene();
	}

	void ProgressBarTooltip()
	{
		// Does nothing when no tooltip object is assigned.
		if(toolTip)
			CityManager.Instance.ProgressBarTooltip(toolTip);
	}
}
