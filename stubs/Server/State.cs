// Game-server stand-in: per-user state (rows named as the Packet2 classes), sessions, the state file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameServer
{
    /// <summary>The user row: Packet2.UserData.</summary>
    public class UserRow
    {
        public int user_index;
        public string name = "";
        public int thumbnail;
        public long leader, sub_leader;
        public int guild_index;
        public short city_phase = 1, city_collapse, available_battle;
        public int gold, cash, coin;
        public int sp, tp, ap, dp, max_sp, max_tp, max_ap, max_dp;
        public int card_count, friend_count, equip_count, max_card_count, max_friend_count, max_equip_count;
        public int piece1, piece2, piece3, piece4, piece5, piece6;
        public int latest_map_area_index, current_scenario_index, current_attend_index;
        public int notification_character_item_index, weather_index;
        public string say = "";
        public string last_login_time = "", last_logout_time = "";
        public int match_score, battle_score, city_score;
        public int collection_index;
        public string collection_reward_received_time = "", collection_complete_time = "", collection_register_time = "";
        public float ap_per, dp_per, tp_per;
        public int friend_index;
        public string invite = "";
        public int summon_count, support_count;
        // Packet2.Config's defaults, as the options popup reads them.
        public string config = "{\"battle\":1,\"operate\":1,\"from_support\":1,\"friend\":1,\"training\":1,\"tp\":1,\"support\":1,\"ap\":1,\"notice\":1}";
    }

    /// <summary>An owned card, equipment or item: Packet2.ItemData.</summary>
    public class ItemRow
    {
        public long system_item_index, session_item_index, user_item_index;
        public int user_index, item_index, level = 1, exp;
        public int damage, defense, speed, dexterity, health;
        public int quantity = 1, soul, max_soul = 50, awake;
        public string register_time = "";
        public int is_lock;
        public int ability1, ability2, ability3, ability4;
        public long equip1, equip2, equip3, equip4;
        public int team_index, position;
        public long leader, sub_leader;
        public int training_index, training_remaining_time_second, boss, add_damage, add_health;
    }

    /// <summary>A building of the user's city: Packet2.BuildingData.</summary>
    public class BuildingRow
    {
        public int user_building_index, user_index, building_index, level, dur;
        public int damage, defense, speed, dexterity, health, cost;
        public string register_time = "", last_support_time = "";
        public int phase, position;
        public bool available_construct;
        public string expire_support_time = "";
        public bool useable = true, extend, construction_status;
    }

    /// <summary>A team slot: Packet2.TeamData.</summary>
    public class TeamRow
    {
        public int user_index, team_index;
        public long system_item_index, user_item_index;
        public int item_index, position;
        public string register_time = "";
    }

    /// <summary>A history row of a section (TRAVEL, MAPAREA, ...): Packet2.CompleteData.</summary>
    public class CompleteRow
    {
        public long user_complete_index;
        public int user_index;
        public string section = "";
        public int index;
        public string arguments = "";
        public string active_time = "", complete_time = "", response_time = "", update_time = "", register_time = "";
    }

    /// <summary>A post in the mailbox: Packet2.ItemBoxData.</summary>
    public class ItemBoxRow
    {
        public long user_item_box_index;
        public int category;
        public string thumbnail = "", sender = "", text = "";
        public int user_index;
        public long session_item_index;
        public string received_time = "", expire_time = "", register_time = "";
        public int expire_time_second;
        public int item_index, quantity;
    }

    /// <summary>A trace of the user's city (battles, help requests): Packet2.ActionData.</summary>
    public class ActionRow
    {
        public long user_action_index;
        public int user_index, other_user_index, index;
        public string section = "", arguments = "", register_time = "";
    }

    /// <summary>
    /// A timed row of the user: a building operation (section CHURCH_OPERATE, MARKETPLACE_OPERATE, PUB_OPERATE, index 0)
    /// with its three goods (same section, index 1-3), or a training slot (TRAINING, index = training_index):
    /// Packet2.ContinueData. The *_time_second fields are computed when sent (CityEndpoints.Continues).
    /// </summary>
    public class ContinueRow
    {
        public long user_continue_index;
        public int user_index;
        public string section = "";
        public int index;
        public string arguments = "{}";     // Packet2.ContinueArgsData
        public string begin_time = "", end_time = "", expire_time = "", update_time = "", register_time = "";
        public int support_user_index;      // goods: who kept them from spoiling (0 = nobody)
    }

    /// <summary>Everything the server keeps for one user.</summary>
    public partial class UserState
    {
        public UserRow data = new UserRow();
        public List<ItemRow> item = new List<ItemRow>();
        public List<BuildingRow> building = new List<BuildingRow>();
        public List<TeamRow> team = new List<TeamRow>();
        public Dictionary<int, int> score = new Dictionary<int, int>();     // ScoreEnum index -> value
        public List<int> friend = new List<int>();                          // user indexes
        public List<ActionRow> action = new List<ActionRow>();              // newest last
        public List<ContinueRow> continues = new List<ContinueRow>();       // operations, goods, training (CityEndpoints)
        public string udid;
        public string auth_code;                                            // transfer code (/Login password, /DeviceChangeTry auth_code)
        public string provider, profile_id;                                 // linked sign-in account
        public List<string> attend_days = new List<string>();
        public List<CompleteRow> complete = new List<CompleteRow>();
        public List<ItemBoxRow> itembox = new List<ItemBoxRow>();
        public TravelState travel;                                          // the adventure under way (AdventureEndpoints)
        public bool battle_session;
        public int battle_session_time_second;
        public int revision;
        public string ap_time = "", dp_time = "", tp_time = "";             // since when the points below max refill (Store.Refill)
    }

    public class Session
    {
        public string id;
        public int user_index;
        public int seen_revision;
        public int pings;                   // keep-alive /Ping count
        public string last_ping_time = "";
    }

    public partial class Store
    {
        public int next_user_index = 1;
        public long next_row_index = 1;         // user_item_index, user_building_index
        public List<UserState> users = new List<UserState>();

        [JsonIgnore] public string path;
        [JsonIgnore] public readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        // Sign-in profile last checked by /AccountCheck, by UDID.
        [JsonIgnore] public readonly Dictionary<string, (string provider, string profile)> pendingAccount = new Dictionary<string, (string, string)>();

        public static Store Load(string path)
        {
            var store = path != null && File.Exists(path)
                ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), Json.Options)
                : new Store();
            store.path = path;
            return store;
        }

        public void Save()
        {
            if (path != null)
                File.WriteAllText(path, JsonSerializer.Serialize(this, new JsonSerializerOptions(Json.Options) { WriteIndented = true }));
        }

        public UserState ByIndex(int userIndex)
        {
            return userIndex <= 0 ? null : users.Find(u => u.data.user_index == userIndex);
        }

        public UserState ByUdid(string udid)
        {
            return users.Find(u => u.udid == udid);
        }

        public UserState ByProfile(string provider, string profile)
        {
            return users.Find(u => u.provider == provider && u.profile_id == profile);
        }

        /// <summary>One device, one user: the device leaves the user it had before.</summary>
        public void Bind(string udid, UserState user)
        {
            foreach (var u in users)
                if (u.udid == udid) u.udid = null;
            user.udid = udid;
        }

        public Session GetSession(string id)
        {
            return sessions.TryGetValue(id, out var s) ? s : null;
        }

        public Session NewSession()
        {
            var s = new Session { id = Guid.NewGuid().ToString("N").ToUpperInvariant() };
            sessions[s.id] = s;
            return s;
        }

        public static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// A new user for a device, from the tables in data/Patch: the first card of Xml_Item as
        /// leader in team 1, every building of Xml_Building at its level-1 row (built when free), the first area,
        /// weather and scenario rows.
        /// </summary>
        public UserState Create(string udid, Tables tables, Settings settings)
        {
            var u = new UserState { udid = udid };
            var d = u.data;
            d.user_index = next_user_index++;
            d.gold = 1000;
            d.sp = d.max_sp = d.tp = d.max_tp = d.dp = d.max_dp = 10;
            d.ap = d.max_ap = 100;      // an attack costs 50 + 3 x the attack team's card costs
            d.max_card_count = 50;
            d.max_equip_count = 50;
            d.max_friend_count = 30;
            d.collection_register_time = Now();
            d.latest_map_area_index = Tables.Int(tables.Rows("Xml_MapArea").FirstOrDefault(), "map_area_index");
            d.weather_index = Tables.Int(tables.Rows("Xml_Weather").FirstOrDefault(), "weather_index");
            d.current_scenario_index = settings.StartScenario >= 0
                ? settings.StartScenario
                : Tables.Int(tables.Rows("Xml_Scenario").FirstOrDefault(), "scenario_index");

            var card = tables.Rows("Xml_Item").FirstOrDefault(r => Tables.Int(r, "item_type_index") == 1);
            if (card != null)
            {
                var leader = AddItem(u, card);
                leader.team_index = 1;
                leader.position = 1;
                d.leader = leader.user_item_index;
                d.thumbnail = leader.item_index;
                // The leader stands in each post's team: hunter (1), attack (2) and defense (3).
                for (int team = 1; team <= 3; team++)
                    u.team.Add(new TeamRow
                    {
                        user_index = d.user_index, team_index = team, user_item_index = leader.user_item_index,
                        item_index = leader.item_index, position = 1, register_time = Now(),
                    });
                u.score[(int)Score.CardGetCount] = 1;
            }

            var levels = tables.Rows("Xml_BuildingLevel");
            foreach (var b in tables.Rows("Xml_Building"))
            {
                int index = Tables.Int(b, "building_index");
                var level = levels.FirstOrDefault(l => Tables.Int(l, "building_index") == index && Tables.Int(l, "level") == 1);
                if (level == null) continue;
                u.building.Add(new BuildingRow
                {
                    user_building_index = (int)next_row_index++, user_index = d.user_index, building_index = index,
                    // Only the free buildings (price 0) stand at first; the others wait at position 0 for /BuildingAdd.
                    level = 1, phase = Tables.Int(level, "phase"), position = Tables.Int(b, "price") == 0 ? index : 0,
                    // damage and health are a bonus on top of the level's own values, which the client adds (none yet)
                    defense = Tables.Int(level, "defense"), speed = Tables.Int(level, "speed"),
                    dexterity = Tables.Int(level, "dexterity"), register_time = Now(),
                });
            }

            AdventureEndpoints.NewUser(this, u, tables);
            MessageEndpoints.NewUser(this, u, tables);

            string code = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(udid + ":" + d.user_index)));
            u.auth_code = code.Substring(0, 8).ToLowerInvariant();
            users.Add(u);
            Console.WriteLine("[server] user " + d.user_index + " created for device " + udid + " (transfer code " + u.auth_code + ")");
            return u;
        }

        /// <summary>An owned item from its Xml_Item row, as Packet2.ItemData(int) fills it.</summary>
        public ItemRow AddItem(UserState u, Dictionary<string, string> row)
        {
            var it = new ItemRow
            {
                user_item_index = next_row_index++, user_index = u.data.user_index,
                item_index = Tables.Int(row, "item_index"), register_time = Now(),
                ability1 = Tables.Int(row, "ability1"), ability2 = Tables.Int(row, "ability2"),
                ability3 = Tables.Int(row, "ability3"), ability4 = Tables.Int(row, "ability4"),
            };
            u.item.Add(it);
            return it;
        }

        /// <summary>
        /// Points come back as the HUD adds them (MainUICityPlayer.Update): 5 attack and defence points and 1 stamina point
        /// a minute, up to the max; the part of a minute passed is kept, a full gauge waits from now.
        /// </summary>
        public static void Refill(UserState u)
        {
            var now = DateTime.Now;
            u.ap_time = Refill(ref u.data.ap, u.data.max_ap, 5, u.ap_time, now);
            u.dp_time = Refill(ref u.data.dp, u.data.max_dp, 5, u.dp_time, now);
            u.tp_time = Refill(ref u.data.tp, u.data.max_tp, 1, u.tp_time, now);
        }

        static string Refill(ref int points, int max, int step, string since, DateTime now)
        {
            if (points >= max || since == "") return CityEndpoints.Stamp(now);
            var from = CityEndpoints.Parse(since);
            int minutes = (int)((now - from).TotalSeconds / 60);
            points = Math.Min(max, points + minutes * step);
            return CityEndpoints.Stamp(points >= max ? now : from.AddMinutes(minutes));
        }

        /// <summary>The counts of the user row, from the rows they count.</summary>
        public void Refresh(UserState u, Tables tables)
        {
            Refill(u);
            var items = tables.Rows("Xml_Item");
            int Type(ItemRow it) => Tables.Int(items.Find(r => Tables.Int(r, "item_index") == it.item_index), "item_type_index");
            u.data.card_count = u.item.Count(it => Type(it) == 1);
            u.data.equip_count = u.item.Count(it => Type(it) == 4 || Type(it) == 5);
            u.data.friend_count = u.friend.Count;
            u.data.city_score = CityEndpoints.CityScore(u, tables);
            // The HUD gauges read the percentages (MainUICityPlayer.SetUserData).
            u.data.ap_per = u.data.max_ap > 0 ? 100f * u.data.ap / u.data.max_ap : 0f;
            u.data.dp_per = u.data.max_dp > 0 ? 100f * u.data.dp / u.data.max_dp : 0f;
            u.data.tp_per = u.data.max_tp > 0 ? 100f * u.data.tp / u.data.max_tp : 0f;
        }
    }

    /// <summary>The ScoreEnum indexes the server keeps.</summary>
    public enum Score
    {
        CardGetCount = 26,
        AttendCount = 67,
    }
}
