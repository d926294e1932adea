/*
 * Fills gacha reward slots with images: cards get a downloaded texture keyed by the reward index,
 * and items get a weapon or armor atlas chosen by item type plus a sprite named from the item's
 * own index.
 */
using UnityEngine;
using System.Collections.Generic;
using Model;

/// <summary>
/// 가챠 당첨에 쓰인다.
/// </summary>
public class GachaEffect : MonoBehaviour {
	
	/// <summary>
	/// 카드 이미지
	/// </summary>
	public UITexture[] icon;
	
	/// <summary>
	/// 아이템 이미지
	/// </summary>
	public UISprite[] sprite;
	
	/// <summary>
	/// isCard ? 카드 : 아이템
	/// </summary>
	public void SetImage(List<Packet2.RewardData> rewardList, bool isCard) {
		// Only slots that both the array and the reward list cover are filled, so extra rewards or
		// extra slots are left untouched.
		int count = isCard ? Mathf.Min(icon.Length, rewardList.Count) : Mathf.Min(sprite.Length, rewardList.Count);
		for(int i = 0 ; i < count; i++) {
			if(isCard == false) {
				ItemData itemData = Cache.Item.GetData(rewardList[i].index);
				
				// Item types other than weapon and armor keep the sprite's current atlas.
				switch((ItemTypeEnum)itemData.item_type_index) {
			    case ItemTypeEnum.WEAPON :
			        sprite[i].atlas = ElhazData.itemWeapon;
			        break;
				case ItemTypeEnum.ARMOR :
			        sprite[i].atlas = ElhazData.itemArmor;
			        break;
			    }
				
				sprite[i].spriteName = itemData.item_index.ToString();
			}
			else {
				Texture card = Download.Instance.GetData("Image_" + rewardList[i].index) as Texture;
				// If no texture is found, the slot keeps its previous texture.
				if(null != card) {
					icon[i].mainTexture = card;
				}
				
			}
		}
	} //SetImage..
} //GachaEffect..
