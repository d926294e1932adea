using UnityEngine;

/// <summary>
/// 장시간 조작이 없을 때 여는 팝업 (Prefab/UI/Popup/UIPopupResetApplication, ClientManager.Update)
/// The button starts the game again from the first scene, as the network error popup's close does.
/// </summary>
public class PopupResetApplication : MonoBehaviour
{
	void Restart()
	{
		// A new idle deadline: the old one would open this popup again at the first tap of the new start.
		ClientManager.Instance.SetCurrentClickTimeLimit();
		ClientManager.Instance.StartCoroutine(ClientManager.Instance.ClosedEventSystemMessage());
		Destroy(gameObject);
	}
}
