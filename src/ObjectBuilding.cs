/*
 * Drives one city building: it shows the model for the building's current level phase, picks an
 * idle or working animation, and keeps 2D UI widgets over the 3D building each frame. When goods
 * are ready to collect, or training has ended, it also raises a clickable action mark. Init stores
 * the building index and position from server data. SetBuildingState reads the building's level
 * from the city data and sets isInit, after which OnEnable reapplies the state. BuildingSupport
 * posts a support request and, on success, starts the stored SupportAdd coroutine with this
 * building's index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class ObjectBuilding : MonoBehaviour
{
    /// <summary>
    /// Coroutine callback that receives the building index; BuildingSupport stores it and
    /// SupportAddSuccess starts it once the server accepts the request.
    /// </summary>
    public delegate IEnumerator Func(int value);

    public GameObject operateIcon;

    public GameObject pointGauge;
    public GameObject pointGaugeCoordinate;
    public GameObject supportCount;
    public GameObject iconCoordinate;
    public GameObject effectDestruction;
    public GameObject currentBuildingObj;
    public GameObject effectBuildingEnlargement;

    /// <summary>
    /// Maps phase numbers 1 to 4 to the child objects found in Awake; SetBuildingState activates
    /// only the entry whose key equals the level's phase and deactivates the rest.
    /// </summary>
    private Hashtable buildingPhase = new Hashtable();
    private Object uiOperateIcon;
    private Func SupportAdd;
    
    /// <summary>
    /// Null when no action mark exists; OperateGoodsAllReceive disables this collider so the mark
    /// cannot be clicked again while goods are being received.
    /// </summary>
    public Collider actionMarkCollider { get { return (null != actionMark) ? actionMark.collider : null; } }
    /// <summary>
    /// Filled only while empty, so it keeps the clip names of the first phase object seen; the
    /// state checks use index 0 as the idle clip and index 1 as the working clip.
    /// </summary>
    public List<string> animationStr = new List<string>();

    private GameObject actionMarkMain;
    /// <summary>
    /// World position of the SphereCollider centre, captured when the action mark is created and
    /// projected onto the 2D UI every frame by RunActionMark.
    /// </summary>
    private Vector3 basePos = Vector3.zero;
    private GameObject actionMark;
    private GameObject effectSupport;

    [System.NonSerialized]
    public GameObject restorationEffect;
    /// <summary>
    /// Stays false until SetBuildingState runs, so OnEnable does not query city data for a building
    /// that has not been set up yet.
    /// </summary>
    private bool isInit = false;
    private int index = 0, position = 0;

    public int buildingIndex { get { return index; } }
    /// <summary>
    /// True only for a positive position from the server data; zero or a negative value counts as
    /// not placed.
    /// </summary>
    public bool isSetPosition { get { return 0 < position; } }

    public void Init(Packet2.BuildingData data)
    {
        index = data.building_index;
        position = data.position;
    }
    /// <summary>
    /// Removes the restoration and support effects whenever the building is disabled, so they do
    /// not stay behind in the scene.
    /// </summary>
    void OnDisable()
    {
        if (restorationEffect)
        {
            Destroy(restorationEffect);
            restorationEffect = null;
        }
        DestroySupportEffect();
    }

    void Awake()
    {
        // The phase children are looked up once, by the names BuildingPhase1 to BuildingPhase4,
        // and kept for SetBuildingState.
        buildingPhase.Add(1, Function.FindChild(gameObject, "BuildingPhase1"));
        buildingPhase.Add(2, Function.FindChild(gameObject, "BuildingPhase2"));
        buildingPhase.Add(3, Function.FindChild(gameObject, "BuildingPhase3"));
			buildingPhase.Add(4, Function.FindChild(gameObject, "BuildingPhase4"));
        // Loaded once here; each action mark is later instantiated from actionMarkMain.
        uiOperateIcon = Resources.Load("Prefab/UIOperateIcon");
        actionMarkMain = Resources.Load<GameObject>("Prefab/UI/BuildingActionMark");
    }

    void OnEnable()
    {
        if (isInit)
        {
            SetBuildingState();
        }
    }

    void Update()
    {
		// Only the campfire, cook fire and seed buildings keep a point gauge pinned to
		// pointGaugeCoordinate.
		if ((int)BuildingEnum.BuildingCampfire == buildingIndex || (int)BuildingEnum.BuildingCookFire == buildingIndex || (int)BuildingEnum.BuildingSeed == buildingIndex)
		{
			if (pointGauge != null)
			{
				Function.Link3DPointTo2DPoint(CityManager.Instance.uiCamera3d.camera, CityManager.Instance.uiCamera2d.camera, pointGaugeCoordinate.transform, pointGauge.transform);
			}
		}
        // The support counter follows the IconCoordinate child of the active phase, which
        // SetBuildingState assigns.
        if (supportCount != null && null != iconCoordinate)
        {
            Function.Link3DPointTo2DPoint(CityManager.Instance.uiCamera3d.camera, CityManager.Instance.uiCamera2d.camera, iconCoordinate.transform, supportCount.transform);
        }
        if (operateIcon != null)
        {
            Function.Link3DPointTo2DPoint(CityManager.Instance.uiCamera3d.camera, CityManager.Instance.uiCamera2d.camera, this.transform, operateIcon.transform);
        }

        RunActionMark();
    }
    void RunActionMark()
    {
        if (actionMark)
        {
            // Maps the 3D world point into viewport space, then into the 2D camera's world space.
            // A point at the centre of the 3D view, viewport (0.5, 0.5), lands at the centre of
            // the 2D camera; storing it as a Vector2 drops the depth.
            Vector2 pos = CityManager.Instance.uiCamera3d.camera.WorldToViewportPoint(basePos);

            Vector3 wPos = CityManager.Instance.uiCamera2d.camera.ViewportToWorldPoint(pos);

            actionMark.transform.position = wPos;
            wPos = actionMark.transform.localPosition;
            // The local z is always overwritten with a value derived from operateSupportPos; for
            // example, operateSupportPos 10 gives z = -14.
            actionMark.transform.localPosition = new Vector3(wPos.x, wPos.y, -(CityManager.Instance.operateSupportPos + 4));
        }
    }

    /// <summary>
    /// Opens the city's building menu for this building's index.
    /// </summary>
    void OnClick()
    {
        CityManager.Instance.BuildingMenu(buildingIndex);
    }

    /// <summary>
    /// Reached through the UIButtonMessage that OperateBuildingStateCheck attaches to the action
    /// mark; it then asks TimerController to receive all goods of this building type.
    /// </summary>
    void OperateGoodsAllReceive()
    {
        actionMarkCollider.enabled = false;
        StartCoroutine(TimerController.Instance.AllReceiveGoods((BuildingEnum)buildingIndex));
    }

    /// <summary>
    /// Looks up this building's level data and maps it to a phase. The per-type state checks run
    /// inside the loop because currentBuildingObj is reassigned on every pass and must point at the
    /// active phase while they run.
    /// </summary>
    public void SetBuildingState()
    {
        isInit = true;

        Packet2.BuildingData data = CityManager.Instance.cityData.GetBuildingData(buildingIndex);
        int phase = Cache.BuildingLevel.GetData(data.building_index, data.level).phase;

        foreach (int item in buildingPhase.Keys)
        {
            currentBuildingObj = (GameObject)buildingPhase[item];
            if (phase == item)
            {
                currentBuildingObj.SetActive(true);
                iconCoordinate = Function.FindChild(currentBuildingObj, "IconCoordinate");

                if (animationStr.Count <= 0)
                {
                    foreach (AnimationState anim in currentBuildingObj.animation)
                    {
                        animationStr.Add(anim.name);
                    }
                }

                // The church, marketplace and pub use timed operations, and the training post uses
                // training flags. Any other type except Tutorial just loops the idle clip.
                if ((int)BuildingEnum.CHURCH == buildingIndex || (int)BuildingEnum.MARKETPLACE == buildingIndex || (int)BuildingEnum.PUB == buildingIndex)
                {
                    OperateBuildingStateCheck();
                }
                else if ((int)BuildingEnum.TRAINING_POST == buildingIndex)
                {
                    TrainingBuildingStateCheck();
                }
                else if((int)BuildingEnum.Tutorial != buildingIndex)
                {
                    NormalBuildingStateCheck();
                }
            }
            else
            {
                currentBuildingObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// CrossFade is called only when the idle clip is not already playing, so repeated state
    /// refreshes do not restart the animation.
    /// </summary>
    void NormalBuildingStateCheck()
    {
        if ((int)BuildingEnum.Tutorial != buildingIndex)
        {
            if (!currentBuildingObj.animation.IsPlaying(animationStr[0]))
            {
                currentBuildingObj.animation.CrossFade(animationStr[0]);
            }
        }
    }
    void OperateBuildingStateCheck()
    {
        if ((int)BuildingEnum.CHURCH == buildingIndex
            || (int)BuildingEnum.MARKETPLACE == buildingIndex
            || (int)BuildingEnum.PUB == buildingIndex)
        {
            OperateBuildingInfo data = TimerController.Instance.GetOperateData((BuildingEnum)buildingIndex);
            // The action mark is managed only when the shown city belongs to the logged-in user; a
            // visitor's view gets the animation switch below but no mark.
            if (CityManager.Instance.cityData.userIndex.Equals(ElhazData.userDataRenewal.data.user_index))
            {
                // The mark appears once operation data exists and its countdown has reached zero
                // or below; otherwise any existing mark is destroyed.
                if (null != data && 0 >= data.remainingTime)
                {
                    if (!actionMark)
                    {
                        SphereCollider coll = GetComponent<SphereCollider>();
                        // Requires a SphereCollider on this object; its centre in world space
                        // becomes the anchor the mark follows.
                        basePos = this.transform.TransformPoint(coll.center);
                        actionMark = Instantiate(actionMarkMain) as GameObject;
                        actionMark.name = "actionMark_" + (BuildingEnum)buildingIndex;
                        Function.AttachChild(CityManager.Instance.uiSubObj, actionMark, false);

                        // Adding a collider and a UIButtonMessage makes a click on the mark call
                        // OperateGoodsAllReceive on this building.
                        actionMark.AddComponent<BoxCollider>();
                        UIButtonMessage uiBtn = actionMark.AddComponent<UIButtonMessage>();
                        uiBtn.target = this.gameObject;
                        uiBtn.functionName = "OperateGoodsAllReceive";
                    }
                }
                else
                {
                    if (actionMark)
                    {
                        Destroy(actionMark);
                    }
                }
            }

            // The working clip plays while time remains. With no data, or once the countdown ends,
            // the idle clip plays and the business effect child is hidden.
            if (null != data && 0 < data.remainingTime)
            {
                if (!currentBuildingObj.animation.IsPlaying(animationStr[1]))
                {
                    currentBuildingObj.animation.CrossFade(animationStr[1]);
                }
            }
            else
            {
                if (!currentBuildingObj.animation.IsPlaying(animationStr[0]))
                {
                    currentBuildingObj.animation.CrossFade(animationStr[0]);
                }
                GameObject goEffect = Function.FindChild(currentBuildingObj, "EffectBuildingBusiness");
                if (goEffect)
                {
                    goEffect.SetActive(false);
                }
            }
        }
    }

	/// <summary>
	/// Works like the operate check but reads TimerController's training flags; no collider or
	/// button is added to this mark here.
	/// </summary>
	void TrainingBuildingStateCheck()
	{
		if ((int)BuildingEnum.TRAINING_POST == buildingIndex)
		{
			if (CityManager.Instance.cityData.userIndex.Equals(ElhazData.userDataRenewal.data.user_index))
			{
				if (TimerController.Instance.isOneMoreEndTraining)
				{
					if (!actionMark)
					{
						SphereCollider coll = GetComponent<SphereCollider>();
						basePos = this.transform.TransformPoint(coll.center);

						actionMark = Instantiate(actionMarkMain) as GameObject;
						actionMark.name = "actionMark_" + (BuildingEnum)buildingIndex;

						Function.AttachChild(CityManager.Instance.uiSubObj, actionMark, false);
					}
				}
				else
				{
					if (actionMark)
					{
						Destroy(actionMark);
					}
				}
			}

			if (TimerController.Instance.isTraining)
			{
				if (!currentBuildingObj.animation.IsPlaying(animationStr[1]))
				{
					currentBuildingObj.animation.CrossFade(animationStr[1]);
				}
			}
			else
			{
				if (!currentBuildingObj.animation.IsPlaying(animationStr[0]))
				{
					currentBuildingObj.animation.CrossFade(animationStr[0]);
				}
			}
		}
	}

    /// <summary>
    /// A null callback ends the coroutine at once and sends no request. The callback is kept in a
    /// field because the success handler runs later and needs it.
    /// </summary>
    public IEnumerator BuildingSupport(Func SupportAdd)
    {
        if (null == SupportAdd)
            yield break;
        this.SupportAdd = SupportAdd;

        yield return StartCoroutine(ClientManager.Instance.http.Request("/BuildingSupport")
		                            .AddParam("user_index", CityManager.Instance.cityData.userIndex.ToString())
                                    .AddParam("building_index", buildingIndex.ToString())
                                    .DoPost(SupportAddSuccess, RequestFailure));
    }

    /// <summary>
    /// Resets the shared result, shows the server's localized reason and turns city event reception
    /// back on.
    /// </summary>
    IEnumerator RequestFailure(string text, Packet2.Result result)
    {
        ElhazData.result = new Packet2.Result();
        ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
        CityManager.Instance.EventReceive(true);
        yield break;
    }
    /// <summary>
    /// Refreshes the trace list and effect checks, then starts the callback saved by
    /// BuildingSupport with this building's index.
    /// </summary>
    IEnumerator SupportAddSuccess(string text)
    {
        Packet2.Result result = Function.JsonDeserialize<Packet2.Result>(text);

        CityManager.Instance.CallTraceList(null);
        StartCoroutine(CityManager.Instance.EffectSetListCheckProcess());
        StartCoroutine(SupportAdd(buildingIndex));

        yield break;
    }

    /// <summary>
    /// The building takes over the passed effect; any earlier effect is destroyed first, so at most
    /// one support effect is held.
    /// </summary>
    public void SetSupportEffect(GameObject effectSupport)
    {
        if (this.effectSupport)
        {
            Destroy(this.effectSupport);
        }
        this.effectSupport = effectSupport;
    }
    /// <summary>
    /// Also called from OnDisable, so a support effect never outlives the enabled building.
    /// </summary>
    public void DestroySupportEffect()
    {
        if (effectSupport)
        {
            Destroy(effectSupport);
        }
    }
}
