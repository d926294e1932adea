/*
 * Declares more list wrappers for Packet row types and the combat model of a character.
 * CharacterData is built from a CardData and a building level index. It copies base, normal and
 * total stats into separate Status objects and derives a building bonus into post_status.
 * SetEndStatus then combines total, post and the increase and decrease modifiers into end_status,
 * which also seeds current and max health. CharacterAbilityLevelData holds up to four ability
 * slots and filters them by the card's level through Cache.Item.
 */
using System.Collections.Generic;

namespace Packet
{
	public class BuildingInfo : Result
	{
		public System.Collections.Generic.List<BuildingData> data { get; set; }
	}
	public class TrainingInfo : Result
	{
		public System.Collections.Generic.List<TrainingData> data { get; set; }
	}
	public class SupportInfo : Result
	{
		public System.Collections.Generic.List<SupportData> data { get; set; }
	}
	public class TalkInfo : Result
	{
		public System.Collections.Generic.List<TalkData> data { get; set; }
	}
	public class Team : Result
	{
		public System.Collections.Generic.List<ItemData> data { get; set; }
	}
	public class Trace : Result
	{
		public System.Collections.Generic.List<TraceData> data { get; set; }
	}
	public class ShopItem : Result
	{
		public System.Collections.Generic.List<ShopItemData> item { get; set; }
	}
	public class UserScoreInfo : Result
	{
		public System.Collections.Generic.List<UserScoreData> data { get; set; }
	}
	public class UserScoreData : Result
	{
		public int user_score_index { get; set; }
		public int user_index { get; set; }
		public int score_index { get; set; }
		public int score { get; set; }
		public string last_update_time { get; set; }
		public string register_time { get; set; }
	}
	public class Queue : Result
	{
		public System.Collections.Generic.List<QueueData> data { get; set; }
	}
	public class FriendInfo : Result
	{
		public System.Collections.Generic.List<FriendData> data { get; set; }
	}
	public class ItemInfo : Result
	{
		public System.Collections.Generic.List<UserItemData> data { get; set; }
	}
	public class Map : Result
	{
		public System.Collections.Generic.List<MapData> data { get; set; }
	}
	public class MessageInfo : Result
	{
		public System.Collections.Generic.List<MessageData> data { get; set; }
	}
	public class PvpCheckInfo : Result
	{
		public System.Collections.Generic.List<ItemData> data { get; set; }
	}
	/// <summary>
	/// Groups an int victory value, the representative character item index, the TimelineData
	/// sequence, per-team StatisticsInfo and rewards.
	/// </summary>
	public class PvpProcessInfo : Result
	{
		public int victory { get; set; }
		public int rep_character_item_index { get; set; }
		public System.Collections.Generic.List<TimelineData> timeline { get; set; }
		public StatisticsInfo statistics { get; set; }
		public System.Collections.Generic.List<RewardData> reward { get; set; }
	}
	public class PvpUserInfo : Result
	{
		public System.Collections.Generic.List<PvpUserData> data { get; set; }
	}
	/// <summary>
	/// A flat row of identity fields, building and city placement, eight base stats, level and dur,
	/// and current and max tp, ap and dp.
	/// </summary>
	public class PvpUserData : Result
	{
		public int score { get; set; }
		public int user_building_index { get; set; }
		public int building_index { get; set; }
		public int city_index { get; set; }
		public string name { get; set; }
		public int country_index { get; set; }
		public int thumbnail { get; set; }
		public int damage { get; set; }
		public int defense { get; set; }
		public int mental { get; set; }
		public int leadership { get; set; }
		public int power { get; set; }
		public int speed { get; set; }
		public int resistance { get; set; }
		public int dexterity { get; set; }
		public int level { get; set; }
		public int dur { get; set; }
		public int user_index { get; set; }
		public int tp { get; set; }
		public int ap { get; set; }
		public int dp { get; set; }
		public int max_tp { get; set; }
		public int max_ap { get; set; }
		public int max_dp { get; set; }
	}
	/// <summary>
	/// The parameterless constructor leaves every Status, ability and list null. SetEndStatus on
	/// such an instance throws until increase_status, decrease_status, total_status and end_status
	/// are assigned.
	/// </summary>
	public class CharacterData : Result
	{
		public CharacterData() { }
		/// <summary>
		/// A buildingLevelIndex of zero or less means no building bonus; forces is stored as given.
		/// </summary>
		public CharacterData(CardData cardData, int buildingLevelIndex, int forces)
		{
			this.item_index = cardData.baseData.item_index;
			this.position = cardData.variableData.position;
			this.forces = forces;
			this.base_data = cardData.baseData;
			this.user_data = cardData.variableData;
			// Three source layers are kept apart: base_status from baseData, normal_status from
			// variableData and total_status from the card's own combined values. Only the five
			// core stats are filled, so their rate and bonus fields stay zero.
			base_status = new Status();
			base_status.damage = cardData.baseData.damage;
			base_status.defense = cardData.baseData.defense;
			base_status.dexterity = cardData.baseData.dexterity;
			base_status.health = cardData.baseData.health;
			base_status.speed = cardData.baseData.speed;
			normal_status = new Status();
			normal_status.damage = cardData.variableData.damage;
			normal_status.defense = cardData.variableData.defense;
			normal_status.dexterity = cardData.variableData.dexterity;
			normal_status.health = cardData.variableData.health;
			normal_status.speed = cardData.variableData.speed;
			total_status = new Status();
			total_status.damage = cardData.damage;
			total_status.defense = cardData.defense;
			total_status.dexterity = cardData.dexterity;
			total_status.health = cardData.health;
			total_status.speed = cardData.speed;
			increase_status = new Status();
			// StatusClear zeroes the flat stats and the bonus values but not the five Rate fields;
			// on these new objects those are already zero, so all modifiers start neutral.
			increase_status.StatusClear();
			decrease_status = new Status();
			decrease_status.StatusClear();
			end_status = new Status();
			end_status.StatusClear();
			// post_status is created only here; without a building level it stays null and
			// SetEndStatus treats its damage and health as 0. The bonus is a percentage of
			// total_status rounded half away from zero, and only damage and health receive it. For
			// example, a total damage of 250 with a level damage of 12 gives 250 * 0.12 = 30, and
			// a product of 12.5 would become 13.
			if ( buildingLevelIndex > 0 )
			{
				post_status = new Status();
				post_status.damage = (int)System.Math.Round(total_status.damage * (Cache.BuildingLevel.GetData(buildingLevelIndex).damage * 0.01), System.MidpointRounding.AwayFromZero);
				post_status.health = (int)System.Math.Round(total_status.health * (Cache.BuildingLevel.GetData(buildingLevelIndex).max_health * 0.01), System.MidpointRounding.AwayFromZero);
			}
			// end_status first mirrors total_status. SetEndStatus then recomputes these five from
			// total, post and the still-zero modifiers, so damage and health end up as total plus
			// the post bonus.
			end_status.damage = total_status.damage;
			end_status.defense = total_status.defense;
			end_status.dexterity = total_status.dexterity;
			end_status.health = total_status.health;
			end_status.speed = total_status.speed;
			SetEndStatus();
			// Both health values are taken after SetEndStatus, so they include the building health
			// bonus. For example, a total health of 1000 with a max_health level value of 15 gives
			// a post bonus of 150 and 1150 here.
			current_health = end_status.health;
			max_health = end_status.health;
			// Only ability ids above 0 create an EffectSetData; empty slots stay null, and
			// GetAbilityList skips them.
			ability = new CharacterAbilityLevelData();
			if ( cardData.variableData.ability1 > 0 ) ability.ability1 = new Packet2.EffectSetData(cardData.variableData.ability1);
			if ( cardData.variableData.ability2 > 0 ) ability.ability2 = new Packet2.EffectSetData(cardData.variableData.ability2);
			if ( cardData.variableData.ability3 > 0 ) ability.ability3 = new Packet2.EffectSetData(cardData.variableData.ability3);
			if ( cardData.variableData.ability4 > 0 ) ability.ability4 = new Packet2.EffectSetData(cardData.variableData.ability4);
		}
		public int item_index { get; set; }
		public int state { get; set; }
		public int current_health { get; set; }
		public int max_health { get; set; }
		public int self_target_index { get; set; }
		public int position { get; set; }
		public int code { get; set; }
		public int forces { get; set; }
		public bool prozen { get; set; }
		public bool invincible { get; set; }
		public bool stun { get; set; }
		public bool immune { get; set; }
		public string tag { get; set; }
		public StatisticsData statistics { get; set; }
		public Model.ItemData base_data { get; set; }
		public Packet2.ItemData user_data { get; set; }
		public Experience experience { get; set; }
		public Status base_status { get; set; }
		public Status normal_status { get; set; }
		public Status add_status { get; set; }
		public Status increase_status { get; set; }
		public Status decrease_status { get; set; }
		public Status total_status { get; set; }
		public Status end_status { get; set; }
		public Status post_status { get; set; }
		public CharacterAbilityLevelData ability { get; set; }
		public System.Collections.Generic.List<Packet2.EffectSetData> active { get; set; }
		public System.Collections.Generic.List<Packet2.EffectSetData> passive { get; set; }

