/*
 * Drives the patch screen. Start checks server status and client version, wires the Download
 * singleton's callbacks to this class, waits for platform sign-in and the account calls that
 * follow, then runs Download.Instance.PatchProcess. Those callbacks feed the progress bar and
 * labels, show the size and error popups, and, through EndProcess, load the data sets and the
 * login scene. Update rotates the loading tip every 30 seconds until an error occurs.
 */
using System.Collections;
using Downloader;
using UnityEngine;

public class PatchClient : MonoBehaviour
{
    public GameObject		panel;
    public UISlider			progressBar;
    public UILabel			percent;
    public UILabel			stateLog;
    public UILabel			version;
    public UILabel			tip;
    public PopupNewPatch	popupNewPatch;
	public PopupSystemMessage		errorPopup;
	public PushNotificationManager pushNotificationManager;
	public GameObject		firstScenario;

	/// <summary>
	/// delayTime counts down seconds until the next tip; preIndex keeps the shown tip so the next
	/// one differs.
	/// </summary>
	private float			delayTime;
    private int				preIndex;
    /// <summary>
    /// Set by ProcessError; stops tip rotation once the error popup is up.
    /// </summary>
    private bool			error = false;

	private string mainURL = "http://patch.example/Patch/";
	private void OnDestroy()
    {
        progressBar = null;
        percent = null;
        stateLog = null;
    }

	private void Awake()
	{
		bool onOff = true;
		// onOff is always true here, so the screen never sleeps during patching.
		Screen.sleepTimeout = onOff ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;

		// 로딩 시작팁 적용
		if (null != tip)
		{
			delayTime = 30f;
			// Random.Range with ints excludes its max, so a count of 5 gives indices 1 to 5.
			preIndex = Random.Range(1, LocalizeManager.Instance.loadingStringCount + 1);
			tip.text = LocalizeManager.Instance.GetLoadingString("LONDING_TEXT" + preIndex);
		}
	}

	private string serverUrl_loadvalance = "http://patch.example/Patch/";
	/// <summary>
	/// Start waits until this is false; it is cleared by GoogleLoginEnd or by a failed sign-in.
	/// </summary>
	private bool isWaitGoogleLogin = true;

    // Use this for initialization
    private IEnumerator Start()
	{
        ResolutionManager.Instance.SetResolution(panel);
        errorPopup.gameObject.SetActive(false);

        version.text = PlayerPrefs.GetString("BuildVersion", "Ver. 0.1.0");

		string patchListFileName = string.Empty;

		WWW www = new WWW("http://status.example/server_condition_check");
		while (!www.isDone)
			yield return null;

		Packet2.ServerCheckData serverCheckData = Function.JsonDeserialize<Packet2.ServerCheckData>(www.text);
		// A missing reply or the maintenance flag shows the popup; with no data the date text is
		// empty. That popup's OK quits the app, so this loop normally never ends.
		if (serverCheckData == null || serverCheckData.is_server_check == true)
		{
			string format = "yyyy/MM/dd HH:mm";
			string datetimeStr = serverCheckData == null ? string.Empty : global::System.Convert.ToDateTime(serverCheckData.end_datetime).ToString(format);
			popupNewPatch.gameObject.SetActive(true);
			popupNewPatch.SetServerCheck(datetimeStr);
			while (popupNewPatch.gameObject.activeSelf)
				yield return null;
		}

		www = new WWW(serverUrl_loadvalance + "client_version");
		while (!www.isDone)
			yield return null;
		// On a version mismatch the popup's OK opens a store page without hiding it, so Start
		// keeps waiting here.
		if (!www.text.Trim().Equals(ClientManager.Instance.clientVersion))
		{
			popupNewPatch.gameObject.SetActive(true);
			popupNewPatch.SetNewClientDownload();
			while (popupNewPatch.gameObject.activeSelf)
				yield return null;
		}
		patchListFileName = "AndroidPatchList/AndroidPatchList.txt";

		string clientUrl = string.Empty;

		// Local path where the downloaded patch list is kept; the remote list is mainURL plus the
		// Android list path.
		clientUrl = Application.persistentDataPath + "/patchList.data";

		Download.Instance.Init(clientUrl, mainURL + patchListFileName);
		// All callbacks are set before PatchProcess starts, so no progress or error report is
		// missed.
		Download.Instance.CallbackEndProcess = new Download.VOID(EndProcess);
		Download.Instance.CallbackProgress = new Download.DFLOAT(Progress);
		Download.Instance.CallbackLog = new Download.STRING(StateLog);
		Download.Instance.Callversion = new Download.STRING(Version);
		Download.Instance.CallbackProcessError = new Download.STRING(ProcessError);
		Download.Instance.CallbackOnStartPatchProcess = new Download.ENUMERATOR(OnStartPatch);

		// Sign-in success posts /UdidCheck, whose success ends the wait directly and whose failure
		// goes through the account calls below; sign-in failure ends the wait at once.
		Social.localUser.Authenticate((bool success) =>
		{
			if (success)
			{
				Debug.Log("Authentication successful");
				StartCoroutine(ClientManager.Instance.http.Request("/UdidCheck").DoPost(GoogleLoginEnd, UdidCheckFailure));
			}
			else
			{
				Debug.Log("Authentication failed");
				isWaitGoogleLogin = false;
				StartCoroutine(GoogleLoginEnd(string.Empty));
			}
		});

		while (isWaitGoogleLogin)
			yield return null;

		PlayerPrefs.SetString("Provider", string.Empty);

		StartCoroutine(Download.Instance.PatchProcess());
	}

