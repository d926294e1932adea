/*
 * Draws one card in a card list: its thumbnail, its awake, level and cost labels, and its lock,
 * leader and deck markers. Init binds the card to an ItemListManager and decides whether it can be
 * dragged. CardAble and SetSale then combine availability and sale state into the disabled cover
 * and isDrag. Press starts SelectCard, which waits for a 0.1 second hold with the pointer still on
 * the card. It then spawns a DragCardObject under the popup root and gives it the card data and
 * the manager's drop settings.
 */
using UnityEngine;
using Packet2;
using System.Collections;

public class ListItemCard : MonoBehaviour
{
	private ItemListManager itemListManager;
	
	public CardData itemData;
	public GameObject thumbnail;
	public GameObject lockObj;
	public GameObject leaderObj;
	public UISprite deckBuildingIcon;
	public UILabel cardWakeUp;
	public UILabel cardLevel;
	public UILabel cardCost;
	public GameObject disableObj;
	public int isDeck = 0;
	private bool isAble = false;
	
	private bool isSale = false;
	private bool isExistThumbnail = false;
	
	public GameObject trash;
	public GameObject selected;
	
	public bool isDrag = true;
	
	public void SetListItemCard ()
	{
		SetListItemCard (itemData, isDeck);
	}
	
	public void SetListItemCard (CardData itemData, int deckIndex)
	{
		// Cards with a non-positive item index are ignored, and deck markers apply only when the
		// deck index is positive.
		if (itemData.baseData.item_index <= 0) {
			return;
		}
		
		this.itemData = itemData;
		isDeck = deckIndex;
		
		SetThumnail (itemData.baseData.item_index);
		
		if (deckIndex > 0) {
			CardDeck ();
		}
	}
	
	public void Init (ItemListManager manager, CardData itemData, bool isVisible)
	{		
		itemListManager = manager;
		this.itemData = itemData;
		this.isDrag = isVisible;
		trash.SetActive (false);
		disableObj.SetActive (false);
		selected.SetActive (false);
		this.isAble = isDrag;
		
		if (this.isDrag == false) {			
			disableObj.SetActive (true);
		}
		
		SetThumnail (itemData.baseData.item_index);
	}
	
	public delegate void EventFunc (long value);

	private EventFunc SaleCancelFunc;
	
	public void Init (ItemListManager manager, CardData itemData, bool isVisible, EventFunc SaleCancelFunc)
	{
		Init (manager, itemData, isVisible);
		this.SaleCancelFunc = SaleCancelFunc;
	}
	
	public void SetThumnail ()
	{
		if (null == itemData || itemData.baseData.item_index <= 0) {
			return;
		}
		
		// Once a thumbnail has been set, later calls do nothing.
		if (true == isExistThumbnail) {
			return;
		}
		
		SetThumnail (itemData.baseData.item_index);
	}
	
	private void SetThumnail (int itemIndex)
	{
		if (itemIndex.Equals (0)) {
			return;
		}
		
		if (null != cardWakeUp) {
			int tmpI = itemData.variableData.awake;
			// The awake value shows as "+N" only when it is above zero.
			cardWakeUp.text = 0 < tmpI == true ? "+" + tmpI : string.Empty;
		}
		
		if (null != cardLevel) {
			// Levels below 10 get an extra space: one is inserted before 7 but none before 12.
			cardLevel.text = LocalizeManager.Instance.GetUIString ("LEVEL_DOT") + (itemData.variableData.level < 10 == true ? " " : string.Empty) + itemData.variableData.level;
		}
		
		if (null != cardCost) {
			cardCost.text = LocalizeManager.Instance.GetUIString ("COST_DOT") + " " + itemData.baseData.cost;
		}
		
		UITexture tmpTexture = thumbnail.GetComponent <UITexture> ();
		if (tmpTexture.gameObject.activeSelf.Equals (false)) {
			tmpTexture.gameObject.SetActive (true);
		}
		
		// A default texture is set first and is replaced only when a cached thumbnail exists for
		// the index.
		tmpTexture.mainTexture = Resources.Load<Texture>("Texture/UI/0");
		Texture nowTexture = ElhazData.cardThumbnail [itemIndex] as Texture;
    	if (null != nowTexture)
		{
			tmpTexture.mainTexture = nowTexture;
		}		
		
		isExistThumbnail = true;
	}
	
	public void OnClick ()
	{
		if (null != itemListManager) {
			itemListManager.SelectCard (itemData);
		}
	}	
	
	/// <summary>
	/// CardAble and SetSale share one rule: the disabled cover shows only when the card is
	/// unavailable and not for sale, and dragging is allowed only when it is available and not for
	/// sale.
	/// </summary>
	public void CardAble (bool isAble)
	{
		disableObj.SetActive (!isAble && !isSale);
		this.isAble = isAble;
		this.isDrag = isAble && !isSale;
	}
	
	public void SetSale (bool isSale)
	{
		trash.SetActive (isSale);
		disableObj.SetActive (!isAble && !isSale);
		this.isSale = isSale;
		this.isDrag = isAble && !isSale;
	}
	
	public void SaleCancel ()
	{
		if (null != itemData && null != SaleCancelFunc) {
			SaleCancelFunc (itemData.variableData.user_item_index);
		}
	}

	public void CardLeader ()
	{
		if (null != itemData)
		{
			leaderObj.SetActive (ElhazData.userDataRenewal.data.leader.Equals (itemData.variableData.user_item_index));
			// The leader marker sits at the lock marker's position, 34 units lower while the lock
			// is shown.
			leaderObj.transform.localPosition = lockObj.transform.localPosition + Vector3.down*(lockObj.activeSelf==true?34:0);
		
		}
	}
	
