/*
 * Describes an active effect. The int constructor fills the effect set, ability level and ability
 * indexes from the cached ability level data, and remaining counters track duration.
 */
namespace Packet2
{
	public class EffectSetData : Result
	{
		public char u = 'R';
		public EffectSetData(){}

		public EffectSetData(int abilityLevelIndex)
		{
			Model.AbilityLevelData abilityLevelData = Cache.AbilityLevel.GetData(abilityLevelIndex);
			// If the cache has no entry, all three indexes stay 0, so a lookup by effect set then
			// matches index 0.
			if (abilityLevelData != null)
			{
				effect_set_index = abilityLevelData.effect_set_index;
				ability_level_index = abilityLevelData.ability_level_index;
				ability_index = abilityLevelData.ability_index;
			}
		}

		public int effect_set_index { get; set; }

		public int ability_level_index { get; set; }

		public int ability_index { get; set; }

		public int remaining_time { get; set; }

		public int duration_time { get; set; }

		public int total_remaining_time { get; set; }

		public int total_duration_time { get; set; }

		public int count { get; set; }
	}
}
