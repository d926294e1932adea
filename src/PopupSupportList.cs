/*
 * Lists the BUILDING_SUPPORT actions for the building at buildingIndex, newest first, taken from
 * the action list of the city's owner, either the player or another user. Tapping a supporter
 * fetches that user's data from the server and opens a user info popup over this list. Close
 * reopens the building menu and destroys this list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupSupportList : MonoBehaviour {

	public int buildingIndex;

	public GameObject supportList;
	public GameObject supportListEmpty;

	public Object uiPopupUserInfo;



	IEnumerator Start () {

		// The city is the player's own when its userIndex matches the logged-in user, which picks
		// which action list is shown.
		bool isMyCity = CityManager.Instance.cityData.userIndex.Equals(ElhazData.userDataRenewal.data.user_index);
		bool isEmpty = true;
		List<Packet2.ActionData> actionList = isMyCity ? ElhazData.userDataRenewal.action : ElhazData.otherUserData.action;
		//支援履歴を新しい順にソート
		actionList.Sort(
			delegate(Packet2.ActionData a, Packet2.ActionData b) {
				// Returns 1 when a is older than b, so the list is ordered newest first; List.Sort
				// reorders the shared ElhazData list in place.
				return (System.DateTime.Parse(a.register_time).Equals(System.DateTime.Parse(b.register_time)) ? 0 :
					(System.DateTime.Parse(a.register_time) < System.DateTime.Parse(b.register_time) ? 1 : -1));
			}
		);
		if(actionList.Count > 0) {
			GameObject uiListItemSupport = Resources.Load<GameObject> ("Prefab/UI/ListItem/UIListItemSupport");
			//支援者
			foreach(Packet2.ActionData item in actionList) {
				if(item.section.Equals("BUILDING_SUPPORT")) {

					Packet2.ActionArgsData argumentsJson = Function.JsonDeserialize<Packet2.ActionArgsData>(item.arguments);

					// An entry is listed only when its index is positive and matches
					// buildingIndex; its thumbnail is looked up in ElhazData.cardThumbnail by the
					// deserialized arguments.
					if(item.index > 0) {
						//選択ビルディングIDと一致していたら表示
						if(item.index.Equals(buildingIndex)) {
							GameObject supportItem = Instantiate(uiListItemSupport) as GameObject;	
							Function.AttachChild(supportList, supportItem, false);
							Texture thumbnail = ElhazData.cardThumbnail[argumentsJson.thumbnail] as Texture;
							supportItem.GetComponent<ListItemSupport>().SetSupportInfo(thumbnail, item, argumentsJson.name);
							isEmpty = false;
						}
					}

					supportList.GetComponent<UIGrid>().Reposition();
				}
			}
		}

		// The empty notice shows when no entry matched, including when actions exist for other
		// buildings only.
		supportListEmpty.SetActive(isEmpty);

		yield return null;


	}




	public void ShowUserInfo(int userIndex) {
		// Nothing opens for the player's own entry or for the city owner's entry.
		if(!userIndex.Equals(ElhazData.userDataRenewal.data.user_index) && !userIndex.Equals(CityManager.Instance.cityData.userIndex)) {
			StartCoroutine(ShowUserInfoProcess(userIndex));
		}
	}

	public IEnumerator SetUserData(Packet2.UserData userData)
	{ 
		GameObject popupUserInfo = Instantiate (uiPopupUserInfo) as GameObject;
		Function.AttachChild(CityManager.Instance.uiPopup, popupUserInfo);

		PopupUserInfo userInfo = popupUserInfo.GetComponent<PopupUserInfo>();
		userInfo.userData = userData;
		userInfo.userInfoDisplay();
		userInfo.parentObject = this.gameObject;
		yield return null;
		// Hidden one frame after the user info popup is built, which holds this object as
		// parentObject.
		this.gameObject.SetActive(false);
	}

	IEnumerator ShowUserInfoProcess(int userIndex) {
		yield return StartCoroutine(ClientManager.Instance.http.Request("/userData")
		                                            .AddParam("user_index", userIndex.ToString())
		                                            .DoPostVoidFunction((json) => {
			StartCoroutine(SetUserData(Function.JsonDeserialize<Packet2.UserData>(json)));
		}));
	}



	void Close () {

		// City touch events are turned off before BuildingMenu reopens the menu for this building.
		CityManager.Instance.eventReceiveEnable = false;		//2016/07/25 TouchEvent受け付けをStopさせる

		CityManager.Instance.BuildingMenu(buildingIndex);
		Destroy(this.gameObject);
	}

}
