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
		ElhazData.platformType = (int)Packet2.DevicePlatformType.Android;
		ClientManager.Instance.http.HeaderRefresh();
		isInit = true;
	}
}
