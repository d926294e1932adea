/*
 * Shows one mailbox entry and claims its attachment. Init fills the row from an item-box record,
 * picking a thumbnail and a days-left label and, for a positive item index, the attached item's
 * icon. PostGain sends the claim for the stored box index. Success applies the rewards, refreshes
 * user and building data, plays a gacha popup per reward category and finally hands this row back
 * to MessageManager, while Failure shows the server's reason. Both end by removing the loading
 * indicator that PostGain put up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ListItemPost : MonoBehaviour
{
	private long userItemBoxIndex;
	public UILabel title;
	public UILabel text;
	public UILabel sendDate;
	public UITexture cardThumbnail;
	public UITexture itemThumbnail;
	public UISprite equipThumbnail;
	public UITexture thumbnail;
	public GameObject attachItem;
	private bool isReceiveItem;
	private int itemIndex;
	private MessageManager messageManager;

	public long UserItemBoxIndex{
		get{ return userItemBoxIndex; }
	}

	public void Init(Packet2.ItemBoxData postData, MessageManager messageManager){
		this.messageManager = messageManager;

		// A UIPanel on the row itself, when present, is destroyed before any content is set.
		UIPanel panel = GetComponent<UIPanel>();
		if (null != panel){
			Destroy(panel);
		}

		// Known category names map to fixed textures; any other value is tried as a card index,
		// and a non-numeric value or a missing card leaves the default texture.
		if (null != thumbnail){
			Texture texture = Resources.Load<Texture>("Texture/UI/0");
			switch (postData.thumbnail){
			case "MARKETPLACE": texture = Resources.Load<Texture>("Texture/Etc/ObjectMarket"); break;
			case "PUB": texture = Resources.Load<Texture>("Texture/Etc/ObjectPub"); break;
			case "CHURCH": texture = Resources.Load<Texture>("Texture/Etc/ObjectChurch"); break;
			case "COLLECTION": texture = Resources.Load<Texture>("Texture/Etc/ObjectCollection"); break;
			case "SOCIAL": texture = Resources.Load<Texture>("Texture/Etc/ObjectSocial"); break;
			case "SCENARIO": texture = Resources.Load<Texture>("Texture/Etc/ObjectScenario"); break;
			case "ACHIEVEMENT":
			case "RANKING": texture = Resources.Load<Texture>("Texture/Etc/ObjectRank"); break;
			case "TRAVEL_TIER": texture = Resources.Load<Texture>("Texture/Etc/ObjectScenario"); break;
			case "ATTEND": texture = Resources.Load<Texture>("Texture/Etc/ObjectDayGift"); break;
			case "PROMOTION": texture = Resources.Load<Texture>("Texture/Etc/Objecttcat"); break;
			case "SPECIAL": texture = Resources.Load<Texture>("Texture/Etc/ObjectSpecial"); break;
			default:
				try{
					int cardIndex = int.Parse(postData.thumbnail);
					if (ElhazData.cardThumbnail.ContainsKey(cardIndex)){
						texture = ElhazData.cardThumbnail[cardIndex] as Texture;
					}
				}catch{
				}
				break;
			}
			thumbnail.mainTexture = texture;
		}

		userItemBoxIndex = postData.user_item_box_index;
		title.text = LocalizeManager.Instance.GetServerSystemString(postData.sender);
		text.text = LocalizeManager.Instance.GetServerSystemString(postData.text);

		bool isLimitless = string.IsNullOrEmpty(postData.expire_time);
		// Whole days left, rounded down: 200000 seconds gives 2; a record with no expire_time
		// shows the limitless text instead.
		int days = postData.expire_time_second / 86400;
		sendDate.text = isLimitless ? LocalizeManager.Instance.GetUIString("THE_DAY_LIMITLESS") : days + LocalizeManager.Instance.GetUIString("THE_DAY");

		if (0 < postData.item_index){
			SetAttachItem(postData.item_index, postData.quantity);
		}
	}

	/// <summary>
	/// Cards show their thumbnail, equipment a sprite named after its item index, and everything
	/// else an icon plus a count label; an item index with no cached data shows nothing.
	/// </summary>
	private void SetAttachItem(int itemIndex, int value){
		Model.ItemData itemData = Cache.Item.GetData(itemIndex);
		if (itemData == null)
			return;

		this.itemIndex = itemIndex;
		bool isEquip = false;
		bool isCard = false;

		switch ((ItemTypeEnum)itemData.item_type_index){
		case ItemTypeEnum.WEAPON:
		case ItemTypeEnum.ARMOR:
		case ItemTypeEnum.TABARD:
		case ItemTypeEnum.ELEMENTAL:
			isEquip = true;
			break;
		case ItemTypeEnum.CARD:
			isCard = true;
			break;
		}

		Texture texture = null;
		if (isCard){
			texture = Resources.Load<Texture>("Texture/UI/0");
			if (ElhazData.cardThumbnail.ContainsKey(itemIndex)){
				texture = ElhazData.cardThumbnail[itemIndex] as Texture;
			}
			if (null != texture){
				cardThumbnail.mainTexture = texture;
			}
			cardThumbnail.gameObject.SetActive(true);
		}else if (!isEquip){
			if (ElhazData.itemIcon.ContainsKey(itemIndex)){
				texture = ElhazData.itemIcon[itemIndex] as Texture;
			}
			if (null != texture){
				itemThumbnail.mainTexture = texture;
			}
			itemThumbnail.gameObject.SetActive(true);

			GameObject count = Function.FindChild(attachItem, "Count");
			if (count){
				count.SetActive(true);
				UILabel countLabel = count.GetComponentInChildren<UILabel>();
				if (null != countLabel){
					countLabel.text = Function.MonetaryUnit(value);
				}
			}
		}else{
			// Only weapons and armour switch atlas; tabards and elementals keep whatever atlas the
			// sprite already has.
			switch ((ItemTypeEnum)itemData.item_type_index){
			case ItemTypeEnum.WEAPON:
				equipThumbnail.atlas = ElhazData.itemWeapon;
				break;
			case ItemTypeEnum.ARMOR:
				equipThumbnail.atlas = ElhazData.itemArmor;
				break;
			}
			equipThumbnail.spriteName = itemData.item_index.ToString();
			equipThumbnail.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The button's collider stays off for the whole request so a second tap cannot send a
	/// duplicate claim; it is turned back on once the request coroutine returns.
	/// </summary>
	private IEnumerator PostGain(GameObject button){
		button.collider.enabled = false;
		PopupSceneManger.Instance.EventReceive(false);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		yield return StartCoroutine(ClientManager.Instance.http.Request("/ItemBoxReceive").AddParam("user_item_box_index", userItemBoxIndex.ToString()).DoPost(new Module.Http.Success(Success), new Module.Http.Failure(Failure)));
		button.collider.enabled = true;
	}

	private IEnumerator Success(string text){
		Packet2.RewardResult rewardResult = Function.JsonDeserialize<Packet2.RewardResult>(text);

		for (int i = 0; i < rewardResult.item.Count; i++){
			if (0 < rewardResult.item[i].quantity){
				ElhazData.inventory.SetInventoryData(rewardResult.item[i]);
			}
		}

		// User data is awaited so observers of UserData get the new values before any popup; the
		// building list refresh runs alongside without being waited on.
		yield return StartCoroutine(ClientManager.Instance.http.Request("/UserData").DoPostVoidFunction(new Module.Http.CallbackEvent((string json) => {
			ElhazData.userDataRenewal.data = Function.JsonDeserialize<Packet2.UserData>(json);
			ObserverManager.Instance.ExecuteListner(new ObserverMessage(null, "UserData", ElhazData.userDataRenewal.data));
		})));

		StartCoroutine(ClientManager.Instance.http.Request("/BuildingList").DoPostVoidFunction(new Module.Http.CallbackEvent((string json) => {
			ElhazData.userDataRenewal.building = Function.JsonDeserializeList<Packet2.BuildingData>(json);
			CityManager.Instance.cityData.buildingList = ElhazData.userDataRenewal.building;
		})));

		bool isGachaAction = false;
		if (rewardResult != null && rewardResult.reward != null && 0 < rewardResult.reward.Count){
			Dictionary<ShopCategotyEnum, List<Packet2.RewardData>> rewardList = new Dictionary<ShopCategotyEnum, List<Packet2.RewardData>>();
			List<Packet2.RewardData> card = new List<Packet2.RewardData>();
			List<Packet2.RewardData> equip = new List<Packet2.RewardData>();

			// Rewards are bucketed by item type: cards and the four equipment types are kept, and
			// any other type gets no gacha popup.
			for (int i = 0; rewardResult.reward.Count > i; i++){
				Packet2.RewardData data = rewardResult.reward[i];
				switch ((ItemTypeEnum)Cache.Item.GetData(data.index).item_type_index){
				case ItemTypeEnum.CARD:
					card.Add(data);
					break;
				case ItemTypeEnum.WEAPON:
				case ItemTypeEnum.ARMOR:
				case ItemTypeEnum.TABARD:
				case ItemTypeEnum.ELEMENTAL:
					equip.Add(data);
					break;
				}
			}

			if (0 < card.Count){
				rewardList.Add(ShopCategotyEnum.CARD, card);
			}
			if (0 < equip.Count){
				rewardList.Add(ShopCategotyEnum.EQUIP, equip);
			}

			// Each category gets its own gacha popup, and the loop waits for one to finish before
			// opening the next; the shop list refresh it triggers is not awaited.
			foreach (ShopCategotyEnum key in rewardList.Keys){
				StartCoroutine(ClientManager.Instance.http.Request("/ShopItemList").DoPostVoidFunction(new Module.Http.CallbackEvent((string json) => {
					ElhazData.shopItemList = Function.JsonDeserializeList<Packet2.ShopItemData>(json);
				})));

				GameObject gacha = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupGacha")) as GameObject;
				Function.AttachChild(CityManager.Instance.uiPopup, gacha, false);
				yield return StartCoroutine(gacha.GetComponent<CardDrawManager>().RunGacha(rewardList[key], key == ShopCategotyEnum.CARD));
			}
			isGachaAction = 0 < rewardList.Count;
		}

		// Without any card or equipment rewards, a plain received message is shown and 2D input is
		// restored.
		if (!isGachaAction){
			PopupSceneManger.Instance.SystemErrorMessageOnUIPanel("GET_LETTER");
			PopupSceneManger.Instance.EventReceiveOnly2DActive();
		}

		// The loading indicator is cleared only after every popup has finished, then
		// MessageManager is told this row's box was claimed.
		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.Manager<MessageManager>().ReceiveItem(this);
	}

	/// <summary>
	/// Undoes PostGain's blocking state: it shows the localized server reason, clears the loading
	/// indicator and reopens 2D input.
	/// </summary>
	private IEnumerator Failure(string text, Packet2.Result result){
		PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetServerSystemString(result.reason));
		ClientManager.Instance.DestroyCommonLoading();
		PopupSceneManger.Instance.EventReceiveOnly2DActive();
		yield break;
	}
}
