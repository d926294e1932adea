// Game-server stand-in: device check, new user, login, account link and device change, logout.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public static class LoginEndpoints
    {
        public static void Map(Dictionary<string, Func<Ctx, Reply>> r)
        {
            r["/UdidCheck"] = UdidCheck;
            r["/UserAdd"] = UserAdd;
            r["/Login"] = Login;
            r["/DeviceChangeTry"] = DeviceChangeTry;
            r["/AccountCheck"] = AccountCheck;
            r["/AccountProcess"] = AccountProcess;
            r["/Logout"] = Logout;
        }

        /// <summary>Success when the device (UDID header) has a user.</summary>
        static Reply UdidCheck(Ctx c)
        {
            var u = c.DeviceUser;
            return u == null ? Reply.Fail(Reasons.NoUser) : Reply.Ok(new { udid = c.Udid }, u.data.user_index);
        }

        /// <summary>A user for the device; a device that has one keeps it.</summary>
        static Reply UserAdd(Ctx c)
        {
            if (string.IsNullOrEmpty(c.Udid)) return Reply.Fail(Reasons.NoDevice);
            var u = c.DeviceUser;
            if (u == null)
            {
                u = c.Store.Create(c.Udid, c.Tables, c.Host.Settings);
                c.Changed(u);
            }
            return Reply.Ok(null, u.data.user_index);
        }

        /// <summary>
        /// Without parameters, the device's user; with user_id (the user index) and password (the
        /// transfer code), that user, who then moves to this device. Replies Packet2.UserInfo.
        /// </summary>
        static Reply Login(Ctx c)
        {
            UserState u;
            string id = c.Param("user_id");
            if (id != null)
            {
                u = Check(c, id, c.Param("password"));
                if (u == null) return Reply.Fail(Reasons.WrongCode);
                if (!string.IsNullOrEmpty(c.Udid)) c.Store.Bind(c.Udid, u);
            }
            else
            {
                u = c.DeviceUser;
                if (u == null) return Reply.Fail(Reasons.NoUser);
            }

            c.Session.user_index = u.data.user_index;
            u.data.last_login_time = Store.Now();
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            if (!u.attend_days.Contains(today)) u.attend_days.Add(today);
            u.score[(int)Score.AttendCount] = u.attend_days.Count;
            c.Changed(u);
            return Reply.Ok(UserInfo(c, u), u.data.user_index);
        }

        /// <summary>Packet2.UserInfo: the user row and the user's lists.</summary>
        public static object UserInfo(Ctx c, UserState u)
        {
            c.Store.Refresh(u, c.Tables);
            var none = new object[0];
            return new
            {
                data = u.data,
                effect = none,
                item = u.item,
                score = u.score.OrderBy(s => s.Key).Select(s => new { score_index = s.Key, score = s.Value }),
                complete = u.complete,
                continues = CityEndpoints.Continues(u),
                action = u.action,
                itembox = u.itembox,
                building = u.building,
                team1 = u.team.Where(t => t.team_index == 1),
                team2 = u.team.Where(t => t.team_index == 2),
                team3 = u.team.Where(t => t.team_index == 3),
                friend = FriendEndpoints.Rows(c, u),
                talk = none,
                ranking_reward = none,
                attend = none,
                annuity = none,
                ticket = none,
            };
        }

        static UserState Check(Ctx c, string id, string code)
        {
            var u = int.TryParse(id?.Trim(), out var index) ? c.Store.ByIndex(index) : null;
            return u != null && string.Equals(u.auth_code, code?.Trim(), StringComparison.OrdinalIgnoreCase) ? u : null;
        }

        /// <summary>crc = the user index, auth_code = the transfer code: the user moves to this device.</summary>
        static Reply DeviceChangeTry(Ctx c)
        {
            if (string.IsNullOrEmpty(c.Udid)) return Reply.Fail(Reasons.NoDevice);
            var u = Check(c, c.Param("crc"), c.Param("auth_code"));
            if (u == null) return Reply.Fail(Reasons.WrongCode);
            c.Store.Bind(c.Udid, u);
            c.Changed(u);
            return Reply.Ok(null, u.data.user_index);
        }

        /// <summary>Notes the profile for /AccountProcess; success when a user is linked to it.</summary>
        static Reply AccountCheck(Ctx c)
        {
            string provider = c.Param("provider") ?? "", profile = c.Param("profileid") ?? "";
            if (string.IsNullOrEmpty(c.Udid)) return Reply.Fail(Reasons.NoDevice);
            c.Store.pendingAccount[c.Udid] = (provider, profile);
            var linked = c.Store.ByProfile(provider, profile);
            if (linked == null) return Reply.Fail(Reasons.NotLinked);
            return Reply.Ok(new
            {
                provider, profileid = profile, udid = linked.udid ?? "", udid_exists = linked.udid == c.Udid,
                user_index = linked.data.user_index,
            });
        }

        /// <summary>
        /// For the profile of the last /AccountCheck: when a user is linked to it, accept=1 moves that
        /// user to this device (any other accept keeps the device's user); when none is, the device's
        /// user is linked to it, and with an accept parameter a device without a user gets a new one.
        /// </summary>
        static Reply AccountProcess(Ctx c)
        {
            if (string.IsNullOrEmpty(c.Udid)) return Reply.Fail(Reasons.NoDevice);
            if (!c.Store.pendingAccount.TryGetValue(c.Udid, out var p)) return Reply.Fail(Reasons.NoAccountCheck);
            string accept = c.Param("accept");

            var linked = c.Store.ByProfile(p.provider, p.profile);
            if (linked != null)
            {
                if (accept == "1")
                {
                    c.Store.Bind(c.Udid, linked);
                    c.Changed(linked);
                }
                return Reply.Ok(null, linked.data.user_index);
            }

            var u = c.DeviceUser;
            if (u == null && accept != null) u = c.Store.Create(c.Udid, c.Tables, c.Host.Settings);
            if (u == null) return Reply.Fail(Reasons.NoUser);
            u.provider = p.provider;
            u.profile_id = p.profile;
            c.Changed(u);
            return Reply.Ok(null, u.data.user_index);
        }

        /// <summary>Ends the session.</summary>
        static Reply Logout(Ctx c)
        {
            var u = c.User;
            if (u != null)
            {
                u.data.last_logout_time = Store.Now();
                u.battle_session = false;
                c.Touched();
            }
            c.Store.sessions.Remove(c.Session.id);
            c.Session.user_index = 0;
            return Reply.Ok();
        }
    }
}
