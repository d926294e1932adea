/*
 * Runs an account menu whose OK button starts whichever coroutine is currently selected: either
 * the caller's login coroutine with the two typed values, or a device-change request to the
 * server. Init must be called first. It stores the camera, popup and callbacks these coroutines
 * use, and then selects login.
 */
using UnityEngine;
using System.Collections;

public class LoadGameMenuManager : MonoBehaviour
{

	UICamera uiCamera;
	GameObject uiPopup;
	
	public GameObject successionMenu;					// 게임 계정 이전 메뉴
	public GameObject accountMenu;						// 게임 아이디 입력 메뉴
	public UILabel uniqueID;							// 고유 아이디
	public UILabel SuccessionCode;						// 계정 이전 코드

	delegate IEnumerator IENUMERATOR();
	IENUMERATOR OK_Button_Event;						// 확인/계정 인증 버튼 이벤트

	// 계정 인증 이벤트
	public delegate IEnumerator LoginEvent(string id, string password);
	Module.Http.Success Auto_Login_Event;
	LoginEvent Login_Event;

	UIPanel uiPanel;										// 전체 메뉴 패널
	UIPanel cccountMenuPanel;							// 계정 메뉴 패널

	public float panelAlpha
	{
		set
		{
			if (null != uiPanel)
			{
				uiPanel.alpha = value;
			}
			if (null != cccountMenuPanel)
			{
				cccountMenuPanel.alpha = value;
			}
		}
	}

	public void Init(UICamera uiCamera, UnityEngine.GameObject uiPopup, Module.Http.Success Auto_Login_Event, LoginEvent Login_Event)
	{
		this.uiCamera = uiCamera;
		this.uiPopup = uiPopup;
		this.Auto_Login_Event = Auto_Login_Event;
		this.Login_Event = Login_Event;

		uiPanel = GetComponent<UIPanel>();
		cccountMenuPanel = accountMenu.GetComponent<UIPanel>();
		Init();
		Login();
	}

	void Init()
	{
		accountMenu.SetActive(true);

		OK_Button_Event = null;
	}

	void AccountSuccession()
	{
		accountMenu.SetActive(true);
		OK_Button_Event = new IENUMERATOR(ChangeDevice);
	}

	void Login()
	{
		accountMenu.SetActive(true);
		OK_Button_Event = new IENUMERATOR(StartLogin);
	}

	IEnumerator ChangeDevice()
	{
		// Turning the camera off blocks UI input during the request; of the paths shown here, only
		// the failure path turns it back on.
		uiCamera.enabled = false;
		
		// Posts both label texts; success goes to the stored auto-login callback and failure goes
		// to RequestFailure.
		yield return StartCoroutine(ClientManager.Instance.
			http.Request("/DeviceChangeTry").
			AddParam("crc", uniqueID.text).
			AddParam("auth_code", SuccessionCode.text).
			DoPost(Auto_Login_Event, RequestFailure));
		
	}

	IEnumerator StartLogin()
	{
		yield return StartCoroutine(Login_Event(uniqueID.text, SuccessionCode.text));
	}

	IEnumerator RequestFailure(string text, Packet2.Result result)
	{	
		// The server's reason code is used as a key into the server-only string table, so it
		// appears unchanged when no entry matches.
		ClientManager.Instance.SystemErrorMessage(uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
		uiCamera.enabled = true;
		yield break;
	}

	void Close()
	{
		Init();
		gameObject.SetActive(false);
	}

	IEnumerator Ok(GameObject button)
	{
		// Disabling the pressed button's collider blocks repeat taps until the selected coroutine
		// finishes and one more frame passes.
		button.collider.enabled = false;
		if (null != OK_Button_Event)
		{
			yield return StartCoroutine(OK_Button_Event());
		}
		yield return null;
		button.collider.enabled = true;
	}

	void Cancle()
	{
		// Clears the OK action, so OK does nothing until Login or AccountSuccession selects an
		// action again.
		Init();
	}
}
