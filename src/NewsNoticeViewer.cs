/*
 * Fetches a JSON list of notice page URLs, drops the ones the player hid, and shows the rest one
 * at a time in a web view. DontOpenWebView keeps the hidden URLs in one comma-separated pref,
 * which LoginManager clears once a day. urlIndex is one-based: ShowWeb shows webUrl[urlIndex - 1],
 * and Close either moves on to the next page or closes the web view and hides this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewsNoticeViewer : MonoBehaviour
{
    public GameObject bottomBar;
    public UISprite backgroundSprite;

    public GameObject backPage;
    public UICheckbox dontOpenCheckBox;

	private List<string> webUrl = new List<string>();
	private List<string> dontOpenWebUrl = new List<string>();
	/// <summary>
	/// One-based position of the page on screen. With three URLs it goes 1, 2, 3, and the Close
	/// after page 3 hides the viewer.
	/// </summary>
	private int urlIndex = 1;

    private class NoticeUrlList
    {
        public List<NoticeUrlData> notice_url_list { get; set; }
    }

    private class NoticeUrlData
    {
        public string url { get; set; }
    }

    IEnumerator Start()
    {

        ResolutionManager.Instance.SetUnresolution(this.gameObject);

        WWW www = new WWW("https://notice.example/notice/popup.jsp");

        // Checks the request once per frame until it is done.
        while (!www.isDone)
        {
            yield return null;
        }

		NoticeUrlList urlList = string.IsNullOrEmpty(www.error) ? Function.JsonDeserialize<NoticeUrlList>(www.text) : null;

		if (urlList != null && urlList.notice_url_list != null)
		{
			for(int i = 0; i < urlList.notice_url_list.Count; i++)
			{
				this.webUrl.Add(urlList.notice_url_list[i].url);
			}

			// Each hidden URL is trimmed and then removed from the list; Remove drops only the
			// first match.
			string[] tmpStr = PlayerPrefs.GetString("DontOpenWebView", string.Empty).Split(',');

			for(int i = 0; i< tmpStr.Length; i++)
			{
				this.dontOpenWebUrl.Add(tmpStr[i].Trim());
			}

			for(int i = 0; i < this.dontOpenWebUrl.Count; i++)
			{
				this.webUrl.Remove(this.dontOpenWebUrl[i]);
			}

			if(this.webUrl.Count > 0)
			{
				this.bottomBar.SetActive(true);
                this.backgroundSprite.enabled = true;
				this.ShowWeb();
			}
			else
			{
				yield return StartCoroutine(Close());
			}

            // The back button's visibility follows the web view's callback; it is subscribed only
            // when a URL list arrived.
            WebViewManager.Instance.CallBackEvent += this.SetBackPageBtn;

        } else
		{
			yield return StartCoroutine(this.Close());
		}
    }

    private IEnumerator Close()
    {
		// If the box was ticked on the page being closed, that page's URL is appended to
		// DontOpenWebView, so "a" becomes "a,b", and the box is cleared for the next page.
		if(this.bottomBar.activeSelf)
		{
			if(this.dontOpenCheckBox.isChecked)
			{
				string tmpStr = PlayerPrefs.GetString("DontOpenWebView", string.Empty).Equals(string.Empty) ? this.webUrl[urlIndex -1] :PlayerPrefs.GetString("DontOpenWebView") + "," + this.webUrl[urlIndex -1];
				PlayerPrefs.SetString("DontOpenWebView", tmpStr);
				this.dontOpenCheckBox.isChecked = false;
			}
		}

		if(this.webUrl.Count > this.urlIndex)
		{
            this.urlIndex++;
            yield return StartCoroutine(WebViewManager.Instance.CloseWebView(ShowWeb));
		}
		else
		{
            yield return StartCoroutine(WebViewManager.Instance.CloseWebView(null));
			this.gameObject.SetActive(false);
		}
    }

    private void GoToBackPage()
    {
        WebViewManager.Instance.PrevWebPage();
    }

    private void ShowWeb()
    {
        WebViewManager.Instance.ShowWebView(this.webUrl[this.urlIndex - 1], new Vector4(0, 0, 0, 130));
    }

    private void SetBackPageBtn(bool isEnable)
    {
        if (isEnable)
        {
            this.backPage.SetActive(true);
        }
        else
        {
            this.backPage.SetActive(false);
        }
    }
}
