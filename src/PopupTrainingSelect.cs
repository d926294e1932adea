/*
 * Shows the confirmation popup for a training slot in one of two modes. Init covers starting
 * training with a card or cancelling it, priced in gold. InitCashButton covers finishing training
 * at once or buying an extra area, priced through the cash button. Both first call the private
 * Init, which stores the callback, card and index and hides every optional part, so each mode
 * turns on only its own title text, button and card display; Update keeps the immediate-commit
 * price current while the popup is open.
 */
using System.Collections;

using UnityEngine;

public class PopupTrainingSelect : MonoBehaviour {
	public delegate void ButtonEventFunc(Packet2.ItemData data, int trainingIndex);

	public Localizer title;

	public GameObject topText;

	public GameObject cost;
	private UILabel costValue;

	public GameObject buyEffect;
	public GameObject cashButton;
	public GameObject normalButton;
	public Localizer labelCashButton;
	public Localizer labelNormalButton;

	public UITexture TextureCardImage;

	public UILabel labelCardName;

	private ButtonEventFunc OkButtonEvent		= null;
	private Packet2.ItemData itemData			= null;
	private int trainingIndex					= 0;

	private GameObject insert					= null;
	private GameObject subtract					= null;
	private GameObject immediateCommit			= null;
	private GameObject addArea					= null;

	private ListItemTraining listItem			= null;

	private bool isImmediateCommit				= false;

	#region function
	/// <summary>
	/// Shows the widget before the download finishes, then assigns the texture only if one was
	/// found.
	/// </summary>
	private IEnumerator SetImage(UITexture uiTexture, string name) {
		if (null != uiTexture) {
			uiTexture.gameObject.SetActive(true);

			yield return StartCoroutine(Download.Instance.LoadData(name));

			Texture texture			= Download.Instance.GetData(name) as Texture;
			if (null != texture) {
				uiTexture.mainTexture	= texture;
			}
		}

		yield break;
	}
	#endregion

	/// <summary>
	/// Resets the shared state, looks up the four title groups and hides every optional part; both
	/// public setup methods call it first and then switch on their own parts.
	/// </summary>
	private void Init(ButtonEventFunc OkButtonEvent, Packet2.ItemData itemData, int trainingIndex) {
		isImmediateCommit			= false;
		this.OkButtonEvent			= OkButtonEvent;
		this.itemData				= itemData;
		this.trainingIndex			= trainingIndex;
		buyEffect.SetActive(false);
		TextureCardImage.gameObject.SetActive(false);
		cashButton.SetActive(false);
		normalButton.SetActive(false);
		insert						= Function.FindChild(topText, "Insert");
		subtract					= Function.FindChild(topText, "Subtract");
		immediateCommit				= Function.FindChild(topText, "ImmediateCommit");
		addArea						= Function.FindChild(topText, "AddArea");

		insert.SetActive(false);
		subtract.SetActive(false);
		immediateCommit.SetActive(false);
		addArea.SetActive(false);
	}

	public void Init(ButtonEventFunc OkButtonEvent, bool isAdd, Packet2.ItemData itemData, int trainingIndex) {
		Init(OkButtonEvent, itemData, trainingIndex);

		Model.TrainingData data		= Cache.Training.data.Find(ctData => ctData.training_index.Equals(trainingIndex));

		if (null != title) {
			title.textType	= Localizer.TEXTTYPE.ADVENTURE;
			title.Key		= data.name;
		}

		// Set title.
		bool isInsert		= isAdd && null != itemData;

		insert.SetActive(isInsert);
		subtract.SetActive(!isInsert);

		if (isInsert) {
			UILabel temp	= Function.FindChild(insert, "LabelExp").GetComponent<UILabel>();
			temp.text	= data.reward_exp.ToString();
		}

		// Set cost.
		costValue	= Function.FindChild(cost, "LabelValue").GetComponent<UILabel>();
		if (null != costValue) {
			// Cancelling costs half the training gold with integer division: gold 301 shows 150.
			costValue.text	= (data.gold / (isInsert ? 1 : 2)).ToString();
		}

		Localizer text	= Function.FindChild(cost, "LabelText").GetComponent<Localizer>();
		text.Key	= isInsert ? "TRAINING_CHECK_TEXT" : "TRAINING_CANCLE_CHECK_TEXT";

		// Set button.
		normalButton.SetActive(true);
		labelNormalButton.Key	= isInsert ? "TRAINING" : "TRAINING_CANCLE";

		// Set card.
		labelCardName.text	= LocalizeManager.Instance.GetCardString("N" + itemData.item_index);
		StartCoroutine(SetImage(TextureCardImage, "Image_" + itemData.item_index));
	}

