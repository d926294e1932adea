/*
 * Handles clicks on one goods slot of an operate building. Once the run is complete and the slot
 * is not yet received, the owner collects unexpired goods through /OperateSeedComplete. For
 * expired goods the owner gets a popup with a recovery or scrap choice, while a visitor in a
 * friend's city may support an unsupported slot through /OperateSeedSupport. The collider is
 * turned off while a choice or request is pending and back on when it ends. Init must run first
 * because it creates the AudioSource the handlers play sounds on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OperateGoodsClickMessager : MonoBehaviour
{
    AudioSource source;
    int goodsIndex;
    BuildingEnum buildingEnum;
    /// <summary>
    /// Chosen by RewardSupport or RewardRecovery just before RewardSupportProcess posts, so the
    /// same request ends in different handlers.
    /// </summary>
    Module.Http.Success OperateSeedSupportSuccess;
    GameObject expirePopup;
	/// <summary>
	/// Uses Unity's object-to-bool conversion, so it is true only while the expire popup object
	/// still exists.
	/// </summary>
	public bool isOnExpirePopup { get { return expirePopup; } }
    void OnDisable()
    {
        if (null != source)
        {
            source.clip = null;
        }
    }
    public OperateGoodsClickMessager Init(int goodsIndex, BuildingEnum buildingEnum)
    {
        this.goodsIndex = goodsIndex;
        this.buildingEnum = buildingEnum;

        gameObject.AddComponent<AudioObjectEffect>();
        source = gameObject.AddComponent<AudioSource>();
        source.loop = false;
        return this;
    }
    public void SetAudioClip(AudioClip clip)
    {
        if (null == clip)
            return;
        source.clip = clip;
        source.Play();
    }

    void OnClick()
    {
        GoodsSelectEvent();
    }
    public void GoodsSelectEvent()
    {
        OperateBuildingInfo data = TimerController.Instance.GetOperateData(buildingEnum);
        // Acts only once the whole run is complete and this slot has not been received.
        if (data.isComplete && false == data.goods[goodsIndex].isReceived)
        {
            // Disabled before branching; each path turns it back on, either after its request,
            // through CloseButton when a popup closes, or in the final else.
            collider.enabled = false;
			if (CityManager.Instance.cityData.userIndex.Equals(ElhazData.userDataRenewal.data.user_index))
            {
                if (false == data.goods[goodsIndex].isExpired)
                {
                    StartCoroutine(CallComplete());
                }
                else
                {
                    expirePopup = TimerController.Instance.ExpirePopup(buildingEnum, new PopupRewardObject.ButtonEvent(RewardRecovery), new PopupRewardObject.ButtonEvent(RewardExpire), new PopupRewardObject.ButtonEvent(CloseButton), goodsIndex);
                }
            }
            else if (false == data.goods[goodsIndex].IsSupported && CityManager.Instance.isFriendCity)
            {
                TimerController.Instance.FriendSupportPopup(new PopupRewardSupport.ButtonEvent(RewardSupport), new PopupRewardSupport.ButtonEvent(CloseButton), buildingEnum);
            }
            else
            {
                collider.enabled = true;
            }
        }
    }

    public void CloseButton()
    {
        collider.enabled = true;
    }

    IEnumerator CallComplete()
    {
        CityManager.Instance.EventReceive(false);

        yield return StartCoroutine(ClientManager.Instance.http.Request("/OperateSeedComplete")
		                            .AddParam("building_index", ((int)buildingEnum).ToString())
                                    .AddParam("seed", (goodsIndex + 1).ToString())
                                    .DoPost(CompleteSuccess, Failure));
        CityManager.Instance.EventReceive(true);
        collider.enabled = true;
    }
    IEnumerator CompleteSuccess(string text)
    {
		// Refreshes user data, plays the social sound and hands the parsed reward to
		// TimerController for this slot.
		StartCoroutine(DataRequest.Instance.RequestUserData());
        SetAudioClip(Resources.Load<AudioClip>("Sound/ObjSocial"));

        Packet.OperateReward rewardInfo = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Packet.OperateReward>(text);
        TimerController.Instance.SetGoodsReward(rewardInfo, goodsIndex, buildingEnum);
        yield break;
    }

    public void RewardSupport()
    {
        OperateSeedSupportSuccess = SupportSuccess;
        StartCoroutine(RewardSupportProcess());
    }
    public void RewardRecovery()
    {
        OperateSeedSupportSuccess = RecoverySuccess;
        StartCoroutine(RewardSupportProcess());
    }
    IEnumerator RewardSupportProcess()
    {
        CityManager.Instance.EventReceive(false);
        yield return StartCoroutine(ClientManager.Instance.http.Request("/OperateSeedSupport")
			.AddParam("user_index", CityManager.Instance.cityData.userIndex.ToString())
			.AddParam("building_index", ((int)buildingEnum).ToString())
			.AddParam("seed", (goodsIndex + 1).ToString())
            .DoPost(OperateSeedSupportSuccess, Failure));
        CityManager.Instance.EventReceive(true);
        collider.enabled = true;
    }
    IEnumerator SupportSuccess(string text)
    {
        Packet2.Result result = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Packet2.Result>(text);
        
        SetAudioClip(Resources.Load<AudioClip>("Sound/ObjSocial"));
        StartCoroutine(TimerController.Instance.SetSupport(ElhazData.userDataRenewal.data.user_index, ElhazData.userDataRenewal.data.thumbnail, goodsIndex, buildingEnum));
        yield break;
    }
    /// <summary>
    /// Recovery takes two server calls: after /OperateSeedSupport succeeds, this handler posts
    /// /OperateSeedComplete and handles it as a normal collection.
    /// </summary>
    IEnumerator RecoverySuccess(string text)
    {
        CityManager.Instance.EventReceive(false);
        yield return StartCoroutine(ClientManager.Instance.http.Request("/OperateSeedComplete")
                                    .AddParam("building_index", ((int)buildingEnum).ToString())
                                    .AddParam("seed", (goodsIndex + 1).ToString())
                                    .DoPost(CompleteSuccess, Failure));
        CityManager.Instance.EventReceive(true);
        collider.enabled = true;
        yield break;
    }

    public void RewardExpire()
    {
        StartCoroutine(RewardExpireProcess());
    }
    /// <summary>
    /// Posts the same endpoint as CallComplete, but success is handled by ScrapSuccess, which marks
    /// the goods as scrapped.
    /// </summary>
    IEnumerator RewardExpireProcess()
    {
        CityManager.Instance.EventReceive(false);
        yield return StartCoroutine(ClientManager.Instance.http.Request("/OperateSeedComplete")
                                    .AddParam("building_index", ((int)buildingEnum).ToString())
                                    .AddParam("seed", (goodsIndex + 1).ToString())
                                    .DoPost(ScrapSuccess, Failure));
        CityManager.Instance.EventReceive(true);
        collider.enabled = true;
    }
    IEnumerator ScrapSuccess(string text)
    {
        SetAudioClip(Resources.Load<AudioClip>("Sound/ObjSalesDis"));
        TimerController.Instance.SetScrapGoods(goodsIndex, buildingEnum);
        yield break;
    }
    /// <summary>
    /// Only shows the localized error; the coroutine that posted turns input and the collider back
    /// on after its yield.
    /// </summary>
    IEnumerator Failure(string text, Packet2.Result result)
    {
        ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
        yield break;
    }
}
