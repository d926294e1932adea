/*
 * Defines the map and travel packets. They cover progress before and after a value gain, map
 * areas, and the results of entering, checking, processing and winning travel. A MapAreaData can
 * be built from a Model.MapAreaData by reflection, which copies every property whose name matches.
 * TravelProcess and TravelVictory carry reward lists, timelines and user point data. TravelEnter
 * and TravelProcess also carry an Experience object.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Packet
{
	/// <summary>
	/// The before_ and after_ pairs describe one value across a gain of add_value, and
	/// level_up_count is given separately. None of these values are computed here; all of them come
	/// from the payload.
	/// </summary>
	public class AdventureProgress : Result
	{
		public AdventureProgress ()
		{
		}

		[DataMember (Name = "add_value")]
		public int add_value { get; set; }

		[DataMember (Name = "before_value_per")]
		public float before_value_per { get; set; }

		[DataMember (Name = "before_next_value")]
		public int before_next_value { get; set; }

		[DataMember (Name = "before_value")]
		public int before_value { get; set; }

		[DataMember (Name = "before_level")]
		public int before_level { get; set; }

		[DataMember (Name = "before_base_value")]
		public int before_base_value { get; set; }

		[DataMember (Name = "after_value_per")]
		public float after_value_per { get; set; }

		[DataMember (Name = "after_value")]
		public int after_value { get; set; }

		[DataMember (Name = "after_next_value")]
		public int after_next_value { get; set; }

		[DataMember (Name = "after_level")]
		public int after_level { get; set; }

		[DataMember (Name = "after_base_value")]
		public int after_base_value { get; set; }

		[DataMember (Name = "level_up_count")]
		public int level_up_count { get; set; }
	}

	public class MapAreaList : Result
	{
		public MapAreaList ()
		{
		}

		[DataMember (Name = "data")]
		public List<MapAreaData> data { get; set; }
	}

	public class MapAreaData : Result
	{
		public MapAreaData ()
		{
		}

		/// <summary>
		/// Copies values by name. For each public property of this type, including the ones
		/// inherited from Result, it looks for a property with the same name on the source and
		/// assigns that value when one is found. Properties with no match keep their defaults. A
		/// source property whose value does not fit the target type makes SetValue throw, and a
		/// null source fails at data.GetType(). For example, a source with map_area_index 12 and no
		/// rank property gives map_area_index 12 and rank 0.
		/// </summary>
		public MapAreaData (Model.MapAreaData data)
		{
			Type type = GetType ();
			PropertyInfo[] properties = type.GetProperties ();
			// Uses the runtime type of the argument, so a subclass instance also offers its extra
			// properties to the name match.
			Type dataType = data.GetType ();

			for (int i = 0; i < properties.Length; ++i) {
				PropertyInfo pi = dataType.GetProperty (properties [i].Name);
				if (pi != null) {
					properties [i].SetValue (this, pi.GetValue (data, null), null);
				}
			}
		}

		[DataMember (Name = "need_tp")]
		public int need_tp { get; set; }

		[DataMember (Name = "map_area_index")]
		public int map_area_index { get; set; }

		[DataMember (Name = "create_trigger_index")]
		public int create_trigger_index { get; set; }

		[DataMember (Name = "need_hunter_post_level")]
		public int need_hunter_post_level { get; set; }

		[DataMember (Name = "parent_map_area_index")]
		public int parent_map_area_index { get; set; }

		/// <summary>
		/// Declared as short while the neighbouring indexes are int. For the reflection copy to
		/// succeed, the source value has to be assignable to short.
		/// </summary>
		[DataMember (Name = "available")]
		public short available { get; set; }

		[DataMember (Name = "map_index")]
		public int map_index { get; set; }

		[DataMember (Name = "boss_team_index")]
		public int boss_team_index { get; set; }

		[DataMember (Name = "boss_intro_scenario_index")]
		public int boss_intro_scenario_index { get; set; }

		[DataMember (Name = "register_time")]
		public string register_time { get; set; }

		[DataMember (Name = "field")]
		public string field { get; set; }

		[DataMember (Name = "complete_time")]
		public string complete_time { get; set; }

		[DataMember (Name = "area_index")]
		public int area_index { get; set; }

		[DataMember (Name = "complete_reward_set")]
		public int complete_reward_set { get; set; }

		[DataMember (Name = "boss_defeat_scenario_index")]
		public int boss_defeat_scenario_index { get; set; }

		[DataMember (Name = "exp")]
		public int exp { get; set; }

		[DataMember (Name = "boss_victory_scenario_index")]
		public int boss_victory_scenario_index { get; set; }

		[DataMember (Name = "rank")]
		public int rank { get; set; }
		[DataMember (Name = "find_piece_item_index")]
		public int find_piece_item_index { get; set; }
		[DataMember (Name = "find_boss_item_index")]
		public int find_boss_item_index { get; set; }

        [DataMember (Name = "all_clear")]
        public int all_clear { get; set; }
    }

	public class TravelEnter : Result
	{
		public TravelEnter ()
		{
		}

		[DataMember (Name = "map_area_index")]
		public int map_area_index { get; set; }

		[DataMember (Name = "experience")]
		public Experience experience { get; set; }
	}

	public class TravelCheck : Result
	{
		public TravelCheck ()
		{
		}

        [DataMember (Name = "character")]
		public List<CharacterData> character { get; set; }
	}

	public class TravelProcess : Result
	{
		public TravelProcess ()
		{
		}

		[DataMember (Name = "reward")]
		public List<RewardData> reward { get; set; }

		[DataMember (Name = "character")]
		public List<CharacterData> character { get; set; }

		[DataMember (Name = "experience")]
		public Experience experience { get; set; }

		[DataMember (Name = "point")]
		public UserPointData point { get; set; }

		[DataMember (Name = "timeline")]
		public List<TimelineData> timeline { get; set; }
    }

	public class TravelVictory : Result
	{
		public TravelVictory ()
		{
		}

		[DataMember (Name = "reward")]
		public List<RewardData> reward { get; set; }

		[DataMember (Name = "timeline")]
		public List<TimelineData> timeline { get; set; }

		[DataMember (Name = "item_index")]
		public int item_index { get; set; }

		[DataMember (Name = "text")]
		public string text { get; set; }

        [DataMember (Name = "point")]
		public UserPointData point { get; set; }
    }
}
