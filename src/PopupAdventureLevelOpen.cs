/*
 * Fills an announcement popup for a newly opened difficulty on an adventure map and destroys
 * itself when closed.
 */
using UnityEngine;

public class PopupAdventureLevelOpen : MonoBehaviour {
		
		/// <summary>
		/// Keys are built from the map index: mapIndex 3 with mode 2 gives
		/// "MAP3_HARD_LEVEL_OPEN_TITLE". Mode 1 is normal and mode 2 is hard. Any other mode sets
		/// only the title and leaves the headline, message and textures as they were.
		/// </summary>
		public void SetPopup(int mapIndex, int mode)
		{
				this.titleText.text = LocalizeManager.Instance.GetAdventureAreaString ("MAP" + mapIndex);
		
				if (mode.Equals (1)) {
						this.headLineText.text = LocalizeManager.Instance.GetServerSystemString ("MAP" + mapIndex + "_NORMAL_LEVEL_OPEN_TITLE");
						this.messageText.text = LocalizeManager.Instance.GetServerSystemString ("MAP" + mapIndex + "_NORMAL_LEVEL_OPEN_TEXT");
			
						this.normalLevelTexture.SetActive (true);
						this.hardLevelTexture.SetActive (false);
				} else if (mode.Equals (2)) {
						this.headLineText.text = LocalizeManager.Instance.GetServerSystemString ("MAP" + mapIndex + "_HARD_LEVEL_OPEN_TITLE");
						this.messageText.text = LocalizeManager.Instance.GetServerSystemString ("MAP" + mapIndex + "_HARD_LEVEL_OPEN_TEXT");
			
						this.normalLevelTexture.SetActive (false);
						this.hardLevelTexture.SetActive (true);
				}
		}
		
		public UILabel titleText;
		public UILabel headLineText;
		public UILabel messageText;
		
		public GameObject normalLevelTexture;
		public GameObject hardLevelTexture;
		
		private void Close()
		{
			Destroy(this.gameObject);
		}
}
