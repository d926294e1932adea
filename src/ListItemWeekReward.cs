/*
 * Fills a weekly ranking reward row with up to two reward slots. Each setter shows its slot with
 * the item icon and quantity when reward_item_index is positive. Otherwise it hides the whole slot
 * and leaves its old texture and label as they were.
 */
using UnityEngine;

public class ListItemWeekReward : MonoBehaviour 
{
	public UILabel categoryString;
	public GameObject rewardFirstItem;
	public UITexture rewardFirstThumbnail;
	public UILabel rewardFirstQuantity;
	
	public GameObject rewardSecondItem;
	public UITexture rewardSecondThumbnail;
	public UILabel rewardSecondQuantity;
	
	public void SetFirstItem(Model.RankingRewardData data)
	{
		// An index of 0 or less means the slot carries no reward.
		if(data.reward_item_index > 0)
		{
			rewardFirstItem.SetActive(true);
			Texture itemIcon = ElhazData.itemIcon[data.reward_item_index] as Texture;
			rewardFirstThumbnail.mainTexture = itemIcon;
			rewardFirstQuantity.text = data.reward_quantity.ToString();
		}
		else rewardFirstItem.SetActive(false);
	}
	
	public void SetSecondItem(Model.RankingRewardData data)
	{
		if(data.reward_item_index > 0)
		{
			rewardSecondItem.SetActive(true);
			Texture itemIcon = ElhazData.itemIcon[data.reward_item_index] as Texture;
			rewardSecondThumbnail.mainTexture = itemIcon;
			rewardSecondQuantity.text = data.reward_quantity.ToString();
		}
		else rewardSecondItem.SetActive(false);
	}
}
