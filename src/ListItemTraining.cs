/*
 * Drives one row of a training list. Awake caches the child widgets, Init binds the shop entry and
 * the BuildingTrainingManager, and SetTrainingData fills the row from a TrainingInfo. It shows
 * either an available layout or a locked one, which is level-locked or cash-locked. While a card
 * is placed, Update counts down against a wall-clock end time, moving the slider and timer label
 * and switching to the complete state at zero. Complete, Cancel, ImmediateCommit and Buy pass the
 * placed card's item data (null if it is no longer in the inventory) and the training index to the
 * manager. Until Init has run, SetTrainingData and these handlers return without doing anything.
 */
using UnityEngine;
using System.Collections;

public class ListItemTraining : MonoBehaviour
{
	public Localizer title;
	public GameObject timer;
	public GameObject exp;
	public GameObject cost;
	public GameObject text;
	private GameObject effectArrow;
	public GameObject enableArea;
	public UISlider progress;
	public TrainingCardSlot trainingCardSlot;
	private GameObject slot;
	public GameObject unenableArea;
	public GameObject accomplishing;
	public GameObject complete;
	
	private TrainingInfo trainingData;
	private Packet2.ShopItemData trainingShopData;
	public Packet2.ShopItemData shopData
	{
		get
		{
			return trainingShopData;
		}
	}
	
	private System.DateTime trainingEndTime = new System.DateTime();
	/// <summary>
	/// -1 means no time has been loaded yet. IsComplete treats it as not finished, and
	/// remainingTimeData reports it as 0.
	/// </summary>
	private int remainingTime = -1;
	public int remainingTimeData
	{
		get
		{
			return Mathf.Max(0, remainingTime);
		}
	}
	
	
	private UILabel labelTimer;
	private UILabel labelExp;
	private UILabel labelCost;
	private Localizer labelText;
	private UITexture textureSelectCard;
	private UILabel labelNeededLevel;
	
	private GameObject normalLimit;
	private GameObject cashLimit;
	
	private BuildingTrainingManager buildingTrainingManager;
	
	private bool isSetCard;
	private bool isInit;
	
	public bool IsComplete 
	{ 
		get
		{
			return remainingTime.Equals(0); 
		}
	}

	public bool IsTrainingPosible
	{
		get 
		{
			return false;
		}
	}

	/// <summary>
	/// Caches labels by child name and hides the card image, progress and status widgets until
	/// SetTrainingData decides which to show.
	/// </summary>
	void Awake()
	{
		labelTimer = Function.FindChild(timer, "LabelTimer").GetComponent<UILabel>();
		labelExp = Function.FindChild(exp, "LabelExp").GetComponent<UILabel>();
		labelCost = Function.FindChild(cost, "LabelValue").GetComponent<UILabel>();
		labelText = Function.FindChild(text, "LabelText").GetComponent<Localizer>();
		enableArea.SetActive(false);
		unenableArea.SetActive(false);
		slot = trainingCardSlot.gameObject;
		textureSelectCard = Function.FindChild(slot, "TextureSelectCard").GetComponent<UITexture>();
		cashLimit = Function.FindChild(unenableArea, "Cash");
		normalLimit = Function.FindChild(unenableArea, "Normal");
		labelNeededLevel = Function.FindChild(unenableArea, "LabelNeededLevel").GetComponent<UILabel>();

		textureSelectCard.gameObject.SetActive(false);
		progress.gameObject.SetActive(false);
		accomplishing.SetActive(false);
		complete.SetActive(false);
		cost.SetActive(true);

		// The arrow is optional, so every use checks it for null first.
		effectArrow = Function.FindChild(exp, "EffectArrow");
		if (effectArrow)
		{
			effectArrow.SetActive(false);
		}
	}


