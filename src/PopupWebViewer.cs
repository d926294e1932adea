/*
 * Shows a list of web pages one after another through WebViewManager. SetWebViewer stores the list
 * and starts StartView, which shows the first page or closes at once when the list is empty. Close
 * moves urlIndex on and reopens the view with ShowWeb as the callback, or after the last page
 * closes the view and deactivates this object. WebViewManager's CallBackEvent drives the
 * visibility of the back-page button.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PopupWebViewer : MonoBehaviour
{
    public GameObject backPage;

    public UICheckbox dontOpenCheckBox;

    private List<string> webUrl = new List<string>();
    private List<string> dontOpenWebUrl = new List<string>();

    /// <summary>
    /// One-based position of the page being shown; ShowWeb reads webUrl[urlIndex - 1].
    /// </summary>
    private int urlIndex = 1;

    private void Start()
    {
        ResolutionManager.Instance.SetUnresolution(gameObject);
    }

    /// <summary>
    /// 웹뷰어 초기화 공지 포함
    /// </summary>
    public void SetWebViewer(List<string> urlList)
    {
        SetWebViewer(urlList, false);
    }

    /// <summary>
    /// 웹뷰어 초기화
    /// </summary>
    public void SetWebViewer(List<string> urlList, bool isShowDontOpen)
    {
        webUrl = urlList;
        urlIndex = 1;
        StartCoroutine(StartView());
    }

    /// <summary>
    /// 웹뷰 출력
    /// </summary>
    private IEnumerator StartView()
    {
        if (webUrl.Count > 0)
        {
            ShowWeb();
        }
        else
        {
            yield return StartCoroutine(Close());
        }

        WebViewManager.Instance.CallBackEvent += SetBackPageBtn;
    }

    /// <summary>
    /// 다음페이지 출력 및 종료
    /// </summary>
    private IEnumerator Close()
    {
        // With three URLs, page 1 is shown first, Close moves to 2 and then 3, and at 3 the count
        // is no longer greater, so the view closes and the object is deactivated.
        if (webUrl.Count > urlIndex)
        {
            urlIndex++;
            yield return StartCoroutine(WebViewManager.Instance.CloseWebView(new System.Action(ShowWeb)));
        }
        else
        {
            yield return StartCoroutine(WebViewManager.Instance.CloseWebView(null));
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 이전페이지로 이동
    /// </summary>
    private void GoToBackPage()
    {
        WebViewManager.Instance.PrevWebPage();
    }

    /// <summary>
    /// 다운받아온 웹뷰 출력
    /// </summary>
    private void ShowWeb()
    {
        WebViewManager.Instance.ShowWebView(webUrl[urlIndex - 1], new Vector4(0, 0, 0, 130));
    }

    private void SetBackPageBtn(bool isEnable)
    {
        if (isEnable)
        {
            backPage.SetActive(true);
        }
        else
        {
            backPage.SetActive(false);
        }
    }
}
