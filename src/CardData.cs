/*
 * Totals a card's combat stats from three sources: the cached item definition for the packet's
 * item_index, the per-card upgrade values in the packet, and the gear in its four equip slots.
 * Every constructor resolves baseData and then runs one of the two totalling methods, so the stats
 * are ready as soon as the card is built. Player cards read gear from the local user's inventory,
 * and only when that user owns the card. Monster cards read gear from system items and also add
 * the packet's add_ bonuses. Gear only ever raises damage and health.
 */
using UnityEngine;
using Model;
using Packet2;
using ItemData = Model.ItemData;

public class CardData
{
    /// <summary>
    /// Static item definition from Cache.Item; the per-card packet in variableData holds the
    /// upgrades, the owner user_index and the equip1 to equip4 slot values.
    /// </summary>
    public ItemData baseData = new ItemData();
    public Packet2.ItemData variableData = new Packet2.ItemData();

	public CardData(Packet2.ItemData itemData)
	{
        this.variableData = itemData;
        this.baseData = Cache.Item.GetData(itemData.item_index);
        
		SetTotalStatus();
    }

    /// <summary>
    /// Used for monster cards: the totals come from SetTotalStatusForMonster instead of the player
    /// inventory path.
    /// </summary>
    public CardData(Packet2.ItemData itemData, bool isMonster)
    {
        this.variableData = itemData;
        this.baseData = Cache.Item.GetData(itemData.item_index);

        SetTotalStatusForMonster();
    }

    /// <summary>
    /// Builds from a definition alone; variableData keeps the instance from its field initializer,
    /// so upgrades and gear are read from that default packet.
    /// </summary>
    public CardData(int itemIndex)
    {
        this.baseData = Cache.Item.GetData(itemIndex);
        SetTotalStatus();
    }

    #region 총합 계산값들;
    public int damage
    {
        get;
        set;
    }

    public int defense
    {
        get;
        set;
    }

    public int speed
    {
        get;
        set;
    }

    public int dexterity
    {
        get;
        set;
    }

    public int health
    {
        get;
        set;
    }

    public int equipDamage
    {
        get;
        set;
    }

    public int equipHealth
    {
        get;
        set;
    }
    #endregion

    public void SetTotalStatus()
    {
        // The gear totals are reset before summing, so calling this again recomputes the totals
        // instead of stacking earlier bonuses on top.
        equipDamage = 0;
        equipHealth = 0;

        // Gear keys index the local user's inventory, so gear counts only when the card's owner is
        // the current user; other players' cards are totalled without gear.
        if (this.variableData.user_index.Equals(ElhazData.userDataRenewal.data.user_index))
        {
            // A slot value above zero means equipped and is the key into that slot's collection;
            // each piece adds its definition's stats (zero if the cache has none) plus its own
            // upgrade stats.
            if (0 < this.variableData.equip1)
            {
                ItemData weaponItem = Cache.Item.GetData(ElhazData.inventory.weapon[this.variableData.equip1].item_index);
                equipDamage += (weaponItem != null ? weaponItem.damage : 0) + ElhazData.inventory.weapon[this.variableData.equip1].damage;
                equipHealth += (weaponItem != null ? weaponItem.health : 0) + ElhazData.inventory.weapon[this.variableData.equip1].health;
            }

            if (0 < this.variableData.equip2)
            {
                ItemData armorItem = Cache.Item.GetData(ElhazData.inventory.armor[this.variableData.equip2].item_index);
                equipDamage += (armorItem != null ? armorItem.damage : 0) + ElhazData.inventory.armor[this.variableData.equip2].damage;
                equipHealth += (armorItem != null ? armorItem.health : 0) + ElhazData.inventory.armor[this.variableData.equip2].health;
            }

            if (0 < this.variableData.equip3)
            {
                ItemData tabardItem = Cache.Item.GetData(ElhazData.inventory.tabard[this.variableData.equip3].item_index);
                equipDamage += (tabardItem != null ? tabardItem.damage : 0) + ElhazData.inventory.tabard[this.variableData.equip3].damage;
                equipHealth += (tabardItem != null ? tabardItem.health : 0) + ElhazData.inventory.tabard[this.variableData.equip3].health;
            }

            if (0 < this.variableData.equip4)
            {
                ItemData elementalItem = Cache.Item.GetData(ElhazData.inventory.elemental[this.variableData.equip4].item_index);
                equipDamage += (elementalItem != null ? elementalItem.damage : 0) + ElhazData.inventory.elemental[this.variableData.equip4].damage;
                equipHealth += (elementalItem != null ? elementalItem.health : 0) + ElhazData.inventory.elemental[this.variableData.equip4].health;
            }
        }
        // Example: base damage 10, upgrade 3, and a weapon with definition 5 plus upgrade 2 gives
        // 10 + 3 + 7 = 20; defense, speed and dexterity skip gear.
        damage = this.baseData.damage + this.variableData.damage + equipDamage;
        health = this.baseData.health + this.variableData.health + equipHealth;
        defense = this.baseData.defense + this.variableData.defense;
        speed = this.baseData.speed + this.variableData.speed;
        dexterity = this.baseData.dexterity + this.variableData.dexterity;


    }

