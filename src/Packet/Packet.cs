/*
 * Holds the core response packets. Result is the base that carries the status fields, and most
 * classes here derive from it and add the payload for one kind of response, such as items,
 * buildings, scores, users, talks and operations. A few types add lookups over their own lists:
 * BattlePvpCheck finds a character by side and slot, and BuildingList and ScoreList find an entry
 * by enum value. BuildingData.SetState reads the building-level cache, so it must run after
 * building_index, level and the damage fields hold their values. A CompleteData can be copied from
 * another instance, and the copy takes number from the achievement cache.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Cache;
using Model;

namespace Packet
{
	/// <summary>
	/// Its own properties carry no DataMember attributes, unlike its neighbours, so only the
	/// members inherited from Result have one.
	/// </summary>
	public class CompleteData : Result
	{
		public CompleteData ()
		{
			// Starts with an empty dictionary so callers can add arguments without a null check.
			// The copy constructor does not do this; it takes the source's dictionary instead.
			arguments = new Dictionary<string, object> ();
		}

		/// <summary>
		/// Copies each stored field from the source, then derives number from the achievement cache
		/// using the copied index. When the cache has no entry for that index, number stays 0
		/// rather than taking the source's value. A null source throws at the first read.
		/// </summary>
		public CompleteData (CompleteData data)
		{
			this.user_complete_index = data.user_complete_index;
			this.complete_time = data.complete_time;
			this.response_time = data.response_time;
			this.index = data.index;
			this.section = data.section;
			// Assigns the same Dictionary reference, so adding to arguments on either object
			// changes both.
			this.arguments = data.arguments;
			this.user_index = data.user_index;
			this.register_time = data.register_time;
			// Must come after index is assigned, because the lookup reads this.index. Run any
			// earlier, it would query index 0.
			AchievementData achievementData = Achievement.GetData (index);
			if (achievementData != null)
				this.number = achievementData.number;
		}

		public int user_complete_index { get; set; }

		public string complete_time { get; set; }

		public string response_time { get; set; }

		public int index { get; set; }

		public string section { get; set; }

		public Dictionary<string, object> arguments { get; set; }

		public int user_index { get; set; }

		public string register_time { get; set; }

		public int number { get; set; }
	}

	/// <summary>
	/// data is a list of the base Result type with no DataMember attribute, and nothing here
	/// allocates it.
	/// </summary>
	public class ResultList : Result
	{
		public ResultList ()
		{
		}

		public List<Result> data { get; set; }
	}

	/// <summary>
	/// The base for most packets in these files, and the only class here marked DataContract. Every
	/// subclass inherits its five members, so any packet can be checked for success, reason and
	/// error whatever its payload.
	/// </summary>
	[DataContract ()]
	public class Result
	{
		public Result ()
		{
		}

		[DataMember (Name = "success")]
		public bool success { get; set; }

		[DataMember (Name = "reason")]
		public string reason { get; set; }

		[DataMember (Name = "error")]
		public int error { get; set; }

		[DataMember (Name = "identity")]
		public int identity { get; set; }

		[DataMember (Name = "rowcount")]
		public int rowcount { get; set; }
	}

	public class ItemBoxList : Result
	{
		public ItemBoxList ()
		{
			// Allocates an empty list up front, unlike the other list packets, so data is non-null
			// even before deserialization.
			data = new List<ItemBoxData> ();
		}

		[DataMember (Name = "data")]
		public List<ItemBoxData> data { get; set; }
	}

	public class ItemBoxData : Result
	{
		public ItemBoxData ()
		{
		}

		/// <summary>
		/// user_item_box_index and session_item_index are 64-bit longs, and narrowing them to int
		/// would lose large values.
		/// </summary>
		[DataMember (Name = "user_item_box_index")]
		public long user_item_box_index { get; set; }

		[DataMember (Name = "thumbnail")]
		public string thumbnail { get; set; }

		[DataMember (Name = "sender")]
		public string sender { get; set; }

		[DataMember (Name = "text")]
		public string text { get; set; }

		[DataMember (Name = "session_item_index")]
		public long session_item_index { get; set; }

		[DataMember (Name = "received_time")]
		public string received_time { get; set; }

		[DataMember (Name = "user_index")]
		public int user_index { get; set; }

		[DataMember (Name = "register_time")]
		public string register_time { get; set; }

		[DataMember (Name = "item_data")]
		public UserItemData item_data { get; set; }

		/// <summary>
		/// Held as an int, while the other times in this class are strings left unparsed.
		/// </summary>
		[DataMember (Name = "expire_time_second")]
		public int expire_time_second { get; set; }
	}

	/// <summary>
	/// Carries both sides of a PvP battle as one flat list of Packet2.CharacterData. The entries
	/// are told apart by their forces and position values.
	/// </summary>
	public class BattlePvpCheck : Result
	{
		public BattlePvpCheck ()
		{
		}

		/// <summary>
		/// Null unless the payload supplies it.
		/// </summary>
		[DataMember (Name = "data")]
		public List<Packet2.CharacterData> data { get; set; }

		[DataMember (Name = "battle_user_weather_index")]
		public int battle_user_weather_index { get; set; }

		[DataMember (Name = "user_weather_index")]
		public int user_weather_index { get; set; }

		/// <summary>
		/// Maps a target slot to a side and a position. TEAM1_* matches forces 1, TEAM2_* matches
		/// forces 2, and the digit in the name gives the position. The method returns the first
		/// entry in data that matches both, or null when none does. Any other enum value writes its
		/// integer value to the console and returns null. A null data list throws in every matched
		/// case, because the foreach reads it directly.
		/// </summary>
		public Packet2.CharacterData GetCharacter (TargetEnum targetEnum)
		{
			Packet2.CharacterData result = null;

			// For example, TEAM2_CHARACTER3 scans for position 3 and forces 2. If two entries
			// share that slot, the earlier one in the list wins.
			switch (targetEnum) {
			case TargetEnum.TEAM1_CHARACTER1:
				foreach (Packet2.CharacterData c in data) {
					if (c.position == 1 && c.forces == 1) {
						result = c;
						// This break leaves only the foreach; the case's own break below then
						// leaves the switch.
						break;
					}
				}
				break;
			case TargetEnum.TEAM1_CHARACTER2:
				foreach (Packet2.CharacterData c in data) {
					if (c.position == 2 && c.forces == 1) {
						result = c;
						break;
					}
				}
				break;
			case TargetEnum.TEAM1_CHARACTER3:
				foreach (Packet2.CharacterData c in data) {
					if (c.position == 3 && c.forces == 1) {
						result = c;
						break;
					}
				}
				break;
			case TargetEnum.TEAM1_CHARACTER4:
				foreach (Packet2.CharacterData c in data) {
					if (c.position == 4 && c.forces == 1) {
						result = c;
						break;
					}
				}
				break;
			case TargetEnum.TEAM1_CHARACTER5:
				foreach (Packet2.CharacterData c in data) {
					if (c.position == 5 && c.forces == 1) {
						result = c;
						break;
					}
				}
				break;
			case TargetEnum.TEAM1_CHARACTER6:
				foreach (Packet2.CharacterData c in data) {
					if (c.position == 6 && c.forces == 1) {
						result = c;
						break;
					}
				}
				break;
			case TargetEnum.TEAM1_CHARACTER7:
				foreach (Packet2.CharacterData c in data) {
					if (c.position == 7 && c.forces == 1) {
						result = c;
						break;
					}
				}
				break;
			case TargetEnum.TEAM1_CHARACTER8:
				foreach (Packet2.CharacterData c in data) {
					if (c.position == 8 && c.forces == 1) {
						result = c;
						break;
					}
				}
				break;
			case TargetEnum.TEAM2_CHARACTER1:
				foreach (Packet2.CharacterData c in data) {
					if (c.position == 1 && c.forces == 2) {
						result = c;
						break;
					}
				}
				break;
			case TargetEnum.TEAM2_CHARACTER2:
				foreach (Packet2.CharacterData c in data) {
					if (c.position == 2 && c.forces == 2) {
						result = c;
						break;
					}
				}
				break;
			case TargetEnum.TEAM2_CHARACTER3:
				foreach (Packet2.CharacterData c in data) {
					if (c.position == 3 && c.forces == 2) {
						result = c;
						break;
					}
				}
				break;
			case TargetEnum.TEAM2_CHARACTER4:
				foreach (Packet2.CharacterData c in data) {
					if (c.position == 4 && c.forces == 2) {
						result = c;
						break;
					}
				}
				break;
			case TargetEnum.TEAM2_CHARACTER5:
				foreach (Packet2.CharacterData c in data) {
					if (c.position == 5 && c.forces == 2) {
						result = c;
						break;
					}
				}
				break;
			case TargetEnum.TEAM2_CHARACTER6:
				foreach (Packet2.CharacterData c in data) {
					if (c.position == 6 && c.forces == 2) {
						result = c;
						break;
					}
				}
				break;
			case TargetEnum.TEAM2_CHARACTER7:
				foreach (Packet2.CharacterData c in data) {
					if (c.position == 7 && c.forces == 2) {
						result = c;
						break;
					}
				}
				break;
			case TargetEnum.TEAM2_CHARACTER8:
				foreach (Packet2.CharacterData c in data) {
					if (c.position == 8 && c.forces == 2) {
						result = c;
						break;
					}
				}
				break;
			// Reached for any TargetEnum value not listed above, and result stays null.
			default:
				Console.WriteLine("대상이 없음 : " + (int)targetEnum);
				break;
			}

			return result;
		}
	}

	/// <summary>
	/// Holds a PvP battle's outcome. victory and collapse arrive as ints, and statistics splits the
	/// figures by team. reward and spend use the Packet2 reward type rather than this namespace's
	/// RewardData.
	/// </summary>
	public class BattlePvpProcess : Result
	{
		public BattlePvpProcess ()
		{
		}

		[DataMember (Name = "victory")]
		public int victory { get; set; }

		[DataMember (Name = "rep_character_item_index")]
		public int rep_character_item_index { get; set; }

		/// <summary>
		/// Uses the same TimelineData type as TravelProcess and TravelVictory.
		/// </summary>
		[DataMember (Name = "timeline")]
		public List<TimelineData> timeline { get; set; }

		[DataMember (Name = "statistics")]
		public StatisticsTable statistics { get; set; }

		[DataMember (Name = "reward")]
		public List<Packet2.RewardData> reward { get; set; }

		[DataMember (Name = "spend")]
		public List<Packet2.RewardData> spend { get; set; }

		[DataMember (Name = "collapse")]
		public int collapse { get; set; }
	}

	/// <summary>
	/// Holds one building's values as received. SetState later rewrites max_damage and max_health
	/// from the building-level cache.
	/// </summary>
	public class BuildingData : Result
	{
		public BuildingData ()
		{
		}

		[DataMember (Name = "user_building_index")]
		public int user_building_index { get; set; }

		[DataMember (Name = "user_index")]
		public int user_index { get; set; }

		[DataMember (Name = "city_index")]
		public int city_index { get; set; }

		[DataMember (Name = "building_index")]
		public int building_index { get; set; }

		[DataMember (Name = "level")]
		public int level { get; set; }

		/// <summary>
		/// dur is paired with dur_per, dur_base, dur_next and dur_prev further down. All five come
		/// from the payload, and nothing here relates them.
		/// </summary>
		[DataMember (Name = "dur")]
		public int dur { get; set; }

		[DataMember (Name = "damage")]
		public int damage { get; set; }

		[DataMember (Name = "defense")]
		public int defense { get; set; }

		[DataMember (Name = "mental")]
		public int mental { get; set; }

		[DataMember (Name = "leadership")]
		public int leadership { get; set; }

		[DataMember (Name = "power")]
		public int power { get; set; }

		[DataMember (Name = "speed")]
		public int speed { get; set; }

		[DataMember (Name = "resistance")]
		public int resistance { get; set; }

		[DataMember (Name = "dexterity")]
		public int dexterity { get; set; }

		[DataMember (Name = "cost")]
		public int cost { get; set; }

		[DataMember (Name = "register_time")]
		public string register_time { get; set; }

		[DataMember (Name = "total_support_count")]
		public int total_support_count { get; set; }

		[DataMember (Name = "daily_support_count")]
		public int daily_support_count { get; set; }

		[DataMember (Name = "last_support_time")]
		public string last_support_time { get; set; }

		[DataMember (Name = "phase")]
		public int phase { get; set; }

		/// <summary>
		/// dur_per is an int, whereas the *_value_per members of BuildingDurAdd are floats.
		/// </summary>
		[DataMember (Name = "dur_per")]
		public int dur_per { get; set; }

		[DataMember (Name = "dur_base")]
		public int dur_base { get; set; }

		[DataMember (Name = "dur_next")]
		public int dur_next { get; set; }

		[DataMember (Name = "dur_prev")]
		public int dur_prev { get; set; }

		[DataMember (Name = "position")]
		public int position { get; set; }

		/// <summary>
		/// The default_* stats sit beside the plain stats of the same names, and SetState uses only
		/// default_damage.
		/// </summary>
		[DataMember (Name = "default_damage")]
		public int default_damage { get; set; }

		[DataMember (Name = "default_defense")]
		public int default_defense { get; set; }

		[DataMember (Name = "default_mental")]
		public int default_mental { get; set; }

		[DataMember (Name = "default_leadership")]
		public int default_leadership { get; set; }

		[DataMember (Name = "default_resistance")]
		public int default_resistance { get; set; }

		[DataMember (Name = "default_dexterity")]
		public int default_dexterity { get; set; }

		[DataMember (Name = "default_speed")]
		public int default_speed { get; set; }

		[DataMember (Name = "default_power")]
		public int default_power { get; set; }

		[DataMember (Name = "operate_rule_index")]
		public int operate_rule_index { get; set; }

		[DataMember (Name = "name")]
		public string name { get; set; }

		[DataMember (Name = "text")]
		public string text { get; set; }

		[DataMember (Name = "max_point")]
		public int max_point { get; set; }

		[DataMember (Name = "max_cost")]
		public int max_cost { get; set; }

		[DataMember (Name = "default_team_index")]
		public int default_team_index { get; set; }

		[DataMember (Name = "x")]
		public int x { get; set; }

		[DataMember (Name = "y")]
		public int y { get; set; }

		[DataMember (Name = "state")]
		public int state { get; set; }

		[DataMember (Name = "available_construct")]
		public bool available_construct { get; set; }

		[DataMember (Name = "construct_condition_text")]
		public string construct_condition_text { get; set; }

		[DataMember (Name = "expire_support_time")]
		public string expire_support_time { get; set; }

		[DataMember (Name = "useable")]
		public bool useable { get; set; }

		[DataMember (Name = "max_damage")]
		public int max_damage { get; set; }

		[DataMember (Name = "max_health")]
		public int max_health { get; set; }

		[DataMember (Name = "extend")]
		public bool extend { get; set; }

        /// <summary>
        /// Finds the building-level cache entry whose building_index and level both equal this
        /// building's. It then sets max_damage to that entry's damage plus damage plus
        /// default_damage; for example, entry damage 40, damage 5 and default_damage 10 give 55.
        /// max_health becomes the entry's max_health added to the current value, so the result
        /// depends on what max_health held before the call. The cache must contain a matching
        /// entry, because the found value is used without a null check.
        /// </summary>
        public void SetState()
        {
            // Equals on the int pairs compares values, so it behaves the same as ==.
            BuildingLevelData buildingLevelData = Cache.BuildingLevel.data.Find(delegate (BuildingLevelData data) { return data.building_index.Equals(building_index) && data.level.Equals(level); });
            max_damage = buildingLevelData.damage + damage + default_damage;
            max_health = buildingLevelData.max_health + max_health;
        }
	} 

	/// <summary>
	/// Has the same before, after, add and level_up member set as AdventureProgress, plus
	/// building_index.
	/// </summary>
	public class BuildingDurAdd : Result
	{
		public BuildingDurAdd ()
		{
		}

		[DataMember (Name = "building_index")]
		public int building_index { get; set; }

		[DataMember (Name = "after_base_value")]
		public int after_base_value { get; set; }

		[DataMember (Name = "before_level")]
		public int before_level { get; set; }

		[DataMember (Name = "level_up_count")]
		public int level_up_count { get; set; }

		[DataMember (Name = "before_base_value")]
		public int before_base_value { get; set; }

		[DataMember (Name = "after_level")]
		public int after_level { get; set; }

		[DataMember (Name = "after_value")]
		public int after_value { get; set; }

		[DataMember (Name = "before_value_per")]
		public float before_value_per { get; set; }

		[DataMember (Name = "before_next_value")]
		public int before_next_value { get; set; }

		[DataMember (Name = "add_value")]
		public int add_value { get; set; }

		[DataMember (Name = "before_value")]
		public int before_value { get; set; }

		[DataMember (Name = "after_next_value")]
		public int after_next_value { get; set; }

		[DataMember (Name = "after_value_per")]
		public float after_value_per { get; set; }
	}

	public class BuildingList : Result
	{
		public BuildingList ()
		{
		}

		[DataMember (Name = "data")]
		public List<BuildingData> data { get; set; }

		/// <summary>
		/// Returns the first building whose building_index equals the enum's integer value, or null
		/// when none matches. data must be non-null.
		/// </summary>
		public BuildingData GetBuildingData (BuildingEnum buildingEnum)
		{
			return data.Find (delegate (BuildingData buildingData) {
				return buildingData.building_index == (int)buildingEnum;
			});
		}
	}

	/// <summary>
	/// Adds nothing to Result, so this response is read only through the inherited status fields.
	/// </summary>
	public class BuildingOperateAdd : Result
	{
		public BuildingOperateAdd ()
		{
		}
	}

	public class OperateInComplete : Result
	{
		public OperateInComplete ()
		{
		}
	}

	public class OperateSeedSupport : Result
	{
		public OperateSeedSupport ()
		{
		}
	}

	public class OperateReward : Result
	{
		public OperateReward ()
		{
		}

		[DataMember (Name = "reward")]
		public List<RewardData> reward { get; set; }
	}

	public class operateSeedComplete : Result
	{
		public operateSeedComplete ()
		{
		}
	}

	public class SupportAdd : Result
	{
		public SupportAdd ()
		{
		}
	}

	public class SupportList : Result
	{
		public SupportList ()
		{
		}

		[DataMember (Name = "data")]
		public List<SupportData> data { get; set; }
	}

	public class SupportData : Result
	{
		public SupportData ()
		{
		}

		/// <summary>
		/// user_support_index is a long, while the other indexes in this class are ints.
		/// </summary>
		[DataMember (Name = "user_support_index")]
		public long user_support_index { get; set; }

		[DataMember (Name = "city_index")]
		public int city_index { get; set; }

		[DataMember (Name = "thumbnail")]
		public int thumbnail { get; set; }

		[DataMember (Name = "register_time")]
		public string register_time { get; set; }

		[DataMember (Name = "user_index")]
		public int user_index { get; set; }

		[DataMember (Name = "name")]
		public string name { get; set; }

		[DataMember (Name = "country_index")]
		public int country_index { get; set; }
	}

	public class BuildingPositionChoose : Result
	{
		public BuildingPositionChoose ()
		{
		}
	}

	public class TeamPositionChoose : Result
	{
		public TeamPositionChoose ()
		{
		}
    }

    /// <summary>
    /// Splits the items into six lists, one per category key. Any list the payload omits stays
    /// null.
    /// </summary>
    public class ItemList : Result
	{
		public ItemList ()
		{
		}

		[DataMember (Name = "item")]
		public List<UserItemData> item { get; set; }

		[DataMember (Name = "card")]
		public List<UserItemData> card { get; set; }

		[DataMember (Name = "weapon")]
		public List<UserItemData> weapon { get; set; }

		[DataMember (Name = "armor")]
		public List<UserItemData> armor { get; set; }

		[DataMember (Name = "tabard")]
		public List<UserItemData> tabard { get; set; }

		[DataMember (Name = "elemental")]
		public List<UserItemData> elemental { get; set; }
    }

	/// <summary>
	/// A bare index and value pair. Reward lists across these packets reuse it, except
	/// BattlePvpProcess, which uses the Packet2 type.
	/// </summary>
	public class RewardData : Result
	{
		public RewardData ()
		{
		}

		[DataMember (Name = "index")]
		public int index { get; set; }

		[DataMember (Name = "value")]
		public int value { get; set; }
	}

	public class Enter : Result
	{
		public Enter ()
		{
		}

		[DataMember (Name = "step")]
		public int step { get; set; }
	}

	public class Login : Result
	{
		public Login ()
		{
		}
	}

	public class Logout : Result
	{
		public Logout ()
		{
		}
	}

	/// <summary>
	/// Wraps a list of OperateData entries, which are defined later in this file.
	/// </summary>
	public class OperateList : Result
	{
		public OperateList ()
		{
		}

		[DataMember (Name = "data")]
		public List<OperateData> data { get; set; }
	}

	public class ScoreData : Result
	{
		public ScoreData ()
		{
		}

		[DataMember (Name = "user_score_index")]
		public int user_score_index { get; set; }

		[DataMember (Name = "user_index")]
		public int user_index { get; set; }

		[DataMember (Name = "score_index")]
		public int score_index { get; set; }

		[DataMember (Name = "score")]
		public int score { get; set; }

		/// <summary>
		/// last_update_time and register_time are strings left unparsed.
		/// </summary>
		[DataMember (Name = "last_update_time")]
		public string last_update_time { get; set; }

		[DataMember (Name = "register_time")]
		public string register_time { get; set; }
	}

	public class ScoreList : Result
	{
		public ScoreList ()
		{
		}

		[DataMember (Name = "data")]
		public List<ScoreData> data { get; set; }

		/// <summary>
		/// Returns the first entry whose score_index equals the enum's integer value, or null when
		/// none does. A null data list throws.
		/// </summary>
		public ScoreData GetScoreData (ScoreEnum scoreEnum)
		{
			return data.Find (delegate(ScoreData scoreData) {
				return scoreData.score_index == (int)scoreEnum;
			});
		}
	}

	/// <summary>
	/// Per-stat lists sit next to three scalar totals. Nothing here requires the lists to share a
	/// length or to add up to the totals.
	/// </summary>
	public class StatisticsData : Result
	{
		public StatisticsData ()
		{
		}

		[DataMember (Name = "total_damage")]
		public int total_damage { get; set; }

		[DataMember (Name = "total_defense")]
		public int total_defense { get; set; }

		[DataMember (Name = "total_heal")]
		public int total_heal { get; set; }

		[DataMember (Name = "damage")]
		public List<int> damage { get; set; }

		[DataMember (Name = "defense")]
		public List<int> defense { get; set; }

		[DataMember (Name = "mental")]
		public List<int> mental { get; set; }

		[DataMember (Name = "leadership")]
		public List<int> leadership { get; set; }

		[DataMember (Name = "power")]
		public List<int> power { get; set; }

		[DataMember (Name = "speed")]
		public List<int> speed { get; set; }

		[DataMember (Name = "resistance")]
		public List<int> resistance { get; set; }

		[DataMember (Name = "dexterity")]
		public List<int> dexterity { get; set; }
	}

	/// <summary>
	/// Holds one StatisticsData per team, and either one may be null if the payload omits it.
	/// </summary>
	public class StatisticsTable : Result
	{
		public StatisticsTable ()
		{
		}

		[DataMember (Name = "team1")]
		public StatisticsData team1 { get; set; }

		[DataMember (Name = "team2")]
		public StatisticsData team2 { get; set; }
	}

	/// <summary>
	/// Derives from ItemData rather than directly from Result, and adds no members of its own.
	/// </summary>
	public class TeamData : ItemData
	{
		public TeamData ()
		{
		}
	}

	public class TeamList : Result
	{
		public TeamList ()
		{
		}

		/// <summary>
		/// TeamList and TeamListAll both hold ItemData, not TeamData.
		/// </summary>
		[DataMember (Name = "data")]
		public List<ItemData> data { get; set; }
	}

	public class TeamListAll : Result
	{
		public TeamListAll ()
		{
		}

		[DataMember (Name = "hunter_post")]
		public List<ItemData> hunter_post { get; set; }

		[DataMember (Name = "attack_post")]
		public List<ItemData> attack_post { get; set; }

		[DataMember (Name = "defense_post")]
		public List<ItemData> defense_post { get; set; }
	}

	/// <summary>
	/// Holds the user's profile, currency and point values exactly as received.
	/// </summary>
	public class UserData : Result
	{
		public UserData ()
		{
		}

		[DataMember (Name = "user_index")]
		public int user_index { get; set; }

		[DataMember (Name = "email")]
		public string email { get; set; }

		[DataMember (Name = "country_index")]
		public int country_index { get; set; }

		[DataMember (Name = "name")]
		public string name { get; set; }

		/// <summary>
		/// leader and sub_leader are longs, wider than the int members around them.
		/// </summary>
		[DataMember (Name = "leader")]
		public long leader { get; set; }

		[DataMember (Name = "sub_leader")]
		public long sub_leader { get; set; }

		[DataMember (Name = "thumbnail")]
		public int thumbnail { get; set; }

		[DataMember (Name = "city_index")]
		public int city_index { get; set; }

		[DataMember (Name = "gold")]
		public int gold { get; set; }

		[DataMember (Name = "cash")]
		public int cash { get; set; }

		[DataMember (Name = "coin")]
		public int coin { get; set; }

		[DataMember (Name = "cp")]
		public int cp { get; set; }

		[DataMember (Name = "sp")]
		public int sp { get; set; }

		/// <summary>
		/// tp, ap and dp each have a max_ member and a float _per member below, and sp has only
		/// max_sp. None of them is computed from the others here.
		/// </summary>
		[DataMember (Name = "tp")]
		public int tp { get; set; }

		[DataMember (Name = "ap")]
		public int ap { get; set; }

		[DataMember (Name = "dp")]
		public int dp { get; set; }
		
		[DataMember (Name = "max_tp")]
		public int max_tp { get; set; }

		[DataMember (Name = "max_ap")]
		public int max_ap { get; set; }

		[DataMember (Name = "max_dp")]
		public int max_dp { get; set; }

		[DataMember (Name = "max_sp")]
		public int max_sp { get; set; }

		[DataMember (Name = "tp_per")]
		public float tp_per { get; set; }

		[DataMember (Name = "ap_per")]
		public float ap_per { get; set; }

		[DataMember (Name = "dp_per")]
		public float dp_per { get; set; }

		[DataMember (Name = "real_name")]
		public string real_name { get; set; }

		[DataMember (Name = "gender")]
		public int gender { get; set; }

		[DataMember (Name = "birthday")]
		public int birthday { get; set; }

		[DataMember (Name = "phone")]
		public int phone { get; set; }

		[DataMember (Name = "address")]
		public string address { get; set; }

		[DataMember (Name = "ip")]
		public string ip { get; set; }

		[DataMember (Name = "last_login_time")]
		public string last_login_time { get; set; }

		[DataMember (Name = "register_time")]
		public string register_time { get; set; }

		[DataMember (Name = "country_code")]
		public int country_code { get; set; }

		[DataMember (Name = "mark_name")]
		public string mark_name { get; set; }

		[DataMember (Name = "say")]
		public string say { get; set; }

		[DataMember (Name = "card_count")]
		public int card_count { get; set; }

		[DataMember (Name = "max_card_count")]
		public int max_card_count { get; set; }
		[DataMember (Name = "max_equip_count")]
		public int max_equip_count { get; set; }

		[DataMember (Name = "friend_count")]
		public int friend_count { get; set; }

		[DataMember (Name = "max_friend_count")]
		public int max_friend_count { get; set; }

		[DataMember (Name = "message_count")]
		public int message_count { get; set; }

		[DataMember (Name = "max_message_count")]
		public int max_message_count { get; set; }

		/// <summary>
		/// piece1 to piece6 match the six piece members of CollectionCompleteData by name and type.
		/// </summary>
		[DataMember (Name = "piece1")]
		public int piece1 { get; set; }

		[DataMember (Name = "piece2")]
		public int piece2 { get; set; }

		[DataMember (Name = "piece3")]
		public int piece3 { get; set; }

		[DataMember (Name = "piece4")]
		public int piece4 { get; set; }

		[DataMember (Name = "piece5")]
		public int piece5 { get; set; }

		[DataMember (Name = "piece6")]
		public int piece6 { get; set; }

		[DataMember (Name = "latest_map_area_index")]
		public int latest_map_area_index { get; set; }

		[DataMember (Name = "current_scenario_index")]
		public int current_scenario_index { get; set; }

		[DataMember (Name = "weather_index")]
		public int weather_index { get; set; }
	}

	public class TalkList : Result
	{
		public TalkList ()
		{
		}

		[DataMember (Name = "data")]
		public List<TalkData> data { get; set; }
	}

	public class TalkData : Result
	{
		public TalkData ()
		{
		}

		/// <summary>
		/// user_talk_index is a long, while the user and talk indexes beside it are ints.
		/// </summary>
		[DataMember (Name = "user_talk_index")]
		public long user_talk_index { get; set; }

		[DataMember (Name = "user_index")]
		public int user_index { get; set; }

		[DataMember (Name = "talk_index")]
		public int talk_index { get; set; }

		[DataMember (Name = "say_user_index")]
		public int say_user_index { get; set; }

		[DataMember (Name = "thumbnail")]
		public int thumbnail { get; set; }

		[DataMember (Name = "name")]
		public string name { get; set; }

		[DataMember (Name = "text")]
		public string text { get; set; }

		[DataMember (Name = "read_time")]
		public string read_time { get; set; }

		[DataMember (Name = "country_index")]
		public int country_index { get; set; }

		[DataMember (Name = "city_index")]
		public int city_index { get; set; }

		[DataMember (Name = "register_time")]
		public string register_time { get; set; }
	}

	public class TalkAdd : Result
	{
		public TalkAdd ()
		{
		}
	}

	public class UserSayModify : Result
	{
		public UserSayModify ()
		{
		}
	}

	public class UserThumbnailModify : Result
	{
		public UserThumbnailModify ()
		{
		}
	}

	/// <summary>
	/// A subset of UserData's point and currency members, with the same names and types.
	/// </summary>
	public class UserPoint : Result
	{
		public UserPoint ()
		{
		}

		[DataMember (Name = "tp")]
		public int tp { get; set; }

		[DataMember (Name = "ap")]
		public int ap { get; set; }

		[DataMember (Name = "dp")]
		public int dp { get; set; }

		[DataMember (Name = "max_tp")]
		public int max_tp { get; set; }

		[DataMember (Name = "max_ap")]
		public int max_ap { get; set; }

		[DataMember (Name = "max_dp")]
		public int max_dp { get; set; }

		[DataMember (Name = "tp_per")]
		public float tp_per { get; set; }

		[DataMember (Name = "ap_per")]
		public float ap_per { get; set; }

		[DataMember (Name = "dp_per")]
		public float dp_per { get; set; }

		[DataMember (Name = "gold")]
		public int gold { get; set; }

		[DataMember (Name = "cash")]
		public int cash { get; set; }
	}

	public class TalkRemove : Result
	{
		public TalkRemove ()
		{
		}
	}

	public class OperateComplete : Result
	{
		public OperateComplete ()
		{
		}
	}

	/// <summary>
	/// Times come in two forms here. The received_* and support_*_time members are strings, while
	/// remaining_time, over_time, operate_time and the base_* members are ints.
	/// </summary>
	public class OperateData : Result
	{
		public OperateData ()
		{
		}

		[DataMember (Name = "user_operate_index")]
		public int user_operate_index { get; set; }

		[DataMember (Name = "operate_index")]
		public int operate_index { get; set; }

		[DataMember (Name = "operate_rule_index")]
		public int operate_rule_index { get; set; }

		/// <summary>
		/// The support, seed class and thumbnail members each come in first, second and third
		/// variants.
		/// </summary>
		[DataMember (Name = "support_first")]
		public int support_first { get; set; }

		[DataMember (Name = "support_second")]
		public int support_second { get; set; }

		[DataMember (Name = "support_third")]
		public int support_third { get; set; }

		[DataMember (Name = "received_first_time")]
		public string received_first_time { get; set; }

		[DataMember (Name = "received_second_time")]
		public string received_second_time { get; set; }

		[DataMember (Name = "received_third_time")]
		public string received_third_time { get; set; }

		[DataMember (Name = "support_first_time")]
		public string support_first_time { get; set; }

		[DataMember (Name = "support_second_time")]
		public string support_second_time { get; set; }

		[DataMember (Name = "support_third_time")]
		public string support_third_time { get; set; }

		[DataMember (Name = "remaining_time")]
		public int remaining_time { get; set; }

		[DataMember (Name = "over_time")]
		public int over_time { get; set; }

		[DataMember (Name = "operate_time")]
		public int operate_time { get; set; }

		[DataMember (Name = "seed_first_class")]
		public int seed_first_class { get; set; }

		[DataMember (Name = "seed_second_class")]
		public int seed_second_class { get; set; }

		[DataMember (Name = "seed_third_class")]
		public int seed_third_class { get; set; }

		[DataMember (Name = "support_first_thumbnail")]
		public int support_first_thumbnail { get; set; }

		[DataMember (Name = "support_second_thumbnail")]
		public int support_second_thumbnail { get; set; }

		[DataMember (Name = "support_third_thumbnail")]
		public int support_third_thumbnail { get; set; }

		[DataMember (Name = "base_over_time")]
		public int base_over_time { get; set; }

		[DataMember (Name = "base_expire_time")]
		public int base_expire_time { get; set; }

		[DataMember (Name = "base_origin_expire_time")]
		public int base_origin_expire_time { get; set; }

		[DataMember (Name = "base_register_time")]
		public int base_register_time { get; set; }
	}
}