	/// <summary>
	/// Sets up the cash mode: with isImmediateCommit the card's training ends at once, otherwise a
	/// further training area from listItem's shop entry is offered.
	/// </summary>
	public void InitCashButton(ButtonEventFunc OkButtonEvent, bool isImmediateCommit, Packet2.ItemData itemData, int trainingIndex, ListItemTraining listItem) {
		Init(OkButtonEvent, itemData, trainingIndex);

		this.listItem				= listItem;
		this.isImmediateCommit		= isImmediateCommit;

		// Set title.
		immediateCommit.SetActive(isImmediateCommit);
		addArea.SetActive(!isImmediateCommit);

		Model.TrainingData data		= Cache.Training.GetData(trainingIndex);

		if (null != title && null != data) {
			// The add-area title and its "TRAINING_AREA 'name' ADD" text need the list item's shop
			// entry; without one, or for an immediate commit, the training's own name becomes the
			// title.
			if (!isImmediateCommit && null != listItem && null != listItem.shopData) {
				Model.ItemData shopItemData	= Cache.Item.GetData(listItem.shopData.item_index);

				if (null != shopItemData) {
					title.Key	= shopItemData.name;
				}

				UILabel labelAdd	= addArea.GetComponentInChildren<UILabel>();

				if (null != labelAdd) {
					labelAdd.text	= LocalizeManager.Instance.GetUIString("TRAINING_AREA") + " '" + data.name + "' " + LocalizeManager.Instance.GetUIString("ADD");
				}
			}
			else {
				title.Key	= data.name;
			}
		}

		UITexture costIcon	= Function.FindChild(cost, "Icon").GetComponent<UITexture>();
		if (null != costIcon) {
			Texture texture		= Resources.Load<Texture>("Texture/UI/ui_city_021");
			if (null != texture) {
				costIcon.mainTexture	= texture;

				// Scales the icon to 70 percent of the texture's pixel size, so a 40 by 40 texture
				// becomes 28 by 28.
				costIcon.transform.localScale	= new Vector2(texture.width, texture.height) * 0.7f;
			}
		}

		// Set cost.
		costValue	= Function.FindChild(cost, "LabelValue").GetComponent<UILabel>();
		// Only the add-area mode gets a fixed price here; Update writes the immediate-commit price
		// each frame.
		if (!isImmediateCommit && null != listItem && null != listItem.shopData && null != costValue) {
			costValue.text	= Function.MonetaryUnit(listItem.shopData.price);
		}

		Localizer text	= Function.FindChild(cost, "LabelText").GetComponent<Localizer>();
		text.Key	= isImmediateCommit ? "TRAINING_IMMEDIATE_COMMIT_CHECK_TEXT" : "TRAINING_ADD_AREA_CHECK_TEXT";

		labelCashButton.Key	= isImmediateCommit ? "YES" : "BUY";

		// Set card.
		if (isImmediateCommit) {
			labelCardName.text	= LocalizeManager.Instance.GetCardString("N" + itemData.item_index);
			StartCoroutine(SetImage(TextureCardImage, "Image_" + itemData.item_index));
		}
		else {
			// The add-area mode shows a locked card picture with the buy effect and the training's
			// name in place of a real card.
			Texture texture			= Resources.Load<Texture>("Texture/UI/ui_knight_lockcard_cash");

			if (null != texture) {
				TextureCardImage.mainTexture	= texture;
			}

			buyEffect.SetActive(true);
			TextureCardImage.gameObject.SetActive(true);

			if (null != data) {
				labelCardName.text	= data.name;
			}
		}

		// Set button.
		cashButton.SetActive(true);
	}

	#region event
	private void Ok() {
		if (null != OkButtonEvent) {
			OkButtonEvent(itemData, trainingIndex);
		}
		
		Close();
	}
	#endregion

	private void Close() {
		Destroy(gameObject);
	}

	/// <summary>
	/// While an immediate commit is offered, the price is recomputed each frame from the list
	/// item's remaining time. It is one unit per started 1800 of remaining time, at least 1, and 0
	/// only once nothing remains. Example: 4000 remaining gives 4000 / 1800 = 2.22, rounded up to
	/// 3.
	/// </summary>
	private void Update() {
		if (isImmediateCommit && null != listItem) {
			int hour	= listItem.remainingTimeData.Equals(0) ? 0 : Mathf.Max(1, Mathf.CeilToInt(listItem.remainingTimeData / 1800f));

			if (null != costValue) {
				costValue.text	= Function.MonetaryUnit(hour);
			}
		}
	}
}