		/// <summary>
		/// Recomputes end_status from total_status, post_status and the net of increase_status
		/// minus decrease_status; call it again after changing either modifier object. Each net
		/// rate is clamped to -95..95, applied to the total only, then cast to int, which truncates
		/// toward zero. For example, total damage 200, post 30, increase damage 10 and a net rate
		/// of 20 - 5 = 15 give 200 + 30 + 10 - 0 + 30 = 270.
		/// </summary>
		public void SetEndStatus()
		{
			int damageRate = UnityEngine.Mathf.Clamp(increase_status.damageRate-decrease_status.damageRate, -95, 95);
			int healthRate = UnityEngine.Mathf.Clamp(increase_status.healthRate-decrease_status.healthRate, -95, 95);
			int defenseRate = UnityEngine.Mathf.Clamp(increase_status.defenseRate - decrease_status.defenseRate, -95, 95);
			int dexterityRate = UnityEngine.Mathf.Clamp(increase_status.dexterityRate - decrease_status.dexterityRate, -95, 95);
			int speedRate = UnityEngine.Mathf.Clamp(increase_status.speedRate - decrease_status.speedRate, -95, 95);
			// A null post_status contributes 0, so characters without a building level use total
			// plus modifiers alone.
			int postDamage = post_status != null ? post_status.damage : 0;
			int postHealth = post_status != null ? post_status.health : 0;
			end_status.damage = total_status.damage + postDamage + increase_status.damage - decrease_status.damage + (int)(total_status.damage * damageRate * 0.01);
			end_status.health = total_status.health + postHealth + increase_status.health - decrease_status.health + (int)(total_status.health * healthRate * 0.01);
			// Defense, dexterity and speed get no post bonus, only the flat and rate modifiers.
			end_status.defense = total_status.defense + increase_status.defense - decrease_status.defense + (int)(total_status.defense * defenseRate * 0.01);
			end_status.dexterity = total_status.dexterity + increase_status.dexterity - decrease_status.dexterity + (int)(total_status.dexterity * dexterityRate * 0.01);
			end_status.speed = total_status.speed + increase_status.speed - decrease_status.speed + (int)(total_status.speed * speedRate * 0.01);
			// These six end values are only the clamped net of increase minus decrease, with no
			// base from total_status; for example, a net criticalRate of 50 is stored as 35.
			end_status.damageMagnification = UnityEngine.Mathf.Clamp(increase_status.damageMagnification - decrease_status.damageMagnification, -80, 80);
			end_status.healMagnification = UnityEngine.Mathf.Clamp(increase_status.healMagnification - decrease_status.healMagnification, -50, 50);
			end_status.criticalRate = UnityEngine.Mathf.Clamp(increase_status.criticalRate - decrease_status.criticalRate, -35, 35);
			end_status.abilityCriticalRate = UnityEngine.Mathf.Clamp(increase_status.abilityCriticalRate - decrease_status.abilityCriticalRate, -35, 35);
			end_status.blockRate = UnityEngine.Mathf.Clamp(increase_status.blockRate - decrease_status.blockRate, -55, 55);
			end_status.counterRate = UnityEngine.Mathf.Clamp(increase_status.counterRate - decrease_status.counterRate, -65, 65);
		}
	}
	public class Experience
	{
		public int before_level { get; set; }
		public float before_value_per { get; set; }
		public int level_up_count { get; set; }
		public int add_value { get; set; }
		public int after_level { get; set; }
		public int before_base_value { get; set; }
		public int before_next_value { get; set; }
		public int after_base_value { get; set; }
		public int min_value { get; set; }
		public int max_level { get; set; }
		public int after_next_value { get; set; }
		public float after_value_per { get; set; }
		public int after_value { get; set; }
		public int min_level { get; set; }
		public int before_value { get; set; }
		public int max_value { get; set; }
	}	
	/// <summary>
	/// Serves both as an absolute stat block and as a modifier set: the five core stats, the five
	/// percentage rates read by SetEndStatus, and six bonus values.
	/// </summary>
	public class Status
	{
		public int damage { get; set; }
		public int health { get; set; }
		public int defense { get; set; }
		public int dexterity { get; set; }
		public int speed { get; set; }
		public int damageRate { get; set; }
		public int healthRate { get; set; }
		public int defenseRate { get; set; }
		public int dexterityRate { get; set; }
		public int speedRate { get; set; }
		public int damageMagnification { get; set; }
		public int healMagnification { get; set; }
		public int criticalRate { get; set; }
		public int abilityCriticalRate { get; set; }
		public int blockRate { get; set; }
		public int counterRate { get; set; }
		public void StatusClear()
		{
			damage = 0;
			health = 0;
			defense = 0;
			dexterity = 0;
			speed = 0;
			damageMagnification = 0;
			healMagnification = 0;
			criticalRate = 0;
			abilityCriticalRate = 0;
			blockRate = 0;
			counterRate = 0;
		}
	}
	public class CharacterAbilityLevelData
	{
		public Packet2.EffectSetData ability1 { get; set; }
		public Packet2.EffectSetData ability2 { get; set; }
		public Packet2.EffectSetData ability3 { get; set; }
		public Packet2.EffectSetData ability4 { get; set; }

