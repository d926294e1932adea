/*
 * Defines the common response base and the result types built on it. Result carries the success
 * flag, error code, reason message, a unique identity and a row count, and every derived result
 * inherits them. The derived types group the payload of one kind of request, such as battle,
 * travel, building, mixing, training or scenario results. Most of them nest UserData, RewardData,
 * ItemData or TeamData lists. Most list and object fields start as new empty instances, so code
 * reading a fresh object sees empty collections rather than null. TeamResult.item is the exception
 * and starts null.
 */
namespace Packet2
{
	/// <summary>
	/// Inherited by nearly every packet type, so these fields appear on each response object.
	/// </summary>
	public class Result
	{
		public Result(){}

		public string _d { get; set; }

		public string _l { get; set; }
		
		/// <summary>
		/// リクエスト結果
		/// </summary>
		public bool success { get; set; }
		
		/// <summary>
		/// エラーメッセージ
		/// </summary>
		public string reason { get; set; }
		
		/// <summary>
		/// エラーコード
		/// </summary>
		public int error { get; set; }
		
		/// <summary>
		/// 一意の値
		/// </summary>
		public long identity { get; set; }
		
		/// <summary>
		/// レコード格納数
		/// </summary>
		public int rowcount { get; set; }
	}
}

namespace Packet2
{
	/// <summary>
	/// Reports the login provider, profile id and device id for an account, whether that device id
	/// already exists, and the matching user index.
	/// </summary>
	public class AccountCheckResult : Result
	{
		public AccountCheckResult(){}

		public string provider { get; set; }

		public string profileid { get; set; }
		
		public string udid { get; set; }
		
		public bool udid_exists { get; set; }
		
		public int user_index { get; set; }
	}
}

namespace Packet2
{
	/// <summary>
	/// Carries the same map, event, team and reward set fields as TravelResult, without
	/// TravelResult's item list.
	/// </summary>
	public class BattlePvpResult : Result 
	{
		public BattlePvpResult(){}

		public int map_area_detail_index;

		public int event_index;

		public int team_index;

		public int current_find_monster_count;

		public int victory_reward_set;

		public int victory_reward_set2;

		public int event_reward_set;

		/// <summary>
		/// Starts as an empty list, so code that reads a fresh result can iterate it without a null
		/// check.
		/// </summary>
		public System.Collections.Generic.List<TeamData> team = new System.Collections.Generic.List<TeamData>();

		public System.Collections.Generic.List<ItemData> character = new System.Collections.Generic.List<ItemData>();

		public UserData user = new UserData();

		public System.Collections.Generic.List<RewardData> reward = new System.Collections.Generic.List<RewardData>();

		public Experience experience = new Experience();
	}
}

namespace Packet2
{
	/// <summary>
	/// Returns the updated user together with the building list.
	/// </summary>
	public class BuildingResult : Result
	{
		public BuildingResult(){}

		public UserData user = new UserData();
		
		public System.Collections.Generic.List<BuildingData> building = new System.Collections.Generic.List<BuildingData>();
	}
}

namespace Packet2
{
	public class CityReloadResult : Result
	{
		public CityReloadResult(){}

		/// <summary>
		/// A single flag in the result that tells whether the city should reload.
		/// </summary>
		public bool reload;
	}
}

namespace Packet2
{
	public class CollectionResult : Result
	{
		public CollectionResult(){}

		public UserData user = new UserData();

		public System.Collections.Generic.List<RewardData> reward = new System.Collections.Generic.List<RewardData>();
	}
}

namespace Packet2
{
	/// <summary>
	/// step records the sequence position, and system bundles ranking and shop information.
	/// </summary>
	public class EnterResult : Result
	{
		public EnterResult(){}
		
		/// <summary>
		/// シーケンス位置
		/// </summary>
		public int step;

		public SystemInfo system = new SystemInfo();
	}
}

namespace Packet2
{
	public class FriendResult : Result
	{
		public FriendResult(){}

		public System.Collections.Generic.List<UserData> friend = new System.Collections.Generic.List<UserData>();
	}
}

