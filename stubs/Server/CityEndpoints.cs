// Game-server stand-in: the city (buildings, operations and their goods, timers, traces) and the social support
// between two users' cities.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    public static class CityEndpoints
    {
        const int DEFENSE_POST = 3, CHURCH = 5, PUB = 7;
        const string Invalid = "INVALID_PARAMETER";
        const string NoGold = "NOT_ENOUGH_GOLD";
        const string NoCash = "NOT_ENOUGH_CASH";
        const string NoCoin = "NOT_ENOUGH_COIN";
        const string NoSocialPoint = "NOT_ENOUGH_SOCIAL_POINT";
        const string NoItem = "NOT_FOUND_ITEM";
        const string NoScore = "NOT_ENOUGH_CITY_SCORE";
        const string Built = "ALREADY_BUILT";
        const string PositionUsed = "POSITION_IN_USE";
        const string NotBuilt = "NOT_BUILT";
        const string MaxLevel = "MAX_LEVEL";
        const string Collapsed = "BUILDING_COLLAPSED";
        const string NotCollapsed = "NOT_COLLAPSED";
        const string Operating = "OPERATE_RUNNING";
        const string NotOperating = "OPERATE_NOT_RUNNING";
        const string NotFinished = "OPERATE_NOT_FINISHED";
        const string NotFriend = "NOT_FRIEND";
        const string Supported = "ALREADY_SUPPORTED";
        const string Training = "TRAINING_RUNNING";
        // Positions of the city (BuildingPositionEnum POSITION1-7).
        const int Positions = 7;
        // The defence points a friend's support of the defense post gives back (the HUD's regain per minute).
        const int SupportDp = 5;
        // ScoreEnum
        const int TOTAL_USE_GOLD = 28, FRIEND_SUPPORT_COUNT = 30, BUILDING_REPAIR_COUNT = 25;
        // ScoreEnum *_LEVELUP_COUNT by building index.
        static readonly Dictionary<int, int> LevelUpScore = new Dictionary<int, int>
        {
            [1] = 16, [2] = 17, [3] = 18, [4] = 22, [5] = 19, [6] = 21, [7] = 20,
        };
        // ActionData sections of a help request by PopupSupportRequestFriendList's type (1 battle, 2 building, 3 goods).
        static readonly string[] RequestSection = { "", "REQUEST_FROM_BATTLE_PVP", "REQUEST_FROM_BUILDING_SUPPORT", "REQUEST_FROM_OPERATE_SUPPORT" };
        static readonly string[] RequestKey = { "", "battle_user_index", "user_building_index", "user_continue_index" };

        public static void Map(Dictionary<string, Func<Ctx, Reply>> r)
        {
            r["/BuildingList"] = BuildingList;
            r["/BuildingAdd"] = BuildingAdd;
            r["/BuildingUpgrade"] = BuildingUpgrade;
            r["/BuildingOperateAdd"] = BuildingOperateAdd;
            r["/BuildingOperateCancel"] = BuildingOperateCancel;
            r["/BuildingOperateComplete"] = BuildingOperateComplete;
            r["/ContinueList"] = ContinueList;
            r["/OperateSeedComplete"] = OperateSeedComplete;
            r["/ActionList"] = ActionList;
            r["/EffectSetList"] = EffectSetList;
            r["/userData"] = OtherUserData;
            r["/AttendList"] = AttendList;
            r["/SupportRequestFriendList"] = SupportRequestFriendList;
            r["/SupportRequestOk"] = SupportRequestOk;
            r["/BuildingSupport"] = BuildingSupport;
            r["/OperateSeedSupport"] = OperateSeedSupport;
            r["/BuildingRestore"] = BuildingRestore;
        }

        // ---------------------------------------------------------------- buildings

        /// <summary>Packet2.BuildingData rows of user_index's city (the user's own without it).</summary>
        static Reply BuildingList(Ctx c)
        {
            var u = Target(c);
            if (u == null) return Reply.Fail(Reasons.NoUser);
            return Reply.List(u.building.OrderBy(b => b.building_index));
        }

        /// <summary>
        /// Builds a building of the user's list (position 0) on a free position 1-7: the Xml_Building price is paid in
        /// gold and its required_city_score must be reached.
        /// </summary>
        static Reply BuildingAdd(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("building_index"), out int index);
            int.TryParse(c.Param("position"), out int position);
            var b = u.building.FirstOrDefault(x => x.building_index == index);
            var info = c.Tables.Rows("Xml_Building").FirstOrDefault(x => Tables.Int(x, "building_index") == index);
            if (b == null || info == null || position < 1 || position > Positions) return Reply.Fail(Invalid);
            if (b.position > 0) return Reply.Fail(Built);
            if (u.building.Any(x => x.position == position)) return Reply.Fail(PositionUsed);
            int price = Tables.Int(info, "price");
            if (u.data.gold < price) return Reply.Fail(NoGold);
            c.Store.Refresh(u, c.Tables);
            if (u.data.city_score < Tables.Int(info, "required_city_score")) return Reply.Fail(NoScore);

            u.data.gold -= price;
            AddScore(u, TOTAL_USE_GOLD, price);
            b.position = position;
            b.useable = true;
            b.register_time = Store.Now();
            c.Store.Refresh(u, c.Tables);
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " builds " + Tables.Str(info, "name") + " on position " + position
                + " for " + price + " gold (gold " + u.data.gold + ", city score " + u.data.city_score + ")");
            return Reply.Ok(b);
        }

        /// <summary>
        /// Raises a built building one level: the current Xml_BuildingLevel row's price in gold, the next row's
        /// required_city_score; not while it is collapsed, operating (or its goods wait) or training.
        /// </summary>
        static Reply BuildingUpgrade(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("building_index"), out int index);
            var b = u.building.FirstOrDefault(x => x.building_index == index);
            if (b == null) return Reply.Fail(Invalid);
            if (b.position <= 0) return Reply.Fail(NotBuilt);
            if (!b.useable) return Reply.Fail(Collapsed);
            var level = Level(c.Tables, index, b.level);
            var next = Level(c.Tables, index, b.level + 1);
            if (next == null) return Reply.Fail(MaxLevel);
            if (u.continues.Any(x => x.section == Section(index))) return Reply.Fail(index == 4 ? Training : Operating);
            int price = Tables.Int(level, "price");
            if (u.data.gold < price) return Reply.Fail(NoGold);
            c.Store.Refresh(u, c.Tables);
            if (u.data.city_score < Tables.Int(next, "required_city_score")) return Reply.Fail(NoScore);

            u.data.gold -= price;
            AddScore(u, TOTAL_USE_GOLD, price);
            if (LevelUpScore.TryGetValue(index, out int score)) AddScore(u, score, 1);
            b.level++;
            b.phase = Tables.Int(next, "phase");
            b.defense = Tables.Int(next, "defense");
            b.speed = Tables.Int(next, "speed");
            b.dexterity = Tables.Int(next, "dexterity");
            c.Store.Refresh(u, c.Tables);
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " upgrades building " + index + " to level " + b.level
                + " for " + price + " gold (gold " + u.data.gold + ", city score " + u.data.city_score + ")");
            return Reply.Ok(b);
        }

        /// <summary>The city score: the Xml_BuildingLevel score of each built building at its level.</summary>
        public static int CityScore(UserState u, Tables tables)
        {
            return u.building.Where(b => b.position > 0).Sum(b => Tables.Int(Level(tables, b.building_index, b.level), "score"));
        }

        // ---------------------------------------------------------------- operations and goods

        /// <summary>
        /// Starts the operation of a built church, marketplace or pub: a row (index 0) and its three goods (index 1-3)
        /// whose timing and produce come from the Xml_Variable rows of the level's operate_index (col 0 seconds, col 1
        /// seconds the goods keep after the end, col 2 item index, col 3 quantity a goods).
        /// </summary>
        static Reply BuildingOperateAdd(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("building_index"), out int index);
            var b = u.building.FirstOrDefault(x => x.building_index == index);
            if (b == null || index < CHURCH || index > PUB) return Reply.Fail(Invalid);
            if (b.position <= 0) return Reply.Fail(NotBuilt);
            if (!b.useable) return Reply.Fail(Collapsed);
            string section = Section(index);
            if (u.continues.Any(x => x.section == section)) return Reply.Fail(Operating);
            int operate = Tables.Int(Level(c.Tables, index, b.level), "operate_index");
            int seconds = Variable(c.Tables, operate, 0), keep = Variable(c.Tables, operate, 1);
            int item = Variable(c.Tables, operate, 2), quantity = Variable(c.Tables, operate, 3);
            if (seconds <= 0) return Reply.Fail(Invalid);

            var now = DateTime.Now;
            string goods = Json.Write(new { level = b.level, reward = new[] { new RewardRow { index = item, value = quantity, prob = 1f } } });
            for (int seed = 0; seed <= 3; seed++)
                u.continues.Add(new ContinueRow
                {
                    user_continue_index = c.Store.next_row_index++, user_index = u.data.user_index, section = section, index = seed,
                    arguments = seed == 0 ? "{}" : goods, begin_time = Stamp(now), end_time = Stamp(now.AddSeconds(seconds)),
                    expire_time = Stamp(now.AddSeconds(seconds + keep)), update_time = Stamp(now), register_time = Stamp(now),
                });
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " starts " + section + " (" + seconds + " s, three goods of item "
                + item + " x" + quantity + ", kept " + keep + " s)");
            return Reply.Ok();
        }

        /// <summary>Stops an operation that has not ended; its goods go with it.</summary>
        static Reply BuildingOperateCancel(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("building_index"), out int index);
            string section = Section(index);
            var op = u.continues.FirstOrDefault(x => x.section == section && x.index == 0);
            if (op == null || Parse(op.end_time) <= DateTime.Now) return Reply.Fail(NotOperating);
            u.continues.RemoveAll(x => x.section == section);
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " cancels " + section);
            return Reply.Ok();
        }

        /// <summary>
        /// Ends an operation at once for El: one a started 1800 s of the time left, at least one (as
        /// PopupSocialConfirmWindow shows it); the goods keep as long from now as they would have from the end.
        /// </summary>
        static Reply BuildingOperateComplete(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("building_index"), out int index);
            string section = Section(index);
            var op = u.continues.FirstOrDefault(x => x.section == section && x.index == 0);
            var now = DateTime.Now;
            if (op == null || Parse(op.end_time) <= now) return Reply.Fail(NotOperating);
            int cost = TimeCost((Parse(op.end_time) - now).TotalSeconds);
            if (u.data.cash < cost) return Reply.Fail(NoCash);

            u.data.cash -= cost;
            foreach (var row in u.continues.Where(x => x.section == section))
            {
                var keep = Parse(row.expire_time) - Parse(row.end_time);
                row.end_time = Stamp(now);
                row.expire_time = Stamp(now + keep);
                row.update_time = Stamp(now);
            }
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " finishes " + section + " at once for " + cost + " El (El " + u.data.cash + ")");
            return Reply.Ok();
        }

        /// <summary>El for finishing now: one a started 1800 s of the time left, at least one.</summary>
        public static int TimeCost(double secondsLeft)
        {
            return Math.Max(1, (int)Math.Ceiling(secondsLeft / 1800.0));
        }

        /// <summary>Packet2.ContinueData rows of user_index (the user's own without it).</summary>
        static Reply ContinueList(Ctx c)
        {
            var u = Target(c);
            if (u == null) return Reply.Fail(Reasons.NoUser);
            return Reply.List(Continues(u));
        }

        /// <summary>The user's continue rows as Packet2.ContinueData, with the seconds counted from now.</summary>
        public static List<object> Continues(UserState u)
        {
            var now = DateTime.Now;
            return u.continues.Select(x =>
            {
                DateTime begin = Parse(x.begin_time), end = Parse(x.end_time), expire = Parse(x.expire_time);
                return (object)new
                {
                    x.user_continue_index, x.user_index, x.section, x.index, x.arguments,
                    x.begin_time, x.end_time, x.expire_time, x.update_time, x.register_time,
                    total_end_time_second = Seconds(end - begin),
                    total_expire_time_second = Seconds(expire - begin),
                    end_time_second = Math.Max(0, Seconds(end - now)),
                    expire_time_second = Math.Max(0, Seconds(expire - now)),
                };
            }).ToList();
        }

        /// <summary>
        /// Collects goods seed (1-3) of an ended operation: Packet.OperateReward with its produce, given to the
        /// user; goods past their keeping time that nobody supported are spoiled and give nothing. The operation row
        /// goes with the last goods.
        /// </summary>
        static Reply OperateSeedComplete(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("building_index"), out int index);
            int.TryParse(c.Param("seed"), out int seed);
            string section = Section(index);
            var row = u.continues.FirstOrDefault(x => x.section == section && x.index == seed && seed > 0);
            if (row == null) return Reply.Fail(NotOperating);
            var now = DateTime.Now;
            if (Parse(row.end_time) > now) return Reply.Fail(NotFinished);

            bool spoiled = Parse(row.expire_time) <= now && row.support_user_index == 0;
            var reward = spoiled ? new List<RewardRow>() : Goods(row).reward ?? new List<RewardRow>();
            AdventureEndpoints.Give(c.Store, u, c.Tables, reward);
            u.continues.Remove(row);
            if (!u.continues.Any(x => x.section == section && x.index > 0))
                u.continues.RemoveAll(x => x.section == section);
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " collects goods " + seed + " of " + section + ": "
                + (spoiled ? "spoiled, nothing" : string.Join(", ", reward.Select(r => "item " + r.index + " x" + r.value)))
                + " (gold " + u.data.gold + ", coin " + u.data.coin + ", sp " + u.data.sp + ")");
            return Reply.Ok(new { reward });
        }

        class GoodsArgs
        {
            public int level;
            public List<RewardRow> reward;
        }

        static GoodsArgs Goods(ContinueRow row)
        {
            return JsonSerializer.Deserialize<GoodsArgs>(row.arguments, Json.Options) ?? new GoodsArgs();
        }

        // ---------------------------------------------------------------- traces, effects, other users

        /// <summary>Packet2.ActionData rows of user_index's city (the user's own without it), newest first.</summary>
        static Reply ActionList(Ctx c)
        {
            var u = Target(c);
            if (u == null) return Reply.Fail(Reasons.NoUser);
            return Reply.List(Enumerable.Reverse(u.action));
        }

        /// <summary>Packet2.EffectSetData rows of user_index's city: the stand-in keeps no timed effects, so none.</summary>
        static Reply EffectSetList(Ctx c)
        {
            var u = Target(c);
            if (u == null) return Reply.Fail(Reasons.NoUser);
            return Reply.List(new object[0]);
        }

        /// <summary>/userData: Packet2.UserData of user_index (the supporter shown by PopupSupportList and the goods).</summary>
        static Reply OtherUserData(Ctx c)
        {
            var u = Target(c);
            if (u == null) return Reply.Fail(Reasons.NoUser);
            c.Store.Refresh(u, c.Tables);
            return Reply.Ok(u.data, u.data.user_index);
        }

        /// <summary>
        /// Packet2.AttendData rows: type 1 the days the user logged in this month; type 2 the monthly fixed amount's
        /// days, which only a bought monthly ticket gives (a store product, never paid here): none.
        /// </summary>
        static Reply AttendList(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("type"), out int type);
            if (type != 1) return Reply.List(new object[0]);
            string month = DateTime.Today.ToString("yyyy-MM");
            return Reply.List(u.attend_days.Where(d => d.StartsWith(month)).Select((d, i) => new
            {
                index = (long)i + 1, user_index = u.data.user_index, year_month = DateTime.Today.Year.ToString() + DateTime.Today.Month,
                day = int.Parse(d.Substring(8)), type, received_time = d + " 00:00:00", register_time = d + " 00:00:00",
            }));
        }

        // ---------------------------------------------------------------- support

        /// <summary>
        /// The user's friends as Packet2.UserData, support_count being the user's requests to that friend still
        /// unanswered (PopupSupportRequestFriendList lists only friends at 0).
        /// </summary>
        static Reply SupportRequestFriendList(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var rows = new List<UserRow>();
            foreach (int index in u.friend)
            {
                var f = c.Store.ByIndex(index);
                if (f == null) continue;
                c.Store.Refresh(f, c.Tables);
                var row = JsonSerializer.Deserialize<UserRow>(Json.Write(f.data), Json.Options);
                row.friend_index = 1;
                row.support_count = f.action.Count(a => a.other_user_index == u.data.user_index && a.section.StartsWith("REQUEST_FROM_") && Response(a) <= 0);
                rows.Add(row);
            }
            return Reply.List(rows);
        }

        /// <summary>
        /// Asks friends (user_index_list "a,b,") for help: support 1 against battle_user_index, 2 for the user's
        /// building user_building_index, 3 for the user's goods user_continue_index. Each friend gets a
        /// REQUEST_FROM_* trace naming the user.
        /// </summary>
        static Reply SupportRequestOk(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("support"), out int type);
            if (type < 1 || type > 3) return Reply.Fail(Invalid);
            long.TryParse(c.Param(RequestKey[type]), out long value);
            bool own = type == 1 ? value > 0
                : type == 2 ? u.building.Any(b => b.user_building_index == value && b.position > 0)
                : u.continues.Any(x => x.user_continue_index == value && x.index > 0);
            var friends = (c.Param("user_index_list") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(s => int.TryParse(s, out int i) ? i : 0).Distinct().ToList();
            if (!own || friends.Count == 0) return Reply.Fail(Invalid);
            if (friends.Any(f => !u.friend.Contains(f) || c.Store.ByIndex(f) == null)) return Reply.Fail(NotFriend);

            foreach (int index in friends)
            {
                var f = c.Store.ByIndex(index);
                f.action.Add(NewAction(c, f, u, RequestSection[type], (int)value, 0));
                c.Changed(f);
            }
            c.Touched();
            Console.WriteLine("[server] user " + u.data.user_index + " asks " + string.Join(", ", friends) + " for " + RequestSection[type] + " " + value);
            return Reply.Ok();
        }

        /// <summary>
        /// Supports a building for one social point: user_index's building_index in a visited city, or the building
        /// user_building_index of a request (user_action_index) the user answers. A collapsed building stands again, the
        /// defense post gets back defence points; the owner gets a BUILDING_SUPPORT trace. Once a day per supporter and
        /// building.
        /// </summary>
        static Reply BuildingSupport(Ctx c)
        {
            var me = c.User;
            if (me == null) return Reply.Fail(Reasons.NoUser);
            UserState owner;
            BuildingRow b;
            var request = Request(c, me, "REQUEST_FROM_BUILDING_SUPPORT", "user_building_index", out long requested);
            if (request != null)
            {
                owner = c.Store.users.FirstOrDefault(x => x.building.Any(y => y.user_building_index == requested));
                b = owner?.building.First(y => y.user_building_index == requested);
            }
            else if (c.Param("user_action_index") != null)
                return Reply.Fail(Invalid);
            else
            {
                int.TryParse(c.Param("user_index"), out int userIndex);
                int.TryParse(c.Param("building_index"), out int index);
                owner = c.Store.ByIndex(userIndex);
                b = owner?.building.FirstOrDefault(y => y.building_index == index);
            }
            if (owner == null || b == null || owner == me) return Reply.Fail(Invalid);
            if (b.position <= 0) return Reply.Fail(NotBuilt);
            if (request != null && Response(request) > 0) return Reply.Fail(Supported);
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            if (owner.action.Any(a => a.section == "BUILDING_SUPPORT" && a.index == b.building_index
                    && a.other_user_index == me.data.user_index && a.register_time.StartsWith(today)))
                return Reply.Fail(Supported);
            if (me.data.sp < 1) return Reply.Fail(NoSocialPoint);

            me.data.sp--;
            AddScore(me, FRIEND_SUPPORT_COUNT, 1);
            b.last_support_time = Store.Now();
            string effect = "";
            if (!b.useable)
            {
                b.useable = true;
                b.dur = 0;
                effect = ", restored";
            }
            if (b.building_index == DEFENSE_POST)
            {
                Store.Refill(owner);
                owner.data.dp = Math.Min(owner.data.max_dp, owner.data.dp + SupportDp);
                effect += ", dp " + owner.data.dp;
            }
            owner.action.Add(NewAction(c, owner, me, "BUILDING_SUPPORT", b.building_index, 0));
            if (request != null) Answer(request);
            c.Changed(owner);
            c.Changed(me);
            Console.WriteLine("[server] user " + me.data.user_index + " supports building " + b.building_index + " of user "
                + owner.data.user_index + effect + " (sp " + me.data.sp + ")");
            return Reply.Ok();
        }

        /// <summary>
        /// Keeps goods from spoiling for one social point: seed (1-3) of user_index's building_index (a friend's, or
        /// the user's own from the spoiled-goods popup), or the goods user_continue_index of a request
        /// (user_action_index). A friend's help leaves the owner an OPERATE_SUPPORT trace with the goods' index.
        /// </summary>
        static Reply OperateSeedSupport(Ctx c)
        {
            var me = c.User;
            if (me == null) return Reply.Fail(Reasons.NoUser);
            UserState owner;
            ContinueRow row;
            var request = Request(c, me, "REQUEST_FROM_OPERATE_SUPPORT", "user_continue_index", out long requested);
            if (request != null)
            {
                owner = c.Store.users.FirstOrDefault(x => x.continues.Any(y => y.user_continue_index == requested));
                row = owner?.continues.First(y => y.user_continue_index == requested);
            }
            else if (c.Param("user_action_index") != null)
                return Reply.Fail(NotOperating);
            else
            {
                int.TryParse(c.Param("user_index"), out int userIndex);
                int.TryParse(c.Param("building_index"), out int index);
                int.TryParse(c.Param("seed"), out int seed);
                owner = c.Store.ByIndex(userIndex);
                row = owner?.continues.FirstOrDefault(y => y.section == Section(index) && y.index == seed && seed > 0);
            }
            if (owner == null || row == null || row.index <= 0) return Reply.Fail(NotOperating);
            if (owner != me && !owner.friend.Contains(me.data.user_index) && !me.friend.Contains(owner.data.user_index))
                return Reply.Fail(NotFriend);
            if (row.support_user_index > 0 || (request != null && Response(request) > 0)) return Reply.Fail(Supported);
            if (me.data.sp < 1) return Reply.Fail(NoSocialPoint);

            me.data.sp--;
            row.support_user_index = me.data.user_index;
            row.update_time = Store.Now();
            if (owner != me)
            {
                AddScore(me, FRIEND_SUPPORT_COUNT, 1);
                owner.action.Add(NewAction(c, owner, me, "OPERATE_SUPPORT", (int)row.user_continue_index, 0));
                c.Changed(owner);
            }
            if (request != null) Answer(request);
            c.Changed(me);
            Console.WriteLine("[server] user " + me.data.user_index + " keeps goods " + row.index + " of " + row.section + " of user "
                + owner.data.user_index + " (sp " + me.data.sp + ")");
            return Reply.Ok();
        }

        /// <summary>
        /// Restores a collapsed building of the user by paying its level's repair_item_index x repair_quantity
        /// (gold, El, coin or an owned item); nothing when the row names none.
        /// </summary>
        static Reply BuildingRestore(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("building_index"), out int index);
            var b = u.building.FirstOrDefault(x => x.building_index == index);
            if (b == null) return Reply.Fail(Invalid);
            if (b.position <= 0) return Reply.Fail(NotBuilt);
            if (b.useable) return Reply.Fail(NotCollapsed);
            var level = Level(c.Tables, index, b.level);
            string refused = Pay(c, u, Tables.Int(level, "repair_item_index"), Tables.Int(level, "repair_quantity"));
            if (refused != null) return Reply.Fail(refused);

            b.useable = true;
            b.dur = 0;
            AddScore(u, BUILDING_REPAIR_COUNT, 1);
            c.Store.Refresh(u, c.Tables);
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " restores building " + index + " for item "
                + Tables.Int(level, "repair_item_index") + " x" + Tables.Int(level, "repair_quantity") + " (gold " + u.data.gold + ")");
            return Reply.Ok(b);
        }

        // ---------------------------------------------------------------- helpers

        /// <summary>
        /// Takes quantity of an item index from the user: gold (1), El (2), coin (3), social points (5) or owned
        /// items; the refusal reason, or null when paid (also for nothing to pay).
        /// </summary>
        public static string Pay(Ctx c, UserState u, int itemIndex, int quantity)
        {
            if (itemIndex <= 0 || quantity <= 0) return null;
            var d = u.data;
            switch (itemIndex)
            {
                case 1:
                    if (d.gold < quantity) return NoGold;
                    d.gold -= quantity;
                    AddScore(u, TOTAL_USE_GOLD, quantity);
                    return null;
                case 2:
                    if (d.cash < quantity) return NoCash;
                    d.cash -= quantity;
                    return null;
                case 3:
                    if (d.coin < quantity) return NoCoin;
                    d.coin -= quantity;
                    return null;
                case 5:
                    if (d.sp < quantity) return NoSocialPoint;
                    d.sp -= quantity;
                    return null;
            }
            var owned = u.item.FirstOrDefault(it => it.item_index == itemIndex);
            if (owned == null || owned.quantity < quantity) return NoItem;
            owned.quantity -= quantity;
            if (owned.quantity == 0) u.item.Remove(owned);
            return null;
        }

        public static void AddScore(UserState u, int scoreIndex, int value)
        {
            u.score.TryGetValue(scoreIndex, out int v);
            u.score[scoreIndex] = v + value;
        }

        /// <summary>The continue section of a building: OperateEnum name, TRAINING for the training post.</summary>
        static string Section(int buildingIndex)
        {
            switch (buildingIndex)
            {
                case 4: return "TRAINING";
                case 5: return "CHURCH_OPERATE";
                case 6: return "MARKETPLACE_OPERATE";
                case 7: return "PUB_OPERATE";
            }
            return "";
        }

        /// <summary>user_index's state when the request names one, else the user's own.</summary>
        static UserState Target(Ctx c)
        {
            return int.TryParse(c.Param("user_index"), out int index) && index > 0 ? c.Store.ByIndex(index) : c.User;
        }

        /// <summary>The user's request trace user_action_index of a section, when the request names one and its key.</summary>
        static ActionRow Request(Ctx c, UserState me, string section, string key, out long index)
        {
            index = 0;
            if (!long.TryParse(c.Param("user_action_index"), out long action) || !long.TryParse(c.Param(key), out index)) return null;
            long wanted = index;
            return me.action.FirstOrDefault(a => a.user_action_index == action && a.section == section && a.index == wanted);
        }

        static ActionRow NewAction(Ctx c, UserState owner, UserState other, string section, int index, int response)
        {
            return new ActionRow
            {
                user_action_index = c.Store.next_row_index++, user_index = owner.data.user_index, other_user_index = other.data.user_index,
                section = section, index = index, register_time = Store.Now(),
                arguments = Json.Write(new { thumbnail = other.data.thumbnail, name = other.data.name, response }),
            };
        }

        /// <summary>The response field of a trace's arguments (Packet2.ActionArgsData).</summary>
        static int Response(ActionRow a)
        {
            try
            {
                using var doc = JsonDocument.Parse(string.IsNullOrEmpty(a.arguments) ? "{}" : a.arguments);
                return doc.RootElement.TryGetProperty("response", out var r) && r.TryGetInt32(out int v) ? v : 0;
            }
            catch (JsonException)
            {
                return 0;
            }
        }

        static void Answer(ActionRow a)
        {
            var args = JsonSerializer.Deserialize<Dictionary<string, object>>(string.IsNullOrEmpty(a.arguments) ? "{}" : a.arguments) ?? new Dictionary<string, object>();
            args["response"] = 1;
            a.arguments = Json.Write(args);
        }

        public static Dictionary<string, string> Level(Tables tables, int buildingIndex, int level)
        {
            return tables.Rows("Xml_BuildingLevel").FirstOrDefault(l => Tables.Int(l, "building_index") == buildingIndex && Tables.Int(l, "level") == level);
        }

        /// <summary>The value of an Xml_Variable row (variable_index, row 0, col), 0 when none.</summary>
        static int Variable(Tables tables, int index, int col)
        {
            return Tables.Int(tables.Rows("Xml_Variable").FirstOrDefault(v => Tables.Int(v, "variable_index") == index
                && Tables.Int(v, "row_index") == 0 && Tables.Int(v, "col_index") == col), "value");
        }

        public static string Stamp(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static DateTime Parse(string time)
        {
            return DateTime.TryParse(time, out var t) ? t : DateTime.MinValue;
        }

        static int Seconds(TimeSpan span)
        {
            return (int)Math.Round(span.TotalSeconds);
        }
    }
}
