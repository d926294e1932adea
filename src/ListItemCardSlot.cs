/*
 * Fills one deck card slot on the adventure map from the inventory card with the given user item
 * index, and hides the slot when there is no such card. Level and cost labels are optional. The
 * thumbnail first gets a default texture and keeps it unless the thumbnail table holds a texture
 * for the card.
 */
using UnityEngine;

/// <summary>
/// 모험 지도의 덱 카드 슬롯
/// </summary>
public class ListItemCardSlot : MonoBehaviour {
	public UITexture thumbnail;
	public UILabel level;
	public UILabel cost;

	/// <summary>
	/// 덱(건물)의 카드를 슬롯에 넣는다. 인벤토리에 없는 카드면 슬롯을 숨긴다.
	/// </summary>
	public void DataInsert(int buildingIndex, long userItemIndex){
		CardData cardData = ElhazData.inventory.GetCardData(userItemIndex);
		if(cardData == null){
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(true);

		if(level){
			level.text = LocalizeManager.Instance.GetUIString("LEVEL_DOT") + " " + cardData.variableData.level;
		}
		if(cost){
			cost.text = LocalizeManager.Instance.GetUIString("COST_DOT") + " " + cardData.baseData.cost;
		}

		if(!thumbnail.gameObject.activeSelf){
			thumbnail.gameObject.SetActive(true);
		}
		thumbnail.mainTexture = Resources.Load<Texture>("Texture/UI/0");
		Texture texture = ElhazData.cardThumbnail[cardData.baseData.item_index] as Texture;
		if(texture){
			thumbnail.mainTexture = texture;
		}
	}
}
