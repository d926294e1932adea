/*
 * One row in a friend-summon list. SetData copies the friend's name and the leader card's name and
 * level into labels and stores thumbnail and leader indices. Start waits for that before loading
 * the icons. Selecting a row swaps it to its release button, releases every other row in the
 * popup's friendList and records this leader in AdventureManager. Releasing resets the recorded
 * index to 0.
 */
using UnityEngine;
using System.Collections;

public class ListItemSummonFriend : MonoBehaviour {
		
		public void SetData(PopupSummonFriend popupSummonFriend, Packet2.BattlePveUserData friendData)
		{
			this.popupSummonFriend = popupSummonFriend;
			CardData card = null;
			card = new CardData(friendData.leader_data);
			this.userName.text = friendData.name;
			this.cardName.text = card.baseData.name;
			this.cardLevel.text = card.variableData.level.ToString();
			
			
			this.userThumbnailIndex = friendData.thumbnail;
			this.leaderThumbnailIndex = card.baseData.item_index;
			this.leaderIndex = card.variableData.user_item_index;
			
			this.isInit = true;
		}
		
		public UITexture leaderCardIcon;
		public UITexture userIcon;
		public UILabel userName;
		public UILabel cardName;
		public UILabel cardLevel;
		
		public GameObject selectButton;
		public GameObject releaseButton;
		
		private PopupSummonFriend popupSummonFriend;
		
		private int userThumbnailIndex;
		private int leaderThumbnailIndex;
		private long leaderIndex;
		
		private bool isInit = false;
		
		/// <summary>
		/// Polls once per frame until SetData has run, because the thumbnail indices are known only
		/// afterwards; without SetData the icons are never set.
		/// </summary>
		private IEnumerator Start()
		{
			while (!this.isInit)
			{
				yield return null;
			}
			
			StartCoroutine(this.SetImage(userIcon, this.userThumbnailIndex));
			StartCoroutine(this.SetImage(leaderCardIcon, this.leaderThumbnailIndex));
		}
		
		/// <summary>
		/// Leaves the texture unchanged when the cached entry is not a Texture or the target is
		/// null. It yields nothing, so it finishes in the frame it starts.
		/// </summary>
		private IEnumerator SetImage(UITexture uiTexture, int itemIndex)
		{
			Texture texture = ElhazData.cardThumbnail[itemIndex] as Texture;
			
			if(null != texture && null != uiTexture)
			{
				uiTexture.mainTexture = texture;
			}
			
			yield break;
		}

		/// <summary>
		/// Other rows are released before this leader index is stored, because each ReleaseFriend
		/// writes 0 to the same field; reversing the order would leave 0 recorded.
		/// </summary>
		private void SelectFriend()
		{
			this.selectButton.gameObject.SetActive(false);
			this.releaseButton.gameObject.SetActive(true);
			
			foreach(ListItemSummonFriend item in popupSummonFriend.friendList)
			{
				if(item.Equals(this))
				{
					
				}
				else
				{
					item.ReleaseFriend();
				}
			}
			
			AdventureManager.Instance.friendLeaderIndex = this.leaderIndex;
		}
		
		public void ReleaseFriend()
		{
			this.releaseButton.gameObject.SetActive(false);
			this.selectButton.gameObject.SetActive(true);
			
			AdventureManager.Instance.friendLeaderIndex = 0;
		}
		
}