	public void CardLock ()
	{
		// The lock is set before the leader because CardLeader reads whether the lock marker is
		// active.
		CardLock(itemData.variableData.is_lock);
		CardLeader();
	}
	
	public void CardLock (int lockIndex)
	{
		
		// Only 1 and 0 are recognised, so any other value leaves both the data and the marker
		// unchanged.
		if (lockIndex.Equals (1)) {
			itemData.variableData.is_lock = lockIndex; 
			lockObj.SetActive (true);
		} else if (lockIndex.Equals (0)) {
			itemData.variableData.is_lock = lockIndex; 
			lockObj.SetActive (false);
		}
		
	}
	
	public void SetOffer (bool isSelect)
	{
		if (selected)
			selected.SetActive (isSelect);
	}
	
	public void CardDeck ()
	{
		if (null != itemData) {
			CardDeck (itemData.variableData.team_index);
		}
	}
	
	public void CardDeck (int deckIndex)
	{
		this.isDeck = deckIndex;
		// The local bool shadows the field, which was written through this. The icon shows for a
		// positive deck index other than the building currently entered.
		bool isDeck = (0 < deckIndex && false == deckIndex.Equals ((int)ElhazData.enterBuildingEnum));
		deckBuildingIcon.gameObject.SetActive (isDeck);
		if (isDeck == true) {
			// Indexes outside these four buildings keep the previous sprite name.
			switch (deckIndex) {
			case (int)BuildingEnum.ATTACK_POST:
				deckBuildingIcon.spriteName = "deck_offense";
				break;
			case (int)BuildingEnum.DEFENSE_POST:
				deckBuildingIcon.spriteName = "deck_degense";
				break;
			case (int)BuildingEnum.HUNTER_POST:
				deckBuildingIcon.spriteName = "deck_explore";
				break;
			case (int)BuildingEnum.TRAINING_POST:
				deckBuildingIcon.spriteName = "deck_knight";
				break;
			}
		}
		
		// A card in the entered building's deck is marked selected instead, and that also stops
		// Press from starting a drag.
		SetOffer (0 < deckIndex && deckIndex.Equals ((int)ElhazData.enterBuildingEnum));
	}
	
	private void Press ()
	{
		if (isDrag == true) {
			if (selected.activeSelf)
				return;
			
			StartCoroutine (SelectCard (Input.mousePosition));
		}
	}
	
	private IEnumerator SelectCard (Vector3 beforePos)
	{
		if (null == itemData) {
			yield break;
		}
		
		float count = 0;
		// Fire1 must be held for 0.1 seconds of frame time, and releasing it earlier cancels the
		// drag.
		while (count < 0.1f) {
			if (Input.GetButton ("Fire1")) {
				count += Time.deltaTime;
				yield return null;
			} else {
				yield break;
			}
		}
		
		Camera camera = PopupSceneManger.Instance.camera2D;
		Ray ray = camera.ScreenPointToRay (Input.mousePosition);
		RaycastHit hit; 
		
		GameObject tmpObj = null;
		if (Physics.Raycast (ray, out hit, 1000)) {
			tmpObj = hit.transform.gameObject;
		}
		
		// The drag starts only if the pointer stayed within 15 pixels of where it was pressed and
		// a ray from camera2D, up to 1000 units long, hits this card.
		if (true == mousePosSameCheck (beforePos, Input.mousePosition) && tmpObj == gameObject) {
			GameObject dragCardObject = Resources.Load<GameObject> ("Prefab/UI/ListItem/UIListItemDragCardObject");
			
            GameObject dragObject = (GameObject)Instantiate (dragCardObject);
			Function.AttachChild (CityManager.Instance.uiPopup, dragObject, false);
			
			ItemData cardData = itemData.variableData;
		
			DragCardObject dragCardObjectCpnt = dragObject.GetComponent<DragCardObject> ();
			dragCardObjectCpnt.cardData = cardData;
			
			if (null != itemListManager) {
				dragCardObjectCpnt.cardDropTypeEnum = itemListManager.dropTypeEnum;
			
				dragCardObjectCpnt.draggablePanel = itemListManager.draggablePanel.gameObject;
				
				// Outside flip mode the list stops scrolling during the drag; in flip mode the
				// manager is told which card is being dragged.
				if (false == itemListManager.IsFlip) {
					itemListManager.draggablePanel.enabled = false;
				} else {
					itemListManager.InitFlip (itemData.variableData.user_item_index);
				}
			}
			
			dragCardObjectCpnt.SetImage (cardData.item_index);
			
			Vector3 mousePos = camera.ScreenToWorldPoint(Input.mousePosition);

			dragObject.transform.position = mousePos;
			
			
			
			Vector3 pos = dragObject.transform.localPosition;
			// The world position follows the pointer, and then the local z is set to -110.
			pos.z = -110; 
			dragObject.transform.localPosition = pos;
		}
	}
	
	private bool mousePosSameCheck (Vector3 beforePos, Vector3 afterPos)
	{
		// An open square of 15 pixels: starting from (100,100), (114,90) counts as the same place
		// but (115,100) does not.
		if (beforePos.x - 15 < afterPos.x && afterPos.x < beforePos.x + 15 && 
			beforePos.y - 15 < afterPos.y && afterPos.y < beforePos.y + 15) {
			
			return true;
		}
		
		return false;
	}
}
