using UnityEngine;
using Packet2;
using Model;

public class ListItemSpecialShopGetItem : MonoBehaviour {
	
	/// <summary>
	/// 추가 아이콘. (+)
	/// </summary>
	public GameObject addIcon;
	
	/// <summary>
	/// 아이템 이미지.
	/// </summary>
	public UITexture itemIcon;
	
	/// <summary>
	/// 이름 텍스트
	/// </summary>
	public UILabel name;
	
	/// <summary>
	/// 리스트 아이템 초기화.
	/// </summary>
	public void Init(bool isAdd, int itemIndex, int count) {
		addIcon.SetActive(isAdd);
		name.text = LocalizeManager.Instance.GetItemString("N" + itemIndex) + (1 < count ? "x" + count : string.Empty);
		
		if(ElhazData.itemIcon.ContainsKey(itemIndex)) {
		   	itemIcon.mainTexture = ElhazData.itemIcon[itemIndex] as Texture;
		}
	}
}