    public void SetTotalStatusForMonster()
    {
        equipDamage = 0;
        equipHealth = 0;

        // Unlike the player path there is no owner check: each positive slot is a system item id
        // resolved through Cache.SystemItem, whose item_index then gives the definition.
        if (0 < this.variableData.equip1)
        {
            Packet2.ItemData weaponItem = Cache.SystemItem.GetData(this.variableData.equip1);
            ItemData weaponItemData = Cache.Item.GetData(weaponItem.item_index);
            equipDamage += (weaponItemData != null ? weaponItemData.damage : 0) + weaponItem.damage;
            equipHealth += (weaponItemData != null ? weaponItemData.health : 0) + weaponItem.health;
        }

        if (0 < this.variableData.equip2)
        {
            Packet2.ItemData armorItem = Cache.SystemItem.GetData(this.variableData.equip2);
            ItemData armorItemData = Cache.Item.GetData(armorItem.item_index);
            equipDamage += (armorItemData != null ? armorItemData.damage : 0) + armorItem.damage;
            equipHealth += (armorItemData != null ? armorItemData.health : 0) + armorItem.health;
        }

        if (0 < this.variableData.equip3)
        {
            Packet2.ItemData tabardItem = Cache.SystemItem.GetData(this.variableData.equip3);
            ItemData tabardItemData = Cache.Item.GetData(tabardItem.item_index);
            equipDamage += (tabardItemData != null ? tabardItemData.damage : 0) + tabardItem.damage;
            equipHealth += (tabardItemData != null ? tabardItemData.health : 0) + tabardItem.health;
        }

        if (0 < this.variableData.equip4)
        {
            Packet2.ItemData elementalItem = Cache.SystemItem.GetData(this.variableData.equip4);
            ItemData elementalItemData = Cache.Item.GetData(elementalItem.item_index);
            equipDamage += (elementalItemData != null ? elementalItemData.damage : 0) + elementalItem.damage;
            equipHealth += (elementalItemData != null ? elementalItemData.health : 0) + elementalItem.health;
        }


        // Monster totals also add the packet's add_damage and add_health; for example, base health
        // 100, upgrade 20, add 10 and armor 30 plus 5 gives 165.
        damage = this.baseData.damage + this.variableData.damage + this.variableData.add_damage + equipDamage;
        health = this.baseData.health + this.variableData.health + this.variableData.add_health + equipHealth;
        defense = this.baseData.defense + this.variableData.defense;
        speed = this.baseData.speed + this.variableData.speed;
        dexterity = this.baseData.dexterity + this.variableData.dexterity;
    }
}
