/*
 * Drives the adventure screen: it starts journeys on the game server, applies the results, and
 * hands the returned event to the matching coroutine. The flow is AdventureStart, then
 * TravelCheck, then AdventureCheckSuccess, then TravelProcess, then AdventureProcessSuccess, then
 * StartEvent. Failures return the player to the city scene. An observer keeps the gold, cash and
 * stamina labels in step with user data. Server-supplied battle timelines are replayed by starting
 * coroutines by name. Character models and effects are downloaded once and cached in
 * ElhazData.characterModel, then assembled into scene objects with an HP gauge and a shadow.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Module;
using Model;

public partial class AdventureManager : MonoBehaviour
{
	/// <summary>
	/// Guards the lazy lookup in Instance so only one thread at a time reads or assigns the cached
	/// reference.
	/// </summary>
	private static readonly System.Object lockObject = new System.Object();
	private static AdventureManager instance = null;
    private List<Packet2.CharacterData> vsCharacterList { get; set; }
	public UICamera camera2d = null;
	public UICamera camera3d = null;
	public GameObject commonSkillCamera = null;
	public bool isLinkSkillCamera = false;
	public GameObject anchor2d = null;
	public GameObject anchor3d = null;
	public GameObject uiPopup = null;
	public GameObject uiMain = null;
	public GameObject objects = null;
	public ScenarioManager scenarioManager = null;
	public GameObject adventureBtn = null;
	public GameObject exitBtn = null;
	public GameObject pauseBtn = null;
	public Localizer areaName = null;
	public UITexture areaIcon = null;
	public UILabel gold = null;
	public UILabel cash = null;
	public UICheckbox auto = null;
	public UICheckbox doubleSpeed = null;
	public GameObject adventureStage = null;
	public GameObject adventureObjectPlace = null;
	public GameObject playerParentPlace = null;
	public GameObject battleCannonObjectPlace = null;
	public Transform playerPosition = null;
	public Transform otherPosition = null;
	public GameObject playerCharacterPlace = null;
	public GameObject otherCharacterPlace = null;

    public GameObject playerSynergyList = null;
    public GameObject otherSynergyList = null;

	public AssistedFriend helper = null;
	public long friendLeaderIndex = 0;
	
	private MapAreaDetailData mapAreaData;
	private UnityEngine.Animator stagePanel;
	private GameObject adventureObject;
	private GameObject adventureObjectEffect;
	public UnityEngine.Vector3 initAdventureObjectPlaceLocalPosition = UnityEngine.Vector3.zero;
	public AudioSource adventureBGM = null;
    public GameObject playerDeckList = null;
    public GameObject progressBarAdv = null;
    public GameObject progressBarTp = null;
	public Dictionary<int, AdventureObject> adventureObjectList = new Dictionary<int, AdventureObject>();
	public AdventureObject holyplace = null;
	public AdventureObject goldBox = null;
	public AdventureObject darkStone = null;
	public AdventureObject treasureBox = null;
	private bool isAdventureStart = false;
    /// <summary>
    /// Maps a TargetEnum to the character root object; GetTargetToCharacterObject reads it.
    /// </summary>
    private Hashtable characterObject = new Hashtable();
    private Hashtable cardSlot = new Hashtable();
	private int effectInstance = 1;
	private List<GameObject> eventObject = new List<GameObject>();
	/// <summary>
	/// Maps a team card position to that card's level as recorded just before a journey is
	/// processed.
	/// </summary>
	private Hashtable characterBeforeLevel = new Hashtable();

    public GameObject synergyToolTip = null;

	public float doubleSpeedValue = 2.4f;
	public float defaultSpeedValue = 1.75f;
	private Dictionary<TargetEnum, Transform> positionList = new Dictionary<TargetEnum, Transform>();
	[Range(0.1f, 10f)]
	public float projectileReachTime = 1f;
	[Range(0.1f, 10f)]
	public float charatorReachTime = 1f;
	public float forTheDistance = 10f;
	public GameObject playerHpProgressBar = null;
	public GameObject otherHpProgressBar = null;
	public GameObject battlePlayerBuffList = null;
	public GameObject battleOtherBuffList = null;
	public GameObject effectBattleSceneForce = null;
	public GameObject shotEffects = null;
	private UnityEngine.Object hpGauge;
	private UnityEngine.Object shadow;
	private GameObject uiPopupMonsterTalk;
	private UnityEngine.Object uiPopupBattleResult;
	private UnityEngine.Object uiPopupCollectionComplete;
	private UnityEngine.Object uiBattleDamage;
	private UnityEngine.Object uiListItemBattleBuff;
	private UnityEngine.Object uiPopupBattlePause;
	private UnityEngine.Object uiListItemSynergy;
	private UnityEngine.Object effectBattleDeckSelection;
	private UnityEngine.Object effectBattleDeckBuff;
	private UnityEngine.Object effectBattleSceneSkills;
	private UnityEngine.Object turnMark;
	private GameObject battleCharacterTurnMark;
	private Packet.BattlePvpProcess vsProcess;
	private Packet2.TravelResult adventureBattleResult;
	private AudioClip audioAdventureBGM;
	private AudioClip audioBattlePvpBGM;
	private AudioClip audioBattleBossBGM;
	public List<GameObject> effectList = new List<GameObject>();
	private int layerNormal;
	private int layerSkill;
	private Vector3 posCastSkill = new Vector3(0f, 63f, 100f);
	private Vector3 rotCastSkill = new Vector3(15f, 180f, 0f);
	private Vector3 posShortSkill = new Vector3(130f, 75f, 60f);
	private Vector3 rotShortSkill = new Vector3(15f, 245f, 0f);
	private Vector3 posLongSkill = new Vector3(130f, 75f, 60f);
	private Vector3 rotLongSkill = new Vector3(15f, 245f, 0f);
	/// <summary>
	/// Maps an int target index from EnumFunction.GetForcesPositionToTargetIndex to a
	/// CharacterDataSet; AdventureProcessSuccess refreshes entries that belong to the signed-in
	/// user.
	/// </summary>
	private Hashtable characterDataSet = new Hashtable();
	private Dictionary<int, UILabel> levelLabelList = new Dictionary<int, UILabel>();
	public ObjectPool battleDamagePool;
	public ObjectPool lineClearPool;
	public Hashtable objEffectPool = new Hashtable();
	public Hashtable monsterPool = new Hashtable();
	public Camera current2dCam;
	public Camera current3dCam;
	private ObserverListener userDataListener;
	private AudioSource source;
	public bool isPlayBattle;
	public UILabel battleTurn;
	public bool characterForwardTrigger;
	public bool characterDamageTrigger = true;
	public int characterDamagePhase;
	public int characterDamageMaxPhase;
	public int characterAttackedType = 1;
	public bool characterOverTimeEffectTrigger;
	public Hashtable activeLineBuff = new Hashtable();
	public Queue<TargetEnum> reserveAbilityQueue = new Queue<TargetEnum>();
	public Dictionary<TargetEnum, int> abilityReserveList = new Dictionary<TargetEnum, int>();
	public List<TargetEnum> reserveAbilityList = new List<TargetEnum>();
	public int battleTurnCount;
	private UnityEngine.Object effectBattleCounter;
	public bool isBossBattle;
	public GameObject attackedEffectCamera;
	public GameObject effectTurnCount;
	private int deadCount;
	public Animation criticalEffectTest;
	public TargetEnum baseAttackerTargetIndex;
	public TargetEnum baseDefenderTargetIndex;
	private bool isSynergyAction = true;
	public bool isScenarioCheck;
	private int starRating = 3;
	private Queue<OverTimeEffectData> overTimeEffectQueue = new Queue<OverTimeEffectData>();
	private int playerTotalDamage;
	private int otherTotalDamage;
	private CannonObjController cannonObjController;
	private Dictionary<string, TimerTypeEffect> preTimerTypeEffectList = new Dictionary<string, TimerTypeEffect>();
	private Dictionary<string, TimerTypeEffect> currTimerTypeEffectList = new Dictionary<string, TimerTypeEffect>();
	private bool lineEffectClearCheck;
	private List<TargetEnum> boostingTarget = new List<TargetEnum>();
	private Dictionary<TargetEnum, GameObject> lineBuffObj = new Dictionary<TargetEnum, GameObject>();

    /// <summary>
    /// Finds the scene's AdventureManager on first use and caches it. If none exists,
    /// FindObjectOfType returns null, so null is returned and the search runs again on the next
    /// call.
    /// </summary>
    public static AdventureManager Instance
	{
		get
		{
			lock(lockObject)
			{
				if (null == instance)
				{
					instance = GameObject.FindObjectOfType<AdventureManager>();
				}
							
				return instance;
			}
		}
	}

	/// <summary>
	/// Registers a listener for the "UserData" subject that calls UserDataUpgradeUI by name. A new
	/// listener is built on every enable, and OnDisable removes that same instance.
	/// </summary>
	private void OnEnable()			
	{								
		userDataListener = new ObserverListener(this.gameObject, "UserData", "UserDataUpgradeUI");		
		if(null != ObserverManager.Instance)						
		{															
			ObserverManager.Instance.AddListner(userDataListener);	
		}															
	}																
																
	private void OnDisable()		
	{								
		if(null != ObserverManager.Instance)						
		{															
			ObserverManager.Instance.RemoveListner(userDataListener);
		}															
	}																

	/// <summary>
	/// Objects other than Packet2.UserData are ignored, so other notifications on the subject leave
	/// the labels unchanged.
	/// </summary>
	private void UserDataUpgradeUI(System.Object obj)	
	{													
		if(obj is Packet2.UserData)						
		{												
			Packet2.UserData userData = (Packet2.UserData)obj;
			
			gold.text = Function.MonetaryUnit(userData.gold);		
			cash.text = Function.MonetaryUnit(userData.cash);		
			
            // Fills the stamina bar from the current tp, max_tp and tp_per values of the same
            // update.
            Function.ProgressBar(progressBarTp, userData.tp, userData.max_tp, userData.tp_per);
		}												
	}													

	/// <summary>
	/// If authentication fails, setup stops here: the layer fields stay 0, the checkboxes keep
	/// their scene state and the sleep timeout is untouched.
	/// </summary>
	private void Awake()
	{
		if(Function.userAuthentication() == false)
		{
			return;
		}

		// NameToLayer returns -1 if a layer name is not defined in the project.
		layerNormal = LayerMask.NameToLayer("3D Layer");
		layerSkill = LayerMask.NameToLayer("CharacterSkill");
        // Restores the auto-skill and double-speed toggles from saved preferences; any stored
        // value above 0 counts as on.
        if (PlayerPrefs.GetInt("Skill_Auto", 0) > 0)
            auto.isChecked = true;
        if (PlayerPrefs.GetInt("Double_Speed", 0) > 0)
            doubleSpeed.isChecked = true;

		// The stored string must parse as a bool, or bool.Parse throws. When true, the screen
		// never sleeps; otherwise the system setting applies.
		bool isSleep = bool.Parse(PlayerPrefs.GetString("ScreenDarken", bool.FalseString));
		Screen.sleepTimeout = isSleep ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
	}

    private IEnumerator BattlePvpProcessSuccess(string text)
    {
        // Keeps the parsed battle both in this instance, for RunAnimationBattle, and in the shared
        // ElhazData.
        vsProcess = ElhazData.battlePvpProcess = Function.JsonDeserialize<Packet.BattlePvpProcess>(text);
        yield break;
    }

    private IEnumerator BattlePvpProcessFailure(string text, Packet2.Result result)
    {
        // Turns both cameras off so the scene stops rendering behind the error. The message uses
        // this scene's popup, and the scene switches to "CiScene" after half a second.
        camera2d.enabled = false;
        camera3d.enabled = false;
        ClientManager.Instance.SystemErrorMessage(uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
        yield return new WaitForSeconds(0.5f);
        Application.LoadLevel("CiScene");
        yield break;
    }

	private void MapListUpdate(System.Object obj)
	{
		if(obj is List<Packet.MapData>)
		{
			StartCoroutine(MapAreaListUpdate(obj as List<Packet.MapData>));		
		}
	}

	private IEnumerator MapAreaListUpdate(List<Packet.MapData> list)
	{
		// Clears the table first so that areas gone from the new list do not linger.
		ElhazData.userInfo.mapAreaListTable.Clear();
		for(var i=0; i<list.Count; i++)
		{
			for(var j=0; j<list[i].parent_area_list.Count; j++)
			{
				var index = list[i].parent_area_list[j].map_area_index;
				// Each request is awaited before the next starts, so areas load one at a time in
				// list order. index is declared inside the loop, so each callback stores under its
				// own area index.
				yield return StartCoroutine(ClientManager.Instance.http.Request("/MapAreaList")
				                            .AddParam("map_area_index", System.Convert.ToString(index))
				                            .DoPostVoidFunction(new Module.Http.CallbackEvent(
				(string json) => { 
							Packet.MapAreaList data = new Packet.MapAreaList();
							data.data = Function.JsonDeserializeList<Packet.MapAreaData>(json);
							ElhazData.userInfo.mapAreaListTable.Add(index, data); 
							return;
						}))
				);
			}
		}
	}

	private IEnumerator ScenarioCheck()
	{
		// Two chained posts: the ScenarioCheck response text is not read, and its success handler
		// always goes on to request ScenarioProcess.
		yield return StartCoroutine(ClientManager.Instance.http.Request("/ScenarioCheck")
			.DoPost(new Module.Http.Success(ScenarioCheckSuccess)));
	}

	private IEnumerator ScenarioCheckSuccess(string text)
	{
		yield return StartCoroutine(ClientManager.Instance.http.Request("/ScenarioProcess")
			.DoPost(new Module.Http.Success(SuccessScenarioProcess)));
	}

	private IEnumerator SuccessScenarioProcess(string text)
	{
		Packet2.ScenarioResult scenario = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Packet2.ScenarioResult>(text);
		// Plays the returned scenario as an area-enter event and waits for it to finish.
		yield return StartCoroutine(scenarioManager.StartScenario(ScenarioEventConditionEnum.AREA_ENTER, scenario));
		yield break;
	}

	/// <summary>
	/// Fades over 10 equal steps of 0.1 alpha. For example, second = 1 at gameSpeed 2 waits 0.1 / 2
	/// = 0.05 s per step, so the fade takes 0.5 s in total.
	/// </summary>
	private void PanelFadeOut(GameObject obj, float second)
	{
		float waitSecond = second / 10;
		obj.GetComponent<UIPanel>().alpha = 1;
		StartCoroutine(PanelFadeOutProcess(obj, waitSecond, 10));
	}

	/// <summary>
	/// Each step starts the next as a nested coroutine, so ten levels are waiting by the end. The
	/// last step sets alpha to exactly 0 to remove any drift from repeated float subtraction.
	/// </summary>
	private IEnumerator PanelFadeOutProcess(GameObject obj, float waitSecond, int count)
	{
		if(count > 0)
		{
			obj.GetComponent<UIPanel>().alpha -= 0.1f;
			yield return new WaitForSeconds(waitSecond / ElhazData.gameSpeed);
			yield return StartCoroutine(PanelFadeOutProcess(obj, waitSecond, --count));
		}
		else
		{
			obj.GetComponent<UIPanel>().alpha = 0;
			yield break;
		}
	}

	private void PanelFadeIn(GameObject obj, float second)
	{
		float waitSecond = second / 10;
		obj.GetComponent<UIPanel>().alpha = 0;
		StartCoroutine(PanelFadeInProcess(obj, waitSecond, 10));
	}
	
	/// <summary>
	/// Mirrors PanelFadeOutProcess; the final step pins alpha to exactly 1.
	/// </summary>
	private IEnumerator PanelFadeInProcess(GameObject obj, float waitSecond, int count)
	{
		if(count > 0)
		{
			obj.GetComponent<UIPanel>().alpha += 0.1f;
			yield return new WaitForSeconds(waitSecond / ElhazData.gameSpeed);
			yield return StartCoroutine(PanelFadeInProcess(obj, waitSecond, --count));
		}
		else
		{
			obj.GetComponent<UIPanel>().alpha = 1;
			yield break;
		}
	}

	private IEnumerator AdventureCheckSuccess(string text)
	{
		// The TravelCheck payload is parsed but not read afterwards; its arrival only triggers the
		// steps below.
		var adventureCheck = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Packet2.TravelResult>(text);
		// Records each team1 card's level before the journey is processed. An existing entry for a
		// position is overwritten, so the table always holds the latest pre-journey level.
		foreach (var deck in ElhazData.userDataRenewal.team1)
		{
			var itemData = ElhazData.inventory.GetCardData(deck.user_item_index);
			if(characterBeforeLevel.ContainsKey(itemData.variableData.position) == true)
			{
				characterBeforeLevel[itemData.variableData.position] = itemData.variableData.level;
			}
			else
			{
				characterBeforeLevel.Add(itemData.variableData.position, itemData.variableData.level);
			}
		}

		// Failure and error reuse the TravelCheck handlers, so both stages recover in the same
		// way.
		yield return StartCoroutine(ClientManager.Instance.http.Request("/TravelProcess")
			.DoPost(new Module.Http.Success(AdventureProcessSuccess), new Module.Http.Failure(AdventureCheckFailure), new Module.Http.Error(AdventureCheckError)));
	}

    private IEnumerator AdventureProcessSuccess(string text)
    {
		// Stored globally before anything else so later event coroutines can read the journey
		// result.
		ElhazData.adventureProcess = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Packet2.TravelResult>(text);

		{
			for(var i=0; i<ElhazData.adventureProcess.character.Count; ++i)
			{
				// Pushes each returned character into the inventory first, so later inventory
				// reads see post-journey data.
				ElhazData.inventory.SetInventoryData(ElhazData.adventureProcess.character[i]);
			}
		}
		
		{
			for(var i=0; i<ElhazData.adventureProcess.character.Count; ++i)
			{
				// Force 1 is the player side, matching CreateCharacterGameObject, where force 1
				// selects the player's character place.
				var targetIndex = (int)EnumFunction.GetForcesPositionToTargetIndex(1, ElhazData.adventureProcess.character[i].position);
				if(characterDataSet.Contains(targetIndex))
				{
					// Only replaces user data on slots owned by the signed-in user, so a helper or
					// other user's entry at the same slot keeps its data.
					if((characterDataSet[targetIndex] as CharacterDataSet).data.user_data.user_index.Equals(ElhazData.userDataRenewal.data.user_index))
					{
						(characterDataSet[targetIndex] as CharacterDataSet).data.user_data = ElhazData.adventureProcess.character[i];
					}
				}

				var itemData = ElhazData.inventory.GetCardData(ElhazData.adventureProcess.character[i].user_item_index);
			}
		}
        // Re-enables input that AdventureStart disabled, then runs the coroutine for the returned
        // event and waits for it.
        EventReceive(true);
        yield return StartCoroutine(StartEvent((int)ElhazData.adventureProcess.event_index));
    }
	
	private IEnumerator AdventureCheckFailure(string text, Packet2.Result result)
	{
		// Undoes what AdventureStart set: re-enables the exit button and clears the started flag.
		exitBtn.collider.enabled = true;
		isAdventureStart = false;
		// Turns auto mode off and calls Auto so its effect follows the unchecked box; otherwise a
		// failed journey could keep auto-starting.
		if(auto.isChecked)
		{
			auto.isChecked = false;
			Auto();
		}
		ClientManager.Instance.SystemErrorMessage(uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
        // After showing the server's reason, fades back to the city over 0.8 seconds.
        FadeInOut.LoadLevel("CityScene", 0.8f, 0f, Color.black);
        yield break;
    }

    private IEnumerator AdventureCheckError(string error)
    {
        FadeInOut.LoadLevel("CityScene", 0.8f, 0f, Color.black);
        yield break;
    }

    private IEnumerator ButtonYesFuncGoShop()
    {
        // Input is disabled, the city scene is told to open the marketplace, and the city scene is
        // loaded.
        EventReceive(false);
        ElhazData.enterBuildingEnum = BuildingEnum.MARKETPLACE;
        FadeInOut.LoadLevel("CityScene", 0.8f, 0f, Color.black);
        yield break;
    }

    private IEnumerator RequestFailure(string text, Packet2.Result result)
    {
		ClientManager.Instance.SystemErrorMessage(uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
        // Unlike a journey failure, the scene stays open and input is restored, so the player can
        // retry.
        EventReceive(true);
        yield break;
    }

    private IEnumerator AdventureStart()
    {
        // Input is blocked and the exit button disabled while the request runs;
        // AdventureProcessSuccess or AdventureCheckFailure restores them. mapAreaData must be set
        // before this runs.
        EventReceive(false);
        isAdventureStart = true;
		exitBtn.collider.enabled = false;
		yield return StartCoroutine(ClientManager.Instance.http.Request("/TravelCheck")
            .AddParam("map_area_detail_index", System.Convert.ToString(mapAreaData.map_area_detail_index))
			.DoPost(new Module.Http.Success(AdventureCheckSuccess), new Module.Http.Failure(AdventureCheckFailure), new Module.Http.Error(AdventureCheckError)));
    }

	/// <summary>
	/// An index outside the listed TravelEventEnum values starts nothing, and the coroutine ends at
	/// once.
	/// </summary>
	private IEnumerator StartEvent(int eventIndex)
	{
        switch (eventIndex)
        {
		case (int)TravelEventEnum.MONSTER:
            yield return StartCoroutine(AdventureFindMonster());
            break;
		case (int)TravelEventEnum.GOLD:
            yield return StartCoroutine(AdventureFindGold());
            break;
		case (int)TravelEventEnum.TREASURE:
            yield return StartCoroutine(AdventureFindTreasure());
            break;
		case (int)TravelEventEnum.HOLYPLACE:
            yield return StartCoroutine(AdventureFindHolyplace());
            break;
		case (int)TravelEventEnum.DARKSTONE:
            yield return StartCoroutine(AdventureFindDarkstone());
            break;
		case (int)TravelEventEnum.BOSS:
            yield return StartCoroutine(AdventureFindBoss());
            break;
        }
	}

	private IEnumerator RunAnimationBattle()
	{
		// vsProcess must already be set by BattlePvpProcessSuccess. Each entry waits d.d
		// milliseconds scaled by game speed, for example d.d 500 at gameSpeed 2 waits 0.25 s. It
		// then starts the coroutine whose method name is the AnimationEnum value's description,
		// passing d.p.
		foreach(var d in vsProcess.timeline)
		{
            string temp = d.c ? "yield return " : string.Empty;
			ClientManager.Instance.Log(temp + Function.GetEnumDescription((AnimationEnum)d.a));
            Debug.Log(((AnimationEnum)d.a).ToString() + " / " + d.c + " / " + d.d + " / " + d.i);
			yield return new WaitForSeconds(d.d / 1000f / ElhazData.gameSpeed);
			// When d.c is true the timeline waits for that step to finish; otherwise the step runs
			// alongside the following entries.
			if(d.c)
			{
				yield return StartCoroutine(Function.GetEnumDescription((AnimationEnum)d.a), d.p);
			}
			else
			{
				StartCoroutine(Function.GetEnumDescription((AnimationEnum)d.a), d.p);
			}
		}
	}

    public GameObject GetTargetToCharacterObject(TargetEnum t) 
    {
        // Returns null when no object is stored for t, because the Hashtable indexer yields null
        // for a missing key.
        return characterObject[t] as GameObject;
    }

	/// <summary>
	/// Downloads the character package only the first time a model index is needed; later calls
	/// reuse the cached asset.
	/// </summary>
	private IEnumerator LoadModel(int modelIndex)
	{
		if(ElhazData.characterModel.model.ContainsKey(modelIndex) == false)
		{
			var name = "CharacterPackage_" + Cache.CharaterModel.GetData(modelIndex).name;
			yield return StartCoroutine(Download.Instance.LoadData(name));
			ElhazData.characterModel.model.Add(modelIndex, Download.Instance.GetData(name));
		}
	}

	/// <summary>
	/// Same caching as LoadModel, but for character effect packages.
	/// </summary>
	private IEnumerator LoadEffect(int effectIndex)
	{
		if(ElhazData.characterModel.effect.ContainsKey(effectIndex) == false)
		{
			var name = "CharacterMotion_" + Cache.CharacterEffect.GetData(effectIndex).name;
			yield return StartCoroutine(Download.Instance.LoadData(name));
			ElhazData.characterModel.effect.Add(effectIndex, Download.Instance.GetData(name));
		}
	}

    private GameObject CreateCharacterGameObject(int modelIndex, TargetEnum target, int forces)
    {
        GameObject transform = null;
        // Force 1 places the character under the player's place; any other value uses the
        // opponent's place.
        if(forces == 1)
        {
            transform = playerCharacterPlace;
        }
        else
        {
            transform = otherCharacterPlace;
        }

        return CreateCharacterGameObject(modelIndex, target, transform);
    }
    /// <summary>
    /// LoadModel must have completed for modelIndex, because the prefab is read from the cache
    /// without a check. hpGauge and shadow must also be loaded before this is called.
    /// </summary>
    private GameObject CreateCharacterGameObject(int modelIndex, TargetEnum target, GameObject parent)
    {
        // The root is named from the target's numeric value and carries an AudioSource, while the
        // model goes under it as "Character".
        GameObject gameObject = new GameObject();
        gameObject.name = "Character" +  Convert.ToInt32(target);
        gameObject.AddComponent(typeof(AudioSource));

        GameObject charater = GameObject.Instantiate(ElhazData.characterModel.model[modelIndex] as UnityEngine.Object) as GameObject;
        charater.name = "Character";

        Function.AttachChild(gameObject, charater);
        GameObject effect = GameObject.Instantiate(hpGauge) as GameObject;
        effect.name = "HpGauge";
        // The HP gauge hangs from the model's "TAG" child, so the model prefab must contain that
        // node.
        GameObject DUMMY_TAG = Function.FindChild(charater, "TAG");
        Function.AttachChild(DUMMY_TAG, effect);

        GameObject shadowInstance = GameObject.Instantiate(shadow) as GameObject;
        // The shadow's rotation is reset before it is attached under the model's "DUMMY_SHADOW"
        // node.
        shadowInstance.transform.localEulerAngles = Vector3.zero;
        shadowInstance.name = "Shadow";
        GameObject DUMMY_SHADOW = Function.FindChild(charater, "DUMMY_SHADOW");
        Function.AttachChild(DUMMY_SHADOW, shadowInstance);

        Function.AttachChild(parent, gameObject);
        // The world position is set after parenting, so the character lands at
        // GetTargetPosition(target) whatever the parent's transform is.
        gameObject.transform.position = GetTargetPosition(target); 
        return gameObject;
    }

    /// <summary>
    /// Renames clips so that the name at array position i is re-registered under the name of
    /// CharacterAnimEnum value i, and empty entries are skipped. For example, {"idle01", ""} moves
    /// clip idle01 to the name of CharacterAnimEnum value 0 and leaves slot 1 alone.
    /// </summary>
    private IEnumerator SetAnimation(string[] animation, GameObject characterObject)
    {
        Animation anim = characterObject.GetComponent<Animation>();

        for (int i = 0; i < animation.Length; i++)
        {
            var animName = animation[i];
            if (animName.Equals(string.Empty) == false)
            {
                AnimationClip animClip = anim.GetClip(animName);
                anim.AddClip(animClip, ((CharacterAnimEnum)i).ToString());
                anim.RemoveClip(animName);
            }
        }
        // Waits one frame after renaming, then cross-fades into the Wait clip, which must have
        // been supplied at its enum position.
        yield return null;
        anim.CrossFade(CharacterAnimEnum.Wait.ToString());
    }
}
