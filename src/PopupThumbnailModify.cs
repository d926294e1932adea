/*
 * Lets the player choose which owned card serves as their profile thumbnail. Start builds one list
 * item per distinct card item index and marks the current thumbnail. ThumbnailSelect moves a
 * single checker object and updates the preview. ThumbnailModify posts the choice, then reloads
 * user data on success or shows the server error on failure. Both outcomes close the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Module;
using Packet2;


public class PopupThumbnailModify : MonoBehaviour {

	public GameObject			cardThumbnailList;
	public GameObject			selectThumbnail;
	public GameObject			selectChecker;


	private Object				uiListItemCardThumbnail;
	/// <summary>
	/// Item index of the currently chosen thumbnail. Start sets it to the user's saved thumbnail
	/// and ThumbnailSelect updates it.
	/// </summary>
	private int					selectThumbnailItemIndex = 0;


	private Dictionary<int, ListItemCardThumbnail> thumbnailObjectList = new Dictionary<int, ListItemCardThumbnail>();


	IEnumerator Start () {
		selectChecker.SetActive(false);

		uiListItemCardThumbnail = Resources.Load("Prefab/UI/ListItem/UIListItemCardThumbnail");

		List<CardData>		cardList = ElhazData.inventory.card.Values.ToList();
		// Sorts by item index in descending order, so copies of the same card sit next to each
		// other. The duplicate check in the loop below depends on that grouping.
		cardList.Sort((x,y) => x.baseData.item_index == y.baseData.item_index ? 0 : x.baseData.item_index < y.baseData.item_index ? 1 : -1);

		Texture				thumbnail = ElhazData.cardThumbnail[ElhazData.userDataRenewal.data.thumbnail] as Texture;

		if (null != thumbnail) {
			selectThumbnail.GetComponent<UITexture>().mainTexture = thumbnail;
		}

		selectThumbnailItemIndex = ElhazData.userDataRenewal.data.thumbnail;

		int					preItemIndex = 0;

		// Creates an item only when the item index changes. For sorted indexes 7,7,3 that gives
		// two items, and the dictionary keys stay unique.
		foreach (CardData cardData in cardList) {
			if (preItemIndex != cardData.baseData.item_index) {
				GameObject		listItemCardThumbnail = Instantiate(uiListItemCardThumbnail) as GameObject;
				Function.AttachChild(cardThumbnailList, listItemCardThumbnail, false);

				ListItemCardThumbnail		listItemCardThumbnailCpnt = listItemCardThumbnail.GetComponent<ListItemCardThumbnail>();

				listItemCardThumbnailCpnt.SetData(cardData.variableData, this, ListItemCardThumbnail.THUMBNAIL_TYPE.USER_THUMBNAIL_MODIFYCARD);
				thumbnailObjectList.Add(cardData.baseData.item_index, listItemCardThumbnailCpnt);

				preItemIndex = cardData.baseData.item_index;
			}
		}

		cardThumbnailList.GetComponent<UITable>().Reposition();

		ThumbnailSelect(selectThumbnailItemIndex);

		// Waits one frame before freezing the draggable panel that parents the list.
		yield return null;

		UIDraggablePanel			cardThumbnailListUIDraggablePanel = cardThumbnailList.transform.parent.GetComponent<UIDraggablePanel>();

		ClientManager.Instance.SetFreezeUIDraggablePanel(cardThumbnailListUIDraggablePanel);
	}


	public IEnumerator RequestFailure(string text, Result result) {
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
		CityManager.Instance.EventReceive(true);
		Close();

		yield break;
	}


	public void ThumbnailSelect(int itemIndex) {
		foreach (ListItemCardThumbnail cardThumbnail in thumbnailObjectList.Values) {
			if (itemIndex == cardThumbnail.ItemIndex) {
				// Reparents the single checker under the matching item. The local z of -4 places
				// it in front of that item.
				Function.AttachChild(cardThumbnail.gameObject, selectChecker, false);
				selectChecker.transform.localPosition = Vector3.back * 4;

				if (!selectChecker.activeSelf) {
					selectChecker.SetActive(true);
				}
			}
		}

		selectThumbnailItemIndex = itemIndex;

		Texture		thumbnail = ElhazData.cardThumbnail[itemIndex] as Texture;

		if (null != thumbnail) {
			selectThumbnail.GetComponent<UITexture>().mainTexture = thumbnail;
		}
	}


	IEnumerator ThumbnailModify() {
		CityManager.Instance.EventReceive(false);

		// An index of 0 or below sends no request and just closes the popup.
		if (0 < selectThumbnailItemIndex) {
			yield return StartCoroutine(ClientManager.Instance.http.Request("/UserThumbnailModify")
										.AddParam("item_index", System.Convert.ToString(selectThumbnailItemIndex))
										.DoPost(new Module.Http.Success(ThumbnailModifySuccess), new Module.Http.Failure(RequestFailure))
			);
		} else {
			CityManager.Instance.EventReceive(true);
			Close();
		}
	}


	IEnumerator ThumbnailModifySuccess(string text) {
		StartCoroutine(DataRequest.Instance.RequestUserData());

		CityManager.Instance.EventReceive(true);
		Close();

		yield break;
	}


	void Close() {
		Destroy(gameObject);
		// Closing also clears the download manager's data list, whichever path led here.
		Download.Instance.DataListClear();
	}
}
