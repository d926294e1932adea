/*
 * Shows one card's details in a popup. SetToolTip builds a new CardData from the item and fills
 * the grade-coloured name, level, cost, awake count, job, stats with equipment, up to four skill
 * names, the lock icon and the image. For an owned card opened with isSelect, the menu can toggle
 * the lock through the server or open the upgrade popup for upgrade, promotion or awakening. The
 * tooltip hides while that popup is open and comes back refreshed from ElhazData.itemData when it
 * closes or reports a change, or closes when that data is null. isEvent blocks new actions while a
 * lock request runs.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 카드 상세 정보 (Prefab/UI/Popup/UICardToolTip)
/// </summary>
public class CardToolTip : MonoBehaviour
{
    /// <summary>
    /// CardEvent receives the tooltip's card after a lock change; RenewalEvent carries no data and
    /// lets the owner reload its list.
    /// </summary>
    public delegate void EventFunc();
    public delegate void CardEventFunc(CardData data);

    /// <summary> 카드 정보 변경 (잠금 상태) /// </summary>
    public CardEventFunc CardEvent;

    /// <summary> 카드 목록 갱신 (강화, 승급, 각성 이후) /// </summary>
    public EventFunc RenewalEvent;

    public UILabel cardName;
    public UILabel cardLevel;
    public UILabel cardCost;
    public UILabel cardWakeUp;
    public Localizer cardJob;
    public UITexture cardImage;

    public UILabel damage;
    public UILabel defense;
    public UILabel speed;
    public UILabel dexterity;
    public UILabel health;

    /// <summary> 스킬 (ability1 ~ ability4) /// </summary>
    public UILabel[] skillName = new UILabel[4];
    public SkillInfoManger skillInfo;

    public GameObject lockObj;

    /// <summary> 잠금, 강화, 승급, 각성 버튼 /// </summary>
    public GameObject menu;

    /// <summary>
    /// Separate object built from the packet on each SetToolTip; a lock change is written both here
    /// and to the inventory card.
    /// </summary>
    private CardData cardData;
    private bool isSelect = false;
    /// <summary>
    /// False while a lock request is in flight; Lock and OpenUpgrade return early while it is
    /// false.
    /// </summary>
    private bool isEvent = true;
    /// <summary>
    /// Lock value of the current request, 1 to lock and 0 to unlock, applied only on success.
    /// </summary>
    private int requestLock = 0;

    public void SetToolTip(Packet2.ItemData data)
    {
        SetToolTip(data, false);
    }

    /// <summary>
    /// isSelect : 보유 카드 관리 가능 여부 (잠금, 강화, 승급, 각성)
    /// </summary>
    public void SetToolTip(Packet2.ItemData data, bool isSelect)
    {
        // An unknown item index leaves the tooltip unchanged.
        if (null == data || null == Cache.Item.GetData(data.item_index))
        {
            return;
        }

        this.isSelect = isSelect;
        cardData = new CardData(data);
        Model.ItemData baseData = cardData.baseData;

        // White "N" covers any grade not listed below; each case swaps in the grade letter wrapped
        // in an NGUI colour tag, for example RARE gives "[7AFF66]R[-]".
        string grade = "[FFFFFF]N[-]";
        switch ((GradeEnum)baseData.grade_index)
        {
            case GradeEnum.RARE:
                grade = "[7AFF66]R[-]";
                break;
            case GradeEnum.SPECIAL:
                grade = "[3EB8FF]S[-]";
                break;
            case GradeEnum.HERO:
                grade = "[BA8AFF]H[-]";
                break;
            case GradeEnum.SUPER_HERO:
                grade = "[FF661A]SH[-]";
                break;
            case GradeEnum.LEGEND:
                grade = "[FCE610]L[-]";
                break;
        }

        // Names use the key "N" plus the item index, for example item 1203 uses "N1203".
        cardName.text = grade + " [E6C69B]" + LocalizeManager.Instance.GetCardString("N" + data.item_index) + "[-]";
        cardLevel.text = LocalizeManager.Instance.GetUIString("LEVEL_DOT") + " " + data.level;
        cardCost.text = LocalizeManager.Instance.GetUIString("COST_DOT") + " " + baseData.cost;
        // Awake 2 shows "+2"; awake 0 shows nothing.
        cardWakeUp.text = (0 < data.awake) ? "+" + data.awake : string.Empty;
        cardJob.Key = ((JobEnum)baseData.job_index).ToString();

        // 장비 포함 능력치
        damage.text = cardData.damage.ToString();
        defense.text = cardData.defense.ToString();
        speed.text = cardData.speed.ToString();
        dexterity.text = cardData.dexterity.ToString();
        health.text = cardData.health.ToString();

        int[] ability = new int[] { data.ability1, data.ability2, data.ability3, data.ability4 };
        for (int i = 0; skillName.Length > i; i++)
        {
            if (null == skillName[i])
            {
                continue;
            }

            // A label is shown only when its ability level index is found in the cache; otherwise
            // it is hidden.
            Model.AbilityLevelData abilityLevel = (ability.Length > i) ? Cache.AbilityLevel.GetData(ability[i]) : null;
            skillName[i].gameObject.SetActive(null != abilityLevel);

            if (null != abilityLevel)
            {
                skillName[i].text = LocalizeManager.Instance.GetAbilityString("N" + abilityLevel.ability_index) + " " + LocalizeManager.Instance.GetUIString("LEVEL_DOT") + abilityLevel.level;
            }
        }

        // The management menu below appears only when isSelect is set and the card is in the
        // player's inventory, so cards the player does not own never show it.
        lockObj.SetActive(0 < data.is_lock);

        // 보유 카드일 때만 관리 메뉴
        menu.SetActive(isSelect && ElhazData.inventory.card.ContainsKey(data.user_item_index));

        // The image loads asynchronously after the text is already filled in.
        StartCoroutine(SetImage(data.item_index));
    }

    private IEnumerator SetImage(int itemIndex)
    {
        string imageName = "Image_" + itemIndex;

        // The card back is shown first so an earlier card's image does not stay visible during the
        // download, and it stays if no texture is returned.
        cardImage.mainTexture = Resources.Load<Texture>("Texture/UI/card_back");

        yield return StartCoroutine(Download.Instance.LoadData(imageName));

        Texture texture = Download.Instance.GetData(imageName) as Texture;
        if (null != texture)
        {
            cardImage.mainTexture = texture;
        }
    }

    /// <summary>
    /// 스킬 정보 - 스킬 라벨(또는 그 부모 버튼)에서 호출
    /// </summary>
    private void SkillInfo(GameObject button)
    {
        // Reads abilities from cardData.variableData, the packet the tooltip was built from.
        if (null == cardData || null == skillInfo)
        {
            return;
        }

        int[] ability = new int[] { cardData.variableData.ability1, cardData.variableData.ability2, cardData.variableData.ability3, cardData.variableData.ability4 };
        for (int i = 0; skillName.Length > i && ability.Length > i; i++)
        {
            // A press on a label or on its direct parent finds the same index, for example the
            // second label maps to ability2. The popup uses the "N" name key and "T" text key of
            // the ability.
            if (null != skillName[i] && (skillName[i].gameObject == button || skillName[i].transform.parent == button.transform))
            {
                Model.AbilityLevelData abilityLevel = Cache.AbilityLevel.GetData(ability[i]);
                if (null != abilityLevel)
                {
                    skillInfo.SetInfo(LocalizeManager.Instance.GetAbilityString("N" + abilityLevel.ability_index),
                                      LocalizeManager.Instance.GetAbilityString("T" + abilityLevel.ability_index),
                                      Vector2.zero);
                }
                // Stops at the first matching label even when its ability level is not in the
                // cache.
                break;
            }
        }
    }

    /// <summary>
    /// 잠금 / 잠금 해제
    /// </summary>
    private IEnumerator Lock()
    {
        // Locking is only for cards opened with isSelect and only when no other request is
        // running.
        if (!isSelect || !isEvent || null == cardData)
        {
            yield break;
        }
        isEvent = false;

        // Sends the opposite state: a locked card (is_lock above 0) sends 0, an unlocked one sends
        // 1.
        requestLock = (0 < cardData.variableData.is_lock) ? 0 : 1;

        ClientManager.Instance.GetCommonLoading(Function.Find("UIPopup"));

        yield return StartCoroutine(ClientManager.Instance.http.Request("/ItemLock")
            .AddParam("user_item_index", cardData.variableData.user_item_index.ToString())
            .AddParam("is_lock", requestLock.ToString())
            .DoPost(LockSuccess, RequestFailure));

        // The loading indicator is removed and isEvent is restored after the request, whether it
        // succeeded or failed.
        ClientManager.Instance.DestroyCommonLoading();
        isEvent = true;
    }

    private IEnumerator LockSuccess(string text)
    {
        // The tooltip holds its own copy, so the new lock state is written both here and to the
        // inventory card before CardEvent tells the owner.
        cardData.variableData.is_lock = requestLock;

        CardData inventoryCard = ElhazData.inventory.GetCardData(cardData.variableData.user_item_index);
        if (null != inventoryCard)
        {
            inventoryCard.variableData.is_lock = requestLock;
        }

        lockObj.SetActive(0 < requestLock);

        if (null != CardEvent)
        {
            CardEvent(cardData);
        }
        yield break;
    }

    private IEnumerator RequestFailure(string text, Packet2.Result result)
    {
        ClientManager.Instance.SystemErrorMessage(Function.Find("UIPopup"), LocalizeManager.Instance.GetServerSystemString(result.reason));
        yield break;
    }

    private void Upgrade()
    {
        OpenUpgrade(CardDropTypeEnum.CARD_UPGRADE_OFFER);
    }

    private void Promotion()
    {
        OpenUpgrade(CardDropTypeEnum.CARD_PROMOTION_OFFER);
    }

    private void WakeUp()
    {
        OpenUpgrade(CardDropTypeEnum.CARD_AWAKE_OFFER);
    }

    /// <summary>
    /// 강화 / 승급 / 각성 팝업 (닫으면 툴팁으로 복귀)
    /// </summary>
    private void OpenUpgrade(CardDropTypeEnum dropTypeEnum)
    {
        // Same guard as Lock: only manageable cards, and only when no request is running.
        if (!isSelect || !isEvent || null == cardData)
        {
            return;
        }

        GameObject popup = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupUpgrade")) as GameObject;
        Function.AttachChild(Function.Find("UIPopup"), popup);

        PopupUpgradeManger upgradeManger = popup.GetComponent<PopupUpgradeManger>();
        // Closing the upgrade popup returns to this tooltip, ToolTipCloseEvent destroys it, and
        // RenewalEvent refreshes the owner and this tooltip.
        upgradeManger.CloseEvent = UpgradeCloseEvent;
        upgradeManger.ToolTipCloseEvent = Close;
        upgradeManger.RenewalEvent = UpgradeRenewalEvent;
        upgradeManger.Init(0, cardData.variableData, dropTypeEnum);

        // Hidden rather than destroyed so the callbacks above can bring it back.
        gameObject.SetActive(false);
    }

    private void UpgradeCloseEvent()
    {
        gameObject.SetActive(true);
        // Rebuilt from ElhazData.itemData rather than the cached cardData.
        SetToolTip(ElhazData.itemData, isSelect);
    }

    private void UpgradeRenewalEvent()
    {
        if (null != RenewalEvent)
        {
            RenewalEvent();
        }

        // With no item data left, the tooltip is destroyed instead of reopening.
        if (null != ElhazData.itemData)
        {
            gameObject.SetActive(true);
            SetToolTip(ElhazData.itemData, isSelect);
        }
        else
        {
            Close();
        }
    }

    private void Close()
    {
        // Closes the skill info tooltip before destroying this object.
        if (null != skillInfo)
        {
            skillInfo.CloseTooltip();
        }

        Destroy(gameObject);
    }
}
