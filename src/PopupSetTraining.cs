/*
 * Shows a confirmation popup that previews what one training run would do to a card: its cost, the
 * experience gained, and the card's level and in-level experience before and after. SetData does
 * all the work in one pass. It reads the card, level and training tables from Cache and the city's
 * building level, fills the labels, and starts SetImage to load the card picture. The callback,
 * card and training index are kept so that Ok can hand them back before the popup destroys itself.
 */
using System.Collections;

using UnityEngine;

public class PopupSetTraining : MonoBehaviour {
	/// <summary>
	/// Callback that receives the card and training index when the player confirms.
	/// </summary>
	public delegate void ButtonEventFunc(Packet2.ItemData data, int trainingIndex);

	[SerializeField]
	private Localizer title;
	[SerializeField]
	private UILabel name;
	[SerializeField]
	private UILabel getExpValue;
	[SerializeField]
	private UILabel cost;
	[SerializeField]
	private UITexture image;
	[SerializeField]
	private GameObject level;
	[SerializeField]
	private GameObject exp;

	private ButtonEventFunc OkButtonEvent	= null;
	private Packet2.ItemData itemData		= null;
	private int trainingIndex				= 0;

	/// <summary>
	/// Fills the popup; with a null itemData nothing is shown and the popup destroys itself at
	/// once.
	/// </summary>
	public void SetData(ButtonEventFunc OkButtonEvent, Packet2.ItemData itemData, int trainingIndex) {
		if (null != itemData) {
			this.itemData		= itemData;
			this.trainingIndex	= trainingIndex;
			this.OkButtonEvent	= OkButtonEvent;

			name.text	= LocalizeManager.Instance.GetCardString("N" + itemData.item_index);

			int beforLevel		= itemData.level;
			int writeLevel		= beforLevel;
			int maxCardIndex	= Cache.Item.GetData(itemData.item_index).max_level;
			// A card at its max level is measured against the previous level's span, so the bar
			// still has a range to show.
			beforLevel			= beforLevel.Equals(maxCardIndex) ? beforLevel - 1 : beforLevel;
			int beforExp		= 1 < beforLevel ? Cache.CardLevel.GetData(beforLevel - 1).next_exp : 0;
			int nextExp			= Cache.CardLevel.GetData(beforLevel).next_exp;
			int diffExp			= nextExp - beforExp;
			// Experience earned inside the current level, capped at the level's span, reading
			// next_exp as a cumulative threshold. Example: CardLevel(2).next_exp 100,
			// CardLevel(3).next_exp 250, level 3 with exp 180 gives beforExp 100, diffExp 150 and
			// showExp 80.
			int showExp			= Mathf.Min(itemData.exp - beforExp, diffExp);

			int totalExp	= 0;
			int showValue0	= 0;
			bool isMax		= false;

			Model.TrainingData trainingData = Cache.Training.data.Find(data => data.training_index.Equals(trainingIndex));
			if (null != trainingData) {
				// 지역 이름.
				title.textType	= Localizer.TEXTTYPE.ADVENTURE;
				title.Key		= "TRAINING_AREA" + trainingData.training_index;
				
				// 수련 골드.
				this.cost.text	= Function.MonetaryUnit(trainingData.gold);
				
				// 빌딩 레벨에 의한 추가 경험치.
				int buildingLevel	= CityManager.Instance.cityData.GetBuildingData(4).level;
				// Each level of building 4 adds ten percent: reward_exp 55 at building level 3
				// gives 55 × 1.3 = 71.5, rounded up to 72.
				float rateValue		= 1f + (0.1f * buildingLevel);
				showValue0	= Mathf.CeilToInt(trainingData.reward_exp * rateValue);
				totalExp	= itemData.exp + showValue0;

				// 해당 계산.
				while (true) {
					isMax			= writeLevel >= maxCardIndex;
					Model.CardLevelData levelData	= Cache.CardLevel.GetData(writeLevel);
					int totalDiffExp	= totalExp - levelData.next_exp;

					if (0 < totalDiffExp && !isMax) {
						beforExp	= levelData.next_exp;
						writeLevel++;
					}
					else {
						writeLevel	= levelData.level_index;

						// Landing exactly on a threshold counts as reaching the next level with
						// zero experience into it.
						if (totalDiffExp.Equals(0)) {
							writeLevel++;
							beforExp	= levelData.next_exp;
						}

						isMax		= writeLevel >= maxCardIndex;

						// Clamps the projection so it never goes past the card's max level.
						if (isMax) {
							writeLevel	= maxCardIndex;
						}

						break;
					}
				}
			}

			// NGUI color tags grey out the caption and tint the gained amount.
			getExpValue.text	= "[D2D2D2]" + LocalizeManager.Instance.GetUIString("GET_EXP") + "[-]" + "          " + "[ECD84A]" + showValue0;

			// 카드레벨.
			UILabel temp	= null;

			// A projected level-up shows the "Up" group with the old and new levels; otherwise the
			// "Keep" group shows a single level. Both paths leave temp on the label that receives
			// writeLevel below.
			if (itemData.level < writeLevel) {
				GameObject levelUpObj	= Function.FindChild(level, "Up");
				levelUpObj.SetActive(true);

				temp	= Function.FindChild(levelUpObj, "LabelPreLevel").GetComponent<UILabel>();		
				temp.text	= LocalizeManager.Instance.GetUIString("LEVEL_DOT") + " " + itemData.level;

				temp	= Function.FindChild(levelUpObj, "LabelNextLevel").GetComponent<UILabel>();
			}
			else {
				GameObject keepObj	= Function.FindChild(level, "Keep");
				keepObj.SetActive(true);

				temp	= Function.FindChild(keepObj, "LabelLevel").GetComponent<UILabel>();
			}

			temp.text	= LocalizeManager.Instance.GetUIString("LEVEL_DOT") + " " + writeLevel;

			// 경험치.
			GameObject expObj	= Function.FindChild(exp, "Up");
			temp		= Function.FindChild(expObj, "LabelPreExp").GetComponent<UILabel>();
			temp.text	= maxCardIndex.Equals(itemData.level) ? "MAX" : showExp.ToString();

			temp		= Function.FindChild(expObj, "LabelNextExp").GetComponent<UILabel>();
			temp.text	= isMax ? "MAX" : (totalExp - beforExp).ToString();

			StartCoroutine(SetImage(itemData.item_index));
		}
		else {
			Destroy(gameObject);
		}
	}

	private IEnumerator SetImage(int itemIndex) {
		if (null != image) {
			image.gameObject.SetActive(true);

			yield return StartCoroutine(Download.Instance.LoadData("Image_" + itemIndex));

			Texture texture = Download.Instance.GetData("Image_" + itemIndex) as Texture;
			if (null != texture) {
				image.mainTexture	= texture;
			}
		}
	}

	/// <summary>
	/// Hands the stored card and training index to the callback, if there is one, and then destroys
	/// the popup.
	/// </summary>
	private void Ok() {
		if (null != OkButtonEvent) {
			OkButtonEvent(itemData, trainingIndex);
		}
		
		Close();
	}

	private void Close() {
		Destroy(gameObject);
	}
}
