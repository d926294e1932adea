/*
 * Static facade that holds one IPushPlatform, created by Initialize as a PushGCM, and forwards
 * registration and callback setup to it.
 */
using UnityEngine;
using System;

public class PushNotification
{
	/// <summary>
	/// Stays null until Initialize runs, and until then Register and both callback setters do
	/// nothing.
	/// </summary>
	private static IPushPlatform pushPlatform = null;
    
	#region Initialize
    private const string GCM_SENDER_ID = "YOUR_GCM_SENDER_ID";
    public static void Initialize()
    {      
        // Calling Initialize again replaces the platform with a new PushGCM, which initializes the
        // native plugin again.
        pushPlatform =  new PushGCM(GCM_SENDER_ID);              
    }        
	#endregion
	
	#region Common APIs
	
	public static void Register()
	{
		if (pushPlatform != null)
		{
			pushPlatform.Register();
		}
	}
	
	public static void SetMessageCallback(Action<string> message)
	{
		if (pushPlatform != null)
		{
			pushPlatform.SetMessageCallback(message);
		}
	}
	        
	public static void SetRegisteredCallback(Action<string> deviceTokenCallback)
	{
		if (pushPlatform != null)
		{
			pushPlatform.SetRegisteredCallback(deviceTokenCallback);
		}
	}
	
	#endregion
	
}