	/// <summary>
	/// On a failed UDID check, asks whether this profile id has an account for provider "google".
	/// Both answers post /AccountProcess (with accept=1 when found), and either result of that ends
	/// in GoogleLoginEnd.
	/// </summary>
	private IEnumerator UdidCheckFailure(string text, Packet2.Result result)
	{
		Debug.Log("Account Check");
		yield return StartCoroutine(ClientManager.Instance.http.Request("/AccountCheck").AddParam("profileid", Social.localUser.id).AddParam("provider", "google").DoPost(ProfileIdCheckSuccess, ProfileIdCheckFailure));
	}

	private IEnumerator ProfileIdCheckSuccess(string text)
	{
		Debug.Log("Account Process");
		yield return StartCoroutine(ClientManager.Instance.http.Request("/AccountProcess").AddParam("accept", "1").DoPost(GoogleLoginEnd, GoogleLoginEnd));
		PlayerPrefs.SetString("Provider", "google");
	}

	private IEnumerator ProfileIdCheckFailure(string text, Packet2.Result result)
	{
		Debug.Log("Account Process");
		yield return StartCoroutine(ClientManager.Instance.http.Request("/AccountProcess").DoPost(GoogleLoginEnd, GoogleLoginEnd));
		PlayerPrefs.SetString("Provider", "google");
	}

	private IEnumerator GoogleLoginEnd(string text)
	{
		// Passes a null result so the one-argument success callback shares the failure path's
		// body.
		yield return StartCoroutine(GoogleLoginEnd(text, null));
	}

	private IEnumerator GoogleLoginEnd(string text, Packet2.Result result)
	{
		isWaitGoogleLogin = false;
		PlayerPrefs.SetString("Provider", string.Empty);
		yield break;
	}

	private void Update()
    {
        // 로딩 팁 교체
        if (null != tip && !error)
        {
            // When the countdown reaches zero a new index is drawn until it differs from the last
            // one, and the timer restarts at 30 seconds.
            if (0f >= delayTime)
            {
				delayTime = 30f;
                int index = 0;
                do
                {
                    index = Random.Range(1, LocalizeManager.Instance.loadingStringCount + 1);
                } while (true == preIndex.Equals(index));
                tip.text = LocalizeManager.Instance.GetLoadingString("LONDING_TEXT" + index);
                preIndex = index;
            }
            else
            {
				delayTime -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// progress is a 0–1 slider value; percentage is shown as typed, e.g. 42.5 becomes "42.5%".
    /// </summary>
    private void Progress(float progress, float percentage)
    {
        if (null != progressBar)
        {
            progressBar.sliderValue = progress;
        }
        if (null != percent)
        {
            percent.text = percentage.ToString() + "%";
        }
    }

    private void CheckCount(float curr, float max)
    {
        if (null != percent)
        {
            percent.text = "(" + curr + "/" + max + ")";
        }
    }

    private void StateLog(string log)
    {
        if (null != stateLog)
        {
            stateLog.text = log;
        }
    }

    private void Version(string text)
    {
        if (null != version)
        {
            version.text = "Ver. " + text;
			// Saved with the "Ver. " prefix, which Start shows as-is on the next launch.
			PlayerPrefs.SetString("BuildVersion", version.text);
		}
    }

    /// <summary>
    /// EventFunc runs when the error popup is confirmed.
    /// </summary>
    private void ProcessError(string log)
    {
        error = true;
		errorPopup.gameObject.SetActive(true);
		errorPopup.SetMessage(log, EventFunc);
	}

	/// <summary>
	/// Download waits on this coroutine; the size popup's OK hides it, which lets patching go on.
	/// </summary>
	private IEnumerator OnStartPatch(long size)
	{
		popupNewPatch.gameObject.SetActive(true);
		popupNewPatch.SetData(size);
		while (popupNewPatch.gameObject.activeSelf)
			yield return null;
	}

	/// <summary>
	/// Destroys the objects found as Client, LocalizeManager and Download, then reloads CiScene.
	/// </summary>
	private IEnumerator EventFunc()
	{
		var client = Function.Find("Client");
		if (client)
			Destroy(client);
        var local = Function.Find("LocalizeManager");
        if (local)
            Destroy(local);
        var download = Function.Find("Download");
        if (download)
            Destroy(download);
        Application.LoadLevel("CiScene");
        yield break;
    }

	IEnumerator LoginScene()
	{
		yield return StartCoroutine(Download.Instance.FactorLoadData(new string[] { "Xml", "LocalXml", "Item", "Thumbnail", "Buff", "AdventureMap", "Adventure" }));
		// Callbacks are cleared before the error check, so nothing further updates this screen.
		Download.Instance.CallbackClear();

		// error 또는 실패일 경우 로그인씬 진입 X
		if (Download.Instance.patchStateErrorCheck)
			yield break;

		LocalizeManager.Instance.InitServerXml();

		// 첫번째 시나리오 로딩
		bool isStory = bool.Parse(PlayerPrefs.GetString("FirstScenario", true.ToString()));
		firstScenario.SetActive(isStory);

		// Waits both for push registration to finish and for the scenario object to be turned off.
		while(!pushNotificationManager.isInit || firstScenario.activeSelf)
			yield return null;

		AsyncOperation async = Application.LoadLevelAsync("LoginScene");
		yield return async;
	}

	/// <summary>
	/// Called by Download when patching ends.
	/// </summary>
	private void EndProcess()
	{
		StartCoroutine(LoginScene());
	}
}
