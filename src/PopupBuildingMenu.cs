/*
 * Drives the popup menu for one city building. Init reads the building's level data, turns on the
 * model animation for its phase, shows the button groups that suit the building kind, and fills
 * the level and upgrade price labels. Button handlers pass an action to a manager singleton,
 * switch the city's touch events through CityManager, and close the popup. For church, marketplace
 * and pub, Update keeps the operation progress bar and remaining time current each frame from the
 * OperateBuildingInfo fetched in Init. Awake hides every optional widget first, so Init only has
 * to turn the relevant ones on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PopupBuildingMenu : MonoBehaviour
{
	/// <summary>
	/// Sorts the shown building into a menu layout: MAJOR_E buildings (hunter, attack, training)
	/// get an Enter button, MAJOR_NE (defense) shows DP instead, MINOR (church, marketplace, pub)
	/// runs timed operations, and NONE stays for any other BuildingEnum.
	/// </summary>
	enum BUILDINGGTYPE {
		B_TYPE_NONE = -1,
		B_TYPE_MAJOR_E = 1,		//Enter
		B_TYPE_MAJOR_NE,		//No Enter
		B_TYPE_MINOR,
	}
	BUILDINGGTYPE type = BUILDINGGTYPE.B_TYPE_NONE;

	BuildingEnum buildingEnum;

	public Localizer labelBuildingName;

	public UILabel labelLevelValue;
	public UILabel labelLevelMark;

	GameObject dpContainer;
	public UILabel labelDP;
	public UISlider dpProgress;
	public UIImageButton recoveryRequest;

	/// <summary>
	/// Running operation for a minor building, fetched from TimerController in Init; null means
	/// idle, which shows the rest control instead of the work group and allows upgrading.
	/// </summary>
	OperateBuildingInfo operateInfo;

	GameObject operateContainer;
	public UILabel labelRemainingTime;
	public UISlider operateProgress;

	public UIGrid menu;
	
	public GameObject buttonEnter;
	
	public GameObject buildingUpgrade;
	public GameObject buildingUpgradeCharge;
	public UILabel upgradeChargeText;
	public GameObject operateWork;
	public UIImageButton operateRest;

	public GameObject buttonBattleLog;
	public GameObject buttonDeckEdit;
	public GameObject buttonHelp;

	public GameObject buildingCamera;

	public GameObject buildingModel;

	/// <summary>
	/// Gold price of the next level; it stays 0 when the building is already at max level.
	/// </summary>
	int upgradeCharge;

	/// <summary>
	/// 初期化関数が実行されてから初めて実行される
	/// </summary>
	void Awake () {		

		// The DP and operate groups are found as the parents of their labels, so labelDP and
		// labelRemainingTime must stay direct children of those groups.
		dpContainer = labelDP.transform.parent.gameObject;
		operateContainer = labelRemainingTime.transform.parent.gameObject;

		dpContainer.SetActive(false);
		operateContainer.SetActive(false);
		buttonEnter.SetActive(false);
		operateWork.SetActive(false);
		operateRest.gameObject.SetActive(false);
		buttonBattleLog.SetActive(false);
		buttonDeckEdit.SetActive(false);
	}

	/// <summary>
	/// Expects building data for buildingEnum to exist in CityManager's city data, because its
	/// level and index are read right away.
	/// </summary>
	public void Init (BuildingEnum buildingEnum) {
		this.buildingEnum = buildingEnum;
		this.labelBuildingName.Key = this.buildingEnum.ToString();

		GameObject buildingAnim = null;
		Packet2.BuildingData building = CityManager.Instance.cityData.GetBuildingData((int)buildingEnum);

		// The level row's phase picks the animation child, e.g. phase 2 activates "BuildingPhase2"
		// under the building's model object.
		int phase = Cache.BuildingLevel.GetData(building.building_index, building.level).phase;
		string animationName = "BuildingPhase"+phase.ToString();

		switch(buildingEnum) {
		case BuildingEnum.HUNTER_POST:
			buildingAnim = Function.FindChild(buildingModel, "BuildingHunterPost");
			break;
		case BuildingEnum.ATTACK_POST:
			buildingAnim = Function.FindChild(buildingModel, "BuildingAttackPost");
			break;
		case BuildingEnum.DEFENSE_POST:
			buildingAnim = Function.FindChild(buildingModel, "BuildingDefensePost");
			break;
		case BuildingEnum.TRAINING_POST:
			buildingAnim = Function.FindChild(buildingModel, "BuildingTrainingPost");
			break;
		case BuildingEnum.CHURCH:
			buildingAnim = Function.FindChild(buildingModel, "BuildingChurch");
			break;
		case BuildingEnum.MARKETPLACE:
			buildingAnim = Function.FindChild(buildingModel, "BuildingMarketplace");
			break;
		case BuildingEnum.PUB:
			buildingAnim = Function.FindChild(buildingModel, "BuildingPub");
			break;
		}
		// A building outside the seven listed cases leaves buildingAnim null and gets no model
		// animation.
		if (buildingAnim != null)
		{
			Function.FindChild(buildingAnim, animationName).SetActive(true);
		}

		//Button
		switch(this.buildingEnum) {
		case BuildingEnum.CHURCH:
		case BuildingEnum.MARKETPLACE:
		case BuildingEnum.PUB:
			this.type = BUILDINGGTYPE.B_TYPE_MINOR;
			this.operateContainer.SetActive(true);
			// StartCoroutine runs OperateStateCheck up to its yield break, so the work or rest
			// controls are already set up before Init goes on.
			this.operateInfo = TimerController.Instance.GetOperateData(this.buildingEnum);
			StartCoroutine(OperateStateCheck());

			Packet2.BuildingData data = ElhazData.GetBuildingData((int)buildingEnum);
			// Rest is enabled only when ElhazData holds data for this building and its position is
			// above 0.
			bool restCheck = data != null && 0 < data.position;
			operateRest.isEnabled = restCheck;
			break;
		case BuildingEnum.HUNTER_POST:
			this.type = BUILDINGGTYPE.B_TYPE_MAJOR_E;
			buttonEnter.SetActive(true);
			buttonDeckEdit.SetActive(true);
			break;
		case BuildingEnum.ATTACK_POST:
			this.type = BUILDINGGTYPE.B_TYPE_MAJOR_E;
			buttonEnter.SetActive(true);
			buttonBattleLog.SetActive(true);
			buttonDeckEdit.SetActive(true);
			break;
		case BuildingEnum.DEFENSE_POST:
			this.type = BUILDINGGTYPE.B_TYPE_MAJOR_NE;
			dpContainer.SetActive(true);
			buttonBattleLog.SetActive(true);
			buttonDeckEdit.SetActive(true);
			StartCoroutine(SetDP());
			break;
		case BuildingEnum.TRAINING_POST:
			this.type = BUILDINGGTYPE.B_TYPE_MAJOR_E;
			buttonEnter.SetActive(true);
			// Captured once here; Upgrade refuses while a training runs or isOneMoreEndTraining is
			// set.
			this.isTraining = TimerController.Instance.isTraining || TimerController.Instance.isOneMoreEndTraining;
			break;
		}

		// Repositioned after the switch so the grid lays out only the buttons just activated.
		if(null != menu) {
			menu.Reposition();
		}

		if(this.type == BUILDINGGTYPE.B_TYPE_MAJOR_E) {
			Localizer buttonEntertext = buttonEnter.GetComponentInChildren<Localizer>();
			switch(buildingEnum) {
			case BuildingEnum.HUNTER_POST:
				buttonEntertext.Key = "ADVENTURE_ENTER";
				break;
			case BuildingEnum.ATTACK_POST:
				buttonEntertext.Key = "BATTLE_ENTER";
				break;
			case BuildingEnum.TRAINING_POST:
				buttonEntertext.Key = "GYMNASIUM_ENTER";
				break;
			}
			
		}

		int maxLevel = Cache.BuildingLevel.GetMaxLevel((int)buildingEnum);

		this.labelLevelValue.pivot = UIWidget.Pivot.Right;
		this.labelLevelValue.transform.localPosition = new Vector3(430f, -2f, -12f);
		// The shown level is clamped to 1..maxLevel, so level 0 shows as 1 and a level above the
		// maximum shows maxLevel.
		this.labelLevelValue.text = Mathf.Clamp(building.level, 1, maxLevel).ToString();
		this.labelLevelValue.pivot = UIWidget.Pivot.Left;
		
		this.labelLevelMark.pivot = UIWidget.Pivot.Right;
		// The mark's x is read from the value label after the pivot changes and placed 6 units to
		// its left.
		this.labelLevelMark.transform.localPosition = new Vector3(this.labelLevelValue.transform.localPosition.x - 6, -8f, -12f);

		// The price comes from the current level's row; at max level upgradeCharge keeps 0 and the
		// button and price display below are disabled and hidden.
		if(building.level < maxLevel) {
			upgradeCharge = Cache.BuildingLevel.GetData(building.building_index, building.level).price;
			upgradeChargeText.text = Function.MonetaryUnit(upgradeCharge);
		}
		// *** 建物のアップグレード出来る ***
		SetButtonEnable(buildingUpgrade, building.level < maxLevel);
		this.buildingUpgradeCharge.SetActive(building.level < maxLevel);

		// City touch events are turned off while the menu is open; Close turns them back on.
		CityManager.Instance.eventReceiveEnable = false;
	}


	/// <summary>
	/// 建物のアップグレード
	/// </summary>
	void Upgrade() {
		// Multi-touch is ignored here and in the other handlers, so a second finger cannot trigger
		// an action.
		if(Input.touchCount > 1) {
			return;
		}
		CityManager.Instance.EventReceive(false);

		// Checks run in order: running operation on a minor building, running training on an
		// entrance building, then gold. Each failure shows a message, closes, and turns city
		// events back on.
		if(this.type == BUILDINGGTYPE.B_TYPE_MINOR) {
			if(this.operateInfo != null) {
				PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetSystemString("SYSTEM_ERROR_MESSAGE_BUILDING_UPGRADE_PLAY_OPERATE"));
				Close();
				CityManager.Instance.EventReceive(true);
				return;
			}
		} else if(this.type == BUILDINGGTYPE.B_TYPE_MAJOR_E && this.isTraining) {
			PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetSystemString("SYSTEM_ERROR_MESSAGE_BUILDING_UPGRADE_PLAY_TRAINIG"));
			Close();
			CityManager.Instance.EventReceive(true);
			return;
		}

		if(this.upgradeCharge > ElhazData.userDataRenewal.data.gold) {
			PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetSystemString("SYSTEM_ERROR_MESSAGE_BUILDING_UPGRADE_MONEY_SHORTAGE"));
			Close();
			CityManager.Instance.EventReceive(true);
			return;
		}
		
		// Only when all checks pass; OnClose then destroys the popup without turning city events
		// back on.
		CityManager.Instance.BuildingUpgrade((int)buildingEnum);
		OnClose();
	}

	/// <summary>
	/// 支援履歴
	/// </summary>
	void SupportList() {
		// Like the handlers below, this acts only after isInit is set; Close turns city events on
		// and destroys the popup.
		if(isInit) {
			if(Input.touchCount > 1) {
				return;
			}
			CityManager.Instance.EventReceive(false);

			CityManager.Instance.SupportList((int)buildingEnum);
			Close();
		}
	}

	void BattleLog() {
		if(isInit) {
			if(Input.touchCount > 1) {
				return;
			}
			CityManager.Instance.EventReceive(false);

			CityManager.Instance.BattleLog((int)buildingEnum);
			Close();
		}
	}

	void Operate() {
		if(isInit) {
			if(Input.touchCount > 1) {
				return;
			}
			CityManager.Instance.EventReceive(false);

			TimerController.Instance.StartOperate(this.buildingEnum);
			Close();
		}
	}
	void OperateCancel() {
		if(isInit) {
			if(Input.touchCount > 1) {
				return;
			}
			CityManager.Instance.EventReceive(false);

			TimerController.Instance.CancelOperate(this.buildingEnum);
			Close();
		}
	}

	void ImmediatelyComplete() {
		if(isInit) {
			if(Input.touchCount > 1) {
				return;
			}

			// Opens a confirmation window with ImmediatelyCompleteEvent as its callback; this menu
			// stays open until the callback runs.
			GameObject obj = Instantiate(Resources.Load<GameObject>("Prefab/UI/Popup/UIPopupSocialConfirmWindow")) as GameObject;	
			Function.AttachChild(CityManager.Instance.uiPopup,obj);
			PopupSocialConfirmWindow window = obj.GetComponent<PopupSocialConfirmWindow>();
			window.Init(this.buildingEnum, ImmediatelyCompleteEvent);
		}
	}
	IEnumerator ImmediatelyCompleteEvent() {
		CityManager.Instance.EventReceive(false);

		TimerController.Instance.ImmediatelyCompleteOperate(this.buildingEnum);
		Close();
		yield break;
	}

	/// <summary>
	/// Called once from Init for minor buildings. When idle it shows 0 progress and zero time and
	/// reveals rest. When running it shows the work group disabled, then SetOperateData enables it
	/// while time remains.
	/// </summary>
	IEnumerator OperateStateCheck() {
		CityManager.Instance.EventReceive(false);

		operateProgress.sliderValue = operateInfo != null ? operateInfo.progress : 0f;
		labelRemainingTime.text = Function.GetRemainingTime(operateInfo != null ? operateInfo.remainingTime : 0);
		if(operateInfo != null) {
			operateWork.SetActive(true);
			SetButtonEnable(operateWork, false);

			SetOperateData();
		} else {
			operateRest.gameObject.SetActive(true);
		}

		CityManager.Instance.EventReceive(true);
		yield break;
	}

	/// <summary>
	/// Enables or disables every UIImageButton under the container and tints each button's child
	/// UILabel light gold when enabled and grey when disabled; each button needs a UILabel child.
	/// </summary>
	void SetButtonEnable(GameObject buttonContainer, bool check) {
		UIImageButton[] buttonList = buttonContainer.GetComponentsInChildren<UIImageButton>();	
		for(int i = 0; i < buttonList.Length; i++) {
			buttonList[i].isEnabled = check;
			Color c1 = check ? new Color(0.93f, 0.8f, 0.54f) : new Color(0.7f, 0.7f, 0.7f);
			buttonList[i].GetComponentInChildren<UILabel>().color = c1;
		}
	}

	/// <summary>
	/// With no operation the work group is swapped for rest; otherwise the work buttons stay usable
	/// only while remainingTime is above 0.
	/// </summary>
	void SetOperateData() {
		if(operateInfo == null) {
			operateWork.SetActive(false);
			operateRest.gameObject.SetActive(true);
			return;
		}

		SetButtonEnable(operateWork, 0 < operateInfo.remainingTime);
	}

	/// <summary>
	/// Runs only for minor buildings with a running operation. Once remainingTime reaches 0, the
	/// bar is set to full, the time reads zero, and the work buttons are disabled.
	/// </summary>
	void Update() {
		if(this.type.Equals(BUILDINGGTYPE.B_TYPE_MINOR) && this.operateInfo != null) {
			if(0 < operateInfo.remainingTime) {
				operateProgress.sliderValue = operateInfo.progress;
				labelRemainingTime.text = Function.GetRemainingTime(operateInfo.remainingTime);

				if(0 >= operateInfo.remainingTime) {
					SetButtonEnable(operateWork, false);
				}
			} else {
				operateProgress.sliderValue = 1f;
				labelRemainingTime.text = Function.GetRemainingTime(0);
				SetButtonEnable(operateWork, false);
			}
		}
	}

	/// <summary>
	/// エントランスボタンが押された
	/// </summary>
	void Enter () {
		if(isInit) {
			if(Input.touchCount > 1) {
				return;
			}
			CityManager.Instance.EventReceive(false);	//2016/02/18 追加 タッチイベント許可の処理を付け加える

			// The entered building is recorded before closing; for any building without a scene it
			// is reset to NONE and city events are turned back on.
			ElhazData.enterBuildingEnum = buildingEnum;

			GameObject prefab = null;
			switch(buildingEnum) {
			case BuildingEnum.HUNTER_POST:
				prefab  = Resources.Load<GameObject>("Prefab/UI/PopupScene/PopupAdventureMapScene");
				break;
			case BuildingEnum.ATTACK_POST:
				prefab  = Resources.Load<GameObject>("Prefab/UI/PopupScene/PopupAttackPostScene");
				break;
			case BuildingEnum.TRAINING_POST:
				prefab  = Resources.Load<GameObject>("Prefab/UI/PopupScene/PopupBuildingTrainingScene");
				break;
			default:
				ElhazData.enterBuildingEnum = BuildingEnum.NONE;
				prefab = null;
				break;
			}
			// The menu is destroyed before the target scene is created and handed to
			// PopupSceneManger.
			OnClose();

			if(null != prefab) {
				GameObject popupScene = Instantiate(prefab) as GameObject;

				PopupSceneManger.Instance.InitPopupScene(popupScene);
			} else {
				CityManager.Instance.EventReceive(true);	//2016/02/18 追加 タッチイベント許可の処理を付け加える
			}
		}
	}

	IEnumerator SetDP() {
		Packet2.UserData userData = ElhazData.userDataRenewal.data;
		// For example dp 30 and max_dp 100 show "30/100", and dp_per 30 fills the slider to 0.3.
		labelDP.text = userData.dp.ToString() + "/" + userData.max_dp;
		dpProgress.sliderValue = userData.dp_per / 100f;
		// Recovery can be requested only while dp is below max_dp.
		recoveryRequest.isEnabled = userData.dp < userData.max_dp;
		yield break;
	}

	/// <summary>
	/// デッキ編集
	/// </summary>
	void DeckEdit() {
		if(isInit) {
			if(Input.touchCount > 1) {
				return;
			}
			ElhazData.enterBuildingEnum = buildingEnum;
			// Only hunter, attack and defense posts open the deck scene, marked as opened from the
			// city; others reset enterBuildingEnum to NONE and just close.
			switch(buildingEnum) {
			case BuildingEnum.HUNTER_POST:
			case BuildingEnum.ATTACK_POST:
			case BuildingEnum.DEFENSE_POST:
				GameObject popupScene = Instantiate(Resources.Load("Prefab/UI/PopupScene/PopupBuildingDeckScene")) as GameObject;
				PopupSceneManger.Instance.InitPopupScene(popupScene);
				PopupSceneManger.Instance.Manager<BuildingDeckManager>().fromCity = true;
				break;
			default:
				ElhazData.enterBuildingEnum = BuildingEnum.NONE;
				break;
			}
			OnClose();
		}
	}

	/// <summary>
	/// 援助要請
	/// </summary>
	void RecoveryRequest() {
		// Unlike the other handlers, this is not gated by isInit or touch count, and it passes
		// this popup to the friend list popup.
		CityManager.Instance.EventReceive(false);
		CityManager.Instance.OnSupportRequestFriendListPopup().Init(buildingEnum, this.gameObject);
	}

	/// <summary>
	/// ヘルプ
	/// </summary>
	IEnumerator Help () {
		if(Input.touchCount > 1) {
			yield break;
		}

		// Waits for the building's tutorial to finish; buildings not listed here show nothing.
		switch(buildingEnum) {
			case BuildingEnum.HUNTER_POST:
				yield return StartCoroutine(CityManager.Instance.SelectTypeTutorial(SelectionTypeTutorialEnum.HUNTER_POST_MENU));
				break;
			case BuildingEnum.ATTACK_POST:
				yield return StartCoroutine(CityManager.Instance.SelectTypeTutorial(SelectionTypeTutorialEnum.ATTACK_POST_MENU));
				break;
			case BuildingEnum.DEFENSE_POST:
				yield return StartCoroutine(CityManager.Instance.SelectTypeTutorial(SelectionTypeTutorialEnum.DEFENSE_POST_MENU));
				break;
			case BuildingEnum.TRAINING_POST:
				yield return StartCoroutine(CityManager.Instance.SelectTypeTutorial(SelectionTypeTutorialEnum.TRAINING_POST_MENU));
				break;
			case BuildingEnum.CHURCH:
				yield return StartCoroutine(CityManager.Instance.SelectTypeTutorial(SelectionTypeTutorialEnum.CHURCH_MENU));
				break;
			case BuildingEnum.PUB:
				yield return StartCoroutine(CityManager.Instance.SelectTypeTutorial(SelectionTypeTutorialEnum.PUB_MENU));
				break;
			case BuildingEnum.MARKETPLACE:
				yield return StartCoroutine(CityManager.Instance.SelectTypeTutorial(SelectionTypeTutorialEnum.MARKETPLACE_MENU));
				break;
		}
	}

	/// <summary>
	/// *** Popup Close ***
	/// </summary>
	void OnClose () {
		// Destroys the popup and clears Download's data list but leaves city touch events as they
		// are; Close is the variant that turns them back on.
		if(false == isInit) { return; }
		if(Input.touchCount > 1) {
			return;
		}

		Destroy(this.gameObject);
		Download.Instance.DataListClear();
	}

	/// <summary>
	/// *** Close ***
	/// </summary>
	void Close () {
		if(false == isInit) { return; }
		if(Input.touchCount > 1) {
			return;
		}
		CityManager.Instance.EventReceive(true);	//2016/02/18 追加 タッチイベント許可の処理を付け加える
		OnClose();
	}
	
	/// <summary>
	/// Set from outside after Init; while false, the handlers that check it and both close methods
	/// do nothing.
	/// </summary>
	public bool isInit = false;
	bool isTraining = false;
}
