using System;
using Packet2;
using UnityEngine;

/// <summary>
/// 카드 관리 (Prefab/UI/PopupScene/PopupCardManagementScene) - 카드 목록, 선택한 카드의 장비 슬롯, 장비 목록
/// </summary>
public class CardManagementManager : MonoBehaviour
{
    public ItemListManager cardListManager;
    public ItemListManager equipmentListManager;

    /// <summary> 선택한 카드의 장비 슬롯 (무기, 방어구, 전용장비, 정령) /// </summary>
    public EquipmentSlotData[] equipmentSlot = new EquipmentSlotData[4];

    /// <summary> 장비 슬롯마다 장비를 놓는 곳 /// </summary>
    public ManagementItemObject[] equipmentDrop = new ManagementItemObject[4];

    private long cardUserItemIndex = 0;

    void Start()
    {
        // 카드를 고르기 전에는 빈 슬롯
        foreach (EquipmentSlotData slot in equipmentSlot)
        {
            slot.SlotClear();
        }

        cardListManager.CardInit((int)CardListSortEnum.ALL);
        cardListManager.CardListRefresh(CardSelectTypeEnum.CARD_STORAGE, CardDropTypeEnum.CARD_UPGRADE_OFFER);
        equipmentListManager.EquipmentInit(4, true);
        equipmentListManager.EquipmentListRefresh();

        PopupSceneManger.Instance.ViewPopupScene();
    }

    /// <summary>
    /// 카드 슬롯에 놓인 카드 - 그 카드의 장비 슬롯 (장착중인 장비 표시)
    /// </summary>
    private void SetCard(ItemData data)
    {
        cardUserItemIndex = data.user_item_index;

        ItemData[] equip = { ElhazData.inventory.GetWeaponData(data.equip1), ElhazData.inventory.GetArmorData(data.equip2),
                             ElhazData.inventory.GetTabardData(data.equip3), ElhazData.inventory.GetElementalData(data.equip4) };
        for (int i = 0; equipmentSlot.Length > i; i++)
        {
            equipmentSlot[i].SlotClear();
            equipmentSlot[i].Init(cardUserItemIndex, i + 1);
            if (null != equip[i])
            {
                equipmentSlot[i].InitSet(equip[i]);
            }
        }

        EquipmentRenewal();
    }

    /// <summary>
    /// 장비 슬롯에 놓인 장비 - 그 슬롯에 장착 (부위가 다르면 슬롯이 거절)
    /// </summary>
    private void SetEquipment(ItemData data)
    {
        int index = Array.FindIndex(equipmentDrop, drop => drop.itemData == data);
        equipmentDrop[index].Close();
        equipmentSlot[index].SetData(data, Cache.Item.GetData(data.item_index).item_type_index - (int)ItemTypeEnum.WEAPON);
    }

    /// <summary>
    /// 장착, 해제, 강화 이후 장비 목록 갱신
    /// </summary>
    private void EquipmentRenewal()
    {
        equipmentListManager.EquipmentListRefresh(ElhazData.inventory.GetCardData(cardUserItemIndex));
    }

    /// <summary>
    /// 장착중인 장비 슬롯을 누르면 그 장비의 강화
    /// </summary>
    private void EquipmentSelect(GameObject slot)
    {
        ElhazData.itemData = slot.GetComponent<EquipmentSlotData>().GetData();
        EquipmentUpgrade();
    }

    private void Exit()
    {
        PopupSceneManger.Instance.CloseScene();
    }

    /// <summary>
    /// 장비 강화 - 대상 장비는 ElhazData.itemData
    /// </summary>
    private void EquipmentUpgrade()
    {
        GameObject popup = Instantiate(Resources.Load("Prefab/UI/Popup/UIPopupUpgrade")) as GameObject;
        Function.AttachChild(Function.Find("UIPopup"), popup);

        PopupUpgradeManger upgradeManger = popup.GetComponent<PopupUpgradeManger>();
        upgradeManger.RenewalEvent = EquipmentRenewal;
        upgradeManger.Init(1, ElhazData.itemData, CardDropTypeEnum.CARD_UPGRADE_OFFER);
    }
}
