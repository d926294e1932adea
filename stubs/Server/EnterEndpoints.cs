// Game-server stand-in: /Enter (naming step or start, with the system info) and /UserName.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public static class EnterEndpoints
    {
        // StepEnum
        const int NAMMING = 1, START = 9;

        public static void Map(Dictionary<string, Func<Ctx, Reply>> r)
        {
            r["/Enter"] = Enter;
            r["/UserName"] = UserName;
        }

        /// <summary>Packet2.EnterResult: NAMMING while the user has no name, then START.</summary>
        static Reply Enter(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            return Reply.Ok(new
            {
                step = string.IsNullOrEmpty(u.data.name) ? NAMMING : START,
                system = new
                {
                    ranking = Ranking(c, c.Store.users),
                    ranking_about = RankingAbout(),
                    ranking_friend = Ranking(c, c.Store.users.Where(o => o == u || u.friend.Contains(o.data.user_index))),
                    shop = ShopEndpoints.Rows(c, u),
                },
            });
        }

        /// <summary>Refuses an empty name, one holding a word of Xml_FilterNickname or Xml_Filter, and a taken one.</summary>
        static Reply UserName(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            string name = (c.Param("name") ?? "").Trim();
            if (name.Length == 0) return Reply.Fail(Reasons.NameEmpty);
            string lower = name.ToLowerInvariant();
            if (c.Tables.Lines("Xml_FilterNickname").Concat(c.Tables.Lines("Xml_Filter")).Any(w => lower.Contains(w)))
                return Reply.Fail(Reasons.NameBanned);
            if (c.Store.users.Any(o => o != u && string.Equals(o.data.name, name, StringComparison.OrdinalIgnoreCase)))
                return Reply.Fail(Reasons.NameTaken);
            u.data.name = name;
            c.Changed(u);
            return Reply.Ok(u.data, u.data.user_index);
        }

        /// <summary>Packet2.RankingData rows of named users, by match score.</summary>
        public static List<object> Ranking(Ctx c, IEnumerable<UserState> users)
        {
            var about = RankingAbout();
            var named = users.Where(o => !string.IsNullOrEmpty(o.data.name))
                .OrderByDescending(o => o.data.match_score).ThenBy(o => o.data.user_index).ToList();
            int Sc(UserState o, int index) => o.score.TryGetValue(index, out var v) ? v : 0;
            return named.Select((o, i) => (object)new
            {
                user_ranking_index = about.ranking_index * 100000 + o.data.user_index,
                about.ranking_index,
                o.data.user_index,
                rank = i + 1,
                percent_rank = (i + 1) * 100 / named.Count,
                o.data.match_score,
                o.data.battle_score,
                offense_count = Sc(o, PvpEndpoints.OFFENSE_COUNT),
                defense_count = Sc(o, PvpEndpoints.DEFENSE_COUNT),
                victory_count = Sc(o, PvpEndpoints.VICTORY_COUNT),
                defeat_count = Sc(o, PvpEndpoints.DEFEAT_COUNT),
                last_update_time = o.data.last_login_time,
                register_time = o.data.collection_register_time,
                o.data.thumbnail,
                o.data.guild_index,
                o.data.name,
            }).ToList();
        }

        /// <summary>Packet2.RankingAboutData: weekly rankings ending on Monday 00:00.</summary>
        class RankingAboutRow
        {
            public int ranking_index, remaining_time_second;
            public string end_time;
        }

        static RankingAboutRow RankingAbout()
        {
            var now = DateTime.Now;
            var end = now.Date.AddDays(((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7);
            if (end <= now) end = end.AddDays(7);
            int index = (int)((end - new DateTime(2015, 1, 5)).TotalDays / 7);
            return new RankingAboutRow { ranking_index = index, remaining_time_second = (int)(end - now).TotalSeconds, end_time = end.ToString("yyyy-MM-dd HH:mm:ss") };
        }
    }
}
