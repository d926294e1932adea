/*
 * Shows a friend-summon popup and tracks whether the helper option is on. AssistedFriendOnCheck
 * adds the popup under uiPopup, waits until it reports a selection, then destroys it.
 * OnAssistedFriend copies the checkbox state into isOnHelper and shows the effect to match.
 */
using UnityEngine;
using System.Collections;
using Packet;

public class AssistedFriend : MonoBehaviour
{
	public GameObject	uiPopup;
	public GameObject	popupSummonFriend;
	public UICheckbox 	summonFriendCheck;
	public GameObject	effect;
	public bool			isOnHelper;
	
	private CharacterData data;
	
	private void Awake()
	{
		effect.SetActive(false);
	}
	
	public IEnumerator AssistedFriendOnCheck()
	{
		GameObject go = (GameObject)Object.Instantiate(popupSummonFriend);
		Function.AttachChild(uiPopup,go);
		
		//선택될때까지 대기
		PopupSummonFriend summonFriend = go.GetComponent<PopupSummonFriend>();
		// Checked once per frame; the coroutine does not finish until the popup sets IsSelect.
		while(!summonFriend.IsSelect)
		{
			yield return null;
		}
		
		Destroy(go);
	}
	
	public void SetFriend(CharacterData characterData)
	{
		data = characterData;
	}
	
	void OnAssistedFriend()
	{
		isOnHelper = summonFriendCheck.isChecked;
		effect.SetActive(isOnHelper);
	}
}
