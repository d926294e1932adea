// Game-server stand-in: keep-alive and battle session endpoints (/Ping, /Pong, /battleSessionAdd, /battleSessionRemove).
using System;
using System.Collections.Generic;

namespace GameServer
{
    public static class SessionEndpoints
    {
        public static void Map(Dictionary<string, Func<Ctx, Reply>> r)
        {
            r["/Ping"] = Ping;
            r["/Pong"] = Pong;
            r["/battleSessionAdd"] = BattleSessionAdd;
            r["/battleSessionRemove"] = BattleSessionRemove;
        }

        /// <summary>Sent from boot on, before any login: always answered; the session notes it is alive.</summary>
        static Reply Ping(Ctx c)
        {
            c.Session.pings++;
            c.Session.last_ping_time = Store.Now();
            return Reply.Ok();
        }

        /// <summary>Packet2.CityReloadResult: reload when the user's rows changed since this session last saw them.</summary>
        static Reply Pong(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            return Reply.Ok(new { reload = c.Session.user_index == u.data.user_index && c.Session.seen_revision != u.revision });
        }

        /// <summary>The user left the city stay (adventure, battle).</summary>
        static Reply BattleSessionAdd(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            u.battle_session = true;
            u.battle_session_time_second = 0;
            c.Touched();
            return Reply.Ok();
        }

        /// <summary>The user stays in the city; time_second is the idle time the client reports.</summary>
        static Reply BattleSessionRemove(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("time_second"), out var seconds);
            u.battle_session = false;
            u.battle_session_time_second = seconds;
            c.Touched();
            return Reply.Ok();
        }
    }
}
