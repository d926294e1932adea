/*
 * Drives the options popup, with tabs for system, notice, account and info settings. Awake loads
 * sound and preference switches, notice flags and link-button state, and blocks 3D city input.
 * Sound and screen switches take effect at once. Notice switches only change the in-memory config,
 * which Close writes back to user data and posts to the server before destroying the popup. The
 * account section runs a chain of coroutines: an account check, an optional confirmation popup,
 * and then an account-process request that either logs out or refreshes the link buttons.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PopupOption : MonoBehaviour {

	public GameObject			systemMenu;
	public GameObject			noticeMenu;
	public GameObject			accountMenu;
	public GameObject			infoMenu;
	public UICheckbox			bgmCheckBox;
	public UICheckbox			effectCheckBox;
	public UICheckbox			guideOn;
	public UICheckbox			screenDarken;


	/// <summary>
	/// Working copy of the notice flags, each stored as 1 or 0. It is filled by InitNotice and sent
	/// to the server by Close.
	/// </summary>
	private Packet2.Config 				config;
	public UICheckbox			supportRequset;
	public UICheckbox			operateComplete;
	public UICheckbox			attacked;
	public UICheckbox			trainingEnd;
	public UICheckbox			eventNotice;


	public GameObject			linkNaver;
	public GameObject			linkgooglePlay;

	private GameObject			popupAccountAccess;
	/// <summary>
	/// Holds the accept value picked in the account-access popup. -1 means nothing has been
	/// accepted yet, and AccountProcessSuccess logs out only when this value is above 0.
	/// </summary>
	private int					accountAccept = -1;


	public UILabel				version;


	void Awake() {
		if (null != SoundManager.Instance) {
			bgmCheckBox.isChecked = SoundManager.Instance.isPlayBGM;
		}

		if (null != SoundManager.Instance) {
			effectCheckBox.isChecked = SoundManager.Instance.isPlayEffect;
		}

		// Preferences are stored as "True"/"False" strings. The guide defaults to on and screen
		// darkening defaults to off when no key is saved.
		guideOn.isChecked = Boolean.Parse(PlayerPrefs.GetString("GuideOn", Boolean.TrueString));
		screenDarken.isChecked = Boolean.Parse(PlayerPrefs.GetString("ScreenDarken", Boolean.FalseString));

		InitNotice();

		string		provider = PlayerPrefs.GetString("Provider", string.Empty);
		bool		isGoogle = provider.Equals("google");

		// Saved provider decides the buttons: if empty, both are hidden; if "google", only
		// linkgooglePlay shows; any other value shows only linkNaver.
		linkNaver.SetActive(!String.IsNullOrEmpty(provider) && !isGoogle);
		linkgooglePlay.SetActive(!String.IsNullOrEmpty(provider) && isGoogle);

		if (null != Download.Instance) {
			version.text = Download.Instance.buildVersion;
		}

		CityManager.Instance.EventReceive3D(false);
	}


	#region ! Options
	private void SystemTab(bool isCheck) {
		systemMenu.SetActive(isCheck);
	}


	private void NoticeTab(bool isCheck) {
		noticeMenu.SetActive(isCheck);
	}


	private void AccountTab(bool isCheck) {
		accountMenu.SetActive(isCheck);
	}


	private void InfoTab(bool isCheck) {
		infoMenu.SetActive(isCheck);
	}


	private void SetBGMOnOff(bool isCheck) {
		if (null != SoundManager.Instance) {
			SoundManager.Instance.SetBGMSoundPlay(isCheck);
		}
	}


	private void SetEffectOnOff(bool isCheck) {
		if (null != SoundManager.Instance) {
			SoundManager.Instance.SetEffectSoundPlay(isCheck);
		}
	}


	/// <summary>
	/// Checked keeps the device from sleeping (NeverSleep). Unchecked returns to the system sleep
	/// setting.
	/// </summary>
	private void ScreenCanDarken(bool isCheck) {
		PlayerPrefs.SetString("ScreenDarken", isCheck.ToString());
		Screen.sleepTimeout = (isCheck) ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
	}


	public void GuideOn(bool isCheck) {
		PlayerPrefs.SetString("GuideOn", isCheck.ToString());
	}
	#endregion


	#region ! Notice
	private void InitNotice() {
		// If user data has no config yet, a default Config is serialized into it first, so the
		// deserialize below always has JSON to read.
		if (String.IsNullOrEmpty(ElhazData.userDataRenewal.data.config)) {
			ElhazData.userDataRenewal.data.config = Function.JsonSerialize(new Packet2.Config());
		}

		config = Function.JsonDeserialize<Packet2.Config>(ElhazData.userDataRenewal.data.config);

		supportRequset.isChecked = config.support.IntToBool();
		operateComplete.isChecked = config.operate.IntToBool();
		attacked.isChecked = config.battle.IntToBool();
		trainingEnd.isChecked = config.training.IntToBool();
		eventNotice.isChecked = config.notice.IntToBool();
	}


	private void SupportRequset(bool isCheck) {
		// Writes the flag only when the checkbox differs from the stored value. Nonzero is read as
		// true through IntToBool and written back as 1 or 0. The four handlers below follow the
		// same pattern.
		if (!isCheck.Equals(config.support.IntToBool())) {
			config.support = (isCheck) ? 1 : 0;
		}
	}


	private void OperateComplete(bool isCheck) {
		if (!isCheck.Equals(config.operate.IntToBool())) {
			config.operate = (isCheck) ? 1 : 0;
		}
	}


	private void Attacked(bool isCheck) {
		if (!isCheck.Equals(config.battle.IntToBool())) {
			config.battle = (isCheck) ? 1 : 0;
		}
	}


	private void TrainingEnd(bool isCheck) {
		if (!isCheck.Equals(config.training.IntToBool())) {
			config.training = (isCheck) ? 1 : 0;
		}
	}


	private void EventNotice(bool isCheck) {
		if (!isCheck.Equals(config.notice.IntToBool())) {
			config.notice = (isCheck) ? 1 : 0;
		}
	}
	#endregion


	#region ! Account
	private void LinkNaver() {
		string		provider = PlayerPrefs.GetString("Provider", string.Empty);

		if (String.IsNullOrEmpty(provider)) {
			Debug.Log("LinkNaver:작업중...");
		} else {
			Debug.Log("이미 연결된 계정이 있음.");
		}
	}


	private void LinkGooglePlay() {
		string		provider = PlayerPrefs.GetString("Provider", string.Empty);

		if (String.IsNullOrEmpty(provider)) {
			CityManager.Instance.EventReceive(false);

			bool		isAuth = Social.localUser.authenticated;

			if (isAuth) {
				// Checks whether this player id is already tied to an account. Success opens the
				// confirmation popup; failure goes on to process the link without an accept value.
				StartCoroutine(ClientManager.Instance.http.Request("/AccountCheck")
								.AddParam("profileid", Social.localUser.id)
								.AddParam("provider", "google")
								.DoPost(new Module.Http.Success(GoogleAccountCheckSuccess), new Module.Http.Failure(GoogleAccountCheckFailure))
				);
			} else {
				Social.localUser.Authenticate((bool success) => {
					if (success) {
						Debug.Log("Authentication successful");
						StartCoroutine(ClientManager.Instance.http.Request("/AccountCheck")
										.AddParam("profileid", Social.localUser.id)
										.AddParam("provider", "google")
										.DoPost(new Module.Http.Success(GoogleAccountCheckSuccess), new Module.Http.Failure(GoogleAccountCheckFailure))
						);
					} else {
						// After a failed sign-in, the provider is cleared and the shared failure
						// handler runs with a null result, so no server error message is shown.
						Debug.Log("Authentication failed");
						PlayerPrefs.SetString("Provider", string.Empty);

						StartCoroutine(AccountProcessFailure(string.Empty, null));
					}
				});
			}
		}
	}
	#endregion


	#region ! Info
	private void GameGuide() {
		Application.OpenURL(@"http://cafe.example/ArticleRead.nhn?clubid=0&articleid=32&page=1&boardtype=L&menuid=25");
	}


	private void EventNoticeBtn() {
		List<string>		urlList = new List<string>();
		urlList.Add("http://service.example/notice/index.jsp");

		GameObject			sel = Instantiate(Resources.Load(@"Prefab/UI/Popup/UIPopupWebViewer")) as GameObject;

		Function.AttachChild(CityManager.Instance.uiPopup, sel);
		sel.GetComponent<PopupWebViewer>().SetWebViewer(urlList);
	}
	#endregion


	#region ! Link-IG
	private void Attendance() {
		// This popup is hidden rather than destroyed. AttendanceCloseEvent shows it again when the
		// attendance popup closes.
		gameObject.SetActive(false);

		GameObject attendance = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupAttendance")) as GameObject;
		Function.AttachChild(CityManager.Instance.uiPopup, attendance);

		// Takes the attend-count score from the user's score list. That list is expected to
		// contain an ATTEND_COUNT entry.
		int			attendanceScore = ElhazData.userDataRenewal.score.Find(d => d.score_index.Equals((int)ScoreEnum.ATTEND_COUNT)).score;

		attendance.GetComponent<PopupAttendance>().Init(AttendanceCloseEvent, true, attendanceScore, ElhazData.userDataRenewal.data.current_attend_index);
	}


	private void Coupon() {
		List<string>		urlList = new List<string>();
		urlList.Add("http://service.example/coupon/index.jsp?user_index=" + ElhazData.userDataRenewal.data.user_index);

		GameObject			sel = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupWebViewer")) as GameObject;

		Function.AttachChild(CityManager.Instance.uiPopup, sel);
		sel.GetComponent<PopupWebViewer>().SetWebViewer(urlList);
	}


	private void LogOut() {
		StartCoroutine(CityManager.Instance.Logout());
	}
	#endregion


	/// <summary>
	/// Stores the edited config back into user data before posting. The yield waits for the request
	/// to finish, and the popup is destroyed afterwards whatever the response is.
	/// </summary>
	private IEnumerator Close() {
		CityManager.Instance.EventReceive(false);

		ElhazData.userDataRenewal.data.config = Function.JsonSerialize(config);

		yield return StartCoroutine(ClientManager.Instance.http.Request("/UserConfigModify")
									.AddParam("support", config.support.ToString())
									.AddParam("operate", config.operate.ToString())
									.AddParam("battle", config.battle.ToString())
									.AddParam("training", config.training.ToString())
									.AddParam("notice", config.notice.ToString())
									.DoPost());

		Destroy(gameObject);

		CityManager.Instance.EventReceive(true);
	}


	private void AttendanceCloseEvent() {
		gameObject.SetActive(true);
	}


	#region ! GooglePlay
	/// <summary>
	/// The account already exists, so this asks the player to decide through the account-access
	/// popup. That popup later calls AccountProcess with the provider and its accept value.
	/// </summary>
	IEnumerator GoogleAccountCheckSuccess(string text) {
		CityManager.Instance.EventReceive(true);
		CityManager.Instance.EventReceive3D(false);

		popupAccountAccess = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupAccountAccess")) as GameObject;

		if (popupAccountAccess) {
			Function.AttachChild(CityManager.Instance.uiPopup, popupAccountAccess);

			PopupAccountAccess		accountAccess = popupAccountAccess.GetComponent<PopupAccountAccess>();

			if (null != accountAccess) {
				accountAccess.Init(AccountProcess, "google");
			}
		}

		yield break;
	}


	IEnumerator GoogleAccountCheckFailure(string text, Packet2.Result result) {
		// Saves "google" as the provider before the request. If processing fails,
		// AccountProcessFailure clears it again.
		PlayerPrefs.SetString("Provider", "google");

		yield return StartCoroutine(ClientManager.Instance.http.Request("/AccountProcess")
									.DoPost(new Module.Http.Success(AccountProcessSuccess), new Module.Http.Failure(AccountProcessFailure))
		);
	}


	/// <summary>
	/// Called back from the account-access popup. It records the choice first, so
	/// AccountProcessSuccess can branch on it once the response arrives.
	/// </summary>
	IEnumerator AccountProcess(string provider, int value) {
		accountAccept = value;

		PlayerPrefs.SetString("Provider", provider);

		yield return StartCoroutine(ClientManager.Instance.http.Request("/AccountProcess")
									.AddParam("accept", value.ToString())
									.DoPost(new Module.Http.Success(AccountProcessSuccess), new Module.Http.Failure(AccountProcessFailure))
		);
	}


	IEnumerator AccountProcessSuccess(string text) {
		// An accept value above 0 ends the session through /Logout. A value of 0 or below,
		// including -1 from the check-failure path, keeps the session and shows the link button
		// for the now-saved provider.
		if (0 < accountAccept) {
			StartCoroutine(ClientManager.Instance.http.Request("/Logout")
							.DoPostVoidFunction(LogoutSuccess, LogoutFailed)
			);
		} else {
			// Reset so a later link attempt starts from "nothing accepted."
			accountAccept = -1;

			if (popupAccountAccess) {
				Destroy(popupAccountAccess);
			}

			CityManager.Instance.EventReceive(true);
			CityManager.Instance.EventReceive3D(false);

			string		providerStr = PlayerPrefs.GetString("Provider", string.Empty);
			bool		isGoogle = providerStr.Equals("google");

			linkNaver.SetActive(!String.IsNullOrEmpty(providerStr) && !isGoogle);
			linkgooglePlay.SetActive(!String.IsNullOrEmpty(providerStr) && isGoogle);
		}

		yield break;
	}


	void LogoutSuccess(string text) {
		// After a successful logout, only the client's closing message is started; this popup
		// stays as it is.
		StartCoroutine(ClientManager.Instance.ClosedEventSystemMessage());
	}


	void LogoutFailed(string text, Packet2.Result result) {
		if (popupAccountAccess) {
			Destroy(popupAccountAccess);
		}

		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
		CityManager.Instance.EventReceive(true);
		CityManager.Instance.EventReceive3D(false);
	}


	/// <summary>
	/// Used both for a server failure and for a failed sign-in (null result). Both cases clear the
	/// saved provider, re-enable input and hide both link buttons.
	/// </summary>
	IEnumerator AccountProcessFailure(string text, Packet2.Result result) {
		if (popupAccountAccess) {
			Destroy(popupAccountAccess);
		}

		PlayerPrefs.SetString("Provider", string.Empty);

		if (null != result) {
			ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
		}

		CityManager.Instance.EventReceive(true);
		CityManager.Instance.EventReceive3D(false);

		linkNaver.SetActive(false);
		linkgooglePlay.SetActive(false);

		yield break;
	}
	#endregion
}
