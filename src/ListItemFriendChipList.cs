using UnityEngine;

public class ListItemFriendChipList : MonoBehaviour
{
	public int UserFriendIndex { get; set; }
	
	public UILabel userName = null;
	public UILabel guildName = null;
	public UITexture userProfileThumbnail = null;
	
	void Message()
	{
	}
	
	// 기능 : 친구 내지 길드리스트 슬롯에 이미지 입히기 
	// 변수 : texture - 이미지 텍스쳐 
	public void SetUserProfileThumbnail(Texture texture)
	{
		userProfileThumbnail.mainTexture = texture;
		userProfileThumbnail.gameObject.SetActive(true);
	}
}
