/*
 * Item records exchanged with the server, plus the combined view built from them. BaseItemData
 * holds per-instance stats, and the user, session and system subclasses each add their own index.
 * Each of those converts to ItemData, which joins a base record from Cache.Item, a copy of the
 * stats, the equipped items found in the logged-in user's inventory, and totals derived from all
 * three. Several constructors copy by reflection, matching public properties by name.
 */
using System;
using UnityEngine;

namespace Packet
{
  public class BaseItemData : Result
  {
    public BaseItemData() { }

    /// <summary>
    /// For every public property of the object being built, inherited ones included, copies the
    /// same-named property of the source; names the source lacks stay at their defaults. Level and
    /// damage carry over, for example, but user_item_index has no counterpart here and is dropped.
    /// A same-named property of an incompatible type makes SetValue throw.
    /// </summary>
    public BaseItemData(UserItemData userItemData)
    {
      Type type = this.GetType();
      System.Reflection.PropertyInfo[] props = type.GetProperties();
      Type item = userItemData.GetType();

      for (int i = 0; i < props.Length; i++)
      {
        System.Reflection.PropertyInfo prop = item.GetProperty(props[i].Name);

        if (prop != null)
        {
          props[i].SetValue(this, prop.GetValue(userItemData, null), null);
        }
      }
    }

    /// <summary>
    /// Same name-matching copy from a session item; session_item_index is not carried over.
    /// </summary>
    public BaseItemData(SesstionItemData sesstionItemData)
    {
      Type type = this.GetType();
      System.Reflection.PropertyInfo[] props = type.GetProperties();
      Type item = sesstionItemData.GetType();

      for (int i = 0; i < props.Length; i++)
      {
        System.Reflection.PropertyInfo prop = item.GetProperty(props[i].Name);

        if (prop != null)
        {
          props[i].SetValue(this, prop.GetValue(sesstionItemData, null), null);
        }
      }
    }

    /// <summary>
    /// Same copy from a system item; system_item_index is not carried over.
    /// </summary>
    public BaseItemData(SystemItemData systemItemData)
    {
      Type type = this.GetType();
      System.Reflection.PropertyInfo[] props = type.GetProperties();
      Type item = systemItemData.GetType();

      for (int i = 0; i < props.Length; i++)
      {
        System.Reflection.PropertyInfo prop = item.GetProperty(props[i].Name);

        if (prop != null)
        {
          props[i].SetValue(this, prop.GetValue(systemItemData, null), null);
        }
      }
    }

    public int item_index { get; set; }

    public int level { get; set; }
    public int exp { get; set; }

    public int damage { get; set; }
    public int defense { get; set; }
    public int mental { get; set; }
    public int leadership { get; set; }
    public int power { get; set; }
    public int speed { get; set; }
    public int resistance { get; set; }
    public int dexterity { get; set; }
    public int health { get; set; }

    public int add_damage { get; set; }
    public int add_defense { get; set; }
    public int add_mental { get; set; }
    public int add_leadership { get; set; }
    public int add_power { get; set; }
    public int add_speed { get; set; }
    public int add_resistance { get; set; }
    public int add_dexterity { get; set; }
    public int add_health { get; set; }

    public int ability1 { get; set; }
    public int ability2 { get; set; }
    public int ability3 { get; set; }
    public int ability4 { get; set; }

    public int ability1_required_level { get; set; }
    public int ability2_required_level { get; set; }
    public int ability3_required_level { get; set; }
    public int ability4_required_level { get; set; }

    public int awake { get; set; }

    public int quantity { get; set; }

    public int soul { get; set; }
    public int max_soul { get; set; }

    public string register_time { get; set; }
  }

  public class UserItemData : BaseItemData
  {
    public UserItemData() { }
    /// <summary>
    /// Sets the user-specific fields first, then copies stats from variableData by name. When
    /// variableData is a plain BaseItemData, as the constructors here create it, it has none of
    /// those user fields, so the values set above survive. A null variableData throws.
    /// </summary>
    public UserItemData(ItemData itemData)
    {
      this.user_item_index = itemData.user_item_index;
      this.user_team_index = itemData.user_team_index;
      this.team_index = itemData.team_index;
      this.user_index = itemData.user_index;
      this.is_lock = itemData.is_lock;
      this.position = itemData.position;
      this.leader = itemData.leader;
      this.sub_leader = itemData.sub_leader;
      this.equip1 = itemData.equip1;
      this.equip2 = itemData.equip2;
      this.equip3 = itemData.equip3;
      this.equip4 = itemData.equip4;

      Type type = this.GetType();
      System.Reflection.PropertyInfo[] props = type.GetProperties();
      Type item = itemData.variableData.GetType();

      for (int i = 0; i < props.Length; i++)
      {
        System.Reflection.PropertyInfo prop = item.GetProperty(props[i].Name);

        if (prop != null)
        {
          props[i].SetValue(this, prop.GetValue(itemData.variableData, null), null);
        }
      }
    }

    public long user_item_index { get; set; }
    public int user_team_index { get; set; }
    public int team_index { get; set; }
    public int user_index { get; set; }