	public void Init(Packet2.ShopItemData trainingShopData, BuildingTrainingManager buildingTrainingManager)
	{
		this.trainingShopData = trainingShopData;
		this.buildingTrainingManager = buildingTrainingManager;
		isInit = true;
	}
	
	
	public void SetTrainingData(TrainingInfo data, int buildingLevel)
	{
		// Null data is ignored, so the row keeps whatever it showed before.
		if (!isInit || data == null)
		{
			return;
		}
		
		trainingData = data;

		trainingCardSlot.Init(buildingTrainingManager, data.trainingIndex, data.shopItemIndex);
		
		if (null != title)
		{
			title.text = LocalizeManager.Instance.GetAdventureAreaString(data.trainingName);
		}

		bool isLimit = data.IsLimit(buildingLevel);
		
		enableArea.SetActive(!isLimit);
		unenableArea.SetActive(isLimit);
		// Every toggle is reset here because the same row can be filled again with different data.
		textureSelectCard.gameObject.SetActive(false);
		progress.gameObject.SetActive(false);
		accomplishing.SetActive(false);
		complete.SetActive(false);
		cost.SetActive(true);
		text.SetActive(true);

		if (effectArrow)
		{
			effectArrow.SetActive(false);
		}

		// The full duration is the default. It is replaced by the stored remaining time only when
		// a card is placed.
		remainingTime = data.trainingSecond;
		labelExp.pivot = UIWidget.Pivot.Center;
		labelExp.transform.localPosition = Vector3.back * 12f;
		labelCost.text = Function.MonetaryUnit(data.costGold);
		// Each building level adds 10% to the reward, rounded up. For example, a rewardEXP of 15
		// at level 1 gives 15 × 1.1 = 16.5, which shows as 17.
		labelExp.text = Mathf.CeilToInt(data.rewardEXP * (1f + 0.1f * buildingLevel)).ToString();

		if (!isLimit)
		{
			// A positive userItemIndex means a card occupies the slot. Zero or a negative value
			// means the slot is empty.
			isSetCard = (0 < data.userItemIndex);
			text.SetActive(!isSetCard);
			cost.SetActive(!isSetCard);
			progress.gameObject.SetActive(isSetCard);

			if (isSetCard)
			{
				if (effectArrow)
				{
					// Left-pivots the label and moves it 11 left, then places the arrow 22 to the
					// right of the label's new x. Starting from x 0, the label goes to -11 and the
					// arrow to 11.
					labelExp.transform.localPosition += Vector3.left * 11f;
					labelExp.pivot = UIWidget.Pivot.Left;

					effectArrow.transform.localPosition = Vector3.right * (22f + labelExp.transform.localPosition.x);
				}

				CardData cardData = ElhazData.inventory.GetCardData(data.userItemIndex);

				if (cardData != null)
				{
					// The image loads asynchronously. SetImage shows a card-back placeholder until
					// the download finishes.
					StartCoroutine(SetImage(textureSelectCard, "Image_" + cardData.baseData.item_index));

					trainingCardSlot.SetCardData(cardData.variableData);
				}

				if (data != null)
				{
					// The value is clamped to at least 0, so a training that has already run out
					// shows as complete at once.
					remainingTime = Mathf.Max(data.remainingTime, 0);
				}

				SetComplete(remainingTime.Equals(0));
			}
		}
		else
		{
			// A positive shopItemIndex marks a row that is unlocked by purchase rather than by
			// building level.
			bool isCashLimit = (0 < data.shopItemIndex);
			normalLimit.SetActive(!isCashLimit);
			cashLimit.SetActive(isCashLimit);
			if (!isCashLimit)
			{
				string neededLevelText = LocalizeManager.Instance.GetUIString("TRAINING_POST") + " " + LocalizeManager.Instance.GetUIString("LEVEL_DOT") + data.limitLevel + " " + LocalizeManager.Instance.GetUIString("NEED");
				labelNeededLevel.text = neededLevelText;

				labelText.Key = "TRAINING_LIMIT_TEXT";
			}
			else
			{
				if (trainingShopData != null)
				{
					text.SetActive(false);

					Model.ItemData itemData = Cache.Item.GetData(trainingShopData.item_index);

					if (itemData != null)
					{
						title.Key = LocalizeManager.Instance.GetItemString("N" + itemData.item_index);
					}

					UILabel price = Function.FindChild(cashLimit, "LabelValue").GetComponent<UILabel>();
					price.text = Function.MonetaryUnit(trainingShopData.price);
				}
			}
		}

		// Update computes the countdown from this absolute end time, so it does not drift with the
		// frame rate.
		trainingEndTime = System.DateTime.Now.AddSeconds(remainingTime);
		labelTimer.text = Function.GetRemainingTime(remainingTime);
	}


