/*
 * Shows one deck slot with a cost label, an icon and a remove button, at a position taken from its
 * GameObject name. SetDeck fills the slot from a card and keeps the owning deck manager, and Init
 * empties it again. A click on a filled slot that is not dragging selects its card in the
 * manager's card list. Holding the pointer still for 0.2 seconds spawns a drag object that carries
 * the card data and this slot's position, and CardInsert passes a dropped card to the deck manager
 * for this position.
 */
using UnityEngine;
using System.Collections;

public class ListItemCardDeck : MonoBehaviour {
	public int position;

	public UILabel cost;
	public UITexture Icon;
	public GameObject removeButton;

	private long userItemIndex = 0;
	public long user_item_index {
		get { return userItemIndex; }
	}

	private bool isDragging = false;

	private CardData cardData;
	private BuildingDeckManager deckManager;

	void Awake(){
		char[] name = gameObject.name.ToCharArray();
		// Only the last character is parsed, so "Slot3" gives 3. Positions are therefore single
		// digits, and a name not ending in a digit makes int.Parse throw.
		position = int.Parse(name[name.Length - 1].ToString());
	}
	/// <summary>
	/// 아이템을 초기화한다.
	/// </summary>
	public void Init(){
		if(cost){
			cost.gameObject.SetActive(false);
		}
		if(Icon){
			Icon.gameObject.SetActive(false);
		}
		if(removeButton){
			removeButton.SetActive(false);
		}
		userItemIndex = 0;
		isDragging = false;
		cardData = null;
		deckManager = null;
	}
	/// <summary>
	/// 아이템을 세팅한다. 아이콘 로딩및, 코스트 삽입.
	/// </summary>
	public void SetDeck(CardData data, BuildingDeckManager deckManager){
		cardData = data;
		this.deckManager = deckManager;
		if(cost){
			cost.text = LocalizeManager.Instance.GetUIString("COST_DOT")+" "+data.baseData.cost;
			cost.gameObject.SetActive(true);
		}
		if(!Icon.gameObject.activeSelf){
			Icon.gameObject.SetActive(true);
		}
		// The fallback texture is set first so the slot still shows an image when the thumbnail
		// lookup gives no texture.
		Icon.mainTexture = Resources.Load<Texture>("Texture/UI/0");
		Texture IconTexture = ElhazData.cardThumbnail[cardData.baseData.item_index] as Texture;
		if(IconTexture){
			Icon.mainTexture = IconTexture;
		}
		// A positive index marks the slot as filled, and OnClick checks for that.
		userItemIndex = data.variableData.user_item_index;
		if(removeButton != null){
			removeButton.SetActive (true);
		}
	}
	/// <summary>
	/// 실제로 덱에 카드를 삽입한다.
	/// </summary>
	public void CardInsert(Packet2.ItemData cardData){
		isDragging = false;
		CardData data = ElhazData.inventory.GetCardData(cardData.user_item_index);
		PopupSceneManger.Instance.Manager<BuildingDeckManager>().ChangeDeck(data, position);
	}
	/// <summary>
	/// 간단한 카드 정보를 UI에 보여준다.
	/// </summary>
	void OnClick(){
		if(cardData != null && 0 < userItemIndex && !isDragging){
			deckManager.cardListManager.SelectCard(cardData);
		}
	}
	/// <summary>
	/// 카드를 제거한다
	/// </summary>
	void Remove(){
		PopupSceneManger.Instance.Manager<BuildingDeckManager>().Remove(this.position);
	}

	void OnPress(bool isPress){
		if(isPress){
			StartCoroutine(DragCheck(Input.mousePosition, Time.time));
		}
	}
	IEnumerator DragCheck(Vector3 pressPos, float startTime){
		// The pointer must stay at exactly the same position with no button released for the whole
		// 0.2 seconds. Any movement or release ends the coroutine without starting a drag.
		while(startTime + 0.2f > Time.time){
			if(pressPos.Equals(Input.mousePosition) && !(Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))){
				yield return null;
			} else {
				yield break;
			}
		}
		isDragging = true;
		// The card is looked up again by userItemIndex, so a drag needs a filled slot. Its
		// position is set to this slot so the drop handler knows which slot the card came from.
		Packet2.ItemData cardData = ElhazData.inventory.GetCardData(userItemIndex).variableData;
		cardData.position = this.position;
		GameObject dragCardObject = Resources.Load<GameObject>("Prefab/UI/ListItem/UIListItemDragCardObject");
		GameObject cardObj = Instantiate(dragCardObject) as GameObject;
		UITexture uiTexture = cardObj.GetComponent<UITexture>();
		uiTexture.mainTexture = ElhazData.cardThumbnail[cardData.item_index] as Texture;
		DragCardObject dragCardObj = cardObj.GetComponent<DragCardObject>();
		dragCardObj.cardData = cardData;
		dragCardObj.cardDropTypeEnum = CardDropTypeEnum.CARD_DECK;
		PopupSceneManger.Instance.AttachChildOnUIPanel(cardObj);
		var mousePos = PopupSceneManger.Instance.camera2D.ScreenToWorldPoint(Input.mousePosition);
		// The drag object is placed at the pointer's world point, moved 50 units along negative z.
		cardObj.transform.position = mousePos + (Vector3.back * 50f);
	}
	/// <summary>
	/// Positions count as the same when both axes differ by less than 15. For example, (100,100)
	/// and (114,90) match, but (115,100) does not.
	/// </summary>
	private bool mousePosSameCheck(Vector3 beforePos, Vector3 afterPos){
		return (beforePos.x - 15f < afterPos.x && afterPos.x < beforePos.x + 15f)
			&& (beforePos.y - 15f < afterPos.y && afterPos.y < beforePos.y + 15f);
	}
}
