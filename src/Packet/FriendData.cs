/*
 * Declares data carriers in the Packet namespace. Most types derive from Result and hold only
 * public get/set properties with snake_case names. A recurring pattern wraps a List of one row
 * type in a class with a single data, item or reward property: MapList holds MapData, MessageList
 * holds MessageData, and so on. Times are kept as strings, and nothing here parses them. Only
 * BattlePvpUserData, TraceList and TrainingCompleteData have constructors with logic, and every
 * other list property starts out null until something assigns it. StatisticsInfo and
 * NotificationiList derive from no base class.
 */
namespace Packet
{
	/// <summary>
	/// The user_ fields and the invite_ fields form two matching groups of the same properties:
	/// name, thumbnail, city, country, friend counts, last login, leader and sub leader ids, and
	/// their UserItemData. Code that reads one side can read the other by swapping the prefix.
	/// Score and update time also come in both forms, while the accept, deny, read and register
	/// times are unprefixed.
	/// </summary>
	public class FriendData : Result
	{
		public int row_num { get; set; }
		public int user_friend_index { get; set; }
		public int friend_index { get; set; }
		public int user_index { get; set; }
		public string user_name { get; set; }
		public int user_thumbnail { get; set; }
		public int user_city_index { get; set; }
		public int user_country_index { get; set; }
		public int user_friend_count { get; set; }
		public int user_max_friend_count { get; set; }
		public string user_last_login_time { get; set; }
		/// <summary>
		/// user_leader and user_sub_leader are long ids carried next to their UserItemData objects;
		/// they are separate properties, and nothing here keeps them in step.
		/// </summary>
		public long user_leader { get; set; }
		public long user_sub_leader { get; set; }
		public UserItemData user_leader_data { get; set; }
		public UserItemData user_sub_leader_data { get; set; }
		public int invite_user_index { get; set; }
		public string invite_user_name { get; set; }
		public int invite_user_thumbnail { get; set; }
		public int invite_user_city_index { get; set; }
		public int invite_user_country_index { get; set; }
		public int invite_user_friend_count { get; set; }
		public int invite_user_max_friend_count { get; set; }
		public string invite_last_login_time { get; set; }
		public long invite_user_leader { get; set; }
		public long invite_user_sub_leader { get; set; }
		public UserItemData invite_user_leader_data { get; set; }
		public UserItemData invite_user_sub_leader_data { get; set; }
		public int user_score { get; set; }
		public string user_last_update_time { get; set; }
		public int invite_user_score { get; set; }
		public string invite_user_last_update_time { get; set; }
		public string accept_check_time { get; set; }
		public string accept_time { get; set; }
		public string deny_time { get; set; }
		public string deny_check_time { get; set; }
		public string read_time { get; set; }
		public string register_time { get; set; }
	}
	/// <summary>
	/// Holds add_ values for the eight stats that MessageData lists plus health, soul and exp. It
	/// also holds the before and after pairs (current_ability1 and next_ability1,
	/// current_item_index and next_item_index) and the card as a Packet2.ItemData.
	/// </summary>
	public class CardMixProcess : Result
	{
		public bool success { get; set; }
		public int error { get; set; }
		public string reason { get; set; }
		public int mix { get; set; }
		public int add_damage { get; set; }
		public int add_defense { get; set; }
		public int add_mental { get; set; }
		public int add_leadership { get; set; }
		public int add_power { get; set; }
		public int add_speed { get; set; }
		public int add_resistance { get; set; }
		public int add_dexterity { get; set; }
		public int add_health { get; set; }
		public int add_soul { get; set; }
		public int add_exp { get; set; }
		public int spend_gold { get; set; }
		public float ability_upgrade_prob { get; set; }
		public bool ability_upgrade_success { get; set; }
		public int current_ability1 { get; set; }
		public int next_ability1 { get; set; }
        public long target_user_item_index { get; set; }
        /// <summary>
        /// Unlike target_user_item_index, which is a single long, the offered items arrive as one
        /// string, and nothing in this class splits it into indexes.
        /// </summary>
        public string offer_user_item_index_list { get; set; }
        public Packet2.ItemData card { get; set; }
		public bool great_success { get; set; }
		public int current_item_index { get; set; }
		public int next_item_index { get; set; }
		public int inherit_ability1 { get; set; }
        public int enchant_ability_level_index { get; set; }
    }
	/// <summary>
	/// ItemUseProcess and ItemUse have the same shape, a single list of TimelineData.
	/// </summary>
	public class ItemUseProcess : Result
	{
		public System.Collections.Generic.List<TimelineData> timeline { get; set; }
	}
	public class ItemUse : Result
	{
		public System.Collections.Generic.List<TimelineData> timeline { get; set; }
	}
	public class ItemBuy : Result
	{
		public int item_index { get; set; }
		public int quantity { get; set; }
	}
	public class MapList : Result	
	{
		public System.Collections.Generic.List<MapData> data { get; set; }
	}
	/// <summary>
	/// Each map lists its parent areas and a window given by the begin_time and end_time strings.
	/// </summary>
	public class MapData : Result
	{
		public System.Collections.Generic.List<MapAreaData> parent_area_list { get; set; }
		public string name { get; set; }
		public int map_index { get; set; }
		public string text { get; set; }
		public string begin_time { get; set; }
		public string end_time { get; set; }
	}
	public class MessageList : Result	
	{
		public System.Collections.Generic.List<MessageData> data { get; set; }
	}
	/// <summary>
	/// The same row type holds sender fields and a full item snapshot. The snapshot covers
	/// item_index, level, exp, the eight base stats and their add_ counterparts, health, quantity,
	/// soul and two abilities.
	/// </summary>
	public class MessageData : Result
	{
		public int row_num { get; set; }
		public int user_message_index { get; set; }
		public int message_index { get; set; }
		public int user_index { get; set; }
		public int send_user_index { get; set; }
		public int send_user_city_index { get; set; }
		public int send_user_thumbnail { get; set; }
		public string send_user_name { get; set; }
		public string title { get; set; }
		public string text { get; set; }
		public bool is_lock { get; set; }
		public string read_time { get; set; }
		public string register_time { get; set; }
		public int session_item_index { get; set; }
		public string received_time { get; set; }
		public int session_index { get; set; }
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
		public int add_damage { get; set; }
		public int add_defense { get; set; }
		public int add_mental { get; set; }
		public int add_leadership { get; set; }
		public int add_power { get; set; }
		public int add_speed { get; set; }
		public int add_resistance { get; set; }
		public int add_dexterity { get; set; }
		public int health { get; set; }
		public int quantity { get; set; }
		public int soul { get; set; }
		public int ability1 { get; set; }
		public int ability2 { get; set; }
		public int remaining_day { get; set; }
	}
	public class BattlePvpUserList : Result
	{
		public System.Collections.Generic.List<BattlePvpUserData> data { get; set; }
	}
	public class BattlePvpUserData : Result
	{
		public BattlePvpUserData() {}
		/// <summary>
		/// Builds a row from a Packet2.UserData: score takes match_score, not a field named score,
		/// and the other four values copy across by name.
		/// </summary>
		public BattlePvpUserData(Packet2.UserData userData)
		{
			this.score = userData.match_score;
			this.name = userData.name;
			this.thumbnail = userData.thumbnail;
			this.user_index = userData.user_index;
			this.dp = userData.dp;
		}
		public int score { get; set; }
		public string name { get; set; }
		public int thumbnail { get; set; }
		public int user_index { get; set; }
		public int dp { get; set; }
	}
	public class QueueList : Result	
	{
		public System.Collections.Generic.List<QueueData> data { get; set; }
	}
	/// <summary>
	/// The data string and the positional p1 to p9 strings are kept untyped; nothing here says what
	/// each slot holds.
	/// </summary>
	public class QueueData : Result
	{
		public int user_queue_index { get; set; }
		public int user_index { get; set; }
		public int queue_index { get; set; }
		public string data { get; set; }
		public string p1 { get; set; }
		public string p2 { get; set; }
		public string p3 { get; set; }
		public string p4 { get; set; }
		public string p5 { get; set; }
		public string p6 { get; set; }
		public string p7 { get; set; }
		public string p8 { get; set; }
		public string p9 { get; set; }
		public string complete_time { get; set; }
		public string register_time { get; set; }
	}
	public class ScenarioList : Result
	{
		public System.Collections.Generic.List<Model.ScenarioData> data { get; set; }
	}
	public class ScenarioProcess : Result
	{
		public int scenario_index { get; set; }
		public System.Collections.Generic.List<TimelineData> timeline { get; set; }
		public System.Collections.Generic.List<RewardData> reward { get; set; }
		public string name { get; set; }
	}
	public class ShopItemList : Result	
	{
		public System.Collections.Generic.List<ShopItemData> item { get; set; }
	}
	/// <summary>
	/// price and buy_price, cash_item_index and buy_cash_item_index, and available, is_usable and
	/// shopping are separate properties with no rule here linking them.
	/// </summary>
	public class ShopItemData : Result
	{
		public int quantity_unit { get; set; }
		public int quantity { get; set; }
		public int shop_category_index { get; set; }
		public bool is_new { get; set; }
		public int shop_item_index { get; set; }
		public int buy_cash_item_index { get; set; }
		public string end_time { get; set; }
		public bool available { get; set; }
		public string begin_time { get; set; }
		public string register_time { get; set; }
		public int item_index { get; set; }
		public int condition_rule_index { get; set; }
		public bool is_quantity_limit { get; set; }
		public int cash_item_index { get; set; }
		public int price { get; set; }
		public string name { get; set; }
		public int buy_price { get; set; }
		public string text { get; set; }
		public bool is_usable { get; set; }
		public bool shopping { get; set; }
	}
	public class TraceList : Result	
	{
		/// <summary>
		/// Starts data as an empty list, so a fresh TraceList can be iterated or added to without a
		/// null check; a later assignment can still replace it with null.
		/// </summary>
		public TraceList()
		{
			data = new System.Collections.Generic.List<TraceData>();
		}
		public System.Collections.Generic.List<TraceData> data { get; set; }
	}
	/// <summary>
	/// Combines trace bookkeeping with a snapshot of a target user. The generic a1 to a9 strings
	/// and an arguments dictionary sit beside named point values (tp, ap, dp and their maxima) and
	/// six piece counters.
	/// </summary>
	public class TraceData : Result
	{
		public int user_trace_index { get; set; }
		public int user_index { get; set; }
		public int trace_index { get; set; }
		public string register_time { get; set; }
		public System.Collections.Generic.Dictionary<string, object> arguments { get; set; }
		public string a1 { get; set; }
		public string a2 { get; set; }
		public string a3 { get; set; }
		public string a4 { get; set; }
		public string a5 { get; set; }
		public string a6 { get; set; }
		public string a7 { get; set; }
		public string a8 { get; set; }
		public string a9 { get; set; }
		public int target_user_index { get; set; }
		public string name { get; set; }
		public int thumbnail { get; set; }
		public int city_index { get; set; }
		public int tp { get; set; }
		public int ap { get; set; }
		public int dp { get; set; }
		public int max_tp { get; set; }
		public int max_ap { get; set; }
		public int max_dp { get; set; }
		public int piece1 { get; set; }
		public int piece2 { get; set; }
		public int piece3 { get; set; }
		public int piece4 { get; set; }
		public int piece5 { get; set; }
		public int piece6 { get; set; }
	}
	public class TrainingList : Result
	{
		public System.Collections.Generic.List<TrainingData> data { get; set; }
	}
	/// <summary>
	/// Puts a user entry (remaining_time, received and expire times) and training settings
	/// (training_second, rewards, condition rules, building_level_limit) into one flat row.
	/// </summary>
	public class TrainingData : Result
	{
		public int user_training_index { get; set; }
		public int user_index { get; set; }
		public long user_item_index { get; set; }
		public int remaining_time { get; set; }
		public int training_time { get; set; }
		public int training_index { get; set; }
		public string received_time { get; set; }
		public string expire_time { get; set; }
		public string register_time { get; set; }
		public int gold { get; set; }
		public int reward_set { get; set; }
		public int training_condition_rule_index { get; set; }
		public int building_level_limit { get; set; }
		public int view_condition_rule_index { get; set; }
		public int training_second { get; set; }
		public int training_available { get; set; }
		public string name { get; set; }
		public int buy_shop_item_index { get; set; }
		public int reward_exp { get; set; }
	}
	public class TrainingCompleteData : Result
	{
		/// <summary>
		/// Starts reward as an empty list, so callers can add rewards to a new instance right away.
		/// </summary>
		public TrainingCompleteData()
		{
			reward = new System.Collections.Generic.List<RewardData>();
		}
		public bool great { get; set; }
		public int exp { get; set; }
		public int cp { get; set; }
		public bool success { get; set; }
		public bool is_cancel { get; set; }
		public System.Collections.Generic.List<RewardData> reward { get; set; }
	}
	/// <summary>
	/// Current and max values for tp, ap and dp come with float _per fields beside them; each ratio
	/// is stored as given, not computed from the pairs here.
	/// </summary>
	public class UserPointData : Result
	{
		public int tp { get; set; }
		public int ap { get; set; }
		public int dp { get; set; }
		public int max_tp { get; set; }
		public int max_ap { get; set; }
		public int max_dp { get; set; }
		public float tp_per { get; set; }
		public float ap_per { get; set; }
		public float dp_per { get; set; }
		public int gold { get; set; }
		public int cash { get; set; }
	}
	/// <summary>
	/// ScenarioComplete and CityUpgrade add no members, so all their content is whatever Result
	/// declares.
	/// </summary>
	public class ScenarioComplete : Result
	{
	}
	/// <summary>
	/// Does not derive from Result, unlike NotificationData and the other list wrappers in this
	/// namespace.
	/// </summary>
	public class NotificationiList
	{
		public System.Collections.Generic.List<NotificationData> data { get; set; }
	}
	public class NotificationData : Result
	{
		public int notification_index { get; set; }
		public int notification { get; set; }
		public int priority { get; set; }
		public string name { get; set; }
		public string text { get; set; }
		public int face { get; set; }
		public int link { get; set; }
		public int link_value { get; set; }
	}
	/// <summary>
	/// Pairs a long crc with an auth_code string; nothing here computes or checks the crc.
	/// </summary>
	public class AccountSuccessionData : Result
	{
		public long crc { get; set; }
		public string auth_code { get; set; }
	}
	public class CardDictionary : Result
	{
		public System.Collections.Generic.List<CardDictionaryData> data { get; set; }
	}
	public class CardDictionaryData : Result
	{
		public int item_index { get; set; }
	}
	public class CityData : Result
	{
		public int phase { get; set; }
		public int building_state_variable_index { get; set; }
		public int city_index { get; set; }
		public string complete_time { get; set; }
		public int user_city_index { get; set; }
		public int user_index { get; set; }
		public string register_time { get; set; }
		public int max_score { get; set; }
		public int collapse { get; set; }
	}
	public class CityUpgrade : Result
	{
	}
	/// <summary>
	/// Splits statistics into team1 and team2, and does not derive from Result.
	/// </summary>
	public class StatisticsInfo
	{
		public StatisticsData team1 { get; set; }
		public StatisticsData team2 { get; set; }
	}
	public class EffectSetInfo : Result
	{
		public System.Collections.Generic.List<EffectSetData> data { get; set; }
	}
	public class Reward : Result
	{
		public System.Collections.Generic.List<RewardData> reward { get; set; }
	}
	public class Collection : Result
	{
		public System.Collections.Generic.List<CollectionData> data { get; set; }
	}
	/// <summary>
	/// Keeps one SupportData list per named building rather than a single keyed collection, so
	/// adding a building means adding a property.
	/// </summary>
	public class BuildingSupportListInfo : Result
	{
		public System.Collections.Generic.List<SupportData> hunter_post { get; set; }
		public System.Collections.Generic.List<SupportData> attack_post { get; set; }
		public System.Collections.Generic.List<SupportData> defense_post { get; set; }
		public System.Collections.Generic.List<SupportData> training_post { get; set; }
		public System.Collections.Generic.List<SupportData> church { get; set; }
		public System.Collections.Generic.List<SupportData> marketplace { get; set; }
		public System.Collections.Generic.List<SupportData> pub { get; set; }
	}
	/// <summary>
	/// Holds before and after views of a leveled value: level, base, current and next values, and a
	/// float percentage on each side, with add_value and level_up_count linking them. Experience in
	/// Info.cs has the same fields plus min and max bounds.
	/// </summary>
	public class BuildingDurAddInfo : Result
	{
		public int after_base_value { get; set; }
		public int before_level { get; set; }
		public int level_up_count { get; set; }
		public int before_base_value { get; set; }
		public int after_level { get; set; }
		public int after_value { get; set; }
		public float before_value_per { get; set; }
		public int before_next_value { get; set; }
		public int add_value { get; set; }
		public int before_value { get; set; }
		public int after_next_value { get; set; }
		public float after_value_per { get; set; }
	}
}