		/// <summary>
		/// Returns the unlocked abilities in slot order 1 to 4. A slot counts when it is set and
		/// the card's level is at least the required level from the Cache.Item definition. For
		/// example, level 10 with required levels 1, 10, 20 and 30 yields ability1 and ability2.
		/// </summary>
		public List<Packet2.EffectSetData> GetAbilityList(Packet2.ItemData userItemData)
		{
			Model.ItemData itemData = Cache.Item.GetData(userItemData.item_index);
			var abilityData = new List<Packet2.EffectSetData>();
			if ( ability1 != null && userItemData.level >= itemData.ability1_required_level ) abilityData.Add(ability1);
			if ( ability2 != null && userItemData.level >= itemData.ability2_required_level ) abilityData.Add(ability2);
			if ( ability3 != null && userItemData.level >= itemData.ability3_required_level ) abilityData.Add(ability3);
			if ( ability4 != null && userItemData.level >= itemData.ability4_required_level ) abilityData.Add(ability4);
			return abilityData;
		}
		/// <summary>
		/// Searches only the unlocked abilities, so a matching effect set in a locked or empty slot
		/// still returns 0. With duplicates, the lowest slot wins because Find returns the first
		/// match.
		/// </summary>
		public int GetAbilityLevelIndex(Packet2.ItemData itemData, int effectSetIndex)
		{
			List<Packet2.EffectSetData> activeEffectList = GetAbilityList(itemData);
			Packet2.EffectSetData hitEffectSetData = activeEffectList.Find(data => data.effect_set_index == effectSetIndex);
			return hitEffectSetData != null ? hitEffectSetData.ability_level_index : 0;
		}
	}
}
