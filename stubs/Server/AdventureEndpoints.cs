// Game-server stand-in: the hunter post's adventure (area entry, journey steps and their events, battle results,
// star bonus, relic completion) and the user, team, history and mailbox lists it reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    /// <summary>
    /// The adventure of one user: the journey under way (entered area, monsters found, the event of the last step and
    /// a battle waiting for /adventureVictory), entries per area (for the clear rating) and the draw counter that
    /// seeds the user's draws, so a journey follows from the state alone.
    /// </summary>
    public class TravelState
    {
        public int map_area_detail_index;       // 0: no journey
        public int current_find_monster_count;
        public int event_index, team_index;
        public int victory_reward_set, victory_reward_set2;
        public bool battle;
        public int draws;
        public Dictionary<int, int> entries = new Dictionary<int, int>();
    }

    /// <summary>Packet2.TravelResult.</summary>
    public class TravelReply
    {
        public bool success = true;
        public int map_area_detail_index, event_index, team_index, current_find_monster_count;
        public int victory_reward_set, victory_reward_set2, event_reward_set;
        public List<ItemRow> item = new List<ItemRow>();
        public List<TeamRow> team = new List<TeamRow>();
        public List<ItemRow> character = new List<ItemRow>();
        public UserRow user;
        public List<RewardRow> reward = new List<RewardRow>();
        public Dictionary<string, object> experience = new Dictionary<string, object>();
    }

    public static class AdventureEndpoints
    {
        // TravelEventEnum
        const int MONSTER = 3, BOSS = 6;
        // The stamina potion the client offers when an entry lacks stamina (AdventureMapManager.CheckUseItem).
        const int STAMINA_ITEM = 1044;
        const string Invalid = "INVALID_PARAMETER";
        const string NoStamina = "201";
        const string Locked = "LOCKED_AREA";
        const string NoTravel = "NO_TRAVEL";
        const string NoPiece = "NOT_ENOUGH_PIECE";
        const string NoStar = "NOT_ENOUGH_STAR";
        const string Received = "ALREADY_RECEIVED";
        const string NoItem = "NOT_FOUND_ITEM";

        public static void Map(Dictionary<string, Func<Ctx, Reply>> r)
        {
            r["/TravelEnter"] = TravelEnter;
            r["/TravelCheck"] = TravelCheck;
            r["/TravelProcess"] = TravelProcess;
            r["/adventureVictory"] = AdventureVictory;
            r["/TravelTierReward"] = TravelTierReward;
            r["/CollectionComplete"] = CollectionComplete;
            r["/MapAreaList"] = MapAreaList;
            r["/BattlePveFriendList"] = BattlePveFriendList;
            r["/TeamList"] = TeamList;
            r["/UserData"] = UserData;
            r["/CompleteList"] = CompleteList;
            r["/ItemBoxList"] = ItemBoxList;
            r["/ItemUse"] = ItemUse;
        }

        /// <summary>A new user's adventure: the first row of Xml_MapAreaDetail is open, the first relic (Xml_Collection) is sought.</summary>
        public static void NewUser(Store store, UserState u, Tables tables)
        {
            var first = tables.Rows("Xml_MapAreaDetail").FirstOrDefault();
            if (first != null) Open(store, u, tables, Tables.Int(first, "map_area_detail_index"));
            u.data.collection_index = Tables.Int(tables.Rows("Xml_Collection").FirstOrDefault(), "collection_index");
        }

        /// <summary>
        /// Opens an area detail: its TRAVEL row (rating in arguments) and, for a new area, the area's MAPAREA row
        /// (star bonus tiers received).
        /// </summary>
        static void Open(Store store, UserState u, Tables tables, int detailIndex)
        {
            var detail = Detail(tables, detailIndex);
            if (detail == null || Travel(u, detailIndex) != null) return;
            u.complete.Add(NewComplete(store, u, "TRAVEL", detailIndex, "{\"rating\":0}"));
            int area = Tables.Int(detail, "map_area_index");
            if (!u.complete.Any(row => row.section == "MAPAREA" && row.index == area))
                u.complete.Add(NewComplete(store, u, "MAPAREA", area, "{\"b\":0,\"s\":0,\"g\":0,\"p\":0}"));
        }

        static CompleteRow NewComplete(Store store, UserState u, string section, int index, string arguments)
        {
            string now = Store.Now();
            return new CompleteRow
            {
                user_complete_index = store.next_row_index++, user_index = u.data.user_index, section = section,
                index = index, arguments = arguments, active_time = now, update_time = now, register_time = now,
            };
        }

        /// <summary>
        /// Enters an area detail: refused when it is not open (LOCKED_AREA) or the user's stamina (tp) is below its
        /// need_tp ("201", the reason the client answers with the stamina potion); else the stamina is spent and a new
        /// journey starts.
        /// </summary>
        static Reply TravelEnter(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("map_area_detail_index"), out int index);
            var detail = Detail(c.Tables, index);
            if (detail == null) return Reply.Fail(Invalid);
            if (Travel(u, index) == null) return Reply.Fail(Locked);
            if (!u.team.Any(t => t.team_index == 1)) return Reply.Fail(Invalid);
            int needTp = Tables.Int(detail, "need_tp");
            if (u.data.tp < needTp) return Reply.Fail(NoStamina);

            u.data.tp -= needTp;
            u.data.latest_map_area_index = Tables.Int(detail, "map_area_index");
            var t = State(u);
            t.map_area_detail_index = index;
            t.current_find_monster_count = 0;
            t.event_index = t.team_index = t.victory_reward_set = t.victory_reward_set2 = 0;
            t.battle = false;
            t.entries[index] = (t.entries.TryGetValue(index, out int n) ? n : 0) + 1;
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " enters area " + index + ", stamina " + u.data.tp + "/" + u.data.max_tp);
            return Reply.Ok(NewReply(c, u, detail, 0));
        }

        /// <summary>The journey goes on in the area the client names, with no battle waiting for its result.</summary>
        static Reply TravelCheck(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var t = u.travel;
            int.TryParse(c.Param("map_area_detail_index"), out int index);
            if (t == null || t.map_area_detail_index == 0 || t.map_area_detail_index != index || t.battle)
                return Reply.Fail(NoTravel);
            return Reply.Ok(NewReply(c, u, Detail(c.Tables, index), t.current_find_monster_count));
        }

        /// <summary>
        /// One step of the journey. Once the area's find_monster_count monsters are beaten the boss (the area's
        /// boss_team_index) waits; before that an event is drawn from the area's TravelEvent rows by prob: a monster
        /// team (the row's team_index, else one of the area's AreaTeam rows) whose members are all among the area's
        /// AreaMonster rows, or a find whose reward_set is given at once.
        /// </summary>
        static Reply TravelProcess(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var t = u.travel;
            if (t == null || t.map_area_detail_index == 0 || t.battle) return Reply.Fail(NoTravel);
            var detail = Detail(c.Tables, t.map_area_detail_index);
            var rng = Draw(u);
            int before = t.current_find_monster_count;

            var reply = NewReply(c, u, detail, before);
            if (t.current_find_monster_count >= Tables.Int(detail, "find_monster_count"))
            {
                bool cleared = Travel(u, t.map_area_detail_index).complete_time != "";
                Battle(t, BOSS, Tables.Int(detail, "boss_team_index"),
                    Tables.Int(detail, cleared ? "complete_reward_set2" : "complete_reward_set"), 0);
            }
            else
            {
                var events = c.Tables.Rows("Xml_TravelEvent")
                    .Where(e => Tables.Int(e, "travel_event_index") == Tables.Int(detail, "travel_event_index"))
                    .Select(e => (row: e, team: Tables.Int(e, "event_index") == MONSTER ? MonsterTeam(c.Tables, detail, e, rng) : 0))
                    .Where(e => Tables.Int(e.row, "event_index") != MONSTER || e.team > 0)
                    .ToList();
                if (events.Count == 0) return Reply.Fail(NoTravel);
                var chosen = Pick(events, e => Prob(e.row), rng);
                int eventIndex = Tables.Int(chosen.row, "event_index");
                if (eventIndex == MONSTER)
                {
                    Battle(t, MONSTER, chosen.team, Tables.Int(chosen.row, "victory_reward_set"), Tables.Int(chosen.row, "victory_reward_set2"));
                }
                else
                {
                    t.event_index = eventIndex;
                    t.team_index = 0;
                    reply.event_reward_set = Tables.Int(chosen.row, "reward_set");
                    reply.reward = Roll(c.Tables, reply.event_reward_set, rng);
                    reply.item = Give(c.Store, u, c.Tables, reply.reward);
                }
            }

            reply.event_index = t.event_index;
            reply.team_index = t.team_index;
            reply.victory_reward_set = t.victory_reward_set;
            reply.victory_reward_set2 = t.victory_reward_set2;
            reply.character = Cards(u);
            reply.user = u.data;
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " area " + t.map_area_detail_index + " event " + t.event_index
                + (t.team_index > 0 ? " team " + t.team_index : "") + (reply.reward.Count > 0 ? " reward " + Text(reply.reward) : ""));
            return Reply.Ok(reply);
        }

        static void Battle(TravelState t, int eventIndex, int teamIndex, int rewardSet, int rewardSet2)
        {
            t.event_index = eventIndex;
            t.team_index = teamIndex;
            t.victory_reward_set = rewardSet;
            t.victory_reward_set2 = rewardSet2;
            t.battle = true;
        }

        /// <summary>
        /// The team of a monster event: the row's team_index or one drawn from the area's AreaTeam rows, kept only
        /// when each member (Xml_SystemItem by team) is one of the area's AreaMonster items; 0 when none is.
        /// </summary>
        static int MonsterTeam(Tables tables, Dictionary<string, string> detail, Dictionary<string, string> eventRow, Random rng)
        {
            int detailIndex = Tables.Int(detail, "map_area_detail_index");
            var monsters = tables.Rows("Xml_AreaMonster").Where(m => Tables.Int(m, "map_area_detail_index") == detailIndex)
                .Select(m => Tables.Int(m, "item_index")).ToHashSet();
            bool Fits(int team)
            {
                var members = tables.Rows("Xml_SystemItem").Where(s => Tables.Int(s, "team_index") == team).ToList();
                return members.Count > 0 && members.All(s => monsters.Contains(Tables.Int(s, "item_index")));
            }

            int rowTeam = Tables.Int(eventRow, "team_index");
            if (rowTeam > 0) return Fits(rowTeam) ? rowTeam : 0;
            var teams = tables.Rows("Xml_AreaTeam")
                .Where(a => Tables.Int(a, "area_index") == Tables.Int(detail, "map_area_index") && Fits(Tables.Int(a, "team_index")))
                .ToList();
            return teams.Count == 0 ? 0 : Tables.Int(Pick(teams, Prob, rng), "team_index");
        }

        /// <summary>
        /// The result of the battle the last step started: victory 1 win, 0 loss, 2 draw or give-up. A win gives the
        /// victory reward sets; a won monster battle counts toward the boss, a won boss battle clears the area (rating
        /// 3 on the first entry of the area, 2 on the second, else 1, and its rating_reward_gold), opens the next one
        /// and ends the journey. A loss, draw or give-up ends the journey. The reply names the monster team.
        /// </summary>
        static Reply AdventureVictory(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var t = u.travel;
            int.TryParse(c.Param("victory"), out int victory);
            if (t == null || t.map_area_detail_index == 0) return Reply.Fail(NoTravel);
            var detail = Detail(c.Tables, t.map_area_detail_index);
            var reply = NewReply(c, u, detail, t.current_find_monster_count);
            reply.event_index = t.event_index;
            reply.team_index = t.team_index;

            if (!t.battle)
            {
                if (victory != 2) return Reply.Fail(NoTravel);
                End(t);
                c.Changed(u);
                return Reply.Ok(reply);
            }

            string outcome = victory == 1 ? "victory" : victory == 0 ? "defeat" : "draw";
            if (victory == 1)
            {
                var rng = Draw(u);
                reply.reward = Roll(c.Tables, t.victory_reward_set, rng).Concat(Roll(c.Tables, t.victory_reward_set2, rng)).ToList();
                if (t.event_index == BOSS)
                {
                    var travel = Travel(u, t.map_area_detail_index);
                    int entries = t.entries.TryGetValue(t.map_area_detail_index, out int n) ? n : 1;
                    int rating = Math.Max(1, 4 - entries);
                    int gold = Tables.Int(detail, rating == 3 ? "rating_reward_gold3" : rating == 2 ? "rating_reward_gold2" : "rating_reward_gold");
                    if (gold > 0) reply.reward.Add(new RewardRow { index = 1, value = gold });
                    rating = Math.Max(rating, Rating(travel));
                    travel.arguments = "{\"rating\":" + rating + "}";
                    if (travel.complete_time == "") travel.complete_time = Store.Now();
                    travel.update_time = Store.Now();
                    Open(c.Store, u, c.Tables, Tables.Int(detail, "next_map_area_detail_index"));
                    outcome += ", area " + t.map_area_detail_index + " cleared, rating " + rating;
                    End(t);
                }
                else
                {
                    t.current_find_monster_count++;
                    t.battle = false;
                }
                reply.item = Give(c.Store, u, c.Tables, reply.reward);
            }
            else
            {
                End(t);
            }

            reply.current_find_monster_count = t.current_find_monster_count;
            reply.character = Cards(u);
            reply.user = u.data;
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " battle " + outcome + (reply.reward.Count > 0 ? ", reward " + Text(reply.reward) : ""));
            return Reply.Ok(reply);
        }

        static void End(TravelState t)
        {
            t.map_area_detail_index = 0;
            t.battle = false;
        }

        /// <summary>
        /// The area's next star bonus tier (bronze, silver, gold, platinum: the area's b, s, g, p star counts) once
        /// the ratings of its cleared details reach it; the p_reward_set rewards arrive in the mailbox.
        /// </summary>
        static Reply TravelTierReward(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("map_area_index"), out int areaIndex);
            var area = c.Tables.Rows("Xml_MapArea").FirstOrDefault(a => Tables.Int(a, "map_area_index") == areaIndex);
            var history = u.complete.FirstOrDefault(row => row.section == "MAPAREA" && row.index == areaIndex);
            if (area == null || history == null) return Reply.Fail(Locked);

            var received = Arguments(history.arguments);
            string tier = new[] { "b", "s", "g", "p" }.FirstOrDefault(k => Tables.Int(area, k) > 0 && (received.TryGetValue(k, out int v) ? v : 0) == 0);
            if (tier == null) return Reply.Fail(Received);
            int stars = c.Tables.Rows("Xml_MapAreaDetail").Where(d => Tables.Int(d, "map_area_index") == areaIndex)
                .Sum(d => Rating(Travel(u, Tables.Int(d, "map_area_detail_index"))));
            if (stars < Tables.Int(area, tier)) return Reply.Fail(NoStar);

            received[tier] = 1;
            history.arguments = JsonSerializer.Serialize(received);
            history.update_time = Store.Now();
            foreach (var reward in Roll(c.Tables, Tables.Int(area, "p_reward_set"), Draw(u)))
                u.itembox.Add(new ItemBoxRow
                {
                    user_item_box_index = c.Store.next_row_index++, category = 1, thumbnail = "TRAVEL_TIER",
                    sender = "POST_SENDER_SYSTEM", text = "POST_TRAVEL_TIER", user_index = u.data.user_index,
                    register_time = Store.Now(), item_index = reward.index, quantity = reward.value,
                });
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " star bonus " + tier + " of area " + areaIndex + " (" + stars + " stars) posted");
            return Reply.Ok();
        }

        /// <summary>
        /// The relic of the user's collection_index is complete when a piece of each of the six kinds is held: the
        /// pieces are spent, its reward_set given and the next collection begins. Otherwise refused.
        /// </summary>
        static Reply CollectionComplete(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var d = u.data;
            var collection = c.Tables.Rows("Xml_Collection").FirstOrDefault(r => Tables.Int(r, "collection_index") == d.collection_index);
            if (collection == null || new[] { d.piece1, d.piece2, d.piece3, d.piece4, d.piece5, d.piece6 }.Any(p => p <= 0))
                return Reply.Fail(NoPiece);

            d.piece1--; d.piece2--; d.piece3--; d.piece4--; d.piece5--; d.piece6--;
            d.collection_complete_time = Store.Now();
            var reward = Roll(c.Tables, Tables.Int(collection, "reward_set"), Draw(u));
            var items = Give(c.Store, u, c.Tables, reward);
            int next = Tables.Int(collection, "next_collection_index");
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " relic " + d.collection_index + " complete, reward " + Text(reward));
            var result = Reply.Ok(new { success = true, reward, item = items, user = d });
            if (next > 0)
            {
                // The client shows the completed relic (collection_index) first; the next one starts with the next piece.
                d.collection_index = next;
                d.collection_register_time = Store.Now();
            }
            return result;
        }

        /// <summary>Packet.MapAreaData rows of an area's details, with whether the user has them open or cleared.</summary>
        static Reply MapAreaList(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("map_area_index"), out int areaIndex);
            var area = c.Tables.Rows("Xml_MapArea").FirstOrDefault(a => Tables.Int(a, "map_area_index") == areaIndex);
            var details = c.Tables.Rows("Xml_MapAreaDetail").Where(d => Tables.Int(d, "map_area_index") == areaIndex).ToList();
            return Reply.List(details.Select(d =>
            {
                var travel = Travel(u, Tables.Int(d, "map_area_detail_index"));
                return new
                {
                    map_area_index = Tables.Int(d, "map_area_detail_index"),
                    parent_map_area_index = areaIndex,
                    map_index = Tables.Int(area, "map_index"),
                    area_index = Tables.Int(area, "area_index"),
                    need_tp = Tables.Int(d, "need_tp"),
                    need_hunter_post_level = Tables.Int(d, "need_hunter_post_level"),
                    available = (short)(travel != null ? 1 : 0),
                    boss_team_index = Tables.Int(d, "boss_team_index"),
                    complete_reward_set = Tables.Int(d, "complete_reward_set"),
                    exp = Tables.Int(d, "exp"),
                    rank = Tables.Int(d, "rank"),
                    find_piece_item_index = Tables.Int(d, "find_piece_item_index"),
                    find_boss_item_index = Tables.Int(d, "find_boss_item_index"),
                    field = Tables.Str(d, "field_index"),
                    register_time = travel?.register_time ?? "",
                    complete_time = travel?.complete_time ?? "",
                    all_clear = details.All(o => Travel(u, Tables.Int(o, "map_area_detail_index"))?.complete_time is string t && t != "") ? 1 : 0,
                };
            }));
        }

        /// <summary>
        /// Packet2.BattlePveUserData rows of the players who can be summoned: the user's friends first, then other
        /// named players, each with the item row of its leader.
        /// </summary>
        static Reply BattlePveFriendList(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var others = u.friend.Select(f => c.Store.ByIndex(f))
                .Concat(c.Store.users.Where(o => !u.friend.Contains(o.data.user_index)))
                .Where(o => o != null && o != u && !string.IsNullOrEmpty(o.data.name) && o.item.Any(it => it.user_item_index == o.data.leader))
                .Take(10).ToList();
            return Reply.List(others.Select(o =>
            {
                var row = JsonSerializer.SerializeToNode(o.data, Json.Options).AsObject();
                row["leader_data"] = JsonSerializer.SerializeToNode(o.item.First(it => it.user_item_index == o.data.leader), Json.Options);
                return row;
            }));
        }

        /// <summary>Packet2.TeamData rows of a team (team_index) of the user or of user_index.</summary>
        static Reply TeamList(Ctx c)
        {
            var u = Target(c);
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("team_index"), out int team);
            return Reply.List(u.team.Where(t => t.team_index == team).OrderBy(t => t.position));
        }

        /// <summary>Packet2.UserData of the user or of user_index.</summary>
        static Reply UserData(Ctx c)
        {
            var u = Target(c);
            if (u == null) return Reply.Fail(Reasons.NoUser);
            c.Store.Refresh(u, c.Tables);
            return Reply.Ok(u.data, u.data.user_index);
        }

        /// <summary>Packet2.CompleteData rows of a section (all with an empty section).</summary>
        static Reply CompleteList(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            string section = c.Param("section") ?? "";
            return Reply.List(u.complete.Where(row => section == "" || row.section == section));
        }

        /// <summary>Packet2.ItemBoxData rows of the posts not yet received.</summary>
        static Reply ItemBoxList(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            return Reply.List(u.itembox.Where(b => b.received_time == ""));
        }

        /// <summary>
        /// Uses quantity of an owned consumable (item_type_index 2): the stamina potion fills the stamina, any other
        /// gives its reward_set once a unit. Packet2.RewardResult with the item rows that changed (the used one with
        /// its new quantity, 0 when used up).
        /// </summary>
        static Reply ItemUse(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("item_index"), out int itemIndex);
            if (!int.TryParse(c.Param("quantity"), out int quantity) || quantity <= 0) quantity = 1;
            var owned = u.item.FirstOrDefault(it => it.item_index == itemIndex && it.quantity > 0);
            var row = c.Tables.Rows("Xml_Item").FirstOrDefault(r => Tables.Int(r, "item_index") == itemIndex);
            if (owned == null || row == null || owned.quantity < quantity || Tables.Int(row, "item_type_index") != 2)
                return Reply.Fail(NoItem);

            owned.quantity -= quantity;
            if (owned.quantity == 0) u.item.Remove(owned);
            var reward = new List<RewardRow>();
            if (itemIndex == STAMINA_ITEM)
            {
                reward.Add(new RewardRow { index = 6, value = Math.Max(0, u.data.max_tp - u.data.tp) });
            }
            else
            {
                var rng = Draw(u);
                for (int i = 0; i < quantity; i++) reward.AddRange(Roll(c.Tables, Tables.Int(row, "reward_set"), rng));
            }
            var items = Give(c.Store, u, c.Tables, reward);
            items.Insert(0, owned);
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " uses " + quantity + " of item " + itemIndex + ": " + Text(reward));
            return Reply.Ok(new { success = true, reward, item = items, user = u.data });
        }

        // ---------------------------------------------------------------- rewards

        /// <summary>
        /// The rewards of a reward set (Xml_RewardSet rows of a reward_index): each row is given with its prob, at
        /// most the Xml_Reward row's count of them.
        /// </summary>
        static List<RewardRow> Roll(Tables tables, int rewardIndex, Random rng)
        {
            var list = new List<RewardRow>();
            if (rewardIndex <= 0) return list;
            int count = Tables.Int(tables.Rows("Xml_Reward").FirstOrDefault(r => Tables.Int(r, "reward_index") == rewardIndex), "count");
            var rows = tables.Rows("Xml_RewardSet").Where(r => Tables.Int(r, "reward_index") == rewardIndex).ToList();
            // Fewer to give than rows whose chances add up to 1 (a card box): count draws among them by chance.
            if (count > 0 && count < rows.Count && Math.Abs(rows.Sum(Prob) - 1f) < 0.001f)
            {
                for (int i = 0; i < count; i++)
                {
                    var r = Pick(rows, Prob, rng);
                    list.Add(new RewardRow { index = Tables.Int(r, "index"), value = Tables.Int(r, "value") });
                }
                return list;
            }
            foreach (var r in rows)
            {
                if (count > 0 && list.Count >= count) break;
                if (rng.NextDouble() < Prob(r))
                    list.Add(new RewardRow { index = Tables.Int(r, "index"), value = Tables.Int(r, "value") });
            }
            return list;
        }

        /// <summary>
        /// Gives rewards: gold (1), El (2), coin (3), social points (5), stamina (6), attack and defence points (7, 8),
        /// experience (11) to each card of team 1, relic pieces (21-26), and items, cards and equipment as item rows.
        /// Returns the item rows that changed.
        /// </summary>
        public static List<ItemRow> Give(Store store, UserState u, Tables tables, List<RewardRow> rewards)
        {
            var changed = new List<ItemRow>();
            var d = u.data;
            foreach (var r in rewards)
            {
                switch (r.index)
                {
                    case 1: d.gold += r.value; continue;
                    case 2: d.cash += r.value; continue;
                    case 3: d.coin += r.value; continue;
                    case 5: d.sp = Math.Min(d.max_sp, d.sp + r.value); continue;
                    case 6: d.tp = Math.Min(d.max_tp, d.tp + r.value); continue;
                    case 7: d.ap = Math.Min(d.max_ap, d.ap + r.value); continue;
                    case 8: d.dp = Math.Min(d.max_dp, d.dp + r.value); continue;
                    case 11:
                        foreach (var card in Cards(u))
                            if (Experience(tables, card, r.value) && !changed.Contains(card)) changed.Add(card);
                        continue;
                    case 21: d.piece1 += r.value; continue;
                    case 22: d.piece2 += r.value; continue;
                    case 23: d.piece3 += r.value; continue;
                    case 24: d.piece4 += r.value; continue;
                    case 25: d.piece5 += r.value; continue;
                    case 26: d.piece6 += r.value; continue;
                }

                var row = tables.Rows("Xml_Item").FirstOrDefault(i => Tables.Int(i, "item_index") == r.index);
                if (row == null) continue;
                if (Tables.Int(row, "item_type_index") == 2)
                {
                    var owned = u.item.FirstOrDefault(it => it.item_index == r.index);
                    if (owned == null) { owned = store.AddItem(u, row); owned.quantity = 0; }
                    owned.quantity += r.value;
                    if (!changed.Contains(owned)) changed.Add(owned);
                }
                else
                {
                    for (int i = 0; i < r.value; i++) changed.Add(store.AddItem(u, row));
                }
            }
            store.Refresh(u, tables);
            return changed;
        }

        /// <summary>Experience on a card, a running total as training and mixing keep it: level L+1 at Xml_CardLevel's next_exp
        /// of L, up to the card's max_level.</summary>
        static bool Experience(Tables tables, ItemRow card, int exp)
        {
            int maxLevel = Tables.Int(tables.Rows("Xml_Item").FirstOrDefault(i => Tables.Int(i, "item_index") == card.item_index), "max_level");
            if (exp <= 0 || (maxLevel > 0 && card.level >= maxLevel)) return false;
            card.exp += exp;
            card.level = Math.Max(card.level, CardEndpoints.CardLevel(tables, card.exp, maxLevel));
            return true;
        }

        // ---------------------------------------------------------------- helpers

        static TravelReply NewReply(Ctx c, UserState u, Dictionary<string, string> detail, int before)
        {
            var t = State(u);
            int total = Math.Max(1, Tables.Int(detail, "find_monster_count"));
            float Per(int found) => Math.Min(100f, found * 100f / total);
            return new TravelReply
            {
                map_area_detail_index = Tables.Int(detail, "map_area_detail_index"),
                current_find_monster_count = t.current_find_monster_count,
                team = u.team.Where(tm => tm.team_index == 1).OrderBy(tm => tm.position).ToList(),
                character = Cards(u),
                user = u.data,
                // The journey's progress toward the boss, as the adventure bar shows it.
                experience = new Dictionary<string, object>
                {
                    ["before_level"] = 1, ["after_level"] = 1, ["level_up_count"] = 0,
                    ["before_value"] = before, ["after_value"] = t.current_find_monster_count,
                    ["before_value_per"] = Per(before), ["after_value_per"] = Per(t.current_find_monster_count),
                    ["max_value"] = total,
                },
            };
        }

        static TravelState State(UserState u)
        {
            return u.travel ?? (u.travel = new TravelState());
        }

        // The user's draws follow from the user and the number of draws before.
        static Random Draw(UserState u)
        {
            var t = State(u);
            return new Random(u.data.user_index * 100003 + t.draws++);
        }

        static T Pick<T>(List<T> list, Func<T, float> weight, Random rng)
        {
            double total = list.Sum(x => (double)weight(x));
            double roll = rng.NextDouble() * total;
            foreach (var x in list)
            {
                roll -= weight(x);
                if (roll < 0) return x;
            }
            return list[list.Count - 1];
        }

        static float Prob(Dictionary<string, string> row)
        {
            return row.TryGetValue("prob", out var v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var p) ? p : 0f;
        }

        static Dictionary<string, string> Detail(Tables tables, int index)
        {
            return index <= 0 ? null : tables.Rows("Xml_MapAreaDetail").FirstOrDefault(d => Tables.Int(d, "map_area_detail_index") == index);
        }

        static CompleteRow Travel(UserState u, int detailIndex)
        {
            return u.complete.FirstOrDefault(row => row.section == "TRAVEL" && row.index == detailIndex && row.active_time != "");
        }

        static int Rating(CompleteRow travel)
        {
            return travel == null || travel.complete_time == "" ? 0 : (Arguments(travel.arguments).TryGetValue("rating", out int r) ? r : 0);
        }

        static Dictionary<string, int> Arguments(string json)
        {
            return string.IsNullOrEmpty(json) ? new Dictionary<string, int>() : JsonSerializer.Deserialize<Dictionary<string, int>>(json);
        }

        // The cards of team 1.
        static List<ItemRow> Cards(UserState u)
        {
            return u.team.Where(t => t.team_index == 1).OrderBy(t => t.position)
                .Select(t => u.item.FirstOrDefault(it => it.user_item_index == t.user_item_index)).Where(it => it != null).ToList();
        }

        // The user named by user_index, else the session's user.
        static UserState Target(Ctx c)
        {
            return int.TryParse(c.Param("user_index"), out int index) && index > 0 ? c.Store.ByIndex(index) : c.User;
        }

        static string Text(List<RewardRow> rewards)
        {
            return rewards.Count == 0 ? "none" : string.Join(", ", rewards.Select(r => r.index + " x" + r.value));
        }
    }
}
