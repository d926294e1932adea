/*
 * Builds a shop-style confirmation dialog from one prefab and picks its layout at run time. Awake
 * hides every button under the button container and indexes them by name. An Init overload then
 * picks the icon or message layout, sizes the frame to the text and shows either Yes/No or a
 * single OK button. For purchases, SetBuy fills the icon, title, price and warning and repeats the
 * sizing, so it must follow an icon-layout Init. The Yes, No and OK coroutines disable their
 * button, wait for the caller's optional callback and then destroy the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupConfirmWindow : MonoBehaviour {
	/// <summary>
	/// Callbacks are coroutines so the dialog can wait for them to finish before destroying itself;
	/// a null callback just closes the dialog.
	/// </summary>
	public delegate IEnumerator ButtonEvent();
	public ButtonEvent ButtonYesFunc = null;
	public ButtonEvent ButtonNoFunc = null;
	public ButtonEvent ButtonOkFunc = null;
	/// <summary>
	/// These setters do nothing until Init has looked up the matching label; headlineText is only
	/// found when Init gets isHeadLineType true.
	/// </summary>
	public string headline {
		set {
			if (null == headlineText) return;
			headlineText.text = value;
		}
	}
	
	public string text {
		set {
			if (null == messageText) return;
			messageText.text = value;
		}
	}
	
	public UIWidget.Pivot textPivot {
		set {
			if (null == messageText) return;
			messageText.pivot = value;
		}
	}
	
	/// <summary>
	/// Removes literal backslash-n sequences so the item explanation runs on as one text; itemText
	/// exists only in the icon layout.
	/// </summary>
	public string explanation {
		set {
			if (null == itemText) return;
			itemText.text = value.Replace("\\n", string.Empty);
		}
	}
	
	public GameObject background;
	public GameObject typeIcon;
	public GameObject typeHeadLine;
	public GameObject typeMessage;
	
	private UILabel headlineText;
	private UILabel messageText;
	private UILabel itemText;
	private UILabel price;
	/// <summary>
	/// Base frame sizes for the two layouts; Init may widen x to fit the text but never goes below
	/// these.
	/// </summary>
	private readonly Vector3 typeIconScale    = new Vector3(948f, 730f, 1f);
	private readonly Vector3 typeMessageScale = new Vector3(948f, 490f, 1f);
	/// <summary>
	/// Frame size shared by Init and SetBuy, so both place the title, side pieces and buttons from
	/// the same numbers.
	/// </summary>
	private Vector3 currScale = Vector3.zero;
	
	public GameObject button;
	/// <summary>
	/// Keyed by child GameObject name; the code expects children named ButtonYes, ButtonNo and
	/// ButtonOk.
	/// </summary>
	private Dictionary<string, GameObject> buttonMap = new Dictionary<string, GameObject>();
	
	public GameObject titleObj;
	
	public Transform leftObj;
	public Transform rightObj;
	
	/// <summary>
	/// Nothing sets this except SetBuy, which turns 0 into 1, so Quantity reads 1 after any
	/// purchase setup.
	/// </summary>
	private int quantity;
	
	public int shopItemIndex { get { return shopItemData.shop_item_index; } }
	public int ItemIndex { get { return shopItemData.item_index; } }
	public int Quantity { get { return quantity; } }
	private Packet2.ShopItemData shopItemData;
	private ShopCategotyEnum categotyEnum = ShopCategotyEnum.NULL;
	public ShopCategotyEnum CategotyEnum { get { return categotyEnum; } }
	
	/// <summary>
	/// These throw KeyNotFoundException if the button container has no child with that name.
	/// </summary>
	public UIImageButton yesButton { get { return buttonMap["ButtonYes"].GetComponent<UIImageButton>(); } }
	public string noButtonName { set { buttonMap["ButtonNo"].GetComponentInChildren<Localizer>().Key = value; } }
	
	public GameObject detailsView;
	
	void Awake () {
		titleObj.SetActive(false);
		// Dictionary.Add throws if two children share a name; every button starts hidden and Init
		// shows only the set it needs.
		for (int i = 0, cnt = button.transform.childCount; i < cnt; i++) {
			Transform target = button.transform.GetChild(i);
			buttonMap.Add(target.name, target.gameObject);
			target.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Shorter overloads default to the icon layout, Yes/No buttons and no headline; an empty
	/// buttonName is still passed on as the Yes label key.
	/// </summary>
	public void Init() {
		Init(string.Empty);
	}
	
	public void Init(string buttonName) {
		Init(buttonName, false, false);
	}
	
	public void Init(string buttonName, bool isMessageType) {
		Init(buttonName, isMessageType, false, false);		
	}
	
	public void Init(string buttonName, bool isMessageType, bool isCheckButtonType) {
		Init(buttonName, isMessageType, isCheckButtonType, false);
	}
	
	public void Init(string buttonName, bool isMessageType, bool isCheckButtonType, bool isHeadLineType) {
		
		if(isMessageType) {
			currScale = typeMessageScale;
			typeIcon.SetActive(false);
			typeMessage.SetActive(true);
			messageText = Function.FindChild(typeMessage, "LabelExplanation").GetComponent<UILabel>();
		} else {
			currScale = typeIconScale;
			typeMessage.SetActive(false);
			typeIcon.SetActive(true);
			itemText = Function.FindChild(typeIcon, "LabelExplanation").GetComponent<UILabel>();
			messageText = Function.FindChild(typeIcon, "LabelText").GetComponent<UILabel>();
		}
		
		if(isHeadLineType) {
			typeHeadLine.SetActive(true);
			headlineText = Function.FindChild(typeHeadLine, "LabelHeadLine").GetComponent<UILabel>();
			
			// With a headline, the message label moves to the frame centre at depth -12.
			if(isMessageType)
				messageText.transform.localPosition = Vector3.back * 12f;
		}
		
		Transform menu = Function.FindChild(background, "Menu").transform;
		// Width is the label's half scaled size plus a 70-unit margin, doubled. Example:
		// relativeSize.x 10 and localScale.x 100 give sizeX 500, so width max(1140, 948) = 1140,
		// while shorter text keeps 948.
		float sizeX = messageText.relativeSize.x * messageText.transform.localScale.x / 2f;
		currScale.x = Mathf.Max((sizeX + 70f) * 2f, currScale.x);
		menu.localScale = currScale;
		
		// The rest is placed from the frame size: at the icon height of 730 the title sits at y
		// 359, the bottom piece at -365, the buttons at -293 and the headline at 240, with the
		// side pieces at plus or minus half the width.
		menu = Function.FindChild(background, "Title").transform;
		menu.transform.localPosition = new Vector3(0f, currScale.y / 2f - 6f, -2f);
		
		menu = Function.FindChild(background, "Object").transform;
		menu.transform.localPosition = new Vector3(0f, -(currScale.y / 2f), -2f);
		
		leftObj.localPosition = Vector3.left * (currScale.x / 2f);
		rightObj.localPosition = Vector3.right * (currScale.x / 2f);
		
		button.transform.localPosition = Vector2.up * - (currScale.y / 2f - 72f);
		typeHeadLine.transform.localPosition = Vector2.up * ((currScale.y / 2f) - 125f);
		
		// The check type shows only OK and ignores buttonName.
		if(isCheckButtonType) {
			SetCheckTypeButton();
		} else {
			SetChoiceTypeButton(buttonName);
		}
	}
	
	private void SetChoiceTypeButton(string buttonName) {
		buttonMap["ButtonYes"].SetActive(true);
		buttonMap["ButtonNo"].SetActive(true);
		// buttonName is a localization key, not display text.
		buttonMap["ButtonYes"].GetComponentInChildren<Localizer>().Key = buttonName;
	}
	
	private void SetCheckTypeButton() {
		buttonMap["ButtonOk"].SetActive(true);
	}
	
	private IEnumerator YesButton() {
		// Disabling the collider stops repeated taps from starting the callback again while it
		// runs.
		buttonMap["ButtonYes"].collider.enabled = false;
		
		if (null != ButtonYesFunc)
			yield return StartCoroutine(ButtonYesFunc());
		
		Destroy(this.gameObject);
	}
	
	private IEnumerator NoButton() {
		buttonMap["ButtonNo"].collider.enabled = false;
		
		if (null != ButtonNoFunc)
			yield return StartCoroutine(ButtonNoFunc());
		
		Destroy(this.gameObject);
	}
	
	private IEnumerator OkButton() {
		buttonMap["ButtonOk"].collider.enabled = false;
		
		if (null != ButtonOkFunc)
			yield return StartCoroutine(ButtonOkFunc());
		
		Destroy(this.gameObject);
	}
	
	public void SetTitle(string title) {
		titleObj.SetActive(true);
		Function.FindChild(titleObj, "LabelTitle").GetComponent<UILabel>().text = title;
	}
	
	public void SetItemType(int type) {
		// Works only in the icon layout. Power-up, coin-up and key items get a red background,
		// traps and obstacles yellow, blessings blue and everything else green, loaded from
		// Resources by name.
		if(typeIcon.activeSelf) {
			UITexture sprite = Function.FindChild(typeIcon, "SpriteBack").GetComponent<UITexture>();
			string spriteName = "ui_shop_buypop_green";
			switch(type) 
			{
			case (int)ElhazSerial2.ShopItemSerial.POWER_UP:	    			
			case (int)ElhazSerial2.ShopItemSerial.COIN_UP:           
			case (int)ElhazSerial2.ShopItemSerial.KEY:					
				spriteName = "ui_shop_buypop_red";
				break;
			case (int)ElhazSerial2.ShopItemSerial.TRAP:	    																
			case (int)ElhazSerial2.ShopItemSerial.OBSTACLE:		
				spriteName = "ui_shop_buypop_yellow";
				break;
			case (int)ElhazSerial2.ShopItemSerial.BLESSING:
				spriteName = "ui_shop_buypop_blue";
				break;
			default:
				spriteName = "ui_shop_buypop_green";
				break;
			}
			if(null != sprite) {
		        sprite.mainTexture = Resources.Load("Texture/UI/" + spriteName) as Texture;
			}
		}
	}
	
	public void SetIcon(Texture texture) {
		if(typeIcon.activeSelf) {
			UITexture sprite = Function.FindChild(typeIcon, "TextureIcon").GetComponent<UITexture>();
			// A null texture leaves the prefab's icon in place.
			if(null != texture) {
		        sprite.mainTexture = texture;
			}
		}
	}
	
	public void SetBuy(Packet2.ShopItemData shopItemData, ShopCategotyEnum categotyEnum) {
		if(typeIcon.activeSelf) {
			this.shopItemData = shopItemData;
			this.categotyEnum = categotyEnum;
			
			// EL items are identified by shop_item_index and the rest by item_index. That index
			// picks the icon and the localized explanation and title keys, so index 12 gives T12
			// and N12.
			bool isEl = categotyEnum.Equals(ShopCategotyEnum.EL);
			
			int itemIndex = isEl ? shopItemData.shop_item_index : shopItemData.item_index;
			UITexture sprite = Function.FindChild(typeIcon, "TextureIcon").GetComponent<UITexture>();
			if(null != sprite) {
				Texture texture = ElhazData.itemIcon[itemIndex] as Texture;
				if(null != texture) {
			        sprite.mainTexture = texture;
				}
			}

			explanation = LocalizeManager.Instance.GetItemString("T" + itemIndex);
			// EL purchases show the subscription warning and the details view; other categories
			// get the plain purchase check text.
			text = isEl ? LocalizeManager.Instance.GetSystemString("SUBSCRIPTION_WARNING") : LocalizeManager.Instance.GetSystemString("ITEM_BUY_CHECK_TEXT");
			detailsView.SetActive(isEl);
			
			if(quantity == 0) {
				quantity = 1;
			}
			
			// A positive buy_cash_item_index means the item costs buy_price in that currency;
			// otherwise it costs price, and SetPrice picks the matching currency icon.
			int itemPrice = 0 < shopItemData.buy_cash_item_index ? shopItemData.buy_price : shopItemData.price;
			
			SetPrice(Function.MonetaryUnit(itemPrice));
			
			SetTitle(LocalizeManager.Instance.GetItemString("N" + itemIndex));
			
			// The sizing runs again because the new text may be wider than at Init; currScale.x
			// only ever grows.
			Transform menu = Function.FindChild(background, "Menu").transform;
			float sizeX = messageText.relativeSize.x * messageText.transform.localScale.x / 2f;
			currScale.x = Mathf.Max((sizeX + 70f) * 2f, currScale.x);
			menu.localScale = currScale;
			
			menu = Function.FindChild(background, "Title").transform;
			menu.transform.localPosition = new Vector3(0f, currScale.y / 2f - 6f, -2f);
			
			menu = Function.FindChild(background, "Object").transform;
			menu.transform.localPosition = new Vector3(0f, -(currScale.y / 2f), -2f);
			
			leftObj.localPosition = Vector3.left * (currScale.x / 2f);
			rightObj.localPosition = Vector3.right * (currScale.x / 2f);
			
			button.transform.localPosition = Vector2.up * - (currScale.y / 2f - 72f);
			typeHeadLine.transform.localPosition = Vector2.up * ((currScale.y / 2f) - 125f);
			
			if(isEl) {
				Vector3 pos = detailsView.transform.localPosition;
				detailsView.transform.localPosition = new Vector3(472f, -210f, pos.z);
			}
		}
	}
	
	/// <summary>
	/// Reads shopItemData, so it only works after SetBuy has stored it. Price and count share the
	/// Count area, and this shows the price label and hides the count label.
	/// </summary>
	private void SetPrice(string price) {
		if(typeIcon.activeSelf) {
			Function.FindChild(typeIcon, "Count").SetActive(true);
			
			UITexture sprite = Function.FindChild(typeIcon, "TexturePriceIcon").GetComponent<UITexture>();
			if(null != sprite) {
				int itemIndex = 0 < shopItemData.buy_cash_item_index ? shopItemData.buy_cash_item_index : shopItemData.cash_item_index;
				Texture texture = ElhazData.itemIcon[itemIndex] as Texture;
				if(null != texture) {
			        sprite.mainTexture = texture;
				}
			}
			GameObject obj = Function.FindChild(typeIcon, "LabelCount");
			obj.SetActive(false);
			obj = Function.FindChild(typeIcon, "LabelPrice");
			obj.SetActive(true);
			obj.GetComponent<UILabel>().text = price;
		}
	}
	
	/// <summary>
	/// Counterpart of SetPrice: the same area shows the count label instead of the price.
	/// </summary>
	public void SetCount(int count) {
		if(typeIcon.activeSelf) {
			Function.FindChild(typeIcon, "Count").SetActive(true);
			
			GameObject obj = Function.FindChild(typeIcon, "LabelPrice");
			obj.SetActive(false);
			obj = Function.FindChild(typeIcon, "LabelCount");
			obj.SetActive(true);
			obj.GetComponent<UILabel>().text = Function.MonetaryUnit(count);
		}
	}

	/// <summary>
	/// Opens a second copy of this prefab as a child in the message layout with only an OK button,
	/// so the "OK" key goes unused. It shows the subscription detail text centred and is enlarged
	/// by SetDetailsViewSize. Its OK button destroys only that child.
	/// </summary>
	private void DetailsView() {
		Object obj = Resources.Load("Prefab/UI/Popup/UIPopupConfirmWindow");
		GameObject inst = Instantiate(obj) as GameObject;
		inst.name = "confirmWindow";
		Function.AttachChild(this.gameObject, inst, false);
		
		PopupConfirmWindow manager = inst.GetComponent<PopupConfirmWindow>();
		manager.Init("OK", true, true, false);
		manager.textPivot = UIWidget.Pivot.Center;
		manager.text = LocalizeManager.Instance.GetSystemString("SUBSCRIPTION_WARNING_DETAIL");
		manager.SetDetailsViewSize();

	}
	
	/// <summary>
	/// Uses a fixed 948×800 frame and leaves the title and headline where they are; the buttons
	/// land at -(400 - 62) = -338.
	/// </summary>
	public void SetDetailsViewSize() {
		Vector3 typeIconScale    = new Vector3(948f, 800f, 1f);
		Transform menu = Function.FindChild(background, "Menu").transform;
		Debug.Log(typeIconScale);
		menu.localScale = typeIconScale;
		Debug.Log(menu.localScale);

		menu = Function.FindChild(background, "Object").transform;
		menu.transform.localPosition = new Vector3(0f, -(typeIconScale.y / 2f), -2f);
		
		leftObj.localPosition = Vector3.left * (typeIconScale.x / 2f);
		rightObj.localPosition = Vector3.right * (typeIconScale.x / 2f);
		
		button.transform.localPosition = Vector2.up * - (typeIconScale.y / 2f - 62f);
	}
}
