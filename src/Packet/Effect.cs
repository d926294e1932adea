/*
 * Carries effect-set packets. EffectSetList wraps a list of EffectSetData, and each EffectSetData
 * can hold a list of EffectData entries under the effect key. An EffectSetData is filled in one of
 * two ways: by deserialization through its parameterless constructor, or from the ability-level
 * cache by index. When built from the cache, only the fields the cache record supplies are set.
 * Every type here derives from Result, so each one also carries the shared status fields.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using Cache;

namespace Packet
{
	public class EffectSetList : Result
	{
		public EffectSetList ()
		{
		}

		/// <summary>
		/// Null until it is deserialized or assigned, because the constructor does not create the
		/// list.
		/// </summary>
		[DataMember (Name = "data")]
		public List<EffectSetData> data { get; set; }
	}

	public class EffectSetData : Result
	{
		public EffectSetData ()
		{
		}

		/// <summary>
		/// Looks up the ability-level record for the index and copies its matching fields across.
		/// When the lookup returns null, every property keeps its default of 0, 0f or null. The
		/// cooldown, remaining, retain, count, duration, effect_text and effect members are never
		/// set here. An instance built this way holds them at their defaults until something else
		/// assigns them.
		/// </summary>
		public EffectSetData (int abilityLevelIndex)
		{
			Model.AbilityLevelData abilityLevelData = AbilityLevel.GetData (abilityLevelIndex);
			if (abilityLevelData != null) {
				this.ability_level_index = abilityLevelData.ability_level_index;
				this.internal_ability1 = abilityLevelData.internal_ability1;
				this.internal_ability2 = abilityLevelData.internal_ability2;
				this.internal_ability3 = abilityLevelData.internal_ability3;
				this.critical_prob = abilityLevelData.critical_prob;
				this.ability_index = abilityLevelData.ability_index;
				this.extra_prev_effect_set_index = abilityLevelData.extra_prev_effect_set_index;
				this.start_turn_count = abilityLevelData.start_turn_count;
				this.delay_turn_count = abilityLevelData.delay_turn_count;
				this.rank = abilityLevelData.rank;
				this.ability_property_index = abilityLevelData.ability_property_index;
				this.next_ability = abilityLevelData.next_ability;
				this.motion = abilityLevelData.motion;
				this.level = abilityLevelData.level;
				this.extra_next_effect_set_index = abilityLevelData.extra_next_effect_set_index;
				this.extra_prob = abilityLevelData.extra_prob;
				Model.EffectSetData effectSetData = EffectSet.GetData (abilityLevelData.effect_set_index);
				this.name = abilityLevelData.name;
				this.effect_set_index = abilityLevelData.effect_set_index;
				this.text = abilityLevelData.text;
			}
		}

		[DataMember (Name = "ability_level_index")]
		public int ability_level_index { get; set; }

		[DataMember (Name = "internal_ability1")]
		public int internal_ability1 { get; set; }

		[DataMember (Name = "internal_ability3")]
		public int internal_ability3 { get; set; }

		[DataMember (Name = "internal_ability2")]
		public int internal_ability2 { get; set; }

		/// <summary>
		/// Copied as a float from the ability-level record, unlike extra_prob, which is an int.
		/// </summary>
		[DataMember (Name = "critical_prob")]
		public float critical_prob { get; set; }

		[DataMember (Name = "ability_index")]
		public int ability_index { get; set; }

		[DataMember (Name = "extra_prev_effect_set_index")]
		public int extra_prev_effect_set_index { get; set; }

		[DataMember (Name = "remaining_cooldown")]
		public int remaining_cooldown { get; set; }

		[DataMember (Name = "start_turn_count")]
		public int start_turn_count { get; set; }

		[DataMember (Name = "delay_turn_count")]
		public int delay_turn_count { get; set; }

		[DataMember (Name = "cooldown")]
		public int cooldown { get; set; }

		[DataMember (Name = "rank")]
		public int rank { get; set; }

		[DataMember (Name = "retain_turn_count")]
		public int retain_turn_count { get; set; }

		[DataMember (Name = "ability_property_index")]
		public int ability_property_index { get; set; }

		[DataMember (Name = "next_ability")]
		public int next_ability { get; set; }

		[DataMember (Name = "effect_text")]
		public string effect_text { get; set; }

		[DataMember (Name = "motion")]
		public int motion { get; set; }

		[DataMember (Name = "level")]
		public int level { get; set; }

		[DataMember (Name = "extra_next_effect_set_index")]
		public int extra_next_effect_set_index { get; set; }

		[DataMember (Name = "extra_prob")]
		public int extra_prob { get; set; }

		[DataMember (Name = "remaining_time")]
		public int remaining_time { get; set; }

		[DataMember (Name = "total_remaining_time")]
		public int total_remaining_time { get; set; }

		[DataMember (Name = "count")]
		public int count { get; set; }

		/// <summary>
		/// Null unless the payload supplies it, because neither constructor creates the list.
		/// </summary>
		[DataMember (Name = "effect")]
		public List<EffectData> effect { get; set; }

		[DataMember (Name = "name")]
		public string name { get; set; }

		[DataMember (Name = "duration_time")]
		public int duration_time { get; set; }

		[DataMember (Name = "effect_set_index")]
		public int effect_set_index { get; set; }

		[DataMember (Name = "text")]
		public string text { get; set; }

		[DataMember (Name = "total_duration_time")]
		public int total_duration_time { get; set; }
	}

	/// <summary>
	/// Holds one effect entry as received. It has no constructor that reads the cache, so every
	/// value comes from deserialization or direct assignment.
	/// </summary>
	public class EffectData : Result
	{
		public EffectData ()
		{
		}

		[DataMember (Name = "effect_set_index")]
		public int effect_set_index { get; set; }

		[DataMember (Name = "effect_index")]
		public int effect_index { get; set; }

		[DataMember (Name = "name")]
		public string name { get; set; }

		[DataMember (Name = "text")]
		public string text { get; set; }

		[DataMember (Name = "factor")]
		public float factor { get; set; }

		[DataMember (Name = "priority")]
		public int priority { get; set; }
	}
}
