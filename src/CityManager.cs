/*
 * Drives the city scene. Awake picks the city to show: a friend's when ElhazData.otherUserData
 * names another user, otherwise the player's own, and keeps it in cityData. Start loads that
 * city from the server, switches the HUD (MainUICityPlayer at home, MainUICityFriend on a visit),
 * builds the buildings on their positions, starts the timers, then plays a city-enter scenario and
 * reopens the building the player came back from. The menu entries open each screen either as a
 * full-screen popup scene through PopupSceneManger ("Prefab/UI/PopupScene/*") or as a popup under
 * uiPopup ("Prefab/UI/Popup/*"). EventReceive switches all city input, EventReceive3D only the
 * town camera, and eventReceiveEnable only the touches on buildings and empty positions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CityManager : MonoBehaviour
{
	#region singleton

	private static CityManager instance = null;
	private static readonly object lockObject = new System.Object();

	/// <summary>
	/// Set in Awake; outside the city scene it stays null.
	/// </summary>
	public static CityManager Instance
	{
		get
		{
			lock (lockObject)
			{
				if (null == instance)
				{
					instance = FindObjectOfType(typeof(CityManager)) as CityManager;
				}
				return instance;
			}
		}
	}

	#endregion

	public UICamera uiCamera2d = null;					// UI 카메라
	public UICamera uiCamera3d = null;					// 도시 카메라
	public GameObject uiMain = null;					// 메인 HUD
	public GameObject uiPopup = null;					// 팝업 부모
	public GameObject uiPopupScene = null;				// 팝업씬 부모
	public GameObject uiSubObj = null;					// 건물 위 2D 아이콘
	public GameObject city = null;						// 3D 도시
	public Animator cityAnimator = null;				// 성벽 애니메이션
	public Behaviour cityEffect = null;					// 날씨 효과
	public ObjectCityDirectionalLight cityLight = null;	// 날씨 조명
	public MainUICityPlayer playerUI = null;			// 내 도시 HUD
	public MainUICityFriend friendUI = null;			// 친구 도시 HUD
	public ScenarioManager scenarioManager = null;

	/// <summary>
	/// The city being shown: the player's own, or another user's on a visit.
	/// </summary>
	public CityUserData cityData = new CityUserData();

	/// <summary>
	/// Buff icons of the HUD by effect set index; ListItemBuff removes its own entry when it runs out.
	/// </summary>
	public Dictionary<int, GameObject> buffObjectList = new Dictionary<int, GameObject>();

	/// <summary>
	/// Running depth offset for the operate icons, so stacked icons do not overlap.
	/// </summary>
	public float operateSupportPos = 0f;

	private bool isEventReceiveEnable = true;

	private Dictionary<int, GameObject> positionList = new Dictionary<int, GameObject>();		// 건물 배치 위치
	private Dictionary<int, GameObject> buildingObjectList = new Dictionary<int, GameObject>();	// 건물 오브젝트
	private Dictionary<int, GameObject> buffIconList = new Dictionary<int, GameObject>();		// 생성한 버프 아이콘
	private GameObject popupReplayScenario = null;
	private ObserverListener userDataListener;

	/// <summary>
	/// True while the shown city is the player's own.
	/// </summary>
	private bool isMyCity
	{
		get { return cityData.userIndex.Equals(ElhazData.userDataRenewal.data.user_index); }
	}

	/// <summary>
	/// True on a visit to a user who is on the player's friend list (friend_index 1).
	/// </summary>
	public bool isFriendCity
	{
		get
		{
			if (isMyCity || null == ElhazData.userDataRenewal.friend)
			{
				return false;
			}
			int cityUserIndex = cityData.userIndex;
			return ElhazData.userDataRenewal.friend.Exists(d => d.user_index.Equals(cityUserIndex) && d.friend_index.Equals(1));
		}
	}

	/// <summary>
	/// Gates the touches on buildings and empty positions. EventReceive resets it with the cameras.
	/// </summary>
	public bool eventReceiveEnable
	{
		get { return isEventReceiveEnable; }
		set
		{
			isEventReceiveEnable = value;
			SetTouchEnable();
		}
	}

	#region MonoBehaviour

	private void Awake()
	{
		instance = this;

		if (Function.userAuthentication() == false)
		{
			return;
		}

		// 친구 도시 방문이면 그 유저의 데이터, 아니면 내 도시.
		int otherUserIndex = ElhazData.otherUserData.data.user_index;
		if (0 < otherUserIndex && !otherUserIndex.Equals(ElhazData.userDataRenewal.data.user_index))
		{
			cityData = new CityUserData(ElhazData.otherUserData);
		}
		else
		{
			cityData = new CityUserData(ElhazData.userDataRenewal);
		}
	}

	private void OnEnable()
	{
		userDataListener = new ObserverListener(this.gameObject, "UserData", "UserDataUpdateUI");
		if (null != ObserverManager.Instance)
		{
			ObserverManager.Instance.AddListner(userDataListener);
		}
	}

	private void OnDisable()
	{
		if (null != ObserverManager.Instance)
		{
			ObserverManager.Instance.RemoveListner(userDataListener);
		}
	}

	private void OnDestroy()
	{
		if (this == instance)
		{
			instance = null;
		}
	}

	private IEnumerator Start()
	{
		if (0 >= ElhazData.userDataRenewal.data.user_index)
		{
			yield break;
		}

		EventReceive(false);
		ClientManager.Instance.GetCommonLoading(uiPopup);

		PopupSceneManger.Instance.InitCityManager();
		ClientManager.Instance.SetStayCity();

		// HUD
		playerUI.gameObject.SetActive(isMyCity);
		friendUI.gameObject.SetActive(!isMyCity);
		if (isMyCity)
		{
			buffObjectList = playerUI.buffObjectList;
		}

		if (isMyCity)
		{
			// Friends that can be asked for help, kept for PopupSupportRequestFriendList.
			StartCoroutine(ClientManager.Instance.http.Request("/SupportRequestFriendList").DoPostVoidFunction((string json) => {
				ElhazData.supportRequestFriendList = Function.JsonDeserializeList<Packet2.UserData>(json) ?? new List<Packet2.UserData>();
			}));
			// 월정액 (monthly fixed amount) state of the HUD.
			StartCoroutine(DataRequest.Instance.RequestAttendList(2));
		}
		else
		{
			yield return StartCoroutine(ClientManager.Instance.http.Request("/UserData")
				.AddParam("user_index", cityData.userIndex.ToString())
				.DoPostVoidFunction((string json) => {
					ElhazData.otherUserData.data = Function.JsonDeserialize<Packet2.UserData>(json);
					cityData.data = ElhazData.otherUserData.data;
				}));

			yield return StartCoroutine(ClientManager.Instance.http.Request("/FriendList").DoPostVoidFunction((string json) => {
				ElhazData.userDataRenewal.friend = Function.JsonDeserializeList<Packet2.UserData>(json) ?? new List<Packet2.UserData>();
			}));

			yield return StartCoroutine(TraceListProcess(null));
		}

		yield return StartCoroutine(DataRequest.Instance.RequestBuildingList(true));

		if (isMyCity)
		{
			playerUI.SetUserData(ElhazData.userDataRenewal.data);
			StartCoroutine(playerUI.CityDevelopProgress(cityData.data.city_phase, cityData.data.city_score));
		}
		else
		{
			friendUI.SetUserData(cityData.data, true);
			friendUI.SetUserData(ElhazData.userDataRenewal.data, false);
			ObserverManager.Instance.ExecuteListner(new ObserverMessage(null, "FriendList", ElhazData.userDataRenewal.friend));
		}

		// 도시
		cityLight.ChangeLightType(cityData.data.weather_index);
		SetCityPhase();
		InitPosition();
		CreateBuildingObject();
		CreateResident();
		TimerController.Instance.Init(buildingObjectList);
		StartCoroutine(EffectSetListCheckProcess());

		ClientManager.Instance.DestroyCommonLoading();
		EventReceive(true);

		// 건물 상태 (phase model and idle or working animation)
		foreach (GameObject building in buildingObjectList.Values)
		{
			building.GetComponent<ObjectBuilding>().SetBuildingState();
		}

		if (isMyCity)
		{
			// 도시 입장 시나리오; it ends by loading the building list again.
			if (CheckScenario(ScenarioEventConditionEnum.CITY_SCENE_ENTER))
			{
				yield return StartCoroutine(scenarioManager.StartScenario(ElhazData.userDataRenewal.data.current_scenario_index, ScenarioEventConditionEnum.CITY_SCENE_ENTER));
				SetCityDataBuildingList(cityData.buildingList);
			}

			// 돌아온 건물의 화면을 다시 연다.
			switch (ElhazData.enterBuildingEnum)
			{
			case BuildingEnum.HUNTER_POST:
				HunterPost();
				break;
			case BuildingEnum.ATTACK_POST:
				AttackPost();
				break;
			case BuildingEnum.MARKETPLACE:
				ElhazData.enterBuildingEnum = BuildingEnum.NONE;
				Shop();
				break;
			default:
				ElhazData.enterBuildingEnum = BuildingEnum.NONE;
				break;
			}
		}
	}

	#endregion

	#region Event Receive

	/// <summary>
	/// Turns all city input on or off: both cameras and the touches on buildings.
	/// </summary>
	public void EventReceive(bool isReceive)
	{
		uiCamera2d.enabled = isReceive;
		uiCamera3d.enabled = isReceive;
		eventReceiveEnable = isReceive;
	}

	/// <summary>
	/// Turns only the town camera on or off, e.g. while a popup covers the town.
	/// </summary>
	public void EventReceive3D(bool isReceive)
	{
		uiCamera3d.enabled = isReceive;
	}

	private void SetTouchEnable()
	{
		foreach (GameObject building in buildingObjectList.Values)
		{
			if (null != building && null != building.collider)
			{
				building.collider.enabled = isEventReceiveEnable;
			}
		}

		foreach (KeyValuePair<int, GameObject> position in positionList)
		{
			if (null != position.Value && null != position.Value.collider)
			{
				position.Value.collider.enabled = isEventReceiveEnable && isMyCity && null == GetPositionBuilding(position.Key);
			}
		}
	}

	#endregion

	#region City

	/// <summary>
	/// Replays the fortress idle animation of the city phase; phase 0 plays none.
	/// </summary>
	private void SetCityPhase()
	{
		if (0 < cityData.data.city_phase)
		{
			cityAnimator.Play("CityFortress" + (cityData.data.city_phase - 1) + "_Wait");
		}
	}

	/// <summary>
	/// The seven building positions under the city, POSITION1 to POSITION7. Each holds the goods
	/// slots the timers use (OperateRewards/RewardFirst, RewardSecond, RewardThird); an empty
	/// position of the player's own city opens the building choice when touched.
	/// </summary>
	private void InitPosition()
	{
		foreach (BuildingPositionEnum positionEnum in Enum.GetValues(typeof(BuildingPositionEnum)))
		{
			GameObject position = Function.FindChild(city, positionEnum.ToString());
			if (null == position)
			{
				position = new GameObject(positionEnum.ToString());
				Function.AttachChild(city, position);
			}

			GameObject operateRewards = Function.FindChild(position, "OperateRewards");
			if (null == operateRewards)
			{
				operateRewards = new GameObject("OperateRewards");
				Function.AttachChild(position, operateRewards);
				foreach (string reward in new string[] { "RewardFirst", "RewardSecond", "RewardThird" })
				{
					GameObject slot = new GameObject(reward);
					slot.AddComponent<BoxCollider>().enabled = false;
					Function.AttachChild(operateRewards, slot);
				}
			}

			if (null == position.collider)
			{
				position.AddComponent<BoxCollider>();
			}
			UIButtonMessage message = position.GetComponent<UIButtonMessage>();
			if (null == message)
			{
				message = position.AddComponent<UIButtonMessage>();
			}
			message.target = this.gameObject;
			message.functionName = "SelectBuildingPosition";

			positionList[(int)positionEnum] = position;
		}
	}

	private GameObject GetPositionBuilding(int positionIndex)
	{
		Packet2.BuildingData data = cityData.buildingList.Find(d => d.position.Equals(positionIndex));
		return (null != data && buildingObjectList.ContainsKey(data.building_index)) ? buildingObjectList[data.building_index] : null;
	}

	/// <summary>
	/// Puts every building that has a position on it, loading the ones not built yet from
	/// "Prefab/Building/*", and moves one whose position changed. Returns the new ones.
	/// </summary>
	private List<ObjectBuilding> CreateBuildingObject()
	{
		List<ObjectBuilding> createList = new List<ObjectBuilding>();
		for (int i = 0; i < cityData.buildingList.Count; i++)
		{
			Packet2.BuildingData data = cityData.buildingList[i];
			if (0 >= data.position || !positionList.ContainsKey(data.position))
			{
				continue;
			}

			GameObject position = positionList[data.position];
			GameObject building = null;
			if (buildingObjectList.ContainsKey(data.building_index) && null != buildingObjectList[data.building_index])
			{
				building = buildingObjectList[data.building_index];
				if (building.transform.parent != position.transform)
				{
					Function.AttachChild(position, building, false);
				}
			}
			else
			{
				GameObject prefab = Resources.Load<GameObject>("Prefab/Building/" + GetBuildingPrefabName((BuildingEnum)data.building_index));
				if (null == prefab)
				{
					continue;
				}
				building = Instantiate(prefab) as GameObject;
				building.name = ((BuildingEnum)data.building_index).ToString();
				Function.AttachChild(position, building, false);
				buildingObjectList[data.building_index] = building;
			}

			ObjectBuilding objectBuilding = building.GetComponent<ObjectBuilding>();
			if (null == objectBuilding)
			{
				objectBuilding = building.AddComponent<ObjectBuilding>();
			}
			if (!objectBuilding.isSetPosition)
			{
				createList.Add(objectBuilding);
			}
			objectBuilding.Init(data);
		}

		SetTouchEnable();
		return createList;
	}

	/// <summary>
	/// Puts the residents of the city's phase on their walking paths (AI Path Tool: CityResident.xml lists them by
	/// city_level, PathType.xml holds the paths); touched, a resident speaks (ResidentDialogue).
	/// </summary>
	private void CreateResident()
	{
		string path = Application.dataPath + "/AI Path Tool/Xml";
		System.Xml.XmlDocument residentXML = new System.Xml.XmlDocument();
		residentXML.Load(path + "/CityResident.xml");
		System.Xml.XmlDocument pathXML = new System.Xml.XmlDocument();
		pathXML.Load(path + "/PathType.xml");
		foreach (System.Xml.XmlNode node in residentXML.SelectSingleNode("Resident"))
		{
			if (cityData.data.city_phase != int.Parse(node.Attributes["city_level"].Value))
			{
				continue;
			}
			string pathID = node.Attributes["path_id"].Value;
			CResident resident = new CResident(node.Attributes["resident_id"].Value, pathID, node.Attributes["model_id"].Value,
				float.Parse(node.Attributes["speed"].Value), pathXML.SelectSingleNode("Resident/path[@path_id='" + pathID + "']"));
			resident.npc = (Instantiate(Resources.Load<GameObject>("Prefab/Resident/" + resident.modelID)) as GameObject).AddComponent<ResidentsFSM>();
			resident.npc.gameObject.name = resident.residentID;
			Function.AttachChild(city, resident.npc.gameObject);
			resident.npc.Init(resident.pathNode, resident.speed, resident.modelID);
		}
	}

	private string GetBuildingPrefabName(BuildingEnum buildingEnum)
	{
		switch (buildingEnum)
		{
		case BuildingEnum.HUNTER_POST:		return "BuildingHunterPost";
		case BuildingEnum.ATTACK_POST:		return "BuildingAttackPost";
		case BuildingEnum.DEFENSE_POST:		return "BuildingDefensePost";
		case BuildingEnum.TRAINING_POST:	return "BuildingTrainingPost";
		case BuildingEnum.CHURCH:			return "BuildingChurch";
		case BuildingEnum.MARKETPLACE:		return "BuildingMarketplace";
		case BuildingEnum.PUB:				return "BuildingPub";
		}
		return "Building" + (int)buildingEnum;
	}

	/// <summary>
	/// Applies a building list to the city: keeps it as cityData's list and hands each building
	/// its data, puts a newly built or moved building on its position, and shows a collapsed
	/// building's destruction effect; the HUD's attack and hunter buttons follow. The look of a
	/// building already standing is refreshed by its owner (OnEnable, TimerController).
	/// </summary>
	public void SetCityDataBuildingList(List<Packet2.BuildingData> buildingList)
	{
		cityData.buildingList = buildingList;

		List<ObjectBuilding> createList = CreateBuildingObject();
		for (int i = 0; i < createList.Count; i++)
		{
			createList[i].SetBuildingState();
		}

		foreach (KeyValuePair<int, GameObject> pair in buildingObjectList)
		{
			Packet2.BuildingData data = cityData.GetBuildingData(pair.Key);
			if (null == data || null == pair.Value)
			{
				continue;
			}

			ObjectBuilding objectBuilding = pair.Value.GetComponent<ObjectBuilding>();
			if (null != objectBuilding.effectDestruction)
			{
				// A collapsed building shows its destruction effect until it is restored.
				objectBuilding.effectDestruction.SetActive(!data.useable);
			}
		}

		if (isMyCity)
		{
			playerUI.BuildingListUpdateUI(buildingList);
		}
	}

	/// <summary>
	/// An empty position of the own city was touched: the building choice opens for it.
	/// </summary>
	private void SelectBuildingPosition(GameObject position)
	{
		if (1 < Input.touchCount || !isMyCity || !eventReceiveEnable)
		{
			return;
		}

		foreach (KeyValuePair<int, GameObject> pair in positionList)
		{
			if (pair.Value == position && null != GetPositionBuilding(pair.Key))
			{
				return;
			}
		}

		GameObject popup = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupBuildingSelect")) as GameObject;
		Function.AttachChild(uiPopup, popup, false);
		popup.GetComponent<PopupBuildingSelect>().selectedPosition = position;
	}

	/// <summary>
	/// Builds the chosen building on the chosen position (PopupBuildingSelect).
	/// </summary>
	public void SetBuildingPosition(int buildingIndex, GameObject position)
	{
		int positionIndex = 0;
		foreach (KeyValuePair<int, GameObject> pair in positionList)
		{
			if (pair.Value == position)
			{
				positionIndex = pair.Key;
			}
		}

		if (0 < positionIndex)
		{
			StartCoroutine(SetBuildingPositionProcess(buildingIndex, positionIndex));
		}
	}

	private IEnumerator SetBuildingPositionProcess(int buildingIndex, int positionIndex)
	{
		EventReceive(false);
		ClientManager.Instance.GetCommonLoading(uiPopup);

		bool isSuccess = false;
		yield return StartCoroutine(ClientManager.Instance.http.Request("/BuildingAdd")
			.AddParam("building_index", buildingIndex.ToString())
			.AddParam("position", positionIndex.ToString())
			.DoPostVoidFunction((string json) => { isSuccess = true; }, RequestFailure));

		if (isSuccess)
		{
			yield return StartCoroutine(BuildingChangeProcess());
			TimerController.Instance.SetBuildingList(buildingObjectList);
			yield return StartCoroutine(BuildCompleteScenario());
		}
		else
		{
			ClientManager.Instance.DestroyCommonLoading();
			EventReceive(true);
		}
	}

	/// <summary>
	/// Upgrades a building of the own city (PopupBuildingMenu has checked the gold).
	/// </summary>
	public void BuildingUpgrade(int buildingIndex)
	{
		StartCoroutine(BuildingUpgradeProcess(buildingIndex));
	}

	private IEnumerator BuildingUpgradeProcess(int buildingIndex)
	{
		EventReceive(false);
		ClientManager.Instance.GetCommonLoading(uiPopup);

		bool isSuccess = false;
		yield return StartCoroutine(ClientManager.Instance.http.Request("/BuildingUpgrade")
			.AddParam("building_index", buildingIndex.ToString())
			.DoPostVoidFunction((string json) => { isSuccess = true; }, RequestFailure));

		if (isSuccess)
		{
			yield return StartCoroutine(BuildingChangeProcess());

			if (buildingObjectList.ContainsKey(buildingIndex))
			{
				// The new level may bring the next phase model.
				ObjectBuilding objectBuilding = buildingObjectList[buildingIndex].GetComponent<ObjectBuilding>();
				objectBuilding.SetBuildingState();
				if (null != objectBuilding.effectBuildingEnlargement)
				{
					objectBuilding.effectBuildingEnlargement.SetActive(false);
					objectBuilding.effectBuildingEnlargement.SetActive(true);
				}
			}
			yield return StartCoroutine(BuildCompleteScenario());
		}
		else
		{
			ClientManager.Instance.DestroyCommonLoading();
			EventReceive(true);
		}
	}

	/// <summary>
	/// After a building changed: gold, score and the building list come again from the server and
	/// the city and HUD follow.
	/// </summary>
	private IEnumerator BuildingChangeProcess()
	{
		yield return StartCoroutine(DataRequest.Instance.RequestUserData(true));
		yield return StartCoroutine(DataRequest.Instance.RequestBuildingList(true));

		ClientManager.Instance.DestroyCommonLoading();
		EventReceive(true);

		SetCityPhase();
		SetCityDataBuildingList(cityData.buildingList);
	}

	private IEnumerator BuildCompleteScenario()
	{
		if (CheckScenario(ScenarioEventConditionEnum.BUILD_COMPLETE))
		{
			yield return StartCoroutine(scenarioManager.StartScenario(ElhazData.userDataRenewal.data.current_scenario_index, ScenarioEventConditionEnum.BUILD_COMPLETE));
		}
	}

	/// <summary>
	/// True when the player's current scenario starts on this event.
	/// </summary>
	private bool CheckScenario(ScenarioEventConditionEnum scenarioEventCondition)
	{
		int scenarioIndex = ElhazData.userDataRenewal.data.current_scenario_index;
		if (0 >= scenarioIndex || ElhazData.isScenarioPlaying)
		{
			return false;
		}
		Model.ScenarioData scenarioData = Cache.Scenario.GetData(scenarioIndex);
		return null != scenarioData && scenarioData.event_condition_index.Equals((int)scenarioEventCondition);
	}

	private void RequestFailure(string text, Packet2.Result result)
	{
		ClientManager.Instance.SystemErrorMessage(uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
	}

	#endregion

	#region Building Menu

	/// <summary>
	/// A building was touched (or a popup returns to it): at home its menu, or the restoration
	/// popup while it is collapsed; in another user's city the support popup.
	/// </summary>
	public void BuildingMenu(int buildingIndex)
	{
		Packet2.BuildingData building = cityData.GetBuildingData(buildingIndex);
		if (null == building)
		{
			return;
		}

		EventReceive(true);

		GameObject popup = null;
		if (!isMyCity)
		{
			popup = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupBuildingSupportRestoration")) as GameObject;
			Function.AttachChild(uiPopup, popup, false);
			popup.GetComponent<BuildingSupportRestoration>().Init((BuildingEnum)buildingIndex, 1);
		}
		else if (!building.useable)
		{
			popup = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupBuildingSupportRestoration")) as GameObject;
			Function.AttachChild(uiPopup, popup, false);
			popup.GetComponent<BuildingSupportRestoration>().Init((BuildingEnum)buildingIndex, 2);
		}
		else
		{
			popup = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupBuildingMenu")) as GameObject;
			Function.AttachChild(uiPopup, popup, false);
			PopupBuildingMenu buildingMenu = popup.GetComponent<PopupBuildingMenu>();
			buildingMenu.Init((BuildingEnum)buildingIndex);
			buildingMenu.isInit = true;
		}
	}

	/// <summary>
	/// Supports a building of the visited city; ObjectBuilding posts the support and calls
	/// SupportAdd on success.
	/// </summary>
	public void BuildingSupport(int buildingIndex)
	{
		if (!buildingObjectList.ContainsKey(buildingIndex))
		{
			EventReceive(true);
			return;
		}

		EventReceive(false);
		ObjectBuilding objectBuilding = buildingObjectList[buildingIndex].GetComponent<ObjectBuilding>();
		StartCoroutine(objectBuilding.BuildingSupport(new ObjectBuilding.Func(SupportAdd)));
	}

	private IEnumerator SupportAdd(int buildingIndex)
	{
		if (buildingObjectList.ContainsKey(buildingIndex))
		{
			GameObject effect = Instantiate(Resources.Load("Prefab/Effect/Building/EffectBuildingSupport")) as GameObject;
			Function.AttachChild(buildingObjectList[buildingIndex], effect, false);
			buildingObjectList[buildingIndex].GetComponent<ObjectBuilding>().SetSupportEffect(effect);
		}

		yield return StartCoroutine(DataRequest.Instance.RequestBuildingList(true));

		EventReceive(true);
		SetCityDataBuildingList(cityData.buildingList);
	}

	/// <summary>
	/// A collapsed building was restored (BuildingSupportRestoration): the repair items are taken
	/// from the inventory and the building stands again.
	/// </summary>
	public void RestorationSuccess(int buildingIndex)
	{
		StartCoroutine(RestorationSuccessProcess(buildingIndex));
	}

	private IEnumerator RestorationSuccessProcess(int buildingIndex)
	{
		Packet2.BuildingData building = cityData.GetBuildingData(buildingIndex);
		if (null != building)
		{
			Model.BuildingLevelData levelData = Cache.BuildingLevel.GetData(buildingIndex, building.level);
			if (null != levelData)
			{
				Packet2.ItemData repairItem = ElhazData.inventory.GetItemData(levelData.repair_item_index);
				if (null != repairItem)
				{
					repairItem.quantity = Mathf.Max(0, repairItem.quantity - levelData.repair_quantity);
					ElhazData.inventory.SetInventoryData(repairItem);
				}
			}
		}

		yield return StartCoroutine(DataRequest.Instance.RequestUserData(true));
		yield return StartCoroutine(DataRequest.Instance.RequestBuildingList(true));

		EventReceive(true);
		SetCityDataBuildingList(cityData.buildingList);

		if (buildingObjectList.ContainsKey(buildingIndex))
		{
			ObjectBuilding objectBuilding = buildingObjectList[buildingIndex].GetComponent<ObjectBuilding>();
			GameObject effect = Instantiate(Resources.Load("Prefab/Effect/Building/EffectBuildingRestoration")) as GameObject;
			Function.AttachChild(objectBuilding.gameObject, effect, false);
			objectBuilding.restorationEffect = effect;

			yield return new WaitForSeconds(2.0f);

			if (effect)
			{
				Destroy(effect);
			}
		}
	}

	/// <summary>
	/// Who supported this building (PopupBuildingMenu, BuildingSupportRestoration).
	/// </summary>
	public void SupportList(int buildingIndex)
	{
		EventReceive(true);
		EventReceive3D(false);

		GameObject popup = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupSupportList")) as GameObject;
		Function.AttachChild(uiPopup, popup, false);
		PopupSupportList supportList = popup.GetComponent<PopupSupportList>();
		supportList.buildingIndex = buildingIndex;
		if (null == supportList.uiPopupUserInfo)
		{
			supportList.uiPopupUserInfo = Resources.Load("Prefab/UI/Popup/UIPopupUserInfo");
		}
	}

	/// <summary>
	/// Battle log of the attack or defense post; the building is kept for a revenge or re-attack.
	/// </summary>
	public void BattleLog(int buildingIndex)
	{
		EventReceive(true);
		EventReceive3D(false);

		ElhazData.enterBuildingEnum = (BuildingEnum)buildingIndex;

		GameObject popup = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupBattleLog")) as GameObject;
		Function.AttachChild(uiPopup, popup, false);
		popup.GetComponent<PopupBattleLog>().buildingIndex = buildingIndex;
	}

	/// <summary>
	/// Opens the list of friends to ask for help; the caller chooses what for with Init.
	/// </summary>
	public PopupSupportRequestFriendList OnSupportRequestFriendListPopup()
	{
		GameObject popup = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupSupportRequestFriendList")) as GameObject;
		popup.name = "UIPopupSupportRequestFriendList";
		Function.AttachChild(uiPopup, popup, false);
		return popup.GetComponent<PopupSupportRequestFriendList>();
	}

	/// <summary>
	/// Loads the action (trace) list of the shown city again: support history, help requests and
	/// battles. The callback runs afterwards when given.
	/// </summary>
	public void CallTraceList(Action callback)
	{
		StartCoroutine(TraceListProcess(callback));
	}

	private IEnumerator TraceListProcess(Action callback)
	{
		bool isMine = isMyCity;
		yield return StartCoroutine(ClientManager.Instance.http.Request("/ActionList")
			.AddParam("user_index", cityData.userIndex.ToString())
			.DoPostVoidFunction((string json) => {
				List<Packet2.ActionData> actions = Function.JsonDeserializeList<Packet2.ActionData>(json) ?? new List<Packet2.ActionData>();
				if (isMine)
				{
					ElhazData.userDataRenewal.action = actions;
				}
				else
				{
					ElhazData.otherUserData.action = actions;
				}
				// The HUD's request mark follows this message.
				ObserverManager.Instance.ExecuteListner(new ObserverMessage(null, "ActionList", actions));
			}));

		if (null != callback)
		{
			callback();
		}
	}

	#endregion

	#region Effect (Buff)

	/// <summary>
	/// Refreshes the timed effects (buffs) of the shown city and the player's values they change
	/// (e.g. the wall's DP), then the HUD's buff icons: run-out ones go, new ones are added.
	/// </summary>
	public IEnumerator EffectSetListCheckProcess()
	{
		bool isMine = isMyCity;
		yield return StartCoroutine(ClientManager.Instance.http.Request("/EffectSetList")
			.AddParam("user_index", cityData.userIndex.ToString())
			.DoPostVoidFunction((string json) => {
				List<Packet2.EffectSetData> effects = Function.JsonDeserializeList<Packet2.EffectSetData>(json);
				if (null != effects)
				{
					cityData.effectSetList = effects;
					if (isMine)
					{
						ElhazData.userDataRenewal.effect = effects;
					}
					else
					{
						ElhazData.otherUserData.effect = effects;
					}
				}
			}));

		yield return StartCoroutine(DataRequest.Instance.RequestUserData(true));

		BuffListUpdate();
	}

	private void BuffListUpdate()
	{
		GameObject buffList = isMyCity ? playerUI.uiBuffList : friendUI.uiBuffList;

		// Icons whose effect ran out (ListItemBuff removed itself) or is gone from the list.
		List<int> removeList = new List<int>();
		foreach (KeyValuePair<int, GameObject> pair in buffIconList)
		{
			int effectSetIndex = pair.Key;
			if (!buffObjectList.ContainsKey(effectSetIndex) || !cityData.effectSetList.Exists(d => d.effect_set_index.Equals(effectSetIndex)))
			{
				removeList.Add(effectSetIndex);
			}
		}
		for (int i = 0; i < removeList.Count; i++)
		{
			int effectSetIndex = removeList[i];
			if (buffIconList[effectSetIndex])
			{
				Destroy(buffIconList[effectSetIndex]);
			}
			buffIconList.Remove(effectSetIndex);
			buffObjectList.Remove(effectSetIndex);
			cityData.effectSetList.RemoveAll(d => d.effect_set_index.Equals(effectSetIndex) && 0 < d.total_duration_time);
		}

		UnityEngine.Object uiListItemBuff = null;
		for (int i = 0; i < cityData.effectSetList.Count; i++)
		{
			Packet2.EffectSetData effectSetData = cityData.effectSetList[i];
			bool isExpired = 0 < effectSetData.total_duration_time && 0 >= effectSetData.total_remaining_time;
			if (isExpired || buffObjectList.ContainsKey(effectSetData.effect_set_index))
			{
				continue;
			}

			if (null == uiListItemBuff)
			{
				uiListItemBuff = Resources.Load("Prefab/UI/ListItem/UIListItemBuff");
			}
			GameObject buff = Instantiate(uiListItemBuff) as GameObject;
			buff.name = "ListItemBuff_" + effectSetData.effect_set_index;
			Function.AttachChild(buffList, buff, false);
			buff.GetComponent<ListItemBuff>().Init(effectSetData);

			buffObjectList.Add(effectSetData.effect_set_index, buff);
			buffIconList[effectSetData.effect_set_index] = buff;
		}

		UIGrid grid = buffList.GetComponent<UIGrid>();
		if (null != grid)
		{
			grid.Reposition();
		}
	}

	#endregion

	#region HUD

	/// <summary>
	/// "UserData" observer: the player's new values go to the HUD.
	/// </summary>
	private void UserDataUpdateUI(System.Object obj)
	{
		if (obj is Packet2.UserData)
		{
			Packet2.UserData userData = (Packet2.UserData)obj;
			if (isMyCity)
			{
				cityData.data = userData;
				playerUI.SetUserData(userData);
				StartCoroutine(playerUI.CityDevelopProgress(userData.city_phase, userData.city_score));
			}
			else
			{
				friendUI.SetUserData(userData, false);
			}
		}
	}

	/// <summary>
	/// Shows (or replays) the tooltip of a gauge.
	/// </summary>
	public void ProgressBarTooltip(GameObject toolTip)
	{
		if (1 < Input.touchCount)
		{
			return;
		}

		toolTip.SetActive(true);
		Animation anim = toolTip.animation;
		if (null != anim)
		{
			if (anim.isPlaying)
			{
				anim.Rewind();
			}
			else
			{
				anim.Play();
			}
		}
	}

	/// <summary>
	/// A resident was touched: its line for the city's phase.
	/// </summary>
	public void ResidentDialogue(string modeID)
	{
		if (isMyCity)
		{
			playerUI.ResidentDialogue(modeID, cityData.data.city_phase);
		}
		else
		{
			friendUI.ResidentDialogue(modeID, cityData.data.city_phase);
		}
	}

	/// <summary>
	/// Receives today's monthly fixed amount (월정액).
	/// </summary>
	public void GetMonthlyFixedAmount()
	{
		StartCoroutine(GetMonthlyFixedAmountProcess());
	}

	private IEnumerator GetMonthlyFixedAmountProcess()
	{
		string year_month = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString();
		Packet2.AttendData attend = ElhazData.userDataRenewal.annuity.Find(d =>
			d.year_month.Equals(year_month) && d.day.Equals(DateTime.Now.Day));
		if (null == attend || !string.IsNullOrEmpty(attend.received_time))
		{
			playerUI.OnMonthlyFixedAmountCheck();
			yield break;
		}

		EventReceive(false);
		ClientManager.Instance.GetCommonLoading(uiPopup);

		bool isSuccess = false;
		yield return StartCoroutine(ClientManager.Instance.http.Request("/AnnuityReceive")
			.AddParam("index", attend.index.ToString())
			.DoPostVoidFunction((string json) => { isSuccess = true; }, RequestFailure));

		if (isSuccess)
		{
			yield return StartCoroutine(DataRequest.Instance.RequestUserData(true));
			yield return StartCoroutine(DataRequest.Instance.RequestAttendList(true, 2));
		}
		else
		{
			playerUI.OnMonthlyFixedAmountCheck();
		}

		ClientManager.Instance.DestroyCommonLoading();
		EventReceive(true);
	}

	#endregion

	#region Menu (Popup Scene)

	/// <summary>
	/// Loads "Prefab/UI/PopupScene/" + name and hands it to PopupSceneManger; null when it could not
	/// be shown.
	/// </summary>
	private GameObject OpenPopupScene(string prefabName)
	{
		GameObject prefab = Resources.Load<GameObject>("Prefab/UI/PopupScene/" + prefabName);
		if (null == prefab)
		{
			return null;
		}

		GameObject popupScene = Instantiate(prefab) as GameObject;
		PopupSceneManger.Instance.InitPopupScene(popupScene);

		// InitPopupScene destroys a scene it cannot take.
		return (popupScene == PopupSceneManger.Instance.popupScene) ? popupScene : null;
	}

	/// <summary>
	/// Same, returning the screen's manager.
	/// </summary>
	private T OpenPopupScene<T>(string prefabName) where T : Component
	{
		GameObject popupScene = OpenPopupScene(prefabName);
		return (null != popupScene) ? PopupSceneManger.Instance.Manager<T>() : null;
	}

	public void AttackPost()
	{
		ElhazData.enterBuildingEnum = BuildingEnum.ATTACK_POST;
		OpenPopupScene<AttackPostManagerRenewal>("PopupAttackPostScene");
	}

	public void TrainingPost()
	{
		ElhazData.enterBuildingEnum = BuildingEnum.TRAINING_POST;
		OpenPopupScene<BuildingTrainingManager>("PopupBuildingTrainingScene");
	}

	public void HunterPost()
	{
		HunterPost(0);
	}

	/// <summary>
	/// The adventure map; with a map index it opens on that map, else on the latest area.
	/// </summary>
	public void HunterPost(int mapIndex)
	{
		ElhazData.enterBuildingEnum = BuildingEnum.HUNTER_POST;
		AdventureMapManager adventureMapManager = OpenPopupScene<AdventureMapManager>("PopupAdventureMapScene");
		if (null != adventureMapManager && 0 < mapIndex)
		{
			List<Model.MapAreaData> mapAreaList = Cache.MapArea.GetMapAreaList(mapIndex);
			if (0 < mapAreaList.Count)
			{
				adventureMapManager.currentMapIndex = mapAreaList[0].map_area_index;
			}
		}
	}

	public void Inventory()
	{
		OpenPopupScene<InventoryManager>("PopupInventoryScene");
	}

	/// <summary>
	/// Card and equipment management (upgrade, promotion, awakening, sale).
	/// </summary>
	public void Management()
	{
		OpenPopupScene<CardManagementManager>("PopupCardManagementScene");
	}

	public void Message()
	{
		OpenPopupScene<MessageManager>("PopupMessageScene");
	}

	public void Friends()
	{
		Friends(false);
	}

	/// <summary>
	/// The friends screen; with true it opens on the friend search.
	/// </summary>
	public void Friends(bool isFriendSearch)
	{
		FriendManager friendManager = OpenPopupScene<FriendManager>("PopupFriendScene");
		if (null != friendManager)
		{
			friendManager.Init(isFriendSearch);
		}
	}

	/// <summary>
	/// The collection (secret box pieces and their rewards).
	/// </summary>
	public void Collection()
	{
		OpenPopupScene("PopupCollectionScene");
	}

	public void CardAchievement()
	{
		OpenPopupScene<AchievementManager>("PopupAchievementScene");
	}

	public IEnumerator CardDictionay()
	{
		OpenPopupScene<CardDictionaryManager>("PopupCardDictionaryScene");
		yield break;
	}

	/// <summary>
	/// Ranking: the total and the friends' rankings are fetched first, then the screen opens.
	/// </summary>
	public void RankInfo()
	{
		StartCoroutine(RankInfoProcess());
	}

	private IEnumerator RankInfoProcess()
	{
		EventReceive(false);
		ClientManager.Instance.GetCommonLoading(uiPopup);

		yield return StartCoroutine(ClientManager.Instance.http.Request("/RankingList").DoPostVoidFunction((string json) => {
			ElhazData.rankingList = Function.JsonDeserializeList<Packet2.RankingData>(json) ?? new List<Packet2.RankingData>();
		}));
		yield return StartCoroutine(ClientManager.Instance.http.Request("/FriendRankingList").DoPostVoidFunction((string json) => {
			ElhazData.friendsRankingList = Function.JsonDeserializeList<Packet2.RankingData>(json) ?? new List<Packet2.RankingData>();
		}));

		// The player's own row, from either list.
		int userIndex = ElhazData.userDataRenewal.data.user_index;
		Packet2.RankingData rankingData = ElhazData.rankingList.Find(d => d.user_index.Equals(userIndex));
		if (null == rankingData)
		{
			rankingData = ElhazData.friendsRankingList.Find(d => d.user_index.Equals(userIndex));
		}
		if (null != rankingData)
		{
			ElhazData.rankingData = rankingData;
		}

		// The tier rewards the battle score reached (RankGradeReward rows of the reward tab).
		yield return StartCoroutine(DataRequest.Instance.RequestCompleteList(true, "TIER"));

		ClientManager.Instance.DestroyCommonLoading();

		if (null == OpenPopupScene<PopupRankManager>("PopupRankScene"))
		{
			EventReceive(true);
		}
	}

	public void Shop()
	{
		Shop(0);
	}

	/// <summary>
	/// The shop; 3 opens it on the gold tab, 4 on the cash (El) tab, anything else on its first tab.
	/// </summary>
	public void Shop(int menuType)
	{
		ShopManager shopManager = OpenPopupScene<ShopManager>("PopupShopScene");
		if (null != shopManager)
		{
			shopManager.SetMenuTab(menuType);
		}
	}

	public void SpecialShop()
	{
		OpenPopupScene<SpecialShopManager>("PopupSpecialShopScene");
	}

	/// <summary>
	/// The trade shop is not open either: the player is told so.
	/// </summary>
	public void TradeShop()
	{
		ClientManager.Instance.SystemErrorMessage(uiPopup, LocalizeManager.Instance.GetSystemString("NOT_AVAILABLE"));
	}

	/// <summary>
	/// Guilds are not open: the player is told so.
	/// </summary>
	public void Guild()
	{
		ClientManager.Instance.SystemErrorMessage(uiPopup, LocalizeManager.Instance.GetSystemString("NOT_AVAILABLE"));
	}

	#endregion

	#region Menu (Popup)

	public void Option()
	{
		GameObject popup = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupOption")) as GameObject;
		popup.name = "UIPopupOption";
		Function.AttachChild(uiPopup, popup);
	}

	/// <summary>
	/// Logs out on the server and goes back to the first scene.
	/// </summary>
	public IEnumerator Logout()
	{
		EventReceive(false);
		ClientManager.Instance.GetCommonLoading(uiPopup);

		yield return StartCoroutine(ClientManager.Instance.http.Request("/Logout").DoPostVoidFunction(LogoutSuccess, LogoutFailed));
	}

	private void LogoutSuccess(string text)
	{
		ClientManager.Instance.DestroyCommonLoading();
		StartCoroutine(ClientManager.Instance.ClosedEventSystemMessage());
	}

	private void LogoutFailed(string text, Packet2.Result result)
	{
		ClientManager.Instance.DestroyCommonLoading();
		ClientManager.Instance.SystemErrorMessage(uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
		EventReceive(true);
	}

	#endregion

	#region Scenario

	/// <summary>
	/// The quest mark: plays the current story scenario when it waits for this tap, otherwise opens
	/// the list of scenarios to replay.
	/// </summary>
	public IEnumerator ScenarioQuest()
	{
		if (CheckScenario(ScenarioEventConditionEnum.QUESTMARK_CLICK))
		{
			EventReceive(true);
			yield return StartCoroutine(scenarioManager.StartScenario(ElhazData.userDataRenewal.data.current_scenario_index, ScenarioEventConditionEnum.QUESTMARK_CLICK));
			yield break;
		}

		// PopupReplayScenario builds its list once, so a new one is made each time.
		if (popupReplayScenario)
		{
			Destroy(popupReplayScenario);
		}
		EventReceive(true);
		EventReceive3D(false);
		popupReplayScenario = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupReplayScenario")) as GameObject;
		popupReplayScenario.name = "UIPopupReplayScenario";
		Function.AttachChild(uiPopup, popupReplayScenario, false);
	}

	/// <summary>
	/// Replays a finished scenario from the replay list, which shows again afterwards.
	/// </summary>
	public void ReplayScenario(int scenarioIndex)
	{
		StartCoroutine(ReplayScenarioProcess(scenarioIndex));
	}

	private IEnumerator ReplayScenarioProcess(int scenarioIndex)
	{
		if (popupReplayScenario)
		{
			popupReplayScenario.SetActive(false);
		}

		yield return StartCoroutine(scenarioManager.StartScenario(scenarioIndex));

		while (ElhazData.isScenarioPlaying)
		{
			yield return null;
		}

		if (popupReplayScenario)
		{
			popupReplayScenario.SetActive(true);
		}
	}

	/// <summary>
	/// The help of a screen: plays the tutorial scenario with the tutorial's index.
	/// </summary>
	public IEnumerator SelectTypeTutorial(SelectionTypeTutorialEnum tutorialType)
	{
		int scenarioIndex = (int)tutorialType;
		if (ElhazData.isScenarioPlaying || null == Cache.Scenario.GetData(scenarioIndex))
		{
			yield break;
		}

		yield return StartCoroutine(scenarioManager.StartScenario(scenarioIndex));
	}

	#endregion
}
