/*
 * Tracks timed building operations and trainings for the city scene. CallContinueList fetches the
 * server's continue list and broadcasts it; ContinueDataUpdate receives it and rebuilds
 * operateBuilding and trainingList. Update then polls each operate building every frame to spawn
 * reward objects once they are complete, and counts down to the nearest training end. The reward
 * and scrap coroutines play slot effects, remove a building's entry once all its goods are
 * received, and refresh the building. Init must run first: it registers the building objects and
 * reward slots that the update and reward code index into.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Packet;
using Packet2;
using Result = Packet2.Result;

public class TimerController : MonoBehaviour {

	/// <summary>
	/// Built in Awake and registered or removed in OnEnable and OnDisable; it names the message
	/// sent by CallContinueList and the handler ContinueDataUpdate.
	/// </summary>
	private ObserverListener obListener = null;
	private Dictionary<BuildingEnum, ObjectBuilding> objBuildingList = new Dictionary<BuildingEnum, ObjectBuilding>();
	/// <summary>
	/// One entry per building with an operation in progress, created or refreshed from the continue
	/// list and removed on cancel or once every good has been received.
	/// </summary>
	private Dictionary<BuildingEnum, OperateBuildingInfo> operateBuilding = new Dictionary<BuildingEnum, OperateBuildingInfo>();
	/// <summary>
	/// Three click messagers per church, marketplace or pub, held in slot order 0, 1, 2. These
	/// positions match goods[0..2] in OperateBuildingInfo.
	/// </summary>
	private Dictionary<BuildingEnum, List<OperateGoodsClickMessager>> buildingGoodsList = new Dictionary<BuildingEnum, List<OperateGoodsClickMessager>>();

	/// <summary>
	/// Keyed by training_index from the training cache. SetRemainingTime refills it.
	/// </summary>
	private Dictionary<int, TrainingInfo> trainingList = new Dictionary<int, TrainingInfo>();

	/// <summary>
	/// Wall-clock moment when the nearest running training ends. Update subtracts the current time
	/// from it each frame.
	/// </summary>
	private DateTime trainingTickTime = new DateTime();

	/// <summary>
	/// Remembers which building a pending cancel request targets, because the success callback
	/// receives only the response text.
	/// </summary>
	private BuildingEnum tempBuildingEnum = BuildingEnum.NONE;
	
	/// <summary>
	/// Stays false through the first frame that has operate data, so goods that already exist when
	/// the scene loads appear without the birth effect or sound.
	/// </summary>
	private bool isInitCreateCheck = false;
	private bool isInitOperateUpdateCheck = false;

	#region singlton object
	private static TimerController instance = null;
	private static readonly object lockObject = new object();
	/// <summary>
	/// Lazily finds the scene's component under a lock and caches it. It returns null while no
	/// TimerController exists in the scene.
	/// </summary>
	public static TimerController Instance {
		get {
			lock (lockObject) {
				if (null == instance) {
					instance = FindObjectOfType(typeof(TimerController)) as TimerController;
				}
				return instance;
			}
		}
	}
	#endregion

	#region MonoBehaviour
	void Awake () {
		obListener = new ObserverListener(this.gameObject, "ContinueList", "ContinueDataUpdate");
	}
	#endregion
	
	#region call & callback function
	/// <summary>
	/// Posts the viewed city's user index. The reply is stored as the player's own continue list
	/// only when the city shown is the player's, and it is broadcast either way.
	/// </summary>
	public void CallContinueList () {
		StartCoroutine(ClientManager.Instance.http.Request("/ContinueList")
		               .AddParam("user_index", CityManager.Instance.cityData.userIndex.ToString()).DoPostVoidFunction(
			(string json) => {
				List<ContinueData> continues = Function.JsonDeserializeList<ContinueData>(json);
				if (CityManager.Instance.cityData.userIndex.Equals(ElhazData.userDataRenewal.data.user_index)) {
					ElhazData.userDataRenewal.continues = continues;
				}
				ObserverManager.Instance.ExecuteListner(
					new ObserverMessage(null, "ContinueList", continues));
			}
		));
	}
	
	/// <summary>
	/// Ignores any payload that is not a continue list. Operate sections update building slots,
	/// training sections are handled by SetRemainingTime, and then every registered building
	/// refreshes its state.
	/// </summary>
	private void ContinueDataUpdate(object obj) {
		if (obj is List<ContinueData>) {
			List<ContinueData> continues = obj as List<ContinueData>;

			// Resets the training reference time, so end_time_second values from this list are
			// measured in seconds from now.
			trainingTick = DateTime.Now.Ticks;

			Debug.Log("Operate Update!!");
			for (int i = 0; continues.Count > i; i++) {
				ContinueData data = continues[i];

				if (!data.section.Equals("TRAINING")) {

					// Enum.Parse throws if a non-training section is not an OperateEnum name.
					OperateEnum operateEnum = (OperateEnum)Enum.Parse(typeof(OperateEnum), data.section);
					BuildingEnum buildingEnum = EnumConvert.ToBuildingEnum(operateEnum);

					if (!this.operateBuilding.ContainsKey(buildingEnum)) {
						this.operateBuilding.Add(buildingEnum, new OperateBuildingInfo());
					}
					this.operateBuilding[buildingEnum].SetData(data);

					// data.index is a 1-based goods slot, and 0 means the entry has no slot. For
					// example, index 2 writes goods[1].
					if (0 < data.index) {
						// Looks for the support action tied to this entry in the friend's actions
						// or the player's own, depending on which city is shown. When none is
						// found, the friend index and thumbnail default to 0.
						List<ActionData> actions = (CityManager.Instance.isFriendCity) ?
							ElhazData.otherUserData.action : ElhazData.userDataRenewal.action;
						ActionData actionData = actions.Find((ActionData d) => {
							return (d.section.Equals(OperateEnum.OPERATE_SUPPORT.ToString()) && data.user_continue_index.Equals(d.index));
						});

						ActionArgsData actionArgs = (null != actionData)
							? Function.JsonDeserialize<ActionArgsData>(actionData.arguments) : null;

						long friendUserIndex = (null != actionData) ? actionData.other_user_index : 0;
						int friendThumbnailIndex = (null != actionArgs) ? actionArgs.thumbnail : 0;

						ContinueArgsData continueArgs = Function.JsonDeserialize<ContinueArgsData>(data.arguments);
						if (null != continueArgs) {
							this.operateBuilding[buildingEnum].goods[data.index - 1].SetData(
								friendUserIndex, data.user_continue_index, friendThumbnailIndex, continueArgs.level);
						}
					}
				}
			}

			Debug.Log("Training Update!!");
			SetRemainingTime(continues);

			foreach (BuildingEnum key in objBuildingList.Keys) {
				if (objBuildingList.ContainsKey(key)) {
					objBuildingList[key].SetBuildingState();
				}
			}

			CityManager.Instance.SetCityDataBuildingList(CityManager.Instance.cityData.buildingList);

			// When an unavailable training bought with a shop item exists, its shop item becomes
			// the current shop item data.
			if (null != this.cashTrainingData) {
				ElhazData.shopItemData = ElhazData.totalShopItemList.Find((Packet2.ShopItemData d) => {
					return d.shop_item_index.Equals(this.cashTrainingData.shopItemIndex);
				});
			}
			ObserverManager.Instance.ExecuteListner(new ObserverMessage(
				null, "TrainingUpdate", ElhazData.userDataRenewal.continues));
		}
	}

	private long trainingTick = 0;
	private int trainingRemaining = 0;
	/// <summary>
	/// Every cached training gets a TrainingInfo, linked to its running continue entry or to null.
	/// The nearest end still ahead sets the countdown. Example: with end times 60 and 120 and a
	/// passedTime of 0, the countdown is 60. When it is rerun at passedTime 60, the 60 entry no
	/// longer counts, so 120 - 60 = 60 is left.
	/// </summary>
	private void SetRemainingTime (List<ContinueData> list) {
		int trainingEndTime = 0;
		// Whole seconds since the last continue list arrived, truncated by integer division.
		int passedTime = (int)((DateTime.Now.Ticks - trainingTick) / TimeSpan.TicksPerSecond);

		for (int i = 0; Cache.Training.data.Count > i; i++) {
			Model.TrainingData trainingData = Cache.Training.data[i];
			ContinueData currentData = list.Find((ContinueData d) => {
				return (d.section.Equals("TRAINING") && d.index.Equals(trainingData.training_index));
			});
			if (!this.trainingList.ContainsKey(trainingData.training_index)) {
				this.trainingList.Add(trainingData.training_index, new TrainingInfo());
			}
			this.trainingList[trainingData.training_index].SetData(trainingData, currentData, trainingTick);

			if (null != currentData && passedTime < currentData.end_time_second) {
				if (trainingEndTime.Equals(0) || trainingEndTime > currentData.end_time_second) {
					trainingEndTime = currentData.end_time_second;
				}
			}
		}

		// With no running training, trainingEndTime stays 0, so the remainder is zero or negative
		// and the Update countdown stays idle.
		this.trainingRemaining = trainingEndTime - passedTime;
		this.trainingTickTime = System.DateTime.Now.AddSeconds(this.trainingRemaining);
	}
	#endregion

	#region call function
	public OperateBuildingInfo GetOperateData (BuildingEnum buildingEnum) {
		return (this.operateBuilding.ContainsKey(buildingEnum)) ? this.operateBuilding[buildingEnum] : null;
	}
	
	public void StartOperate (BuildingEnum buildingEnum) {
		// The building's enum value is sent as its integer index. On success the continue list is
		// fetched again.
		StartCoroutine(ClientManager.Instance.http.Request("/BuildingOperateAdd")
		               .AddParam("building_index", ((int)buildingEnum).ToString()).DoPost(
			new Module.Http.Success(OperateAddSuccess), new Module.Http.Failure(Failure)));
	}
	
	public void CancelOperate (BuildingEnum buildingEnum) {
		// Only one cancel is tracked at a time; a second call before the reply replaces the stored
		// building.
		this.tempBuildingEnum = buildingEnum;
		StartCoroutine(ClientManager.Instance.http.Request("/BuildingOperateCancel")
		               .AddParam("building_index", ((int)buildingEnum).ToString()).DoPost(
			new Module.Http.Success(OperateCancelSuccess), new Module.Http.Failure(Failure)));
	}

	public void ImmediatelyCompleteOperate (BuildingEnum buildingEnum) {
		// On success both the user data and the continue list are requested again.
		StartCoroutine(ClientManager.Instance.http.Request("/BuildingOperateComplete")
		               .AddParam("building_index", ((int)buildingEnum).ToString()).DoPost(
			new Module.Http.Success(CompletedImmediatelySuccess), new Module.Http.Failure(Failure)));
	}
	#endregion
	
	#region callback function
	private IEnumerator OperateAddSuccess (string text) {
		CallContinueList();
		yield break;
	}

	private IEnumerator OperateCancelSuccess (string text) {
		// Drops the cancelled building's local data before the refreshed list arrives, so Update
		// stops polling it at once.
		if (this.operateBuilding.ContainsKey(this.tempBuildingEnum)) {
			this.operateBuilding.Remove(this.tempBuildingEnum);
		}
		this.tempBuildingEnum = BuildingEnum.NONE;

		CallContinueList();
		yield break;
	}
	
	private IEnumerator CompletedImmediatelySuccess (string text) {
		StartCoroutine(DataRequest.Instance.RequestUserData());
		CallContinueList();
		yield break;
	}
	
	private IEnumerator Failure (string text, Result result) {
		// Clears any pending cancel target so a later success cannot remove the wrong building.
		this.tempBuildingEnum = BuildingEnum.NONE;
		ClientManager.Instance.SystemErrorMessage(
			CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
		yield break;
	}
	#endregion
	
	#region popup
	/// <summary>
	/// Instantiates the reward popup, hands it the button callbacks and parents it under the city's
	/// popup root. The object is returned so the caller can track or close it.
	/// </summary>
	public GameObject ExpirePopup (
		BuildingEnum buildingEnum, PopupRewardObject.ButtonEvent RecoveryFunc, PopupRewardObject.ButtonEvent DestructionFunc,
		PopupRewardObject.ButtonEvent CloseFunc, int seed) {
		GameObject popupObj = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupRewardObject")) as GameObject;
		popupObj.GetComponent<PopupRewardObject>().Init(buildingEnum, RecoveryFunc, DestructionFunc, CloseFunc, seed);
		Function.AttachChild(CityManager.Instance.uiPopup, popupObj);
		return popupObj;
	}
	
	public void FriendSupportPopup (PopupRewardSupport.ButtonEvent RewardSupportFunc, PopupRewardSupport.ButtonEvent CloseFunc, BuildingEnum buildingEnum) {
		GameObject supportPopup = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupRewardSupport")) as GameObject;
		supportPopup.GetComponent<PopupRewardSupport>().Init(RewardSupportFunc, CloseFunc, buildingEnum);
		Function.AttachChild(CityManager.Instance.uiPopup, supportPopup);
	}
	#endregion
	
	#region reward process
	/// <summary>
	/// Shows the recovery effect on a 0-based goods slot, applies the support and destroys the
	/// effect after two seconds.
	/// </summary>
	public IEnumerator SetSupport (int userIndex, int thumbnailIndex, int goodsIndex, BuildingEnum buildingEnum) {
		GameObject effect = Instantiate(Resources.Load<GameObject>("Prefab/Effect/Building/EffectRewardRecovery")) as GameObject;
		StartCoroutine(this.operateBuilding[buildingEnum].goods[goodsIndex].SetAttachEffect(effect));
		this.operateBuilding[buildingEnum].goods[goodsIndex].SetSupport(userIndex, thumbnailIndex);
		yield return new WaitForSeconds(2.0f);
		Destroy(effect);
		yield break;
	}
	
	public void SetGoodsReward (OperateReward operateReward, int goodsIndex, BuildingEnum buildingEnum) {
		StartCoroutine(this.SetGoodsRewardProcess(operateReward, goodsIndex, buildingEnum));
	}
	
	public void SetScrapGoods (int goodsIndex, BuildingEnum buildingEnum) {
		StartCoroutine(this.SetScrapGoodsProcess(goodsIndex, buildingEnum));
	}
	
	/// <summary>
	/// Runs only when the reward is non-null. The vanish effect plays on the slot; at one second
	/// the good hides and the building refreshes, and at three seconds the player UI effect plays.
	/// If the main UI is turned off during either wait, the cleanup runs at once and the coroutine
	/// ends.
	/// </summary>
	private IEnumerator SetGoodsRewardProcess (OperateReward operateReward, int goodsIndex, BuildingEnum buildingEnum) {
		if (null != operateReward.reward) {
			GoodsInfo info = this.operateBuilding[buildingEnum].goods[goodsIndex];
			info.Harvest();
			
			GameObject effectVanish = Instantiate(Resources.Load("Prefab/Effect/Building/EffectRewardVanish")) as GameObject;
			OperateGoodsClickMessager messager = this.buildingGoodsList[buildingEnum][goodsIndex];
			Function.AttachChild(messager.gameObject, effectVanish, false);
			
			float rateTime = 0.0f;
			// rateTime keeps accumulating across both loops, so the second loop covers roughly
			// seconds one to three rather than a fresh three seconds.
			while (1.0f > (rateTime += Time.deltaTime)) {
				if (!CityManager.Instance.uiMain.activeSelf) {
					info.HideObj();
					Destroy(effectVanish);
					// The building's entry is removed only once every good has been received,
					// which lets Update stop polling it.
					if (this.operateBuilding.ContainsKey(buildingEnum) && this.operateBuilding[buildingEnum].isReceiveAll) {
						this.operateBuilding.Remove(buildingEnum);
					}
					CityManager.Instance.SetCityDataBuildingList(CityManager.Instance.cityData.buildingList);
					this.objBuildingList[buildingEnum].SetBuildingState();
					yield break;
				}
				yield return null;
			}
			info.HideObj();
			if (this.operateBuilding.ContainsKey(buildingEnum) && this.operateBuilding[buildingEnum].isReceiveAll) {
				this.operateBuilding.Remove(buildingEnum);
			}
			CityManager.Instance.SetCityDataBuildingList(CityManager.Instance.cityData.buildingList);
			this.objBuildingList[buildingEnum].SetBuildingState();
			while (3.0f > (rateTime += Time.deltaTime)) {
				if (!CityManager.Instance.uiMain.activeSelf) {
					info.HideObj();
					Destroy(effectVanish);
					if (this.operateBuilding.ContainsKey(buildingEnum) && this.operateBuilding[buildingEnum].isReceiveAll) {
						this.operateBuilding.Remove(buildingEnum);
					}
					CityManager.Instance.SetCityDataBuildingList(CityManager.Instance.cityData.buildingList);
					this.objBuildingList[buildingEnum].SetBuildingState();
					yield break;
				}
				yield return null;
			}
			
			if (CityManager.Instance.uiMain.activeSelf && null != CityManager.Instance.playerUI) {
				StartCoroutine(CityManager.Instance.playerUI.PostGetEffect());			
			}
			Destroy(effectVanish);
		}
	}

	/// <summary>
	/// Marks the good scrapped and plays the discard effect. At 0.3 seconds it hides the good and
	/// refreshes the building, and it ends at two seconds total. If the slot's messager is disabled
	/// during the wait, the coroutine ends early. Every exit path fetches the continue list again.
	/// </summary>
	private IEnumerator SetScrapGoodsProcess (int goodsIndex, BuildingEnum buildingEnum) {
		GoodsInfo info = this.operateBuilding[buildingEnum].goods[goodsIndex];
		info.Scrap();
		
		GameObject effectDiscard = Instantiate(Resources.Load("Prefab/Effect/Building/EffectRewardDiscard")) as GameObject;
		OperateGoodsClickMessager messager = this.buildingGoodsList[buildingEnum][goodsIndex];
		Function.AttachChild(messager.gameObject, effectDiscard, false);

		float rateTime = 0.0f;
		while (0.3f > (rateTime += Time.deltaTime)) {
			if (!messager.enabled) {
				CallContinueList();
				Destroy(effectDiscard);
				yield break;
			}
			yield return null;
		}	
		info.HideObj();
		if (this.operateBuilding.ContainsKey(buildingEnum) && this.operateBuilding[buildingEnum].isReceiveAll) {
			this.operateBuilding.Remove(buildingEnum);
		}
		CityManager.Instance.SetCityDataBuildingList(CityManager.Instance.cityData.buildingList);
		this.objBuildingList[buildingEnum].SetBuildingState();
		while (2.0f > (rateTime += Time.deltaTime)) {
			if (!messager.enabled) {
				CallContinueList();
				Destroy(effectDiscard);
				yield break;
			}
			yield return null;
		}	
		
		CallContinueList();
		Destroy(effectDiscard);
	}
	#endregion
	
	#region cheat & debug function
	/// <summary>
	/// Needs operate data, slots and a building object for the target, and assumes exactly three
	/// slots. Unreceived slots are locked first so taps cannot interfere. Expired goods are
	/// processed one at a time, each waiting until its expire popup closes; the rest are then
	/// triggered together.
	/// </summary>
	public IEnumerator AllReceiveGoods (BuildingEnum buildingEnum) {
		if (this.operateBuilding.ContainsKey(buildingEnum) && this.buildingGoodsList.ContainsKey(buildingEnum) && this.objBuildingList.ContainsKey(buildingEnum)) {
			OperateBuildingInfo info = this.operateBuilding[buildingEnum];
			List<OperateGoodsClickMessager> clickMessagerList = this.buildingGoodsList[buildingEnum];

			for (int i = 0; 3 > i; i++) {
				if (!info.goods[i].isReceived)
					clickMessagerList[i].GetComponent<Collider>().enabled = false;
			}
			
			// Expire process
			for (int i = 0; 3 > i; i++) {
				if (!info.goods[i].isReceived && info.goods[i].isExpired) {
					clickMessagerList[i].GoodsSelectEvent();
					// Waits one frame before polling the popup flag, so the select event has a
					// frame to open the popup.
					yield return null;
					while (clickMessagerList[i].isOnExpirePopup) {
						yield return null;
					}
				}
			}
			
			// Non-expire process
			for (int i = 0; 3 > i; i++) {
				if (!info.goods[i].isReceived && !info.goods[i].isExpired) {
					clickMessagerList[i].GoodsSelectEvent();
				}
			}
			
			// Slot colliders are turned back on only when the building has an action-mark
			// collider.
			if (null != this.objBuildingList[buildingEnum].actionMarkCollider) {
				this.objBuildingList[buildingEnum].actionMarkCollider.enabled = true;
				for (int i = 0; 3 > i; i++) {
					if (!info.goods[i].isReceived)
						clickMessagerList[i].GetComponent<Collider>().enabled = true;
				}
			}
		}
	}
	#endregion
	
	#region properties
	/// <summary>
	/// True when any training holding a user item index above 0 has no time left.
	/// </summary>
	public bool isOneMoreEndTraining {
		get {
			bool isTrainingEnd = false; 
			if (0 < trainingList.Count) {
				foreach (var item in this.trainingList.Values) {
					if (0 < item.userItemIndex && 0 >= item.remainingTime) {
						isTrainingEnd = true;
						break;
					}
				}
			}

			return isTrainingEnd;
		}
	}

	public bool isTraining {
		get {
			return 0 < this.trainingList.Values.ToList().FindAll((TrainingInfo d) => { return 0 < d.remainingTime; }).Count;
		}
	}

	/// <summary>
	/// Among unavailable trainings with a shop item index above 0, returns the one with the lowest
	/// index, or null when none match.
	/// </summary>
	public TrainingInfo cashTrainingData {
		get {
			List<TrainingInfo> cashTrainingList = (this.trainingList.Values.ToList().Where((TrainingInfo d) => {
				return (!d.isAvailable && 0 < d.shopItemIndex);
			})).ToList<TrainingInfo>();
			
			return (null != cashTrainingList && 0 < cashTrainingList.Count) ?
				cashTrainingList.OrderBy((TrainingInfo d) => { return d.shopItemIndex; }).First() : null;
		}
	}
	
	/// <summary>
	/// Sorts a copy, leaving the dictionary untouched. Unavailable entries go last, ordered by shop
	/// item index. Among available ones, entries within the building level come before those above
	/// it, then shorter training time and then lower EXP go first. Example: at level 3, A (60s,
	/// limit 5) sorts after B (120s, limit 1). Entries with equal time and EXP compare as equal
	/// whatever their level.
	/// </summary>
	public List<TrainingInfo> GetSortTrainingList (int buildingLevel) {
		List<TrainingInfo> trainingList = this.trainingList.Values.ToList();
		trainingList.Sort((TrainingInfo x, TrainingInfo y) => {
			if (!x.isAvailable) {
				if (!y.isAvailable) {
					return x.shopItemIndex.CompareTo(y.shopItemIndex);
				} else {
					return 1;
				}
			} else if (!y.isAvailable) {
				return -1;
			}
			
			if (x.trainingSecond < y.trainingSecond) {
				if (x.limitLevel > buildingLevel) {
					if (y.limitLevel > buildingLevel) {
						return -1;
					} else {
						return 1;
					}
				}
				return -1;
			} else if (x.trainingSecond > y.trainingSecond) {
				if (y.limitLevel > buildingLevel) {
					if (x.limitLevel > buildingLevel) {
						return 1;
					} else {
						return -1;
					}
				}
				return 1;
			} else {
				if (x.rewardEXP > y.rewardEXP) {
					if (y.limitLevel > buildingLevel) {
						if (x.limitLevel > buildingLevel) {
							return 1;
						} else {
							return -1;
						}
					}
					return 1;
				} else if (x.rewardEXP < y.rewardEXP) {
					if (x.limitLevel > buildingLevel) {
						if (y.limitLevel > buildingLevel) {
							return -1;
						} else {
							return 1;
						}
					}
					return -1;
				} else {
					return 0;
				}
			}
		});
		return trainingList;
	}
	
	public TrainingInfo GetTrainingData (int trainingIndex) {
		return (this.trainingList.ContainsKey(trainingIndex)) ? this.trainingList[trainingIndex] : null;
	}

	/// <summary>
	/// Removes and returns the entry, or null if absent. The next SetRemainingTime recreates it
	/// from the training cache.
	/// </summary>
	public TrainingInfo PopTrainingData (int trainingIndex) {
		TrainingInfo info = null;
		if (this.trainingList.ContainsKey(trainingIndex)) {
			info = this.trainingList[trainingIndex];
			this.trainingList.Remove(trainingIndex);
		}
		return info;
	}
	#endregion

	#region observer
	/// <summary>
	/// Awake runs before OnEnable, so the listener already exists here. The null check covers a
	/// missing observer manager.
	/// </summary>
	void OnEnable () {
		if (null != this.obListener && null != ObserverManager.Instance) {
			ObserverManager.Instance.AddListner(this.obListener);
		}
	}

	void OnDisable () {
		if (null != this.obListener && null != ObserverManager.Instance) {
			ObserverManager.Instance.RemoveListner(this.obListener);
		}
	}
	#endregion

	/// <summary>
	/// The buildings are registered before the fetch, so the reply's state refresh reaches them.
	/// </summary>
	public void Init (Dictionary<int, GameObject> buildingObjList) {
		SetBuildingList(buildingObjList);
		CallContinueList();
	}

	/// <summary>
	/// Only placed buildings are registered. Church, marketplace and pub each get three click
	/// messagers on the RewardFirst, RewardSecond and RewardThird children under the sibling
	/// OperateRewards, indexed 0 to 2. A building already present is skipped, so repeated calls add
	/// no duplicate components.
	/// </summary>
	public void SetBuildingList (Dictionary<int, GameObject> list) {
		foreach (int buldingIndex in list.Keys) {
			BuildingEnum buildingEnum = (BuildingEnum)buldingIndex;
			if (list.ContainsKey(buldingIndex)) {
				ObjectBuilding obj = list[buldingIndex].GetComponent<ObjectBuilding>();
				if (obj.isSetPosition) {
					switch (buildingEnum) {
					case BuildingEnum.CHURCH:
					case BuildingEnum.MARKETPLACE:
					case BuildingEnum.PUB:
						if (!this.objBuildingList.ContainsKey(buildingEnum)) {
							this.objBuildingList.Add(buildingEnum, obj);
							
							Transform goodsSlot = obj.transform.parent;
							goodsSlot = goodsSlot.FindChild("OperateRewards");
							
							List<OperateGoodsClickMessager> goodsList = new List<OperateGoodsClickMessager>();
							goodsList.Add(goodsSlot.FindChild("RewardFirst").gameObject.AddComponent<OperateGoodsClickMessager>().Init(0, buildingEnum));
							goodsList.Add(goodsSlot.FindChild("RewardSecond").gameObject.AddComponent<OperateGoodsClickMessager>().Init(1, buildingEnum));
							goodsList.Add(goodsSlot.FindChild("RewardThird").gameObject.AddComponent<OperateGoodsClickMessager>().Init(2, buildingEnum));
							this.buildingGoodsList.Add(buildingEnum, goodsList);
						}
						break;
					
					case BuildingEnum.TRAINING_POST:
						if (!this.objBuildingList.ContainsKey(buildingEnum)) {
							this.objBuildingList.Add(buildingEnum, obj);
						}
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Each frame, every operate building whose completion check passes spawns its missing reward
	/// objects and is checked for expiry. Icons are repositioned every frame, and the training
	/// countdown is advanced.
	/// </summary>
	void Update () {
		foreach (var buildingEnum in this.operateBuilding.Keys) {
			this.isInitOperateUpdateCheck = true;
			OperateBuildingInfo info = this.operateBuilding[buildingEnum];
			if (info.CompleteCheck()) {
				if (!info.isCreatedAll) {
					if (this.objBuildingList.ContainsKey(buildingEnum)) {
						this.objBuildingList[buildingEnum].SetBuildingState();
					}
					
					// The good's class index is appended to the building's prefab path. For
					// example, the church with classIndex 4 loads Prefab/Reward/RewardChurch4.
					StringBuilder path = new StringBuilder("Prefab/Reward/");
					switch (buildingEnum) {
					case BuildingEnum.CHURCH:
						path.Append("RewardChurch");
						break;
					case BuildingEnum.MARKETPLACE:
						path.Append("RewardMarket");
						break;
					case BuildingEnum.PUB:
						path.Append("RewardPub");
						break;
					}
					for (int i = 0; 3 > i; i++) {
						// Slots whose class index is 0 or below are left empty.
						if (!info.goods[i].isCreated && 0 < info.goods[i].classIndex) {
							GameObject originalObj = Resources.Load<GameObject>(path.ToString() + info.goods[i].classIndex);
							if (null != originalObj) {
								GameObject obj = Instantiate(originalObj) as GameObject;
								// Keeps the prefab's name instead of Unity's added (Clone) suffix.
								obj.name = originalObj.name;
								info.goods[i].SetObj(obj);
								// The object is attached, and its collider enabled, only when all
								// three slot messagers exist for this building.
								if (this.buildingGoodsList.ContainsKey(buildingEnum) && 2 < this.buildingGoodsList[buildingEnum].Count) {
									this.buildingGoodsList[buildingEnum][i].GetComponent<Collider>().enabled = true;
									Function.AttachChild(this.buildingGoodsList[buildingEnum][i].gameObject, obj, false);
									if (this.isInitCreateCheck) {
										GameObject effect = Instantiate(Resources.Load("Prefab/Effect/Building/EffectRewardBirth")) as GameObject;
										StartCoroutine(info.goods[i].SetAttachEffect(effect));
										this.buildingGoodsList[buildingEnum][i].SetAudioClip(Resources.Load<AudioClip>("Sound/ObjSalesBirth"));
									}
								}
							}
						}
					}
				}
				info.ExpiredCheck();
			}
			info.SetIconPos(CityManager.Instance.uiCamera2d.camera, CityManager.Instance.uiCamera3d.camera);
		}
		
		// Set after the loop, so objects spawned on the first frame with operate data get no
		// effect, while later spawns do.
		if (this.isInitOperateUpdateCheck && !this.isInitCreateCheck && 0 < this.operateBuilding.Count) {
			this.isInitCreateCheck = true;
		}

		if (0 < trainingRemaining) {
			// Recomputes the remaining time from the wall-clock target, truncated to whole
			// seconds, rather than counting frames down.
			trainingRemaining = (int)((this.trainingTickTime.Ticks - System.DateTime.Now.Ticks) / TimeSpan.TicksPerSecond);
			if (0 >= trainingRemaining) {
				trainingRemaining = 0;
				// Recomputes from the stored continue list so the countdown moves on to the next
				// running training, then refreshes the training post.
				SetRemainingTime(ElhazData.userDataRenewal.continues);

				if (this.objBuildingList.ContainsKey(BuildingEnum.TRAINING_POST)) {
					this.objBuildingList[BuildingEnum.TRAINING_POST].SetBuildingState();
				}
			}
		}
	}
}
