/*
 * Adapts the GCMNative plugin to IPushPlatform: the constructor initializes the native side,
 * Register sends the single sender id, and both callbacks reduce native data to plain strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PushGCM : IPushPlatform
{
	private string[] senderIds;
	
	public PushGCM(string senderId)
	{
		senderIds = new string[] { senderId };
		GCMNative.Initialize();
	}
	
	public void Register()
	{
		GCMNative.Register(senderIds);
	}
	
	public void SetMessageCallback(Action<string> messageCallback)
	{
		GCMNative.SetMessageCallback((Dictionary<string, object> table) =>
		{
            // Only the content_text entry of the native payload reaches the game, and the
            // dictionary indexer throws if that key is absent.
            string message = table["content_text"].ToString();
            messageCallback.Invoke(message);
		});
	}
	
	public void SetRegisteredCallback(Action<string> deviceTokenCallback)
	{
		GCMNative.SetRegisteredCallback((string token) =>
		{
			deviceTokenCallback.Invoke(token);
		});
	}
}
