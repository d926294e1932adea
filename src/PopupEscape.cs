/*
 * Quit prompt that pauses the game while it is open. Awake forces the current manager's UI camera
 * on so the prompt can be seen and tapped, and saves the camera state and time scale before
 * setting time scale to 0. Yes restores time and quits the application. No restores the time scale
 * and camera state, then destroys the prompt.
 */
using UnityEngine;

public class PopupEscape : MonoBehaviour {
	private float	preTimeScale;
	private bool	preCameraState;
	
	private LoginManager loginManager;
	private CityManager cityManager;
	private AdventureManager adventureManager;
	
	void Awake () {
		GameObject obj = Function.Find("Manager");
		if (obj) {
			loginManager = obj.GetComponent<LoginManager>();
			if (null != loginManager) {
				preCameraState = loginManager.uiCamera.enabled;
				loginManager.uiCamera.enabled = true;
			}
			
			cityManager = obj.GetComponent<CityManager>();
			if (null != cityManager) {
				preCameraState = cityManager.uiCamera2d.enabled;
				cityManager.uiCamera2d.enabled = true;
			}
			
			adventureManager = obj.GetComponent<AdventureManager>();
			if (null != adventureManager) {
				preCameraState = adventureManager.camera2d.enabled;
				adventureManager.camera2d.enabled = true;
			}
		}
		
		preTimeScale = Time.timeScale;
		Time.timeScale = 0f;
	}

	void YesEvent() {
		Time.timeScale = preTimeScale;
		Application.Quit();
	}
	
	void NoEvent() {
		Time.timeScale = preTimeScale;
		
		if (null != loginManager) {
			loginManager.uiCamera.enabled = preCameraState;
		}
		
		if (null != cityManager) {
			cityManager.uiCamera2d.enabled = preCameraState;
		}
		
		if (null != adventureManager) {
			adventureManager.camera2d.enabled = preCameraState;
		}
		
		Destroy(this.gameObject);
	}
}