    public int is_lock { get; set; }
    public int position { get; set; }
    public int leader { get; set; }
    public int sub_leader { get; set; }

    public long equip1 { get; set; }
    public long equip2 { get; set; }
    public long equip3 { get; set; }
    public long equip4 { get; set; }

    public int price { get; set; }
  }

  public class SesstionItemData : BaseItemData
  {
    public SesstionItemData() { }

    public int session_item_index { get; set; }
  }

  public class SystemItemData : BaseItemData
  {
    public SystemItemData() { }

    public int system_item_index { get; set; }
  }

  public class ItemData : Result
  {
    public ItemData() { }
    /// <summary>
    /// Shallow copy: reference properties such as baseData, variableData and the equipN_data links
    /// end up shared with the source.
    /// </summary>
    public ItemData(ItemData itemData)
    {
      Type type = this.GetType();
      System.Reflection.PropertyInfo[] props = type.GetProperties();
      Type item = itemData.GetType();

      for (int i = 0; i < props.Length; i++)
      {
        System.Reflection.PropertyInfo prop = item.GetProperty(props[i].Name);

        if (prop != null)
        {
          props[i].SetValue(this, prop.GetValue(itemData, null), null);
        }
      }
    }
    /// <summary>
    /// Only the base record is looked up and the stats are empty; equipment and totals are not
    /// resolved.
    /// </summary>
    public ItemData(int itemIndex)
    {
      this.SetItemData(itemIndex);
    }

    /// <summary>
    /// Converts a user item into the full view in this order: base lookup, user fields, a fresh
    /// stat copy, then equipment and totals. forces is 1 when the item's owner is the logged-in
    /// user and 2 otherwise.
    /// </summary>
    public ItemData(UserItemData userItemData)
    {
      this.SetItemData(userItemData.item_index);

      this.user_item_index = userItemData.user_item_index;
      this.user_team_index = userItemData.user_team_index;
      this.team_index = userItemData.team_index;
      this.user_index = userItemData.user_index;
      this.is_lock = userItemData.is_lock;
      this.position = userItemData.position;
      this.leader = userItemData.leader;
      this.sub_leader = userItemData.sub_leader;
      this.equip1 = userItemData.equip1;
      this.equip2 = userItemData.equip2;
      this.equip3 = userItemData.equip3;
      this.equip4 = userItemData.equip4;
      this.price = userItemData.price;
      this.forces = ElhazData.userInfo.userIndex == userItemData.user_index ? 1 : 2;

      this.variableData = new BaseItemData(userItemData);
      this.SetEquipData(); // 장착 아이템 정보를 찾아 TotalStatus 에 반영해줌
    }

    /// <summary>
    /// Beyond the copied stats, a session item keeps only its session index; its equipment is still
    /// looked up in the logged-in user's inventory.
    /// </summary>
    public ItemData(SesstionItemData sesstionItemData)
    {
      this.SetItemData(sesstionItemData.item_index);

      this.session_item_index = sesstionItemData.session_item_index;
      this.variableData = new BaseItemData(sesstionItemData);
      this.SetEquipData(); // 장착 아이템 정보를 찾아 TotalStatus 에 반영해줌
    }

    /// <summary>
    /// A system item likewise keeps only system_item_index beyond its copied stats.
    /// </summary>
    public ItemData(SystemItemData systemItemData)
    {
      this.SetItemData(systemItemData.item_index);

      this.system_item_index = systemItemData.system_item_index;
      this.variableData = new BaseItemData(systemItemData);
      this.SetEquipData(); // 장착 아이템 정보를 찾아 TotalStatus 에 반영해줌
    }

    // 유닛, 아이템 공통
    public int item_index { get; set; }

    public int system_item_index { get; set; }
    public int session_item_index { get; set; }

    public long user_item_index { get; set; }
    public int user_team_index { get; set; }
    public int team_index { get; set; }
    public int user_index { get; set; }



    public int is_lock { get; set; }
    public int position { get; set; }
    public int leader { get; set; }
    public int sub_leader { get; set; }

    public long equip1 { get; set; }
    public long equip2 { get; set; }
    public long equip3 { get; set; }
    public long equip4 { get; set; }
    public int price { get; set; }

    /// <summary>
    /// Static definition from Cache.Item, or null when the index was not found there.
    /// </summary>
    public Model.ItemData baseData { get; set; }
    /// <summary>
    /// Per-instance stats such as level, exp and the add_* bonuses.
    /// </summary>
    public BaseItemData variableData { get; set; }

    public int forces { get; set; }

    public int total_damage { get; set; }
    public int total_defense { get; set; }
    public int total_speed { get; set; }
    public int total_dexterity { get; set; }
    public int total_health { get; set; }

    /// <summary>
    /// Resolved equipment for slots equip1 to equip4; assigned only by SetEquipData.
    /// </summary>
    public ItemData equip1_data { get; set; }
    public ItemData equip2_data { get; set; }
    public ItemData equip3_data { get; set; }
    public ItemData equip4_data { get; set; }

