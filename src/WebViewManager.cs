/*
 * Wraps the device web view for the notice and info pages. ShowWebView opens a page in a view
 * laid over the screen, leaving the given margins (left, top, right, bottom) free for the game's
 * own buttons; PrevWebPage goes back one page; CloseWebView closes the view and, a frame later,
 * runs the callback (which may open the next page). After every page shown, CallBackEvent tells
 * the listeners whether the view can go back, so they can show or hide their back button.
 */
using UnityEngine;
using System;
using System.Collections;
using Web;

public class WebViewManager : MonoBehaviour
{
	#region singleton

	private static WebViewManager instance = null;
	private static readonly object lockObject = new System.Object();

	/// <summary>
	/// Found in the loaded scenes, or created on first use on its own persistent object.
	/// </summary>
	public static WebViewManager Instance
	{
		get
		{
			lock (lockObject)
			{
				if (null == instance)
				{
					instance = FindObjectOfType(typeof(WebViewManager)) as WebViewManager;
					if (null == instance)
					{
						GameObject webViewManager = new GameObject();
						webViewManager.name = "WebViewManager";
						instance = webViewManager.AddComponent<WebViewManager>();
					}
				}
				return instance;
			}
		}
	}

	#endregion

	/// <summary>
	/// Raised after each page is shown, with true when there is a page to go back to.
	/// </summary>
	public event Action<bool> CallBackEvent;

	private WebView webView = null;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (null != webView)
		{
			webView.Destroy();
			webView = null;
		}
	}

	/// <summary>
	/// Opens url in the web view; margins are left, top, right and bottom in screen pixels.
	/// </summary>
	public void ShowWebView(string url, Vector4 margins)
	{
		if (null == webView)
		{
			webView = new WebView();
			webView.OnPageLoaded += PageLoaded;
		}

		webView.SetMargins((int)margins.x, (int)margins.y, (int)margins.z, (int)margins.w);
		webView.SetVisibility(true);
		webView.LoadURL(url);
	}

	public void PrevWebPage()
	{
		if (null != webView && webView.CanGoBack)
		{
			webView.GoBack();
		}
	}

	/// <summary>
	/// Closes the view; the callback runs one frame later, once the view is gone.
	/// </summary>
	public IEnumerator CloseWebView(Action closeEvent)
	{
		if (null != webView)
		{
			webView.SetVisibility(false);
			webView.Destroy();
			webView = null;
		}

		yield return null;

		if (null != closeEvent)
		{
			closeEvent();
		}
	}

	private void PageLoaded(string url)
	{
		Debug.Log("WebView : " + url);

		if (null != CallBackEvent)
		{
			CallBackEvent(null != webView && webView.CanGoBack);
		}
	}
}
