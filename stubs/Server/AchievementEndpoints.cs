// Game-server stand-in: achievements and missions (/Update, /ScoreList, /AchievementReceive) from Xml_Achievement,
// and the rankings with their tier rewards (/RankingList, /FriendRankingList, /RankingRewardReceive).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public static class AchievementEndpoints
    {
        const string NotReached = "NOT_COMPLETED";
        const string Received = "ALREADY_RECEIVED";

        public static void Map(Dictionary<string, Func<Ctx, Reply>> r)
        {
            r["/Update"] = Update;
            r["/ScoreList"] = ScoreList;
            r["/AchievementReceive"] = AchievementReceive;
            r["/RankingList"] = RankingList;
            r["/FriendRankingList"] = FriendRankingList;
            r["/RankingRewardReceive"] = RankingRewardReceive;
        }

        static int Score(UserState u, int index)
        {
            return u.score.TryGetValue(index, out int v) ? v : 0;
        }

        static CompleteRow Row(Ctx c, UserState u, string section, int index)
        {
            var row = u.complete.FirstOrDefault(r => r.section == section && r.index == index);
            if (row == null)
            {
                string now = Store.Now();
                row = new CompleteRow
                {
                    user_complete_index = c.Store.next_row_index++, user_index = u.data.user_index, section = section, index = index,
                    arguments = "{}", active_time = now, update_time = now, register_time = now,
                };
                u.complete.Add(row);
            }
            return row;
        }

        /// <summary>
        /// Brings the user's history up to date: an ACHIEVEMENT row for each Xml_Achievement row (missions too), complete
        /// once the score it names reaches reached_value; a TIER row for each Xml_RankGradeReward tier the battle score
        /// reached.
        /// </summary>
        static void Refresh(Ctx c, UserState u)
        {
            foreach (var a in c.Tables.Rows("Xml_Achievement"))
            {
                var row = Row(c, u, "ACHIEVEMENT", Tables.Int(a, "achievement_index"));
                if (row.complete_time == "" && Score(u, Tables.Int(a, "ref_score_index")) >= Tables.Int(a, "reached_value"))
                {
                    row.complete_time = row.update_time = Store.Now();
                    Console.WriteLine("[server] user " + u.data.user_index + " completes achievement " + row.index);
                }
            }
            foreach (var t in c.Tables.Rows("Xml_RankGradeReward"))
                if (u.data.battle_score >= Tables.Int(t, "battle_point"))
                    Row(c, u, "TIER", Tables.Int(t, "rank_grade_index"));
        }

        static Reply Update(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            Refresh(c, u);
            c.Changed(u);
            return Reply.Ok();
        }

        /// <summary>Packet2.ScoreData rows.</summary>
        static Reply ScoreList(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            return Reply.List(u.score.OrderBy(s => s.Key).Select(s => new { score_index = s.Key, score = s.Value }));
        }

        /// <summary>The reward of a completed achievement (user_complete_index), once.</summary>
        static Reply AchievementReceive(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            long.TryParse(c.Param("user_complete_index"), out long index);
            var row = u.complete.FirstOrDefault(r => r.user_complete_index == index && r.section == "ACHIEVEMENT");
            var a = row == null ? null : c.Tables.Rows("Xml_Achievement").FirstOrDefault(x => Tables.Int(x, "achievement_index") == row.index);
            if (a == null || row.complete_time == "") return Reply.Fail(NotReached);
            if (row.response_time != "") return Reply.Fail(Received);
            row.response_time = row.update_time = Store.Now();
            return Give(c, u, Tables.Int(a, "reward_item_index"), Tables.Int(a, "reward_quantity"), "achievement " + row.index);
        }

        static Reply Give(Ctx c, UserState u, int item, int quantity, string what)
        {
            var reward = new List<RewardRow> { new RewardRow { index = item, value = quantity, prob = 1f } };
            var items = AdventureEndpoints.Give(c.Store, u, c.Tables, reward);
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " receives the reward of " + what + ": item " + item + " x" + quantity
                + " (gold " + u.data.gold + ", El " + u.data.cash + ")");
            return Reply.Ok(new { success = true, reward, item = items, user = u.data });
        }

        /// <summary>Packet2.RankingData rows of every named user (the user's tiers are brought up to date).</summary>
        static Reply RankingList(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            Refresh(c, u);
            return Reply.List(EnterEndpoints.Ranking(c, c.Store.users));
        }

        /// <summary>Packet2.RankingData rows of the user and the user's friends.</summary>
        static Reply FriendRankingList(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            return Reply.List(EnterEndpoints.Ranking(c, c.Store.users.Where(o => o == u || u.friend.Contains(o.data.user_index))));
        }

        /// <summary>The reward of a reached tier (Xml_RankGradeReward), once: the TIER row gets its complete_time.</summary>
        static Reply RankingRewardReceive(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            Refresh(c, u);
            int.TryParse(c.Param("tier"), out int tier);
            var row = u.complete.FirstOrDefault(r => r.section == "TIER" && r.index == tier);
            var t = c.Tables.Rows("Xml_RankGradeReward").FirstOrDefault(x => Tables.Int(x, "rank_grade_index") == tier);
            if (row == null || t == null) return Reply.Fail(NotReached);
            if (row.complete_time != "") return Reply.Fail(Received);
            row.complete_time = row.update_time = Store.Now();
            return Give(c, u, Tables.Int(t, "reward_item_index"), Tables.Int(t, "reward_quantity"), "tier " + tier);
        }
    }
}
