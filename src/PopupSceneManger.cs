/*
 * Swaps full-screen popup scenes in and out over the city through one shared instance.
 * InitPopupScene blocks input, shows a loading overlay and parks the new scene out of view.
 * ViewPopupScene then hides the city, drops the previous scene and brings the new one forward.
 * CloseScene restores the city, rebuilds its buildings and frees the scene. isCloseView keeps a
 * view request from running while a close is in progress.
 */
using UnityEngine;
using System.Collections;

public class PopupSceneManger : MonoBehaviour {
	public GameObject popupScene { get; set; }
	public GameObject prePopupScene { get; set; }
	
	private static PopupSceneManger  instance = null;
	private static readonly object lockObject = new object();
	
	private bool isCloseView;
	
	public float viewBlendTime = 0.5f;
	public float closeBlendTime = 0.5f;
	
	public bool isShowView { get; set; }
	public Camera camera2D { get; set; }
	
	public static PopupSceneManger Instance
	{
		get
		{
			lock(lockObject)
			{
				if(null == instance)
				{
					// Found once in the loaded scene and cached; stays null if no such component
					// exists.
					instance = FindObjectOfType(typeof(PopupSceneManger)) as PopupSceneManger;
				}
				return instance;
			}
		}
	}
	
	public void InitCityManager()
	{
		this.camera2D = CityManager.Instance.uiCamera2d.camera;
	}
	
	public void InitPopupScene(GameObject scene) {
		if(popupScene != null) {
			if(prePopupScene != null) {
				Debug.Log(scene.name + " / " + popupScene.name + " / " + prePopupScene.name);
			}
			else {
				Debug.Log(scene.name + " / " + popupScene.name + " / null");
			}
		}
		else {
			Debug.Log(scene.name + " / null / null");
		}
		
		// A scene still waiting to be dropped blocks new scenes, and the new one is destroyed
		// instead.
		if (prePopupScene != null) {
			Destroy(scene);
			return ;
		}
		
		isShowView = false;
		
		// Without the city UI roots or 3D camera the scene cannot be shown, so it is discarded.
		if (!CityManager.Instance.uiMain || !CityManager.Instance.uiPopupScene || null == CityManager.Instance.uiCamera3d.camera) {
			Destroy(scene);
			return ;
		}
		
		EventReceive(false);
		
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		
		Function.AttachChild(CityManager.Instance.uiPopupScene, scene);
		
		// Kept 100 units back until ViewPopupSceneProcess moves it to local zero.
		scene.transform.position = Vector3.back * 100f;
		// A scene with a different name is kept as prePopupScene, which is destroyed when the new
		// one is shown.
		if (popupScene != null && popupScene.name != scene.name)
		{
			prePopupScene = popupScene;
		}
		popupScene = scene;
	}
	
	private IEnumerator ViewPopupSceneProcess(bool isHideCity)
	{
		if (null == popupScene || isCloseView) {
			yield break;
		}
		
		ClientManager.Instance.DestroyCommonLoading();
		
		CityManager.Instance.uiMain.SetActive(!isHideCity);
		CityManager.Instance.uiSubObj.SetActive(!isHideCity);
		CityManager.Instance.city.SetActive(!isHideCity);
		CityManager.Instance.uiCamera3d.gameObject.SetActive(!isHideCity);
		
		if(null != prePopupScene)
		{
			Destroy(prePopupScene);
			prePopupScene = null;
			ClientManager.Instance.DestroyCommonLoading();
		}
		
		popupScene.transform.localPosition = Vector3.zero;
		isShowView = true;
		
		// Waits one frame before input returns, with only the 2D layer active.
		yield return null;
		
		EventReceiveOnly2DActive();
	}
	
	public void ViewPopupScene() {
		StartCoroutine(ViewPopupSceneProcess(true));
	}
	
	private IEnumerator CloseSceneProcess()
	{
		if (null == popupScene) {
			yield break;
		}
		isCloseView = true;
		
		EventReceive(false);
		
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
				
		popupScene.SetActive(false);
		
		CityManager.Instance.uiMain.SetActive(true);
		CityManager.Instance.uiSubObj.SetActive(true);
		CityManager.Instance.city.SetActive(true);
		CityManager.Instance.uiCamera3d.gameObject.SetActive(true);

		// Replays the fortress idle animation for the current phase, so phase 3 plays
		// CityFortress2_Wait; phase 0 plays none.
		if (0 < CityManager.Instance.cityData.data.city_phase) {
			CityManager.Instance.cityAnimator.Play("CityFortress" + (CityManager.Instance.cityData.data.city_phase - 1) + "_Wait");
		}
		
		CityManager.Instance.SetCityDataBuildingList(CityManager.Instance.cityData.buildingList);
		
		ClientManager.Instance.DestroyCommonLoading();
		
		EventReceive(true);
		
		Download.Instance.DataListClear();
		Destroy(popupScene);
		
		popupScene = null;
		
		// Destroy only takes effect at the end of the frame, so unused assets are unloaded a frame
		// later.
		yield return null;
		
		Resources.UnloadUnusedAssets();
		
		isCloseView = false;
	}
	
	public void CloseScene() {
		StartCoroutine(CloseSceneProcess());
	}
	
	public T Manager<T>() where T : Component	{ return popupScene.GetComponent<T>(); }
	
	public void EventReceive(bool isReceive) {
		CityManager.Instance.EventReceive(isReceive);
	}
	
	public void EventReceiveOnly2DActive() {
		CityManager.Instance.EventReceive(true);
		CityManager.Instance.EventReceive3D(false);
	}
	
	public void AttachChildOnUIPanel(GameObject target)
	{
		Function.AttachChild(CityManager.Instance.uiPopup, target);
	}
	
	public void SystemErrorMessageOnUIPanel(string massage) {
		ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, massage);
	}
}