	/// <summary>
	/// The slider jumps to full on completion or back to empty, and the two status markers are kept
	/// opposite to each other.
	/// </summary>
	private void SetComplete(bool isComplete)
	{
		if (!isInit)
		{
			return;
		}

		complete.SetActive(isComplete);
		accomplishing.SetActive(!isComplete);
		progress.sliderValue = (isComplete ? 1 : 0);
	}


	/// <summary>
	/// The texture is made visible only when a card is set. If the downloaded data is not a
	/// Texture, the placeholder stays.
	/// </summary>
	IEnumerator SetImage(UITexture uiTexture, string name)
	{
		if (null != uiTexture)
		{
			uiTexture.mainTexture = (Texture)Resources.Load("Texture/UI/card_back");
			uiTexture.gameObject.SetActive(isSetCard);

			yield return StartCoroutine(Download.Instance.LoadData(name));

			Texture texture = Download.Instance.GetData(name) as Texture;

			if (null != texture)
			{
				uiTexture.mainTexture = texture;
			}
		}
	}


	void Complete()
	{
		if (!isInit)
		{
			return;
		}

		// Falls back to null when the card is no longer in the inventory, so the manager can
		// receive null item data.
		Packet2.ItemData itemData = null;
		if (ElhazData.inventory.card.ContainsKey(trainingData.userItemIndex))
		{
			itemData = ElhazData.inventory.GetCardData(trainingData.userItemIndex).variableData;
		}

		buildingTrainingManager.SetTrainingComplete(itemData, trainingData.trainingIndex);
	}


	void Cancel()
	{
		if (!isInit)
		{
			return;
		}

		Packet2.ItemData itemData = null;
		if (ElhazData.inventory.card.ContainsKey(trainingData.userItemIndex))
		{
			itemData = ElhazData.inventory.GetCardData(trainingData.userItemIndex).variableData;
		}

		buildingTrainingManager.SetTrainee(false, itemData, trainingData.trainingIndex);
	}
	

	void ImmediateCommit()
	{
		if (!isInit)
		{
			return;
		}

		Packet2.ItemData itemData = null;
		if (ElhazData.inventory.card.ContainsKey(trainingData.userItemIndex))
		{
			itemData = ElhazData.inventory.GetCardData(trainingData.userItemIndex).variableData;
		}
		// Differs from Buy only in the false flag. Both pass this row to the manager.
		buildingTrainingManager.CashCheck(itemData, trainingData.trainingIndex, false, this);
	}

	void Buy()
	{
		if (!isInit)
		{
			return;
		}

		Packet2.ItemData itemData = null;
		if (ElhazData.inventory.card.ContainsKey (trainingData.userItemIndex)) 
		{
			itemData = ElhazData.inventory.GetCardData(trainingData.userItemIndex).variableData;
		}

		buildingTrainingManager.CashCheck(itemData, trainingData.trainingIndex, true, this);
	}

	void Update()
	{
		if (isInit && isSetCard && trainingData != null && !IsComplete)
		{
			// A tick is 100 ns, so dividing by 10,000,000 gives whole seconds, truncated. For
			// example, 2.9 s left becomes 2.
			remainingTime = (int)((trainingEndTime.Ticks - System.DateTime.Now.Ticks) / 10000000);
			// Clamping keeps the value between 0 and the full duration even if the system clock
			// moves.
			remainingTime = Mathf.Clamp(remainingTime, 0, trainingData.trainingSecond);

			if (0 < remainingTime)
			{
				// For example, with a trainingSecond of 600 and 150 s left, the slider shows 1 −
				// 150/600 = 0.75.
				progress.sliderValue = 1f - (float)remainingTime / (float)trainingData.trainingSecond;
				labelTimer.text = Function.GetRemainingTime(remainingTime);
			}
			else
			{
				progress.sliderValue = 1f;
				labelTimer.text = Function.GetRemainingTime(remainingTime);
				// Setting the value to 0 makes IsComplete true, which stops this block from
				// running on later frames.
				remainingTime = 0;
				SetComplete(true);
			}
		}
	}
}
