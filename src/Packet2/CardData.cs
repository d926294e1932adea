/*
 * Builds a character's battle stats from a card and recomputes them as modifiers change. The
 * CharacterData constructor copies base stats from master data and sums base, per-user and added
 * values into total_status. It stores equipment bonuses in equip_status and, when a building level
 * is given, derives a facility bonus into post_status. It then calls SetEndStatus, which folds all
 * of these together with the increase and decrease sets into end_status. After changing
 * increase_status or decrease_status, callers must call SetEndStatus again, or end_status and
 * max_health keep their old values. Ability slots become EffectSetData objects, and GetAbilityList
 * filters them by the item's level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Packet2
{
	/// <summary>
	/// A Result subclass, so a character also carries the common response fields such as success
	/// and error.
	/// </summary>
	public class CharacterData : Result
	{
		public CharacterData(){}

		/// <summary>
		/// forces is stored unchanged. buildingLevelIndex selects the facility bonus only when it
		/// is above 0. The order matters: end_status is filled from total_status, then SetEndStatus
		/// runs, and only then are the health values set.
		/// </summary>
		public CharacterData(CardData cardData, int buildingLevelIndex, int forces)
		{
			item_index = cardData.baseData.item_index;
			position = cardData.variableData.position;
			this.forces = forces;
			base_data = cardData.baseData;
			user_data = cardData.variableData;
			base_status = new Status();
			base_status.damage = cardData.baseData.damage;
			base_status.defense = cardData.baseData.defense;
			base_status.dexterity = cardData.baseData.dexterity;
			base_status.health = cardData.baseData.health;
			base_status.speed = cardData.baseData.speed;
			equip_status = new Status();
			equip_status.damage = cardData.equipDamage;
			equip_status.health = cardData.equipHealth;
			total_status = new Status();
			// Damage and health add the base, per-user and added values. For example, base damage
			// 100, user damage 20 and add_damage 5 give 125. Defense, dexterity and speed are
			// taken directly from the card.
			total_status.damage = cardData.baseData.damage + cardData.variableData.damage + cardData.variableData.add_damage;
			total_status.defense = cardData.defense;
			total_status.dexterity = cardData.dexterity;
			total_status.health = cardData.baseData.health + cardData.variableData.health + cardData.variableData.add_health;
			total_status.speed = cardData.speed;
			increase_status = new Status();
			// Clearing the buff and debuff sets means the first SetEndStatus call adds no
			// modifiers.
			increase_status.StatusClear();
			decrease_status = new Status();
			decrease_status.StatusClear();
			end_status = new Status();
			end_status.StatusClear();
			post_status = new Status();
			// For an index of 0 or below, every field of post_status stays at its default of zero.
			if (buildingLevelIndex > 0)
			{
				// post_status holds only the bonus, a percentage of total_status, and SetEndStatus
				// adds it on top. For example, total damage 125 and a building damage value of 10
				// give 12.5, which rounds away from zero to 13.
				post_status.damage = (int)Math.Round(total_status.damage * (Cache.BuildingLevel.GetData(buildingLevelIndex).damage * 0.01), MidpointRounding.AwayFromZero);
				post_status.health = (int)Math.Round(total_status.health * (Cache.BuildingLevel.GetData(buildingLevelIndex).max_health * 0.01), MidpointRounding.AwayFromZero);
			}
			// SetEndStatus reads end_status.health as the previous maximum, so it must hold the
			// total health before that call.
			end_status.damage = total_status.damage;
			end_status.defense = total_status.defense;
			end_status.dexterity = total_status.dexterity;
			end_status.health = total_status.health;
			end_status.speed = total_status.speed;
			SetEndStatus();
			// This overwrites any amount SetEndStatus added to current_health, so a new character
			// starts at full end health.
			current_health = end_status.health;
			max_health = end_status.health;
			ability = new CharacterAbilityLevelData();
			// Only slot values above 0 create an effect set. The same instance is stored both in
			// ability and in the matching abilityN property.
			if (cardData.variableData.ability1 > 0)
			{
				ability.ability1 = ability1 = new EffectSetData(cardData.variableData.ability1);
			}
			if (cardData.variableData.ability2 > 0)
			{
				ability.ability2 = ability2 = new EffectSetData(cardData.variableData.ability2);
			}
			if (cardData.variableData.ability3 > 0)
			{
				ability.ability3 = ability3 = new EffectSetData(cardData.variableData.ability3);
			}
			if (cardData.variableData.ability4 > 0)
			{
				ability.ability4 = ability4 = new EffectSetData(cardData.variableData.ability4);
			}
		}

		public int item_index { get; set; }

		public int current_health { get; set; }

		public int max_health { get; set; }

		public int self_target_index { get; set; }

		public int position { get; set; }

		public int forces { get; set; }

		public string tag { get; set; }

		public StatisticsData statistics { get; set; }

		public Model.ItemData base_data { get; set; }

		public ItemData user_data { get; set; }

		public Experience experience { get; set; }

		public Status base_status { get; set; }
		public Status equip_status { get; set; }
		public Status increase_status { get; set; }//増加ステータス
		public Status decrease_status { get; set; }//減少ステータス
		public Status total_status { get; set; }
		public Status end_status { get; set; }//最終ステータス
		public Status post_status { get; set; }//施設ステータス

		public CharacterAbilityLevelData ability { get; set; }

        public EffectSetData ability1 { get; set; }

        public EffectSetData ability2 { get; set; }

        public EffectSetData ability3 { get; set; }

        public EffectSetData ability4 { get; set; }

		public List<EffectSetData> active { get; set; }

		public List<EffectSetData> passive { get; set; }

		/// <summary>
		/// ユーザーが保持しているアビリティを返します
		/// </summary>
		public List<EffectSetData> GetAbilityList(ItemData userItemData)
		{
			// Abilities come from this character, while the level and required levels come from
			// the argument's item. For example, at level 10 a slot that requires level 15 is left
			// out. The list keeps slot order 1 to 4 and is empty when nothing is unlocked.
			Model.ItemData itemData = Cache.Item.GetData(userItemData.item_index);
			List<EffectSetData> list = new List<EffectSetData>();
			if (ability1 != null && userItemData.level >= itemData.ability1_required_level)
			{
				list.Add(ability1);
			}
			if (ability2 != null && userItemData.level >= itemData.ability2_required_level)
			{
				list.Add(ability2);
			}
			if (ability3 != null && userItemData.level >= itemData.ability3_required_level)
			{
				list.Add(ability3);
			}
			if (ability4 != null && userItemData.level >= itemData.ability4_required_level)
			{
				list.Add(ability4);
			}
			return list;
		}

        /// <summary>
        /// Returns the ability level of the first unlocked ability whose effect set matches. It
        /// returns 0 when no ability matches or the matching slot is still locked.
        /// </summary>
        public int GetAbilityLevelIndex(ItemData itemData, int effectSetIndex)
        {
            List<EffectSetData> list = GetAbilityList(itemData);
            EffectSetData data = list.Find(data2 =>
            {
                return data2.effect_set_index == effectSetIndex;
            });
            if (data != null)
            {
                return data.ability_level_index;
            }
            return 0;
        }

        /// <summary>
        /// Each final stat is total plus the flat modifiers plus a net rate, clamped to ±95
        /// percent, that applies only to the total part. For example, total 200, equip 30, post 20,
        /// increase 10 and a net rate of 20−5=15 give 200+30+20+10+30=290. The int cast truncates
        /// toward zero. Defense, dexterity and speed get no equip or post terms. When max health
        /// drops, current_health is left unchanged.
        /// </summary>
        public void SetEndStatus()
        {
            // Captures the previous maximum before it is recomputed, so a health increase can be
            // passed on to current_health.
            int health = end_status.health;
            int increase1_rate = Mathf.Clamp(increase_status.damageRate - decrease_status.damageRate, -95, 95);
            int increase2_rate = Mathf.Clamp(increase_status.healthRate - decrease_status.healthRate, -95, 95);
            int increase3_rate = Mathf.Clamp(increase_status.defenseRate - decrease_status.defenseRate, -95, 95);
            int increase4_rate = Mathf.Clamp(increase_status.dexterityRate - decrease_status.dexterityRate, -95, 95);
            int increase5_rate = Mathf.Clamp(increase_status.speedRate - decrease_status.speedRate, -95, 95);
            end_status.damage = total_status.damage + equip_status.damage + post_status.damage + increase_status.damage - decrease_status.damage + (int)(total_status.damage * increase1_rate * 0.01);
            end_status.health = total_status.health + equip_status.health + post_status.health + increase_status.health - decrease_status.health + (int)(total_status.health * increase2_rate * 0.01);
            end_status.defense = total_status.defense + increase_status.defense - decrease_status.defense + (int)(total_status.defense * increase3_rate * 0.01);
            end_status.dexterity = total_status.dexterity + increase_status.dexterity - decrease_status.dexterity + (int)(total_status.dexterity * increase4_rate * 0.01);
            end_status.speed = total_status.speed + increase_status.speed - decrease_status.speed + (int)(total_status.speed * increase5_rate * 0.01);
            // These fields hold only the clamped net of increase and decrease, with no base value:
            // ±80 damage, ±50 heal, ±35 for both critical rates, ±55 block and ±65 counter.
            end_status.damageMagnification = Mathf.Clamp(increase_status.damageMagnification - decrease_status.damageMagnification, -80, 80);
            end_status.healMagnification = Mathf.Clamp(increase_status.healMagnification - decrease_status.healMagnification, -50, 50);
            end_status.criticalRate = Mathf.Clamp(increase_status.criticalRate - decrease_status.criticalRate, -35, 35);
            end_status.abilityCriticalRate = Mathf.Clamp(increase_status.abilityCriticalRate - decrease_status.abilityCriticalRate, -35, 35);
            end_status.blockRate = Mathf.Clamp(increase_status.blockRate - decrease_status.blockRate, -55, 55);
            end_status.counterRate = Mathf.Clamp(increase_status.counterRate - decrease_status.counterRate, -65, 65);
            max_health = end_status.health;
            //最大HPが増加している場合
            if (health < max_health)
            {
                current_health += max_health - health;
            }
        }
    }
}

namespace Packet2
{
	/// <summary>
	/// The stat container used for every layer of CharacterData. All its fields are ints that start
	/// at 0.
	/// </summary>
	public class Status
	{
		public Status(){}

		/// <summary>
		/// 物理攻撃力
		/// </summary>
		public int damage { get; set; }

		/// <summary>
		/// 体力
		/// </summary>
		public int health { get; set; }

		/// <summary>
		/// 物理防御力
		/// </summary>
		public int defense { get; set; }

		/// <summary>
		/// 精神防御力
		/// </summary>
		public int dexterity { get; set; }

		/// <summary>
		/// 行動順
		/// </summary>
		public int speed { get; set; }

		/// <summary>
		/// 物理攻撃力率％
		/// </summary>
		public int damageRate { get; set; }

		/// <summary>
		/// HP率％
		/// </summary>
		public int healthRate { get; set; }

		/// <summary>
		/// 物理防御力率％
		/// </summary>
		public int defenseRate { get; set; }

		/// <summary>
		/// 精神防御力率％
		/// </summary>
		public int dexterityRate { get; set; }

		/// <summary>
		/// 行動順率％
		/// </summary>
		public int speedRate { get; set; }

		/// <summary>
		/// 物理ダメージ以外被加算
		/// </summary>
		public int damageMagnification { get; set; }

		/// <summary>
		/// 治療力被加算
		/// </summary>
		public int healMagnification { get; set; }

		/// <summary>
		/// 物理攻撃力クリティカル率
		/// </summary>
		public int criticalRate { get; set; }

		/// <summary>
		/// 物理攻撃能力以外クリティカル率
		/// </summary>
		public int abilityCriticalRate { get; set; }

		/// <summary>
		/// 物理ダメージ完全無効率
		/// </summary>
		public int blockRate { get; set; }

		/// <summary>
		/// 物理ダメージ反射率
		/// </summary>
		public int counterRate { get; set; }

		/// <summary>
        /// ステータスを全て0にします
		/// </summary>
        public void StatusClear()
        {
            damage = 0;
            health = 0;
            defense = 0;
            dexterity = 0;
            speed = 0;
            damageRate = 0;
            healthRate = 0;
            defenseRate = 0;
            dexterityRate = 0;
            speedRate = 0;
            damageMagnification = 0;
            healMagnification = 0;
            criticalRate = 0;
            abilityCriticalRate = 0;
            blockRate = 0;
            counterRate = 0;
        }
	}
}
