/*
 * Runs a popup in which the player picks material cards or equipment to feed into one base item,
 * previews the result and cost, and then asks the server to perform a card upgrade, promotion or
 * awakening, or an equipment upgrade. Init sets the mode and base item, wires the matching item
 * list and calls SetInfo. SetData and CloseSlot add or remove materials in offerDataList, and each
 * of them recomputes through SetInfo, which prices the mix and fills the preview for the mode.
 * SelectUpgrade opens a confirmation whose callback, ApplyMix, chains a check request, a process
 * request and MixProcessSuccess, which refreshes local data and plays the result effects. The
 * building value taken from ElhazData in Init is written back when the popup closes through Exit,
 * Clear or a finished mix.
 */
using Packet2;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupUpgradeManger : MonoBehaviour
{
    public Localizer title;
    public UILabel userCoin;
    public UILabel userGold;
    public UILabel userCash;
    public ItemListManager cardListManager;
    public ItemListManager equipmentListManager;
    public GameObject mainSlot;
    public GameObject upgradeInfo;
    public GameObject PromotionInfo;
    /// <summary>
    /// Preview panel for the current mode, chosen in Init. The SetExpect methods look up their
    /// labels under it.
    /// </summary>
    GameObject info;
    /// <summary>
    /// Menu object under the active panel. FlipEvent hides it while the item list is flipped.
    /// </summary>
    GameObject categoryMenu;

    /// <summary>
    /// Cost set by the last SetInfo call. SelectUpgrade shows it in the confirmation popup.
    /// </summary>
    int currPrice;
    public delegate void EventFunc();
    public EventFunc CloseEvent;
    public EventFunc ToolTipCloseEvent;
    /// <summary>
    /// Raised when a finished mix closes the popup, and from Exit after an equipment upgrade has
    /// completed.
    /// </summary>
    public EventFunc RenewalEvent;
    /// <summary>
    /// A value of 0 selects card handling everywhere in this class. Any other value selects
    /// equipment.
    /// </summary>
    private int typeIndex = -1;
    private ItemData baseData = null;
    private CardDropTypeEnum cardDropTypeEnum = CardDropTypeEnum.NONE;
    /// <summary>
    /// Stays None until SetData first runs. ApplyMix sends its integer value as the mix parameter,
    /// and after a mix it decides whether the popup reopens or closes.
    /// </summary>
    private UPGRADETYPE UpgradeType = UPGRADETYPE.None;
    /// <summary>
    /// Materials chosen for the mix. SetData skips an entry that is already present. The promotion
    /// preview reads only the first entry.
    /// </summary>
    private List<ItemData> offerDataList = new List<ItemData>();
    public GameObject promotionOfferSlot = null;
    public Localizer promotionButtonName;
    public Localizer promotionCost;
    public Localizer promotionMainCardTitle;
    public ExpectGetCardInfo expectGetCardInfo;
    /// <summary>
    /// Set at the end of Init. The button handlers do nothing before that.
    /// </summary>
    private bool isInit = false;
    /// <summary>
    /// Set after a mix completes. Exit uses it to choose between RenewalEvent and CloseEvent.
    /// </summary>
    private bool isUpgrade = false;
    public GameObject toolTip;
    public GameObject buttonHelp;
    /// <summary>
    /// Building value taken from ElhazData in Init and restored when the popup closes.
    /// </summary>
    BuildingEnum currBuildingEnum;
    public Localizer impossibleText;
    ObserverListener userDataListener;
    private enum UPGRADETYPE
    {
        None = 0,//default
        Upgrade = 1,
        Promotion = 2,
        Awake = 3,
    }

    public CardDropTypeEnum dropType
    { get { return cardDropTypeEnum; } }

    /// <summary>
    /// True only when the base item's level equals max_level from its cached item data. Returns
    /// false when there is no base item.
    /// </summary>
    public bool isMaxLevel
    {
        get
        {
            return baseData != null ? baseData.level.Equals(Cache.Item.GetData(baseData.item_index).max_level) : false;
        }
    }

    void Awake()
    {
        // Subscribes UserDataUpdateUI to the "UserData" observer topic, so the coin, gold and cash
        // labels follow user data changes while the popup exists.
        userDataListener = new ObserverListener(gameObject, "UserData", "UserDataUpdateUI");
        if (null != ObserverManager.Instance)
        {
            ObserverManager.Instance.AddListner(userDataListener);
        }
    }

    void OnDestroy()
    {
        // Unregisters the listener set up in Awake so that no update reaches this object after it
        // is destroyed.
        if (null != ObserverManager.Instance)
        {
            ObserverManager.Instance.RemoveListner(userDataListener);
        }
    }

    /// <summary>
    /// Prepares the popup for one base item. typeIndex chooses cards or equipment, and
    /// cardDropTypeEnum chooses upgrade, awake or promotion. Each call resets isUpgrade and re-runs
    /// the list setup and SetInfo, so MixProcessSuccess can call it again to reopen the popup on a
    /// newly upgraded item.
    /// </summary>
    public void Init(int typeIndex, ItemData data, CardDropTypeEnum cardDropTypeEnum)
    {
        // Takes the building value and clears the global field. Exit, Clear and a finished mix
        // write it back.
        this.currBuildingEnum = ElhazData.enterBuildingEnum;
        ElhazData.enterBuildingEnum = BuildingEnum.NONE;
        this.isUpgrade = false;
        this.typeIndex = typeIndex;
        StartCoroutine(SetMainImage(typeIndex, data));
        this.baseData = data;
        this.cardDropTypeEnum = cardDropTypeEnum;
        // Fills the currency labels right away instead of waiting for the next observer
        // notification.
        UserDataUpdateUI(ElhazData.userDataRenewal.data);

        switch (cardDropTypeEnum)
        {
            case CardDropTypeEnum.CARD_UPGRADE_OFFER:
                impossibleText.gameObject.SetActive(false);
                PromotionInfo.SetActive(false);
                upgradeInfo.SetActive(true);
                categoryMenu = Function.FindChild(upgradeInfo, "Menu");
                // In upgrade mode the info panel is "CardInfo" for cards and "EquipmentInfo" for
                // equipment. Promotion and awake modes use the shared "MaterialSlot" panel.
                info = typeIndex.Equals(0) ? Function.FindChild(upgradeInfo, "CardInfo") : Function.FindChild(upgradeInfo, "EquipmentInfo");
                if (info)
                {
                    info.SetActive(true);
                }

                Transform slot = Function.FindChild(upgradeInfo, "Slot").transform;
                // Each upgrade slot holds both a card and an equipment child. Only the child for
                // the current type is activated and reset through Close.
                for (int i = 0; i < slot.childCount; i++)
                {
                    GameObject obj = slot.GetChild(i).FindChild(typeIndex.Equals(0) ? "card" : "equipment").gameObject;
                    if (obj)
                    {
                        obj.SetActive(true);
                        obj.GetComponent<ManagementItemObject>().Close();
                    }
                }
                title.Key = "UPGRADE";
                break;
            case CardDropTypeEnum.CARD_AWAKE_OFFER:
                upgradeInfo.SetActive(false);
                PromotionInfo.SetActive(true);
                impossibleText.gameObject.SetActive(true);
                categoryMenu = Function.FindChild(PromotionInfo, "Menu");
                info = Function.FindChild(PromotionInfo, "MaterialSlot");
                title.Key = "WAKE_UP";
                promotionMainCardTitle.Key = "AWAKE_SUBJECT";
                promotionButtonName.Key = "AWAKE_PLAY";
                promotionCost.Key = "AWAKE_COST";
                buttonHelp.SetActive(true);
                impossibleText.Key = "CARD_AWAKE_IMPOSSIBLE_TEXT";
                break;
            case CardDropTypeEnum.CARD_PROMOTION_OFFER:
                upgradeInfo.SetActive(false);
                PromotionInfo.SetActive(true);
                impossibleText.gameObject.SetActive(true);
                categoryMenu = Function.FindChild(PromotionInfo, "Menu");
                info = Function.FindChild(PromotionInfo, "MaterialSlot");
                title.Key = "PROMOTION";
                promotionMainCardTitle.Key = "PROMOTION_SUBJECT";
                promotionButtonName.Key = "CARD_PROMOTION_PLAY";
                promotionCost.Key = "CARD_PROMOTION_COST";
                buttonHelp.SetActive(true);
                impossibleText.Key = "CARD_PROMOTION__IMPOSSIBLE_TEXT";
                break;
        }

        // Only the list for the active type stays visible. It receives the base item and the
        // FlipEvent callback before it is filled.
        if (typeIndex.Equals(0))
        {
            equipmentListManager.gameObject.SetActive(false);
            cardListManager.gameObject.SetActive(true);
            cardListManager.SetBase(baseData);
            cardListManager.FlipEvent = FlipEvent;
            cardListManager.CardInit((int)CardListSortEnum.ALL);
            cardListManager.CardListRefresh(CardSelectTypeEnum.CARD_MANAGEMENT_OFFER, cardDropTypeEnum);
            // In promotion and awake modes the "impossible" text stays visible only when the card
            // list has no candidates, that is when currMaxCount is 0 or less. Upgrade mode has
            // already switched it off.
            if (impossibleText.gameObject.activeSelf)
            {
                impossibleText.gameObject.SetActive(0 >= cardListManager.currMaxCount);
            }
        }
        else
        {
            cardListManager.gameObject.SetActive(false);
            equipmentListManager.gameObject.SetActive(true);
            equipmentListManager.SetBase(baseData);
            equipmentListManager.FlipEvent = FlipEvent;
            equipmentListManager.EquipmentInit(4, true);
            equipmentListManager.EquipmentListRefresh();
        }

        // The promotion material slot starts hidden. SetData shows it once a material has been
        // picked.
        if (promotionOfferSlot)
        {
            promotionOfferSlot.SetActive(false);
        }

        // Runs after baseData and cardDropTypeEnum are assigned, because SetInfo reads both.
        SetInfo();
        isInit = true;
    }

    /// <summary>
    /// Ignores any payload that is not UserData, so other notifications on the topic leave the
    /// labels unchanged.
    /// </summary>
    public void UserDataUpdateUI(object obj)
    {
        if (obj is UserData)
        {
            UserData data = (obj as UserData);
            userCoin.text = Function.MonetaryUnit(data.coin);
            userGold.text = Function.MonetaryUnit(data.gold);
            userCash.text = Function.MonetaryUnit(data.cash);
        }
    }

    /// <summary>
    /// Fills the main slot for the base item. Cards get a localized name and a downloaded texture.
    /// Equipment gets a localized name and an atlas sprite named after the item index.
    /// </summary>
    IEnumerator SetMainImage(int type, ItemData data)
    {
        GameObject obj = Function.FindChild(mainSlot, "LabelName");
        if (obj)
        {
            UILabel name = obj.GetComponent<UILabel>();
            if (null != name)
            {
                string localName = string.Empty;
                if (type.Equals(0))
                {
                    // Card and equipment names come from different string tables but use the same
                    // key form, "N" followed by the item index.
                    localName = LocalizeManager.Instance.GetCardString("N" + data.item_index.ToString());
                }
                else
                {
                    localName = LocalizeManager.Instance.GetEquipString("N" + data.item_index.ToString());
                }
                name.text = localName;
            }
        }

        if (type.Equals(0))
        {
            string imageName = "Image_" + data.item_index.ToString();

            // Waits for the image download to finish before reading it from Download. If the
            // result is not an Object, the texture is left as it was.
            yield return StartCoroutine(Download.Instance.LoadData(imageName));

            obj = Function.FindChild(mainSlot, "card");
            obj.SetActive(true);

            GameObject image = Function.FindChild(obj, "Icon");
            if (image)
            {
                UITexture uiTexture = image.GetComponent<UITexture>();
                if (uiTexture)
                {
                    Object texture = Download.Instance.GetData(imageName) as Object;
                    if (null != texture)
                    {
                        uiTexture.mainTexture = texture as Texture;
                    }
                }
            }
        }
        else
        {
            obj = Function.FindChild(mainSlot, "equipment");
            obj.SetActive(true);
            UISprite icon = Function.FindChild(obj, "SpriteIcon").GetComponent<UISprite>();
            ItemTypeEnum itemType = (ItemTypeEnum)Cache.Item.GetData(data.item_index).item_type_index;
            // Only weapon and armor choose an atlas. Other equipment types keep the atlas already
            // set on the sprite.
            switch (itemType)
            {
                case ItemTypeEnum.WEAPON:
                    icon.atlas = ElhazData.itemWeapon;
                    break;
                case ItemTypeEnum.ARMOR:
                    icon.atlas = ElhazData.itemArmor;
                    break;
            }
            icon.spriteName = data.item_index.ToString();
        }
    }

    private void SetData(ItemData data)
    {
        // Duplicate picks are ignored, so the price and the previews count each material once.
        if (!offerDataList.Contains(data))
        {
            offerDataList.Add(data);
        }

        //연출 타입 
        switch (cardDropTypeEnum)
        {
            case CardDropTypeEnum.CARD_UPGRADE_OFFER:
                this.UpgradeType = UPGRADETYPE.Upgrade;
                break;
            case CardDropTypeEnum.CARD_AWAKE_OFFER:
                this.UpgradeType = UPGRADETYPE.Awake;
                if (promotionOfferSlot)
                {
                    promotionOfferSlot.SetActive(true);
                }
                break;
            case CardDropTypeEnum.CARD_PROMOTION_OFFER:
                this.UpgradeType = UPGRADETYPE.Promotion;
                if (promotionOfferSlot)
                {
                    promotionOfferSlot.SetActive(true);
                }
                break;
        }

        //카드
        if (typeIndex.Equals(0))
        {
            CardData cardData = ElhazData.inventory.GetCardData(data.user_item_index);
            // If the chosen card has anything in its four equip slots, a warning popup is shown.
            // The card is still added as an offer afterwards.
            if (0 < cardData.variableData.equip1 || 0 < cardData.variableData.equip2 ||
                0 < cardData.variableData.equip3 || 0 < cardData.variableData.equip4)
            {
                GameObject objPopup = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupBannedWords")) as GameObject;
                Function.AttachChild(CityManager.Instance.uiPopup, objPopup);
                objPopup.GetComponent<PopupSystemMessage>().SetMessage("CARD_PROMOTION_CHECK_OFFERINGS", null);
            }
            // Passes the selection to the list manager, which tracks offers on its side. CloseSlot
            // removes them there again.
            cardListManager.SetOffer(data);
        }
        else //장비
        {
            equipmentListManager.SetOffer(data);
        }

        SetInfo();
    }

    /// <summary>
    /// Reverses SetData. It removes the material from the list manager and from offerDataList,
    /// hides the promotion slot in promotion and awake modes, and recomputes the preview.
    /// </summary>
    private void CloseSlot(ItemData data)
    {
        if (typeIndex.Equals(0))
        {
            cardListManager.RemoveOffer(data.user_item_index);
        }
        else
        {
            equipmentListManager.RemoveOffer(data.user_item_index);
        }

        if (offerDataList.Contains(data))
        {
            offerDataList.Remove(data);
        }

        if (cardDropTypeEnum.Equals(CardDropTypeEnum.CARD_PROMOTION_OFFER) ||
            cardDropTypeEnum.Equals(CardDropTypeEnum.CARD_AWAKE_OFFER))
        {
            if (promotionOfferSlot)
            {
                promotionOfferSlot.SetActive(false);
            }
        }
        SetInfo();
    }

    /// <summary>
    /// Works out the cost for the current mode and material count, stores it in currPrice and the
    /// price label, and refreshes the matching preview. The action button is enabled only while at
    /// least one material is selected.
    /// </summary>
    private void SetInfo()
    {
        int price = 0;
        GameObject objButton = null;
        GameObject objPrice = null;
        // The price tables are keyed by the base item's grade, not by the grades of the materials.
        int gradeIndex = Cache.Item.GetData(baseData.item_index).grade_index;
        switch (cardDropTypeEnum)
        {
            case CardDropTypeEnum.CARD_UPGRADE_OFFER:
                objButton = Function.FindChild(upgradeInfo, "ButtonUpgrade");
                objPrice = Function.FindChild(upgradeInfo, "LabelPrice");

                if (typeIndex.Equals(0))
                {
                    switch ((GradeEnum)gradeIndex)
                    {
                        case GradeEnum.NORMAL:
                            price = 50;
                            break;
                        case GradeEnum.RARE:
                            price = 126;
                            break;
                        case GradeEnum.SPECIAL:
                            price = 288;
                            break;
                        case GradeEnum.HERO:
                            price = 560;
                            break;
                        case GradeEnum.SUPER_HERO:
                            price = 800;
                            break;
                        case GradeEnum.LEGEND:
                            price = 1600;
                            break;
                    }
                    // The card upgrade cost grows with the number of materials. For example, a
                    // RARE base with three materials costs 126 × 3 = 378.
                    price *= offerDataList.Count;
                    SetExpectCardUpgradeInfo();
                }
                else
                {
                    // The equipment cost depends only on grade_index 1 to 6 and is not multiplied
                    // by the material count. Any other grade leaves the price at 0.
                    switch (gradeIndex)
                    {
                        case 1:
                            price = 25;
                            break;
                        case 2:
                            price = 63;
                            break;
                        case 3:
                            price = 144;
                            break;
                        case 4:
                            price = 280;
                            break;
                        case 5:
                            price = 400;
                            break;
                        case 6:
                            price = 800;
                            break;
                    }
                    SetExpectEquipmentUpgradeInfo();
                }
                break;
            case CardDropTypeEnum.CARD_PROMOTION_OFFER:
            case CardDropTypeEnum.CARD_AWAKE_OFFER:
                objButton = Function.FindChild(PromotionInfo, "ButtonPromotion");
                objPrice = Function.FindChild(PromotionInfo, "LabelPrice");

                // Awake mode and a LEGEND base in promotion mode match no table entry and keep a
                // price of 0.
                if (cardDropTypeEnum.Equals(CardDropTypeEnum.CARD_PROMOTION_OFFER))
                {
                    //진화 (도깨비불)
                    switch ((GradeEnum)gradeIndex)
                    {
                        case GradeEnum.NORMAL:
                            price = 781;
                            break;
                        case GradeEnum.RARE:
                            price = 3125;
                            break;
                        case GradeEnum.SPECIAL:
                            price = 12500;
                            break;
                        case GradeEnum.HERO:
                            price = 50000;
                            break;
                        case GradeEnum.SUPER_HERO:
                            price = 200000;
                            break;
                    }
                }
                SetExpectCardPromotionInfo();
                break;
        }
        // SelectUpgrade shows this value as the charge in the confirmation popup.
        currPrice = price;
        if (null != objPrice)
        {
            UILabel uiLabel = objPrice.GetComponent<UILabel>();
            if (null != uiLabel)
            {
                uiLabel.text = Function.MonetaryUnit(price);
            }
        }

        if (objButton)
        {
            UIImageButton uiButton = objButton.GetComponent<UIImageButton>();
            if (null != uiButton)
            {
                uiButton.isEnabled = 0 < offerDataList.Count;
            }
        }
    }

    /// <summary>
    /// Builds the card upgrade preview. It adds up expected experience (kept in expectPrice), soul
    /// and skill level-up chance over all materials, scales the chance by the base skill's current
    /// level, and writes the figures into labels under info.
    /// </summary>
    private void SetExpectCardUpgradeInfo()
    {
        int expectPrice = 0;
        int soul = 0;
        float abilityProb = 0;

        Model.ItemData baseData = Cache.Item.GetData(this.baseData.item_index);

        foreach (ItemData data in offerDataList)
        {
            float exp = (float)data.exp;
            Model.ItemData offeritemdata = Cache.Item.GetData(data.item_index);
            // Each material is ranked by how far its grade is below the base grade. Equal or
            // higher grade gives the largest soul, chance and experience share. One, two and three
            // grades lower give less. Four or more grades lower leaves exp unscaled and adds no
            // grade-based soul or chance.
            if (baseData.grade_index <= offeritemdata.grade_index)
            {
                soul += 8;
                abilityProb += 0.375f;
                exp *= 0.8f;
            }
            else if (1 >= baseData.grade_index - offeritemdata.grade_index)
            {
                soul += 4;
                abilityProb += 0.0465f;
                exp *= 0.4f;
            }
            else if (2 >= baseData.grade_index - offeritemdata.grade_index)
            {
                soul += 2;
                abilityProb += 0.0045f;
                exp *= 0.2f;
            }
            else if (3 >= baseData.grade_index - offeritemdata.grade_index)
            {
                exp *= 0.1f;
            }

            // Worked example: a material one grade below the base with exp 100, cost 5, RARE grade
            // and enchant_exp 10 adds 100 × 0.4 + (5 × 20 + 60) + 10 = 210 to expectPrice.
            float price = (offeritemdata.cost * 20);
            switch ((GradeEnum)offeritemdata.grade_index)
            {
                case GradeEnum.NORMAL:
                    price += 30;
                    break;
                case GradeEnum.RARE:
                    price += 60;
                    break;
                case GradeEnum.SPECIAL:
                    price += 90;
                    break;
                case GradeEnum.HERO:
                    price += 120;
                    break;
                case GradeEnum.SUPER_HERO:
                    price += 150;
                    break;
                case GradeEnum.LEGEND:
                    price += 180;
                    break;
            }
            float enchantExp = 0f;
            Model.ItemData item = Cache.Item.GetData(data.item_index);
            if (item != null)
            {
                enchantExp = item.enchant_exp;
            }

            // The result is rounded per material before it is added, so the total is a sum of
            // rounded values.
            expectPrice += Mathf.RoundToInt(exp + price + enchantExp);
            soul += item.enchant_soul;
            abilityProb += item.enchant_ability_prob;
        }

        // A higher current skill level lowers the chance. For example, 0.375 at level 3 becomes
        // 0.375 × 0.49 ≈ 0.184. Levels above 7 use a factor of 0.08.
        Model.AbilityLevelData abilityLevel = Cache.AbilityLevel.GetData(baseData.ability1);
        if (abilityLevel != null)
        {
            if (abilityLevel.level.Equals(1))
            {
                abilityProb *= 1.00f;
            }
            else if (abilityLevel.level.Equals(2))
            {
                abilityProb *= 0.70f;
            }
            else if (abilityLevel.level.Equals(3))
            {
                abilityProb *= 0.49f;
            }
            else if (abilityLevel.level.Equals(4))
            {
                abilityProb *= 0.34f;
            }
            else if (abilityLevel.level.Equals(5))
            {
                abilityProb *= 0.24f;
            }
            else if (abilityLevel.level.Equals(6))
            {
                abilityProb *= 0.17f;
            }
            else if (abilityLevel.level.Equals(7))
            {
                abilityProb *= 0.12f;
            }
            else
            {
                abilityProb *= 0.08f;
            }
        }

        //다음 레벨
        GameObject tooltip = Function.FindChild(info, "SkillLevel");
        if (tooltip && abilityLevel != null)
        {
            GameObject label = Function.FindChild(tooltip, "LabelPre");
            if (label)
            {
                UILabel tt = label.GetComponent<UILabel>();
                if (null != tt)
                {
                    tt.text = abilityLevel.level.ToString();
                }
            }
            label = Function.FindChild(tooltip, "LabelNext");
            if (label)
            {
                UILabel tt = label.GetComponent<UILabel>();
                if (null != tt)
                {
                    // The next skill level shown is capped at 10.
                    int nextlevel = Mathf.Clamp(abilityLevel.level + 1, 1, 10);
                    tt.text = nextlevel.ToString();
                }
            }
        }

        //다음 레벨업 확률
        tooltip = Function.FindChild(info, "SkillUpCompleteProp");
        if (tooltip)
        {
            GameObject label = Function.FindChild(tooltip, "LabelProp");
            if (label)
            {
                // Converts the chance to a percentage with one decimal and clamps it to 0–100. For
                // example, 0.18375 becomes 18.4.
                abilityProb = (float)System.Math.Round(abilityProb * 100, 1);
                abilityProb = Mathf.Clamp(abilityProb, 0, 100);
                UILabel tt = label.GetComponent<UILabel>();
                if (null != tt)
                {
                    tt.text = abilityProb + "%";
                }
            }
        }

        //점화 예상값
        tooltip = Function.FindChild(info, "ExpectGetExp");
        if (tooltip)
        {
            GameObject label = Function.FindChild(tooltip, "LabelValue");
            if (label)
            {
                // The experience label shows "MAX" when the base card's current exp plus the
                // expected gain reaches next_exp for level max_level − 1.
                int needExpValue = Cache.CardLevel.GetData(baseData.max_level - 1).next_exp;
                bool isMaxValue = 0 >= needExpValue - (this.baseData.exp + expectPrice);

                UILabel tt = label.GetComponent<UILabel>();
                if (null != tt)
                {
                    tt.text = (isMaxValue) ? "MAX" : expectPrice.ToString();
                }
            }
        }

        tooltip = Function.FindChild(info, "ExpectGetSoul");
        if (tooltip)
        {
            GameObject label = Function.FindChild(tooltip, "LabelValue");
            if (label)
            {
                // The soul label shows "MAX" when the base card's soul plus the expected soul
                // reaches its max_soul.
                bool isMaxValue = 0 >= this.baseData.max_soul - (this.baseData.soul + soul);

                UILabel tt = label.GetComponent<UILabel>();
                if (null != tt)
                {
                    tt.text = (isMaxValue) ? "MAX" : soul.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Returns false outside promotion mode. In promotion mode it returns false only when the
    /// candidate has the same item index as the base and the base item has no next_item_index.
    /// Otherwise it returns true.
    /// </summary>
    public bool IsCardPromotion(ItemData itemData)
    {
        if (this.dropType.Equals(CardDropTypeEnum.CARD_PROMOTION_OFFER))
        {
            Model.ItemData data = Cache.Item.GetData(this.baseData.item_index);
            if (this.baseData.item_index.Equals(itemData.item_index) &&
                0 >= data.next_item_index)
            {
                return false;
            }
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Fills the promotion or awake preview from the first selected material. It toggles the shine
    /// effect and the image, and passes the expected item, name, grade and awake count to
    /// expectGetCardInfo.
    /// </summary>
    private void SetExpectCardPromotionInfo()
    {
        bool isSetting = 0 < offerDataList.Count;
        bool isAwake = this.cardDropTypeEnum.Equals(CardDropTypeEnum.CARD_AWAKE_OFFER);

        GameObject tooltip = Function.FindChild(info, "EffectShine");
        if (tooltip)
        {
            GameObject child = Function.FindChild(tooltip, "Particle System");
            if (child)
            {
                child.SetActive(isSetting);
            }
        }

        //중앙 이름 표시
        tooltip = Function.FindChild(info, "Name");
        if (tooltip)
        {
            GameObject label = Function.FindChild(tooltip, "LabelName");
            if (label)
            {
                UILabel tt = label.GetComponent<UILabel>();
                if (null != tt)
                {
                    tt.text = (isSetting) ? LocalizeManager.Instance.GetCardString("N" + offerDataList[0].item_index.ToString()) : string.Empty;
                }
            }
        }

        //변경될 이미지 넣어주기
        tooltip = Function.FindChild(this.info, "SetImage");
        if (tooltip)
        {
            tooltip.SetActive(isSetting);

            if (isSetting)
            {
                Model.ItemData itemdata = Cache.Item.GetData(this.baseData.item_index);
                int nextIndex = this.baseData.item_index;
                // The next awake count is one more than the larger of the base and material awake
                // values. For example, base 1 and material 2 give 3. It is capped later by
                // max_awake.
                int nextAwake = (this.baseData.awake >= this.offerDataList[0].awake) ? this.baseData.awake : this.offerDataList[0].awake;
                nextAwake += 1;
                string nextName = (itemdata.item_type_index.Equals(1)) ? LocalizeManager.Instance.GetCardString("N" + this.baseData.item_index.ToString()) : LocalizeManager.Instance.GetItemString("N" + this.baseData.item_index.ToString());
                GradeEnum grade = (GradeEnum)((itemdata != null) ? itemdata.grade_index : 1);

                if (!isAwake)
                {
                    // In promotion mode the result becomes the base's next item only when the
                    // material has the same item index and a next item exists. Otherwise nextIndex
                    // is 0. Either way the shown grade goes up by one step.
                    if (this.baseData.item_index.Equals(this.offerDataList[0].item_index) && 0 < itemdata.next_item_index)
                    {
                        itemdata = Cache.Item.GetData(itemdata.next_item_index);
                        if (itemdata != null)
                        {
                            nextIndex = itemdata.item_index;
                            nextName = itemdata.name;
                        }
                    }
                    else
                    {
                        nextIndex = 0;
                    }
                    grade += 1;
                }

                //다음 객체값 셋팅
                expectGetCardInfo.SetData(
                    nextIndex,
                    nextName,
                    grade,
                    Mathf.Min(nextAwake, itemdata.max_awake),
                    this.cardDropTypeEnum.Equals(CardDropTypeEnum.CARD_PROMOTION_OFFER));

            }
        }
    }

    /// <summary>
    /// Estimates the equipment level after the mix. It adds grade-based experience per material to
    /// the current exp, walks the EquipLevel table to the highest level reached, and shows the step
    /// change and the progress toward the next step.
    /// </summary>
    private void SetExpectEquipmentUpgradeInfo()
    {
        //예상 레벨
        int expectLevel = 1;
        float expectExp = this.baseData.exp;
        float expectNextExp = 0;
        Model.ItemData baseData = Cache.Item.GetData(this.baseData.item_index);
        foreach (ItemData data in offerDataList)
        {
            Model.ItemData offerData = Cache.Item.GetData(data.item_index);
            if (baseData.grade_index <= offerData.grade_index)
            {
                expectExp += 100;
            }
            else if (1 >= baseData.grade_index - offerData.grade_index)
            {
                expectExp += 50;
            }
            else if (2 >= baseData.grade_index - offerData.grade_index)
            {
                expectExp += 25;
            }
            else if (3 >= baseData.grade_index - offerData.grade_index)
            {
                expectExp += 10;
            }
        }

        // Each pass advances one level while the total meets the previous threshold, then loads
        // the next threshold. Example with assumed table values 80 for level 1 and 200 for level 2
        // and a total of 100: levels 1 and 2 pass, level 3 fails, and the result is level 2 with
        // threshold 200.
        while (7 > expectLevel)
        {
            if (0 <= expectExp - expectNextExp)
            {
                if (6 > expectLevel)
                {
                    expectNextExp = Cache.EquipLevel.GetData(expectLevel).next_exp;
                }
                expectLevel++;
            }
            else
            {
                expectLevel--;
                break;
            }
        }
        // If the loop runs out without failing, the level reaches 7 and is clamped back to 6,
        // which is the top level.
        expectLevel = Mathf.Clamp(expectLevel, 1, 6);

        //강화 단계
        GameObject tooltip = Function.FindChild(info, "ExpectCount");
        if (tooltip)
        {
            GameObject label = Function.FindChild(tooltip, "LabelPre");
            if (label)
            {
                UILabel tt = label.GetComponent<UILabel>();
                if (null != tt)
                {
                    // Level 1 shows "0" and each higher level n shows "+(n−1)", so the top level 6
                    // shows "+5".
                    tt.text = ((1 < this.baseData.level) ? "+" + (this.baseData.level - 1) : "0");
                }
            }
            label = Function.FindChild(tooltip, "LabelNext");
            if (label)
            {
                UILabel tt = label.GetComponent<UILabel>();
                if (null != tt)
                {
                    tt.text = ((1 < expectLevel) ? "+" + (expectLevel - 1) : "0");
                }
            }

            label = Function.FindChild(tooltip, "LabelText");
            if (label)
            {
                UILabel tt = label.GetComponent<UILabel>();
                if (null != tt)
                {
                    tt.text = "(" + LocalizeManager.Instance.GetUIString("MAX") + " 5 " +
                        LocalizeManager.Instance.GetUIString("STEP") + ")";
                }
            }
        }

        //레벨업 잔여량
        tooltip = Function.FindChild(info, "ExpectUpgradeProgress");
        if (tooltip)
        {
            GameObject probar = Function.FindChild(tooltip, "Progress Bar");
            if (probar)
            {
                UISlider uiSlider = probar.GetComponent<UISlider>();
                if (null != uiSlider)
                {
                    //예상 - 전단계
                    int expectPreNextExp = ((1 < expectLevel) ? Cache.EquipLevel.GetData(expectLevel - 1).next_exp : 0);
                    // Rebases both values on the previous level's threshold. Continuing the
                    // example: 200 − 80 = 120 needed, 100 − 80 = 20 held, so the rate is 20 / 120
                    // ≈ 16.7%.
                    expectNextExp -= expectPreNextExp;
                    expectExp -= expectPreNextExp;

                    // A span of zero gives a rate of 0 to avoid dividing by zero. The top level
                    // always shows a full bar.
                    float rate = (0 < expectNextExp) ? (expectExp / expectNextExp) : 0;
                    rate = Mathf.Clamp01(rate);
                    //최대일때는 예외처리
                    uiSlider.sliderValue = (expectLevel.Equals(6)) ? 1 : rate;
                }

                GameObject pro = Function.FindChild(probar, "LabelProgress");
                if (pro)
                {
                    UILabel tt = pro.GetComponent<UILabel>();
                    if (null != tt)
                    {
                        tt.text = (System.Math.Round((uiSlider.sliderValue * 100), 1)) + "%";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the confirmation popup with currPrice and the management type that matches the mode.
    /// ApplyMix is set as its execute callback. With no materials selected it shows an
    /// empty-material error instead.
    /// </summary>
    private void SelectUpgrade()
    {
        if (isInit)
        {
            if (0 < offerDataList.Count)
            {
                GameObject obj = Resources.Load<GameObject>("Prefab/UI/Popup/UIPopupCardManagementConfirm");
                GameObject popup = Instantiate(obj) as GameObject;
                PopupSceneManger.Instance.AttachChildOnUIPanel(popup);
                PopupCardManagementConfirm confirm = popup.GetComponent<PopupCardManagementConfirm>();

                CardManagementTypeEnum type = CardManagementTypeEnum.NONE;
                switch (this.cardDropTypeEnum)
                {
                    case CardDropTypeEnum.CARD_UPGRADE_OFFER:
                        type = CardManagementTypeEnum.CARD_UPGRADE;
                        break;
                    case CardDropTypeEnum.CARD_PROMOTION_OFFER:
                        type = CardManagementTypeEnum.CARD_PROMOTION;
                        break;
                    case CardDropTypeEnum.CARD_AWAKE_OFFER:
                        type = CardManagementTypeEnum.CARD_AWAKE;
                        break;
                }
                confirm.ExecuteEvent = ApplyMix;
                confirm.SetChargeConfirm(Function.MonetaryUnit(currPrice), type, typeIndex.Equals(0));
                return;
            }

            ClientManager.Instance.SystemErrorMessage(Function.Find("UIPopup"), LocalizeManager.Instance.GetSystemString(typeIndex.Equals(0) ? "EMPTY_MATERIAL_CARD" : "EMPTY_MATERIAL_EQUIP"));
        }
    }

    /// <summary>
    /// Blocks popup input, shows the loading indicator, and sends the check request for the
    /// selected materials. On success MixCheckSuccess continues the chain. On failure
    /// RequestFailure undoes the blocking.
    /// </summary>
    IEnumerator ApplyMix()
    {
        if (isInit)
        {
            PopupSceneManger.Instance.EventReceive(false);
            ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);

            // Joins the material user_item_index values with commas and no trailing comma. For
            // example, three materials give "101,102,103".
            string offerList = string.Empty;
            int max = offerDataList.Count;
            for (int i = 0; max > i; i++)
            {
                offerList += offerDataList[i].user_item_index;
                if (!i.Equals(max - 1))
                {
                    offerList += ",";
                }
            }
            // The endpoint is chosen by card or equipment. The material parameter name is plural
            // only in upgrade mode.
            yield return StartCoroutine(ClientManager.Instance.http.Request((typeIndex.Equals(0)) ? "/CardMixCheck" : "/EquipMixCheck")
                                .AddParam("mix", ((int)this.UpgradeType).ToString())
                                .AddParam("user_item_index", baseData.user_item_index.ToString())
                                .AddParam(cardDropTypeEnum.Equals(CardDropTypeEnum.CARD_UPGRADE_OFFER) ? "offer_user_item_index_list" : "offer_user_item_index", offerList)
                                .DoPost(MixCheckSuccess, RequestFailure));
        }
    }

    /// <summary>
    /// The process request carries no parameters and is only reached after a successful check.
    /// </summary>
    IEnumerator MixCheckSuccess(string text)
    {
        yield return StartCoroutine(ClientManager.Instance.http.Request((typeIndex.Equals(0)) ? "/CardMixProcess" : "/EquipMixProcess")
                .DoPost(MixProcessSuccess, RequestFailure));
    }

    /// <summary>
    /// Applies the server result. It updates gold and inventory, reloads the resulting item into
    /// ElhazData.itemData, plays the card or equipment result effect, and then either reinitializes
    /// for another equipment upgrade or closes the popup.
    /// </summary>
    IEnumerator MixProcessSuccess(string text)
    {
        MixResult data = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<MixResult>(text);
        // When the server returns no item index, the result refers to the base item itself.
        if (0 >= data.user_item_index)
        {
            data.user_item_index = baseData.user_item_index;
        }
        // Gold is reduced locally for immediate display. The full user data request runs alongside
        // without being awaited.
        ElhazData.userDataRenewal.data.gold -= data.spend_gold;
        userGold.text = Function.MonetaryUnit(ElhazData.userDataRenewal.data.gold);
        StartCoroutine(DataRequest.Instance.RequestUserData());

        // itemData is cleared before the reload so that the later null check shows whether the
        // reload produced an item.
        ElhazData.itemData = null;
        yield return StartCoroutine(DataRequest.Instance.RequestItemData(true, baseData.user_item_index, data.user_item_index));

        // Consumed materials are removed from the inventory collection chosen by the base item's
        // type, because materials are taken to be of the same kind as the base.
        ItemTypeEnum itemType = (ItemTypeEnum)Cache.Item.GetData(this.baseData.item_index).item_type_index;
        for (int i = 0; offerDataList.Count > i; i++)
        {
            //소모
            long key = offerDataList[i].user_item_index;
            switch (itemType)
            {
                case ItemTypeEnum.CARD:
                    ElhazData.inventory.card.Remove(key);
                    break;
                case ItemTypeEnum.WEAPON:
                    ElhazData.inventory.weapon.Remove(key);
                    break;
                case ItemTypeEnum.ARMOR:
                    ElhazData.inventory.armor.Remove(key);
                    break;
                case ItemTypeEnum.TABARD:
                    ElhazData.inventory.tabard.Remove(key);
                    break;
                case ItemTypeEnum.ELEMENTAL:
                    ElhazData.inventory.elemental.Remove(key);
                    break;
            }
        }

        ClientManager.Instance.DestroyCommonLoading();

        // The effects play only when the reload returned an item. Otherwise the flow goes straight
        // to closing or reinitializing.
        if (ElhazData.itemData != null)
        {
            GameObject objEffect = null;
            if (typeIndex.Equals(0))
            {
                string preBaseImageName = "Image_" + baseData.item_index;
                string currBaseImageName = "Image_" + ElhazData.itemData.item_index;
                // Both the old and new card images are downloaded before the effect is built, so
                // the effect receives both textures.
                yield return StartCoroutine(Download.Instance.LoadData(preBaseImageName));
                yield return StartCoroutine(Download.Instance.LoadData(currBaseImageName));

                GameObject objTotal = Resources.Load<GameObject>("Prefab/Effect/UI/EffectCardUpgradeTotal");
                objEffect = Instantiate(objTotal) as GameObject;
                Function.AttachChild(Function.Find("UIPopup"), objEffect);

                CardUpgradeEffect settexture = objEffect.GetComponent<CardUpgradeEffect>();
                Object obj = Download.Instance.GetData(preBaseImageName) as Object;
                Texture texture_1 = obj as Texture;
                obj = Download.Instance.GetData(currBaseImageName) as Object;
                Texture texture_2 = obj as Texture;

                settexture.SetData(
                    LocalizeManager.Instance.GetCardString("N" + baseData.item_index.ToString()),
                    texture_1,
                    LocalizeManager.Instance.GetCardString("N" + ElhazData.itemData.item_index.ToString()),
                    texture_2);

                //결과창 세팅                            
                PopupCardUpgradeResult setdata = objEffect.GetComponent<PopupCardUpgradeResult>();
                // The result popup is prepared first. The intro animation can be skipped with a
                // click, and then the result runs with the old item, the new item and the mix
                // type.
                yield return StartCoroutine(setdata.Init(Cache.Item.GetData(baseData.item_index).character_set_index));

                Animator anim = objEffect.GetComponent<Animator>();
                if (null != anim)
                {
                    yield return StartCoroutine(WaitAnimator(anim, true));
                }
                yield return StartCoroutine(setdata.Run(baseData, ElhazData.itemData, (int)this.UpgradeType));
            }
            else //장비면 진행 연출 대기
            {
                // For equipment, only an upgrade plays effects. An intro, which can be skipped, is
                // followed by the result screen. The result screen stays until the mouse button is
                // held down.
                if (UpgradeType.Equals(UPGRADETYPE.Upgrade))
                {
                    GameObject itemUpgradeIntro = Resources.Load<GameObject>("Prefab/Effect/UI/EffectItemUpgradeIntro");
                    GameObject itemUpgradeResult = Resources.Load<GameObject>("Prefab/Effect/UI/EffectItemUpgradeResult");

                    //일반인트로 
                    objEffect = Instantiate(itemUpgradeIntro) as GameObject;
                    Function.AttachChild(Function.Find("UIPopup"), objEffect);
                    SetEquipResultData(objEffect, baseData.item_index, ElhazData.itemData.item_index, null, false);

                    Animator anim = objEffect.GetComponent<Animator>();
                    if (null != anim)
                    {
                        yield return StartCoroutine(WaitAnimator(anim, true));
                    }
                    Destroy(objEffect);

                    //일반
                    objEffect = Instantiate(itemUpgradeResult) as GameObject;
                    Function.AttachChild(Function.Find("UIPopup"), objEffect);
                    SetEquipResultData(objEffect, baseData.item_index, ElhazData.itemData.item_index, ElhazData.itemData, true);
                    anim = objEffect.GetComponent<Animator>();
                    if (null != anim)
                    {
                        yield return StartCoroutine(WaitAnimator(anim, false));
                    }
                    while (!Input.GetMouseButton(0))
                    {
                        yield return null;
                    }
                }
            }
            // Clears the base item and removes the last effect object. Reinitializing below sets a
            // new base.
            baseData = null;
            Destroy(objEffect);
        }

        PopupSceneManger.Instance.EventReceiveOnly2DActive();

        // After an equipment upgrade the popup stays open on the new item. Every other mix
        // restores the building value, raises RenewalEvent and destroys the popup.
        if (UpgradeType.Equals(UPGRADETYPE.Upgrade) && typeIndex.Equals(1))
        {
            Init(typeIndex, ElhazData.itemData, this.cardDropTypeEnum);
        }
        else
        {
            // The building value is restored only if Init captured a value above NONE's integer
            // value.
            if (0 < (int)currBuildingEnum)
            {
                ElhazData.enterBuildingEnum = currBuildingEnum;
            }
            if (RenewalEvent != null)
            {
                RenewalEvent();
            }
            Destroy(gameObject);
        }

        // Marks that a mix has happened, so a later Exit raises RenewalEvent for equipment and
        // does not hand the original card back through ElhazData.itemData.
        this.isUpgrade = true;

        if (!cardDropTypeEnum.Equals(CardDropTypeEnum.CARD_UPGRADE_OFFER))
        {
            if (promotionOfferSlot)
            {
                promotionOfferSlot.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets the before and after item indices on the equipment effect. For the result screen only,
    /// it also fills in the name, grade, step, type, job, stat bonuses and set effect text.
    /// </summary>
    private void SetEquipResultData(GameObject effect, int preItemIndex, int currItemIdex, ItemData currBaseData, bool isResult)
    {
        EquipUpgradeEffect effectObj = effect.GetComponent<EquipUpgradeEffect>();
        effectObj.SetData(preItemIndex, currItemIdex);

        if (isResult)
        {
            Model.ItemData itemdata = Cache.Item.GetData(currBaseData.item_index);
            string skill = string.Empty;
            string setEffect = string.Empty;

            if (itemdata != null)
            {
                // Each shown stat is the cached base value plus the item's own bonus. A line is
                // added only when that sum is positive, and a second line is joined with a
                // newline.
                int plus = itemdata.damage + currBaseData.damage;
                if (0 < plus)
                {
                    skill = LocalizeManager.Instance.GetUIString("STRIKING_POWER") + " +" + plus;
                }
                plus = itemdata.health + currBaseData.health;
                if (0 < plus)
                {
                    skill += (string.IsNullOrEmpty(skill) ? string.Empty : "\n") + LocalizeManager.Instance.GetUIString("HEALTH") + " +" + plus;
                }

                if (0 < itemdata.effect_set_index)
                {
                    setEffect = LocalizeManager.Instance.GetEffectString("T" + itemdata.effect_set_index.ToString());
                }

                effectObj.SetData(
                    LocalizeManager.Instance.GetEquipString("N" + currBaseData.item_index.ToString()),
                    (GradeEnum)itemdata.grade_index,
                    (1 < currBaseData.level) ? (currBaseData.level - 1).ToString() : string.Empty,
                    ((ItemTypeEnum)itemdata.item_type_index).ToString(),
                    ((JobEnum)itemdata.job_index).ToString(),
                    skill,
                    setEffect);
            }
        }
    }

    /// <summary>
    /// Waits out one Animator state. It first waits until the layer 0 state reports a length above
    /// zero, counting that delay, and then waits for the remaining length minus the delay. With
    /// isSkip set, a mouse button release ends the wait early.
    /// </summary>
    IEnumerator WaitAnimator(Animator anim, bool isSkip)
    {
        //잠시 딜레이를 준다.
        float delayTime = 0f;

        //이펙트의 총 실행 시간
        float waitSeconds = 0.0f;
        float rateTime = 0f;

        //애니메이션 길이를 얻을 때까지 대기한다.
        while (0f >= (waitSeconds = anim.GetCurrentAnimatorStateInfo(0).length))
        {
            yield return null;
            delayTime += Time.deltaTime;
        }

        // Example: a length of 2 seconds with 0.1 seconds spent waiting for it leaves about 1.9
        // more seconds of frames.
        while ((waitSeconds - delayTime) > (rateTime += Time.deltaTime))
        {
            if (isSkip && Input.GetMouseButtonUp(0))
            {
                break;
            }
            yield return null;
        }

    }

    /// <summary>
    /// Shows the server's error reason, removes the loading indicator and turns popup input back
    /// on. The popup stays open and the selected materials are kept.
    /// </summary>
    IEnumerator RequestFailure(string text, Result result)
    {
        PopupSceneManger.Instance.SystemErrorMessageOnUIPanel(LocalizeManager.Instance.GetServerSystemString(result.reason));
        ClientManager.Instance.DestroyCommonLoading();
        PopupSceneManger.Instance.EventReceiveOnly2DActive();
        yield break;
    }

    /// <summary>
    /// While the list is flipped, the main slot and menu are hidden and the "impossible" text sits
    /// at y = −50. Otherwise it sits at y = −330. The text only moves while it is visible.
    /// </summary>
    private void FlipEvent(bool isFlip)
    {
        if (null != mainSlot)
        {
            mainSlot.SetActive(!isFlip);
        }

        if (null != categoryMenu)
        {
            categoryMenu.SetActive(!isFlip);
        }

        if (impossibleText.gameObject.activeSelf)
        {
            int setY = -50;
            if (!isFlip)
            {
                setY = -330;
            }
            impossibleText.transform.localPosition = new Vector3(0, setY, -12f);
        }
    }

    IEnumerator Option()
    {
        if (isInit)
        {
            CityManager.Instance.Option();
        }
        yield break;
    }

    /// <summary>
    /// Message, GoldCharge and CashCharge each open another screen through CityManager and then
    /// close this popup through Clear.
    /// </summary>
    private void Message()
    {
        if (isInit)
        {
            CityManager.Instance.Message();
            Clear();
        }
    }

    private void GoldCharge()
    {
        if (isInit)
        {
            CityManager.Instance.Shop(3);
            Clear();
        }
    }

    private void CashCharge()
    {
        if (isInit)
        {
            CityManager.Instance.Shop(4);
            Clear();
        }
    }

    /// <summary>
    /// Restores the building value, raises ToolTipCloseEvent and destroys the popup without raising
    /// CloseEvent or RenewalEvent.
    /// </summary>
    private void Clear()
    {
        if (isInit)
        {
            ElhazData.enterBuildingEnum = currBuildingEnum;
            if (ToolTipCloseEvent != null)
            {
                ToolTipCloseEvent();
            }
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Starts the tutorial for awake or promotion mode. Upgrade mode does nothing.
    /// </summary>
    IEnumerator Help()
    {
        switch (cardDropTypeEnum)
        {
            case CardDropTypeEnum.CARD_AWAKE_OFFER:
                yield return StartCoroutine(CityManager.Instance.SelectTypeTutorial(SelectionTypeTutorialEnum.CARD_AWAKE));
                break;
            case CardDropTypeEnum.CARD_PROMOTION_OFFER:
                yield return StartCoroutine(CityManager.Instance.SelectTypeTutorial(SelectionTypeTutorialEnum.CARD_PROMOTION));
                break;
        }
    }

    /// <summary>
    /// Closes the popup. After an equipment upgrade has completed it raises RenewalEvent. Otherwise
    /// it raises CloseEvent, and for cards with no completed mix it first puts the base item into
    /// ElhazData.itemData for the receiver.
    /// </summary>
    private void Exit()
    {
        if (isInit)
        {
            ElhazData.enterBuildingEnum = currBuildingEnum;
            if (UpgradeType.Equals(UPGRADETYPE.Upgrade) && typeIndex.Equals(1) &&
                RenewalEvent != null && isUpgrade)
            {
                RenewalEvent();
            }
            else if (CloseEvent != null)
            {
                if (!isUpgrade && typeIndex.Equals(0))
                {
                    ElhazData.itemData = this.baseData;
                }
                CloseEvent();
            }
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Shows the progress bar tooltip through CityManager only when a tooltip object is assigned.
    /// </summary>
    private void ProgressBarTooltip()
    {
        if (toolTip)
        {
            CityManager.Instance.ProgressBarTooltip(toolTip);
        }
    }
}
