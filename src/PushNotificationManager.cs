/*
 * Registers for push notifications at start and, once a token arrives, stores it, refreshes HTTP
 * headers and sets isInit.
 */
using UnityEngine;

public class PushNotificationManager : MonoBehaviour
{
	public bool isInit = false;

	private void Start()
	{
		PushNotification.Initialize();
		PushNotification.Register();
		PushNotification.SetRegisteredCallback(CallBackEvent);
	}

	void CallBackEvent(string token)
	{
		ElhazData.deviceToken = token;
		ElhazData.platformType = (int)PlatformType.GCM;
		ClientManager.Instance.http.HeaderRefresh();
		// PatchClient.LoginScene waits for this before loading the login scene.
		isInit = true;
	}
}
