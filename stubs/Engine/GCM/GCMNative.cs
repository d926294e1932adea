// Stand-in for the GCM push plug-in (GCMNative): no push service here; Register answers with a token made from the sender ids, no message arrives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// The registration id reaches the registered callback on the next frame, through a GCMReceiver object,
/// as the native side's message would (so a callback set right after Register still gets it).
public static class GCMNative
{
	static Action<string> registeredCallback;
	static Action<Dictionary<string, object>> messageCallback;

	public static void Initialize()
	{
		if (GCMReceiver.Instance == null)
		{
			GameObject go = new GameObject("GCMReceiver");
			GCMReceiver.Instance = go.AddComponent<GCMReceiver>();
			UnityEngine.Object.DontDestroyOnLoad(go);
		}
		Debug.Log("[GCM] Initialize");
	}

	public static void Register(params string[] senderIds)
	{
		string ids = string.Join(",", senderIds);
		string token;
		using (SHA1 sha = SHA1.Create())
		{
			byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(ids));
			token = "gcm-" + BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
		}
		Debug.Log("[GCM] Register " + ids);

		if (GCMReceiver.Instance == null) Initialize();
		GCMReceiver.Instance.StartCoroutine(GCMReceiver.Instance.Registered(token));
	}

	public static void SetMessageCallback(Action<Dictionary<string, object>> callback)
	{
		messageCallback = callback;
	}

	public static void SetRegisteredCallback(Action<string> callback)
	{
		registeredCallback = callback;
	}

	internal static void OnRegistered(string token)
	{
		Debug.Log("[GCM] Registered " + token);
		if (registeredCallback != null) registeredCallback(token);
	}
}

public class GCMReceiver : MonoBehaviour
{
	internal static GCMReceiver Instance;

	internal IEnumerator Registered(string token)
	{
		yield return null;
		GCMNative.OnRegistered(token);
	}
}
