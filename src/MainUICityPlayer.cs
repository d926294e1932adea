/*
 * Drives the city screen's player panel: AP, DP and TP bars, profile and currency labels,
 * notification marks, the monthly allowance button, the city development counter and citizen
 * dialogue, and it forwards button taps to CityManager. OnEnable registers three observer
 * listeners and OnDisable removes them; these refresh the building buttons, the allowance button
 * and the request mark when shared data changes. Every mark is also recomputed from
 * ElhazData.userDataRenewal on each enable. Update regenerates the three point values locally in
 * that shared data between server updates. Most tap handlers do nothing while more than one finger
 * is touching.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainUICityPlayer : MonoBehaviour
{
    /// <summary>
    /// Seconds of accumulated frame time between regeneration ticks for AP; DP and TP use their own
    /// constants with the same value.
    /// </summary>
    private const float apOffsetTime = 60f;
    private const float dpOffsetTime = 60f;
    private const float tpOffsetTime = 60f;

    /// <summary>
    /// Popup prefab loaded once in Start; ThumbnailModify instantiates it, so it is only usable
    /// after Start has run.
    /// </summary>
    private UnityEngine.Object uiPopupThumbnailModify;

    public GameObject apProgressBar;
    public GameObject dpProgressBar;
    public GameObject tpProgressBar;
    public GameObject apProgressBarDisable;
    public GameObject dpProgressBarDisable;
    public GameObject tpProgressBarDisable;

    public UITexture userProfileThumbnail;
    public UILabel userExpeditionName;
    public UILabel userGuildName;
    public UILabel userGold;
    public UILabel userCash;

    public GameObject uiBuffList;
    public GameObject newRankRewardMark;
    public GameObject newMessageMark;
    public GameObject newFriendInviteMark;
    public GameObject newAchieveMark;
    public GameObject newRequsetedMark;

    public UILabel monthlyFixedAmountLeftDay;
    public GameObject monthlyFixedAmount;
    public Animator effectCityPhaseUp;
    public CitizenDialogue citizenDialogue;

    /// <summary>
    /// Set on the first OnEnable, so the cleanup in OnEnable and OnDisable only runs from the
    /// second enable onward.
    /// </summary>
    private bool isInit;
    /// <summary>
    /// Stays false until CityDevelopProgress completes once, so the first call only fills in values
    /// and plays no phase-up effect.
    /// </summary>
    private bool isDevelopInit;
    /// <summary>
    /// City level from the previous CityDevelopProgress call; a higher new level triggers the
    /// phase-up effect.
    /// </summary>
    private int preCityLevel;

    public GameObject postGet;
    public GameObject[] toolTips;
    public GameObject attackPostBtn;
    public GameObject[] arrHunterPostBtn;

    private ObserverListener buildingListener;
    private ObserverListener attendListener;
    private ObserverListener actionListener;

    /// <summary>
    /// Per-stat timers; each keeps the remainder past 60 seconds so ticks do not drift, and is
    /// reset to zero when its stat is full.
    /// </summary>
    private float apDelayTime;
    private float dpDelayTime;
    private float tpDelayTime;

    public Dictionary<int, GameObject> buffObjectList = new Dictionary<int, GameObject>();

    private void OnEnable()
    {
        // Each listener pairs a data key with the name of one of this component's handler methods
        // below, which receives the changed object.
        buildingListener = new ObserverListener(gameObject, "BuildingList", "BuildingListUpdateUI");
        attendListener = new ObserverListener(gameObject, "AttendList", "UpdateMonthlyFixedAmount");
        actionListener = new ObserverListener(gameObject, "ActionList", "OnNewRequsetedMark");

        if (null != ObserverManager.Instance)
        {
            ObserverManager.Instance.AddListner(buildingListener);
        }
        if (null != ObserverManager.Instance)
        {
            ObserverManager.Instance.AddListner(attendListener);
            ObserverManager.Instance.AddListner(actionListener);
        }

        if (isInit)
        {
            StopCoroutine(PostGetEffect());
            postGet.SetActive(false);
        }
        else
        {
            isInit = true;
        }

        // Marks are recomputed on every enable because changes made while the panel was disabled
        // produced no listener callbacks here.
        OnNewMessage();
        OnNewFriendInvite();
        OnNewAchieveMark();
        OnNewRequsetedMark();
        OnNewRankRewardMark();
        OnMonthlyFixedAmountCheck();
    }

    private void OnDisable()
    {
        if (null != ObserverManager.Instance)
        {
            ObserverManager.Instance.RemoveListner(buildingListener);
        }
        if (null != ObserverManager.Instance)
        {
            ObserverManager.Instance.RemoveListner(attendListener);
            ObserverManager.Instance.RemoveListner(actionListener);
        }

        if (isInit)
        {
            StopCoroutine(PostGetEffect());
            postGet.SetActive(false);
            // Every tooltip is hidden on disable so none is still showing when the panel next
            // appears.
            for (int i = 0; toolTips.Length > i; i++)
            {
                toolTips[i].SetActive(false);
            }
            citizenDialogue.gameObject.SetActive(false);
        }
    }

    private void Awake()
    {
        // Hidden at wake so no mark flashes before OnEnable computes the real state.
        newMessageMark.SetActive(false);
        newFriendInviteMark.SetActive(false);
        effectCityPhaseUp.gameObject.SetActive(false);
    }

    private void Start()
    {
        uiPopupThumbnailModify = Resources.Load("Prefab/UI/Popup/UIPopupThumbnailModify");
    }

    private void Update()
    {
        var data = ElhazData.userDataRenewal.data;

        // Regeneration runs only while the stat is below (or above) its maximum; it writes into
        // the shared data object, so other readers see the new value.
        if (!data.max_ap.Equals(data.ap))
        {
            apDelayTime += Time.deltaTime;
            if (apOffsetTime <= apDelayTime)
            {
                // Subtracting keeps the overshoot: an accumulated 60.02 leaves 0.02 toward the
                // next tick.
                apDelayTime = apDelayTime - apOffsetTime;
                // With a maximum of zero or less, the timer keeps cycling but the value and bar
                // stay unchanged.
                if (0 < data.max_ap)
                {
                    // AP gains 5 per tick and is clamped: at 98 of 100 it becomes 103, is clamped
                    // to 100, ap_per becomes 100, and the timer resets.
                    data.ap += 5;
                    data.ap = Mathf.Clamp(data.ap, 0, data.max_ap);
                    data.ap_per = (float)data.ap / (float)data.max_ap * 100f;
                    Function.ProgressBar(apProgressBar, data.ap, data.max_ap, data.ap_per);
                    if (data.max_ap.Equals(data.ap))
                    {
                        apDelayTime = 0f;
                    }
                }
            }
        }

        if (!data.max_dp.Equals(data.dp))
        {
            dpDelayTime += Time.deltaTime;
            if (dpOffsetTime <= dpDelayTime)
            {
                dpDelayTime = dpDelayTime - dpOffsetTime;
                if (0 < data.max_dp)
                {
                    // DP follows the same rule as AP: plus 5 per 60 seconds, clamped to max_dp.
                    data.dp += 5;
                    data.dp = Mathf.Clamp(data.dp, 0, data.max_dp);
                    data.dp_per = (float)data.dp / (float)data.max_dp * 100f;
                    Function.ProgressBar(dpProgressBar, data.dp, data.max_dp, data.dp_per);
                    if (data.max_dp.Equals(data.dp))
                    {
                        dpDelayTime = 0f;
                    }
                }
            }
        }

        if (!data.max_tp.Equals(data.tp))
        {
            tpDelayTime += Time.deltaTime;
            if (tpOffsetTime <= tpDelayTime)
            {
                tpDelayTime = tpDelayTime - tpOffsetTime;
                if (0 < data.max_tp)
                {
                    // TP gains only 1 per tick, unlike AP and DP.
                    data.tp++;
                    data.tp = Mathf.Clamp(data.tp, 0, data.max_tp);
                    data.tp_per = (float)data.tp / (float)data.max_tp * 100f;
                    Function.ProgressBar(tpProgressBar, data.tp, data.max_tp, data.tp_per);
                    if (data.max_tp.Equals(data.tp))
                    {
                        tpDelayTime = 0f;
                    }
                }
            }
        }
    }

    public void SetUserData(Packet2.UserData userData)
    {
        // A stat with no positive maximum shows its disabled bar instead of the live one.
        bool hasAp = userData.max_ap > 0;
        bool hasDp = userData.max_dp > 0;
        bool hasTp = userData.max_tp > 0;

        apProgressBar.SetActive(hasAp);
        apProgressBarDisable.SetActive(!hasAp);
        dpProgressBar.SetActive(hasDp);
        dpProgressBarDisable.SetActive(!hasDp);
        tpProgressBar.SetActive(hasTp);
        tpProgressBarDisable.SetActive(!hasTp);

        if (hasAp)
        {
            Function.ProgressBar(apProgressBar, userData.ap, userData.max_ap, userData.ap_per);
        }
        if (hasDp)
        {
            Function.ProgressBar(dpProgressBar, userData.dp, userData.max_dp, userData.dp_per);
        }
        if (hasTp)
        {
            Function.ProgressBar(tpProgressBar, userData.tp, userData.max_tp, userData.tp_per);
        }

        userExpeditionName.text = userData.name;
        // The thumbnail changes only when the key exists in the cached table; otherwise the
        // previous texture stays.
        if (ElhazData.cardThumbnail.ContainsKey(userData.thumbnail))
        {
            Texture thumbnail = ElhazData.cardThumbnail[userData.thumbnail] as Texture;
            userProfileThumbnail.GetComponent<UITexture>().mainTexture = thumbnail;
        }
        // The guild label is always set to the non-participation string, whatever the user data
        // holds.
        userGuildName.text = LocalizeManager.Instance.GetSystemString("NON-PARTICIPATION");
        userGold.text = Function.MonetaryUnit(userData.gold);
        userCash.text = Function.MonetaryUnit(userData.cash);
    }

    public IEnumerator PostGetEffect()
    {
        // Deactivating and then reactivating restarts the animator from its entry state.
        postGet.SetActive(false);
        postGet.SetActive(true);
        Animator anim = postGet.GetComponent<Animator>();
        float waitSeconds = 0f;
        float rateTime = 0f;

        // The animator can report a zero-length state until it has evaluated, so this loops frame
        // by frame until a positive clip length appears.
        while (0f >= (waitSeconds = anim.GetCurrentAnimatorStateInfo(0).length))
        {
            yield return null;
        }

        // Waits one clip length using smoothed frame time, then hides the effect.
        while (waitSeconds > (rateTime += Time.smoothDeltaTime))
        {
            yield return null;
        }

        postGet.SetActive(false);
    }

    public void OnNewMessage()
    {
        bool hasNew = false;
        if (ElhazData.userDataRenewal.itembox != null)
        {
            // Any item in the item box counts as a new message.
            hasNew = 0 < ElhazData.userDataRenewal.itembox.Count;
        }
        newMessageMark.SetActive(hasNew);
    }

    public void OnNewFriendInvite()
    {
        bool hasNew = false;
        if (ElhazData.userDataRenewal.friend != null)
        {
            // Only friend entries whose friend_index equals 2 light this mark.
            hasNew = 0 < ElhazData.userDataRenewal.friend.FindAll(d => d.friend_index.Equals(2)).Count;
        }
        newFriendInviteMark.SetActive(hasNew);
    }

    public void OnNewAchieveMark()
    {
        bool hasNew = false;
        if (ElhazData.userDataRenewal.complete != null)
        {
            foreach (Packet2.CompleteData complete in ElhazData.userDataRenewal.complete)
            {
                // An achievement counts as new when it is active and completed but has no response
                // time yet; the first match ends the search.
                if (complete.section.Equals("ACHIEVEMENT")
                    && !string.IsNullOrEmpty(complete.active_time)
                    && !string.IsNullOrEmpty(complete.complete_time)
                    && string.IsNullOrEmpty(complete.response_time))
                {
                    hasNew = true;
                    break;
                }
            }
        }
        newAchieveMark.SetActive(hasNew);
    }

    public void OnNewRequsetedMark()
    {
        bool hasNew = false;
        if (ElhazData.userDataRenewal.action != null)
        {
            // Requests are actions whose section contains the REQUEST_FROM_ prefix; each one's
            // arguments are JSON decoded to read its response value.
            List<Packet2.ActionData> requests = ElhazData.userDataRenewal.action.FindAll(d => d.section.Contains("REQUEST_FROM_"));
            foreach (Packet2.ActionData request in requests)
            {
                Packet2.ActionArgsData args = Function.JsonDeserialize<Packet2.ActionArgsData>(request.arguments);
                // A response of zero or below counts as unanswered and lights the mark.
                if (0 >= args.response)
                {
                    hasNew = true;
                    break;
                }
            }
        }
        newRequsetedMark.SetActive(hasNew);
    }

    public void OnNewRankRewardMark()
    {
        bool hasNew = false;
        if (ElhazData.userDataRenewal.complete != null)
        {
            List<Packet2.CompleteData> tiers = ElhazData.userDataRenewal.complete.FindAll(d => d.section.Equals("TIER"));
            foreach (Packet2.CompleteData tier in tiers)
            {
                // A tier that is active but not completed means a rank reward is waiting.
                if (!string.IsNullOrEmpty(tier.active_time) && string.IsNullOrEmpty(tier.complete_time))
                {
                    hasNew = true;
                    break;
                }
            }
        }
        newRankRewardMark.SetActive(hasNew);
    }

    private void UpdateMonthlyFixedAmount(object value)
    {
        // Handler for the attendance listener; any other payload type is ignored.
        if (value is List<Packet2.AttendData>)
        {
            OnMonthlyFixedAmountCheck();
        }
    }

    public void OnMonthlyFixedAmountCheck()
    {
        // Month is not zero-padded, so the key is the year digits followed by one or two month
        // digits; it must match annuity year_month exactly.
        string year_month = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString();
        Packet2.AttendData attend = ElhazData.userDataRenewal.annuity.Find(d =>
            d.year_month.Equals(year_month) && d.day.Equals(DateTime.Now.Day));

        // The button is shown and clickable only when today's attendance entry exists and has not
        // been received.
        bool available = attend != null && string.IsNullOrEmpty(attend.received_time);
        monthlyFixedAmount.collider.enabled = available;
        monthlyFixedAmount.SetActive(available);

        if (available)
        {
            // The remaining-days label comes from the ticket whose ticket value is 1; without it
            // the label keeps its old text.
            Packet2.TicketData ticket = ElhazData.userDataRenewal.ticket.Find(d => d.ticket.Equals(1));
            if (ticket != null)
            {
                string year = DateTime.Now.Year.ToString();
                string month = DateTime.Now.Month.ToString();
                string day = DateTime.Now.Day.ToString();
                // Builds today's midnight as text so the difference is measured from the start of
                // the day.
                string today = year + "-" + month + "-" + day + " 00:00:00.000";
                // TimeSpan.Days truncates: an end time 3 days and 12 hours after today's midnight
                // shows 3.
                TimeSpan left = DateTime.Parse(ticket.end_time) - DateTime.Parse(today);
                monthlyFixedAmountLeftDay.text = string.Concat(left.Days, LocalizeManager.Instance.GetUIString("THE_DAY"));
            }
        }
    }

    private void FriendList()
    {
        // Taps made while more than one finger is down are ignored; the same guard appears in the
        // handlers below.
        if (1 < Input.touchCount)
        {
            return;
        }
        CityManager.Instance.Friends();
    }

    private void Collection()
    {
        if (1 < Input.touchCount)
        {
            return;
        }
        CityManager.Instance.Collection();
    }

    private void Message()
    {
        if (1 < Input.touchCount)
        {
            return;
        }
        CityManager.Instance.Message();
    }

    public IEnumerator ThumbnailModify()
    {
        if (1 < Input.touchCount)
        {
            yield break;
        }
        // Needs uiPopupThumbnailModify, which Start loads; the new popup is parented under
        // CityManager's popup root.
        GameObject popupThumbnailModify = UnityEngine.Object.Instantiate(uiPopupThumbnailModify) as GameObject;
        Function.AttachChild(CityManager.Instance.uiPopup, popupThumbnailModify);
    }

    private void Inventory()
    {
        if (1 < Input.touchCount)
        {
            return;
        }
        CityManager.Instance.Inventory();
    }

    private void Management()
    {
        if (1 < Input.touchCount)
        {
            return;
        }
        CityManager.Instance.Management();
    }

    private void Shop()
    {
        if (1 < Input.touchCount)
        {
            return;
        }
        CityManager.Instance.Shop();
    }

    private IEnumerator Logout()
    {
        if (1 < Input.touchCount)
        {
            yield break;
        }
        yield return StartCoroutine(CityManager.Instance.Logout());
    }

    private void ProgressBarTooltip(GameObject progressBar)
    {
        if (1 < Input.touchCount)
        {
            return;
        }
        // The tooltip is the child named Tooltip under the bar's parent, not a member of toolTips
        // looked up by index.
        GameObject tooltip = progressBar.transform.parent.FindChild("Tooltip").gameObject;
        tooltip.SetActive(true);
        if (toolTips != null)
        {
            for (int i = 0; toolTips.Length > i; i++)
            {
                // Hides every other registered tooltip so only one is open at a time.
                if (!toolTips[i].Equals(tooltip))
                {
                    toolTips[i].SetActive(false);
                }
            }
        }
        // A tooltip whose animation is already playing is rewound so it restarts instead of
        // running to its end.
        if (tooltip.animation.isPlaying)
        {
            tooltip.animation.Rewind();
        }
        else
        {
            tooltip.animation.Play();
        }
    }

    public void EnterAttackPost()
    {
        if (1 < Input.touchCount)
        {
            return;
        }
        CityManager.Instance.AttackPost();
    }

    public void EnterHunterPost()
    {
        // Logs each click before the multi-touch guard.
        Debug.Log("Click");
        if (1 < Input.touchCount)
        {
            return;
        }
        // The parameterless overload always opens map index 0.
        EnterHunterPost(0);
    }

    public void EnterHunterPost(int mapIndex)
    {
        if (1 < Input.touchCount)
        {
            return;
        }
        CityManager.Instance.HunterPost(mapIndex);
    }

    public IEnumerator CardDictionary()
    {
        if (1 < Input.touchCount)
        {
            yield break;
        }
        yield return StartCoroutine(CityManager.Instance.CardDictionay());
    }

    public IEnumerator ScenarioQuest()
    {
        if (1 < Input.touchCount)
        {
            yield break;
        }
        yield return StartCoroutine(CityManager.Instance.ScenarioQuest());
    }

    private void CardAchievement()
    {
        if (1 < Input.touchCount)
        {
            return;
        }
        CityManager.Instance.CardAchievement();
    }

    private IEnumerator ChangeDevice()
    {
        if (1 < Input.touchCount)
        {
            yield break;
        }
        // Toggles music: a volume of exactly 1 becomes 0, and any other value becomes 1.
        if (SoundManager.Instance.bgmVolume.Equals(1f))
        {
            SoundManager.Instance.SetBGMSoundVolume(0f);
        }
        else
        {
            SoundManager.Instance.SetBGMSoundVolume(1f);
        }
    }

    private IEnumerator RequestFailure(string text, Packet2.Result result)
    {
        // Shows the localized server reason in a system error popup; the text parameter is not
        // read.
        ClientManager.Instance.SystemErrorMessage(CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString(result.reason));
        yield break;
    }

    private void GoldCharge()
    {
        if (1 < Input.touchCount)
        {
            return;
        }
        CityManager.Instance.Shop(3);
    }

    private void CashCharge()
    {
        if (1 < Input.touchCount)
        {
            return;
        }
        CityManager.Instance.Shop(4);
    }

    private void TradeShop()
    {
        if (1 < Input.touchCount)
        {
            return;
        }
        CityManager.Instance.TradeShop();
    }

    private void Guild()
    {
        if (1 < Input.touchCount)
        {
            return;
        }
        CityManager.Instance.Guild();
    }

    private IEnumerator Option()
    {
        if (1 < Input.touchCount)
        {
            yield break;
        }
        CityManager.Instance.Option();
    }

    public IEnumerator CityDevelopProgress(int cityLevel, int developProgress)
    {
        // Levels below 1 are raised to 1 so the icon path always names a level of at least 1.
        int level = Mathf.Max(cityLevel, 1);
        GameObject UICityDevelop = Function.FindChild(gameObject, "UICityDevelop");
        UILabel label = Function.FindChild(UICityDevelop, "LabelDevelopValue").GetComponent<UILabel>();
        UITexture cityLevelIcon = Function.FindChild(UICityDevelop, "TextureIcon").GetComponent<UITexture>();
        cityLevelIcon.mainTexture = Resources.Load<Texture>("Texture/Etc/City_Level" + level);

        // The effect is chosen when the level rose or the new progress exceeds the number
        // currently on the label; the label text must parse as an integer.
        bool isCityUpgrade = preCityLevel < level || int.Parse(label.text) < developProgress;
        float delayTime = 0f;
        float waitSeconds = 0f;
        float rateTime = 0f;

        if (isDevelopInit && isCityUpgrade)
        {
            effectCityPhaseUp.gameObject.SetActive(true);

            // Counts the frames spent waiting for the animator to report a clip length so that
            // time can be subtracted below.
            while (0f >= (waitSeconds = effectCityPhaseUp.GetCurrentAnimatorStateInfo(0).length))
            {
                yield return null;
                delayTime += Time.deltaTime;
            }

            // Aims to swap the label about halfway through the clip measured from activation: a 2
            // second clip with 0.1 seconds of delay waits until rateTime passes 0.9.
            waitSeconds = waitSeconds / 2f - delayTime;

            while (waitSeconds > (rateTime += Time.deltaTime))
            {
                yield return null;
            }
        }

        // The label and stored level change after the first half of the effect, or at once when no
        // effect plays.
        preCityLevel = level;
        label.text = developProgress.ToString();

        if (isDevelopInit && isCityUpgrade)
        {
            // rateTime keeps its value from the first wait, so this phase waits only the extra
            // delayTime before hiding the effect.
            waitSeconds += delayTime;

            while (waitSeconds > (rateTime += Time.deltaTime))
            {
                yield return null;
            }

            effectCityPhaseUp.gameObject.SetActive(false);
        }

        // Only after the first full pass does a later upgrade play the phase-up effect.
        isDevelopInit = true;
        yield return new WaitForSeconds(0.2f);
    }

    public void ResidentDialogue(string modeID, int phase)
    {
        string nameKey = string.Empty;
        string dialogueKey = string.Empty;
        Texture portrait = null;

        // Any other modeID leaves the name key empty, the portrait null and the dialogue key as
        // just an underscore and the line number.
        switch (modeID)
        {
            case "Resident1":
                nameKey = "MALE";
                dialogueKey = "MALE_" + phase;
                portrait = Resources.Load<Texture>("Texture/UI/citizen_1");
                break;
            case "Resident2":
                nameKey = "FEMALE";
                dialogueKey = "FEMALE_" + phase;
                portrait = Resources.Load<Texture>("Texture/UI/citizen_2");
                break;
            case "Resident3":
                nameKey = "GUARD";
                dialogueKey = "GUARD_" + phase;
                portrait = Resources.Load<Texture>("Texture/UI/citizen_3");
                break;
        }

        // Random.Range with integers excludes the maximum, so the line number is 1 through 9.
        int line = UnityEngine.Random.Range(1, 10);
        dialogueKey = dialogueKey + "_" + line;
        citizenDialogue.Init(portrait, LocalizeManager.Instance.GetCitizenString(nameKey), LocalizeManager.Instance.GetCitizenString(dialogueKey));
    }

    private void Requseted()
    {
        GameObject prefab = Resources.Load<GameObject>("Prefab/UI/Popup/UIPopupRequestedFriendList");
        // The instance is renamed and attached before Init so it sits under the popup root when it
        // initialises.
        GameObject popup = UnityEngine.Object.Instantiate(prefab) as GameObject;
        popup.name = "UIPopupRequestedFriendList";
        Function.AttachChild(CityManager.Instance.uiPopup, popup);
        popup.GetComponent<PopupRequestedFriendList>().Init();
    }

    private void SpecialShop()
    {
        CityManager.Instance.SpecialShop();
    }

    private void GetMonthlyFixedAmount()
    {
        // Disabling the collider first stops further taps from sending another request;
        // OnMonthlyFixedAmountCheck sets it again from the attendance data.
        monthlyFixedAmount.collider.enabled = false;
        CityManager.Instance.GetMonthlyFixedAmount();
    }

    public void BuildingListUpdateUI(object obj)
    {
        // Handler for the building listener; payloads of any other type are ignored.
        if (obj is List<Packet2.BuildingData>)
        {
            List<Packet2.BuildingData> buildings = obj as List<Packet2.BuildingData>;

            if (attackPostBtn)
            {
                // Building index 2 drives the attack post button; a position of 0 is treated as
                // not built.
                Packet2.BuildingData attackPost = buildings.Find(d => d.building_index.Equals(2));
                bool isBuilt = !attackPost.position.Equals(0);
                bool isUsable = isBuilt && attackPost.useable;
                UIImageButton[] buttons = attackPostBtn.GetComponents<UIImageButton>();
                for (int i = 0; buttons.Length > i; i++)
                {
                    // The collider and the enabled state are set to opposite values on every
                    // button.
                    buttons[i].collider.enabled = !isUsable;
                    buttons[i].isEnabled = isUsable;
                }
            }

            if (arrHunterPostBtn != null && 0 < arrHunterPostBtn.Length)
            {
                // Building index 1 drives the hunter post buttons, and all of them share the same
                // state.
                Packet2.BuildingData hunterPost = buildings.Find(d => d.building_index.Equals(1));
                bool isBuilt = !hunterPost.position.Equals(0);
                bool isUsable = isBuilt && hunterPost.useable;
                for (int i = 0; arrHunterPostBtn.Length > i; i++)
                {
                    UIImageButton[] buttons = arrHunterPostBtn[i].GetComponents<UIImageButton>();
                    for (int j = 0; buttons.Length > j; j++)
                    {
                        buttons[j].collider.enabled = !isUsable;
                        buttons[j].isEnabled = isUsable;
                    }
                }
            }
        }
    }
}