    /// <summary>
    /// Sums over the equipped items of cached base plus per-instance damage and health, rebuilt by
    /// SetTotalStatus.
    /// </summary>
    public int equipDamage { get; set; }
    public int equipHealth { get; set; }

    /// <summary>
    /// Damage and health include equipment, while defense, speed and dexterity are only base plus
    /// add_*. baseData must be non-null, as must each linked item's baseData and variableData.
    /// </summary>
    public void SetTotalStatus()
    {
      this.equipDamage = 0;
      this.equipHealth = 0;

      if (this.equip1_data != null)
      {
        // Each equipped item adds its cached base value (0 if not cached) plus its own
        // per-instance value.
        Model.ItemData equipData = Cache.Item.GetData(this.equip1_data.baseData.item_index);
        this.equipDamage += (equipData != null ? equipData.damage : 0) + this.equip1_data.variableData.damage;
        this.equipHealth += (equipData != null ? equipData.health : 0) + this.equip1_data.variableData.health;
      }

      if (this.equip2_data != null)
      {
        Model.ItemData equipData = Cache.Item.GetData(this.equip2_data.baseData.item_index);
        this.equipDamage += (equipData != null ? equipData.damage : 0) + this.equip2_data.variableData.damage;
        this.equipHealth += (equipData != null ? equipData.health : 0) + this.equip2_data.variableData.health;
      }

      if (this.equip3_data != null)
      {
        Model.ItemData equipData = Cache.Item.GetData(this.equip3_data.baseData.item_index);
        this.equipDamage += (equipData != null ? equipData.damage : 0) + this.equip3_data.variableData.damage;
        this.equipHealth += (equipData != null ? equipData.health : 0) + this.equip3_data.variableData.health;
      }

      if (this.equip4_data != null)
      {
        Model.ItemData equipData = Cache.Item.GetData(this.equip4_data.baseData.item_index);
        this.equipDamage += (equipData != null ? equipData.damage : 0) + this.equip4_data.variableData.damage;
        this.equipHealth += (equipData != null ? equipData.health : 0) + this.equip4_data.variableData.health;
      }

      // Example: base damage 100, add_damage 5, variable damage 10, and one weapon with cached
      // damage 20 and variable damage 3 give equipDamage 23 and total_damage 138.
      this.total_damage = this.baseData.damage
                        + this.variableData.add_damage
                        + this.variableData.damage
                        + this.equipDamage;

      this.total_health = this.baseData.health
                        + this.variableData.add_health
                        + this.variableData.health
                        + this.equipHealth;

      this.total_defense = this.baseData.defense + this.variableData.add_defense;
      this.total_speed = this.baseData.speed + this.variableData.add_speed;
      this.total_dexterity = this.baseData.dexterity + this.variableData.add_dexterity;
    }

    /// <summary>
    /// Uses the logged-in user's current inventory, whoever owns this item.
    /// </summary>
    public void SetEquipData()
    {
      this.SetEquipData(ElhazData.userInfo.inventoryOb.Data);
    }

    /// <summary>
    /// Each slot id is matched by user_item_index in its own list: equip1 in weaponList, equip2 in
    /// armorList, equip3 in elementalList, equip4 in tabardList. An id of 0 or less means an empty
    /// slot, and an id that is not found leaves the existing link unchanged. A null inventory skips
    /// every lookup, but totals are recomputed in every case.
    /// </summary>
    public void SetEquipData(Inven inventory)
    {
      if (inventory != null)
      {
        if (this.equip1 > 0)
        {
          ItemData found = inventory.weaponList.Find(delegate (ItemData data)
          {
            return data.user_item_index == equip1;
          });

          if (found != null)
          {
            this.equip1_data = found;
          }
        }
        if (this.equip2 > 0)
        {
          ItemData found = inventory.armorList.Find(delegate (ItemData data)
          {
            return data.user_item_index == equip2;
          });

          if (found != null)
          {
            this.equip2_data = found;
          }
        }
        if (this.equip3 > 0)
        {
          ItemData found = inventory.elementalList.Find(delegate (ItemData data)
          {
            return data.user_item_index == equip3;
          });

          if (found != null)
          {
            this.equip3_data = found;
          }
        }
        if (this.equip4 > 0)
        {
          ItemData found = inventory.tabardList.Find(delegate (ItemData data)
          {
            return data.user_item_index == equip4;
          });

          if (found != null)
          {
            this.equip4_data = found;
          }
        }
      }

      this.SetTotalStatus();
    }

    /// <summary>
    /// baseData becomes null when the index is missing from the cache, and the totals step then
    /// throws on it. variableData is reset to an empty record, so callers that copy stats must
    /// assign variableData after this call, as the constructors above do.
    /// </summary>
    private void SetItemData(int itemIndex)
    {
      Model.ItemData itemData = Cache.Item.GetData(itemIndex);
      if (itemData != null)
      {
        this.baseData = itemData;
      }
      else
      {
        this.baseData = null;
      }

      this.variableData = new BaseItemData();
    }
  }
}
