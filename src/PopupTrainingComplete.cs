/*
 * Shows the result of a finished training: the card's image and name, its level before and after,
 * its in-level experience before and after, and any rewards. SetData reads both card snapshots and
 * the training table. SetWindow then either lists the rewards in a scrolling grid or, when there
 * are none, hides the reward area and shrinks the whole window. Images load through the SetImage
 * coroutine, so the card picture appears after the rest of the popup is filled.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class PopupTrainingComplete : MonoBehaviour {
    /// <summary>
    /// Height in local units removed from the window when there are no rewards; half of it is used
    /// to recenter the remaining content.
    /// </summary>
    private const int noneRewardOffset		= 248;

	public Localizer labelTitle;
	public GameObject cardSlot;
	public GameObject level;
	public GameObject exp;

	public GameObject rewardContainObj;
	public UIGrid rewardList;

	public void SetData(List<Packet2.RewardData> reward, Packet2.ItemData preCardData, Packet2.ItemData nextCardData, int trainingIndex) {
		// A trainingIndex of zero or below leaves the popup unfilled.
		if (0 < trainingIndex) {
			labelTitle.textType	= Localizer.TEXTTYPE.ADVENTURE;
			labelTitle.Key		= "TRAINING_AREA" + Cache.Training.data.Find(ctData => ctData.training_index.Equals(trainingIndex)).training_index;

			//  카드.
			UITexture cardImage = Function.FindChild(cardSlot, "TextureCardImage").GetComponent<UITexture>();
			StartCoroutine(SetImage(cardImage, "Image_" + nextCardData.item_index));

			UILabel cardName	= Function.FindChild(Function.FindChild(cardSlot, "Name"), "LabelName").GetComponent<UILabel>();
			cardName.text		= LocalizeManager.Instance.GetCardString("N" + nextCardData.item_index);

			//  레벨, 경험치.
			UILabel temp	= null;
			// Level labels go in the "Up" group when the level rose and in the "Keep" group
			// otherwise; temp ends on the label that gets the new level.
			if (preCardData.level < nextCardData.level) {
				GameObject levelUp	= Function.FindChild(level, "Up");
				levelUp.SetActive(true);

				temp		= Function.FindChild(levelUp, "LabelPreLevel").GetComponent<UILabel>();
				temp.text	= LocalizeManager.Instance.GetUIString("LEVEL_DOT") + " " + preCardData.level;
				
				temp		= Function.FindChild(levelUp, "LabelNextLevel").GetComponent<UILabel>();				
			}
			else {
				GameObject keep	= Function.FindChild(level, "Keep");
				keep.SetActive(true);

				temp		= Function.FindChild(keep, "LabelLevel").GetComponent<UILabel>();				
			}

			temp.text	= LocalizeManager.Instance.GetUIString("LEVEL_DOT") + " " + nextCardData.level;
			
			// Experience into a level is total exp minus the previous level's cumulative next_exp,
			// and level 1 starts from zero. Example: level 4 with exp 252 and
			// CardLevel(3).next_exp 250 shows 2.
			int preLevelExp		= preCardData.level > 1 ? Cache.CardLevel.GetData(preCardData.level - 1).next_exp : 0;
			int postLevelExp	= nextCardData.level > 1 ? Cache.CardLevel.GetData(nextCardData.level - 1).next_exp : 0;

			float showPreExp	= preCardData.exp - preLevelExp;
			float showPostExp	= nextCardData.exp - postLevelExp;
			
			GameObject expObj		= Function.FindChild(exp, "Up");
			// The max level comes from the pre-training card's item and is used for both labels.
			Model.ItemData itemData	= Cache.Item.GetData(preCardData.item_index);

			temp		= Function.FindChild(expObj, "LabelPreExp").GetComponent<UILabel>();
			temp.text	= preCardData.level.Equals(itemData.max_level) ? "MAX" : showPreExp.ToString();
			
			temp		= Function.FindChild(expObj, "LabelNextExp").GetComponent<UILabel>();
			temp.text	= nextCardData.level.Equals(itemData.max_level) ? "MAX" : showPostExp.ToString();

			SetWindow(reward);
		}
	}

	// 보상 목록.
	private void SetWindow(List<Packet2.RewardData> reward) {
		// A null or empty list takes the no-reward layout, which shifts transforms by fixed
		// amounts on every call, so it must run only once per popup.
		if (null == reward || 0 >= reward.Count) {
			rewardContainObj.SetActive(false);

			// 배경 변경.
			List<Transform> changeTargetList	= new List<Transform>();
			for (int i = 0, count = transform.childCount; i < count; i++) {
				Transform child	= transform.GetChild(i);

				if (child.name.Equals("Black") || child.name.Equals("Background")) { continue; }

				changeTargetList.Add(child);
			}

			Transform background	= transform.Find("Background");

			// The inner background shrinks by 248 in height, the side sprites rise by the same
			// amount, and the outer background then moves down by half of it.
			background.Find("Background").localScale	+= Vector3.up * -noneRewardOffset;			
			background.Find("SpriteRObj").localPosition	+= Vector3.up * noneRewardOffset;
			background.Find("SpriteLObj").localPosition	+= Vector3.up * noneRewardOffset;

			int apply	= noneRewardOffset / 2;

			background.localPosition	+= Vector3.up * -apply;

			// Each other child moves 124 toward the centre: those above it move down, and those at
			// or below it move up.
			foreach (Transform changeTarget in changeTargetList) {
				changeTarget.localPosition	+= Vector3.up * apply * (0f < changeTarget.localPosition.y ? -1 : 1);
			}
		}
		else {
			rewardContainObj.SetActive(true);

			// The panel is the grid's parent, and each reward item is given it so the item can
			// take part in the panel's scrolling.
			UIDraggablePanel panel	= rewardList.transform.parent.GetComponent<UIDraggablePanel>();
			GameObject prefabItemReward	= Resources.Load<GameObject>("Prefab/UI/ListItem/UIListItemReward");
			
			foreach (Packet2.RewardData data in reward) {
				GameObject obj	= Instantiate(prefabItemReward) as GameObject;
				Function.AttachChild(rewardList.gameObject, obj);
				
				ListItemReward item	= obj.GetComponent<ListItemReward>();
				item.SetItem(data.index, data.value, panel);
			}

			// Reposition lays out the new items before ResetPosition rewinds the scroll, so the
			// panel starts at the first reward.
			rewardList.Reposition();
			panel.ResetPosition();
		}
	}

	/// <summary>
	/// Loads a texture by name and activates the widget only once a texture was found; otherwise
	/// its active state stays as it was.
	/// </summary>
	private IEnumerator SetImage(UITexture uiTexture, string name) {
		if (null != uiTexture) {
			yield return StartCoroutine(Download.Instance.LoadData(name));
			
			Texture texture			= Download.Instance.GetData(name) as Texture;
			if (null != texture) {
				uiTexture.mainTexture	= texture;

				if (!uiTexture.gameObject.activeSelf) {
					uiTexture.gameObject.SetActive(true);
				}
			}
		}
	}

	private void Close() {
		Destroy(gameObject);
	}
}
