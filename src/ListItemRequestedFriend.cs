/*
 * Shows one incoming support request from another user and carries it out against the server when
 * accepted. Init maps the action's section to type 1, 2 or 3 and keeps the target index and the
 * action index. It destroys the row instead for unknown sections or non-positive indexes. Accept
 * hands the RequestedSupport coroutine to the callback given to Init. That coroutine opens the
 * attack post scene for type 1 or posts a support request for types 2 and 3, and a successful post
 * removes the action from the cached list and notifies "ActionList" observers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ListItemRequestedFriend : MonoBehaviour
{
	[SerializeField]
	UITexture userIcon;
	[SerializeField]
	UILabel text;
	[SerializeField]
	UILabel userName;
	[SerializeField]
	UIImageButton button;
	[SerializeField]
	Localizer buttonName;

	//Type 1.BattlePvp 2.BuildingSupport 3.OperateSupport
	bool isInit = false;
	int type = 0;
	int typeIndex = 0;
	long userActionIndex = 0;
	int seed = 0;
    REQUESTFUNC EventFunc = null;

	/// <summary>
	/// Receives the RequestedSupport coroutine method itself, not a started coroutine, plus whether
	/// the request is of type 1.
	/// </summary>
	public delegate void REQUESTFUNC(PopupRequestedSupportFriend.EVENT func, bool value);

	public void Init(Packet2.ActionData data, REQUESTFUNC EventFunc)
	{
		switch(data.section)
		{
		case "REQUEST_FROM_BATTLE_PVP": //PVP에게 팀이 공격받았다.
			// Each known section needs a positive index; otherwise the row destroys itself and
			// returns before the type, the action index or the callback are set.
			if(0 >= data.index)
			{
				Destroy(this.gameObject);
				return;
			}
			typeIndex = data.index;
			text.text = LocalizeManager.Instance.GetServerSystemString("436");
			type = 1;
			break;
		case "REQUEST_FROM_BUILDING_SUPPORT":
			if(0 >= data.index)
			{
				Destroy(this.gameObject);
				return;
			}
			typeIndex = data.index;
			text.text = LocalizeManager.Instance.GetServerSystemString("437");
			type = 2;
			break;
		case "REQUEST_FROM_OPERATE_SUPPORT":
			if(0 >= data.index)
			{
				Destroy(this.gameObject);
				return;
			}
			typeIndex = data.index;
			text.text = LocalizeManager.Instance.GetServerSystemString("438");
			type = 3;
			break;
		default:
			Destroy(this.gameObject);
			return;
		}

		userActionIndex = data.user_action_index;
		// The thumbnail is applied only when it is positive and present in cardThumbnail;
		// otherwise the prefab's texture stays.
		Packet2.ActionArgsData actionArgs = Function.JsonDeserialize<Packet2.ActionArgsData>(data.arguments);
		if(0 < actionArgs.thumbnail && ElhazData.cardThumbnail.ContainsKey(actionArgs.thumbnail)) userIcon.mainTexture = ElhazData.cardThumbnail[actionArgs.thumbnail] as Texture;
		userName.text = actionArgs.name;
		// A response of 0 or less means not yet answered, so the button stays active with
		// "ACCEPT"; any positive response disables it and shows "COMPLETE".
		button.isEnabled = 0 >= actionArgs.response;
		buttonName.Key = button.isEnabled ? "ACCEPT" : "COMPLETE";
        this.EventFunc = EventFunc;
		isInit = true;
	}

	IEnumerator RequestedSupport()
	{
		Module.Http request = null;
		// City input is disabled and the loading overlay shown up front, and each branch below
		// removes that overlay again.
		CityManager.Instance.EventReceive(false);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);

		switch(type)
		{
		case 1: //내가 내 팀 공격 받았다고 서포트
			// Type 1 needs building record 2 to have a position above 0; otherwise it shows an
			// error and restores city input without sending any request.
			if(0 < ElhazData.GetBuildingData(2).position)
			{
				yield return StartCoroutine(ClientManager.Instance.http.Request("/BattlePvpUserList").
						AddParam("category_index", "4").
               	        AddParam("user_index", typeIndex.ToString()).
						DoPostVoidFunction((json) =>{
			                List<Packet2.UserData> userData = new List<Packet2.UserData>();
							userData = Function.JsonDeserializeList<Packet2.UserData>(json);
							// Only the first user in the reply is kept, and an empty or null list
							// leaves battlePvpUserData null, which just restores city input.
							ElhazData.battlePvpUserData = (userData != null && userData.Count > 0) ? userData[0] : null;
							if(ElhazData.battlePvpUserData != null)
							{
								ElhazData.battleuUserActionIndex = userActionIndex;
								ElhazData.enterBuildingEnum = BuildingEnum.ATTACK_POST;
								Object attackPostController = Resources.Load("Prefab/UI/PopupScene/PopupAttackPostScene");
								GameObject popupAttackPost = Instantiate(attackPostController) as GameObject;
								PopupSceneManger.Instance.InitPopupScene(popupAttackPost);
							}
							else
							{
								CityManager.Instance.EventReceive(true);
								CityManager.Instance.EventReceive3D(false);
							}
							ClientManager.Instance.DestroyCommonLoading();
                        },                        
						BattlePvpUserListFailure)
					);
			}
			else
			{
				ClientManager.Instance.DestroyCommonLoading();
				ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString("OBTAINED_RELIC_ATTACK02"));
				CityManager.Instance.EventReceive(true);
				CityManager.Instance.EventReceive3D(false);
			}
			// Type 1 ends here, so it never reaches the shared post at the end.
			yield break;
		case 2:
			request = ClientManager.Instance.http.Request("/BuildingSupport").
				                AddParam("user_building_index", typeIndex.ToString());
			break;
		case 3:
			request = ClientManager.Instance.http.Request("/OperateSeedSupport").
				                AddParam("user_continue_index", typeIndex.ToString());
			break;
		// An unknown type only clears the loading overlay and sends nothing.
		default:
			ClientManager.Instance.DestroyCommonLoading();
			yield break;
		}

		// Types 2 and 3 share this step, which adds the action index to the request built in the
		// switch.
		yield return StartCoroutine(request.
                   	            AddParam("user_action_index", userActionIndex.ToString()).
				                DoPost(Success, Failure)
				           );
	}

	IEnumerator Success(string text)
	{
		StartCoroutine(DataRequest.Instance.RequestUserData());
		// The handled action is found by user_action_index and removed from the cached list, and
		// the shortened list is broadcast. The user data refresh started above runs alongside
		// without being awaited.
		Packet2.ActionData data = ElhazData.userDataRenewal.action.Find(d => d.user_action_index.Equals(userActionIndex));
		if(data != null)
			ElhazData.userDataRenewal.action.Remove(data);
		ObserverManager.Instance.ExecuteListner(new ObserverMessage(null, "ActionList", ElhazData.userDataRenewal.action));
		ClientManager.Instance.DestroyCommonLoading();
		yield break;
	}

	IEnumerator Failure(string text, Packet2.Result result)
	{
		ClientManager.Instance.DestroyCommonLoading();
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
		CityManager.Instance.EventReceive(true);
		CityManager.Instance.EventReceive3D(false);
		yield break;
	}

	/// <summary>
	/// Does the same as Failure, but as a plain method, because DoPostVoidFunction takes plain
	/// callbacks where DoPost takes coroutines.
	/// </summary>
	void BattlePvpUserListFailure(string text, Packet2.Result result)
	{
		ClientManager.Instance.DestroyCommonLoading();
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
		CityManager.Instance.EventReceive(true);
		CityManager.Instance.EventReceive3D(false);
	}

	void Accept()
	{
        // A row whose Init returned early has no callback, so accepting it does nothing.
        if (null != EventFunc) 
            EventFunc(RequestedSupport, type.Equals(1));
	} 
}