namespace Packet2
{
	/// <summary>
	/// Combines item, experience, gold and ability-upgrade outcomes of a mix. Some members are
	/// public fields and others are properties.
	/// </summary>
	public class MixResult : Result
	{
		public MixResult(){}

		public long user_item_index { get; set; }

		public int add_exp;
		public float next_ability_prob { get; set; }
		public int item_index;
		public int spend_gold { get; set; }
		public int soul { get; set; }
		public int current_ability_level_index { get; set; }
		public int next_ability_level_index { get; set; }
		/// <summary>
		/// A list of item indexes that starts empty, while offer_user_item_index below holds a
		/// single int.
		/// </summary>
		public System.Collections.Generic.List<long> offer_user_item_index_list = new System.Collections.Generic.List<long>();
		public Experience experience = new Experience();

		public int awake { get; set; }
		
		public int exp { get; set; }
		
		public int mix { get; set; }
		
		public int next_item_index { get; set; }
		
		public int offer_user_item_index { get; set; }
		
		public int next_reward_set { get; set; }
		
		public int add_awake { get; set; }
		
		public bool is_ability_upgrade { get; set; }
	}
}

namespace Packet2
{
	/// <summary>
	/// Reward result.
	/// </summary>
	public class RewardResult : Result
	{
		public RewardResult(){}

		/// <summary>
		/// Starts with empty reward and item lists and a fresh UserData, so readers always find
		/// objects to read.
		/// </summary>
		public System.Collections.Generic.List<RewardData> reward = new System.Collections.Generic.List<RewardData>();

		public System.Collections.Generic.List<ItemData> item = new System.Collections.Generic.List<ItemData>();

		public UserData user = new UserData();
	}
}

namespace Packet2
{
	public class ScenarioResult : Result
	{
		public ScenarioResult(){}
		
		public UserData user = new UserData();
		
		public System.Collections.Generic.List<RewardData> reward = new System.Collections.Generic.List<RewardData>();
		
		public System.Collections.Generic.List<TimelineData> timeline = new System.Collections.Generic.List<TimelineData>();

		public string name { get; set; }
		
		public int scenario_index { get; set; }
	}
}

namespace Packet2
{
	/// <summary>
	/// Unlike the other results, item has no initializer and is null until assigned.
	/// </summary>
	public class TeamResult : Result
	{
		public TeamResult(){}

		public System.Collections.Generic.List<ItemData> item;
	}
}

namespace Packet2
{
	/// <summary>
	/// Bundles items, earned exp and gold, rewards, continuation timers and buildings for a
	/// training outcome.
	/// </summary>
	public class TrainingResult : Result
	{
		public TrainingResult(){}
		
		public System.Collections.Generic.List<ItemData> item = new System.Collections.Generic.List<ItemData>();
		
		public int exp;
		
		public int gold;
		
		public System.Collections.Generic.List<RewardData> reward = new System.Collections.Generic.List<RewardData>();

		public System.Collections.Generic.List<ContinueData> continues = new System.Collections.Generic.List<ContinueData>();

		public System.Collections.Generic.List<BuildingData> building = new System.Collections.Generic.List<BuildingData>();
	}
}

namespace Packet2
{
	/// <summary>
	/// Shares its map, event, team and reward set fields with BattlePvpResult and adds an item
	/// list.
	/// </summary>
	public class TravelResult : Result
	{
		public TravelResult(){} 

		public int map_area_detail_index;

		public int event_index;

		public int team_index;

		public int current_find_monster_count;

		public int victory_reward_set;

		public int victory_reward_set2;

		public int event_reward_set;

        public System.Collections.Generic.List<ItemData> item = new System.Collections.Generic.List<ItemData>();

		public System.Collections.Generic.List<TeamData> team = new System.Collections.Generic.List<TeamData>();

		public System.Collections.Generic.List<ItemData> character = new System.Collections.Generic.List<ItemData>();

		public UserData user = new UserData();

		public System.Collections.Generic.List<RewardData> reward = new System.Collections.Generic.List<RewardData>();

		public Experience experience = new Experience();
	}
}
