// Game-server stand-in: friends between two users (list, search, add, accept, cancel, deny, remove).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class UserState
    {
        public List<int> friend_to = new List<int>();                       // requests sent, not answered yet
    }

    public static class FriendEndpoints
    {
        // ScoreEnum.FRIEND_ACCEPT_COUNT
        const int FRIEND_ACCEPT_COUNT = 29;
        const string AlreadyFriend = "ALREADY_FRIEND";
        const string Requested = "FRIEND_ALREADY_REQUESTED";
        const string NoRequest = "NOT_FOUND_FRIEND_REQUEST";
        const string Full = "FRIEND_LIST_FULL";
        const string OtherFull = "OTHER_FRIEND_LIST_FULL";
        const string NotFriend = "NOT_FRIEND";

        public static void Map(Dictionary<string, Func<Ctx, Reply>> r)
        {
            r["/FriendList"] = FriendList;
            r["/FriendSearchList"] = FriendSearchList;
            r["/FriendAdd"] = FriendAdd;
            r["/FriendAccept"] = FriendAccept;
            r["/FriendCancel"] = FriendCancel;
            r["/FriendDeny"] = FriendDeny;
            r["/FriendRemove"] = FriendRemove;
        }

        /// <summary>
        /// Packet2.UserData rows as FriendManager sorts them: friends (friend_index 1), requests the user sent
        /// (friend_index 2, invite "TO") and requests the user received (friend_index 2, invite "FROM").
        /// </summary>
        public static List<JsonObject> Rows(Ctx c, UserState u)
        {
            var rows = new List<JsonObject>();
            foreach (int f in u.friend)
                Add(rows, c, c.Store.ByIndex(f), 1, "");
            foreach (int f in u.friend_to)
                Add(rows, c, c.Store.ByIndex(f), 2, "TO");
            foreach (var o in c.Store.users.Where(o => o.friend_to.Contains(u.data.user_index)))
                Add(rows, c, o, 2, "FROM");
            return rows;
        }

        static void Add(List<JsonObject> rows, Ctx c, UserState o, int friendIndex, string invite)
        {
            if (o != null) rows.Add(Row(c, o, friendIndex, invite));
        }

        /// <summary>A user's row with the relation fields set.</summary>
        static JsonObject Row(Ctx c, UserState o, int friendIndex, string invite)
        {
            c.Store.Refresh(o, c.Tables);
            var row = JsonSerializer.SerializeToNode(o.data, Json.Options).AsObject();
            row["friend_index"] = friendIndex;
            row["invite"] = invite;
            return row;
        }

        static Reply FriendList(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            return Reply.List(Rows(c, u));
        }

        /// <summary>
        /// Named users who are neither friends nor in a request with the user, whose name holds the text
        /// (any of them for an empty text), by user index, a page of count rows.
        /// </summary>
        static Reply FriendSearchList(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            string name = (c.Param("name") ?? "").Trim();
            if (!int.TryParse(c.Param("page"), out int page) || page < 1) page = 1;
            if (!int.TryParse(c.Param("count"), out int count) || count < 1) count = 50;
            var found = c.Store.users
                .Where(o => o != u && !string.IsNullOrEmpty(o.data.name) && Relation(u, o) == null)
                .Where(o => name.Length == 0 || o.data.name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(o => o.data.user_index)
                .Skip((page - 1) * count).Take(count)
                .Select(o => Row(c, o, 0, "")).ToList();
            Console.WriteLine("[server] user " + u.data.user_index + " searches friends '" + name + "': " + found.Count + " found");
            return Reply.List(found);
        }

        // "friend", "to", "from", or null when the two users have nothing to do with each other.
        static string Relation(UserState u, UserState o)
        {
            if (u.friend.Contains(o.data.user_index)) return "friend";
            if (u.friend_to.Contains(o.data.user_index)) return "to";
            if (o.friend_to.Contains(u.data.user_index)) return "from";
            return null;
        }

        // The other user of a request (user_index), named, not the user.
        static UserState Other(Ctx c, UserState u)
        {
            var o = int.TryParse(c.Param("user_index"), out int index) ? c.Store.ByIndex(index) : null;
            return o == null || o == u || string.IsNullOrEmpty(o.data.name) ? null : o;
        }

        // Either list full: the reason, else null.
        static string Room(UserState u, UserState o)
        {
            if (u.friend.Count >= u.data.max_friend_count) return Full;
            if (o.friend.Count >= o.data.max_friend_count) return OtherFull;
            return null;
        }

        /// <summary>Sends a request; a request the other user already sent is accepted instead.</summary>
        static Reply FriendAdd(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var o = Other(c, u);
            if (o == null) return Reply.Fail(Reasons.NoUser);
            switch (Relation(u, o))
            {
                case "friend": return Reply.Fail(AlreadyFriend);
                case "to": return Reply.Fail(Requested);
                case "from": return Accept(c, u, o);
            }
            string full = Room(u, o);
            if (full != null) return Reply.Fail(full);
            u.friend_to.Add(o.data.user_index);
            c.Changed(u);
            c.Changed(o);
            Console.WriteLine("[server] user " + u.data.user_index + " asks user " + o.data.user_index + " to be friends");
            return Reply.Ok(null, o.data.user_index);
        }

        static Reply FriendAccept(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var o = Other(c, u);
            if (o == null) return Reply.Fail(Reasons.NoUser);
            if (Relation(u, o) != "from") return Reply.Fail(NoRequest);
            return Accept(c, u, o);
        }

        static Reply Accept(Ctx c, UserState u, UserState o)
        {
            string full = Room(u, o);
            if (full != null) return Reply.Fail(full);
            o.friend_to.Remove(u.data.user_index);
            u.friend.Add(o.data.user_index);
            o.friend.Add(u.data.user_index);
            CityEndpoints.AddScore(u, FRIEND_ACCEPT_COUNT, 1);
            CityEndpoints.AddScore(o, FRIEND_ACCEPT_COUNT, 1);
            c.Store.Refresh(u, c.Tables);
            c.Store.Refresh(o, c.Tables);
            c.Changed(u);
            c.Changed(o);
            Console.WriteLine("[server] users " + u.data.user_index + " and " + o.data.user_index + " are friends");
            return Reply.Ok(null, o.data.user_index);
        }

        /// <summary>Takes back a request the user sent.</summary>
        static Reply FriendCancel(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var o = Other(c, u);
            if (o == null) return Reply.Fail(Reasons.NoUser);
            if (!u.friend_to.Remove(o.data.user_index)) return Reply.Fail(NoRequest);
            c.Changed(u);
            c.Changed(o);
            Console.WriteLine("[server] user " + u.data.user_index + " cancels the request to user " + o.data.user_index);
            return Reply.Ok(null, o.data.user_index);
        }

        /// <summary>Refuses a request the user received.</summary>
        static Reply FriendDeny(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var o = Other(c, u);
            if (o == null) return Reply.Fail(Reasons.NoUser);
            if (!o.friend_to.Remove(u.data.user_index)) return Reply.Fail(NoRequest);
            c.Changed(u);
            c.Changed(o);
            Console.WriteLine("[server] user " + u.data.user_index + " refuses the request of user " + o.data.user_index);
            return Reply.Ok(null, o.data.user_index);
        }

        static Reply FriendRemove(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var o = Other(c, u);
            if (o == null) return Reply.Fail(Reasons.NoUser);
            if (!u.friend.Contains(o.data.user_index)) return Reply.Fail(NotFriend);
            u.friend.Remove(o.data.user_index);
            o.friend.Remove(u.data.user_index);
            c.Store.Refresh(u, c.Tables);
            c.Store.Refresh(o, c.Tables);
            c.Changed(u);
            c.Changed(o);
            Console.WriteLine("[server] users " + u.data.user_index + " and " + o.data.user_index + " are no longer friends");
            return Reply.Ok(null, o.data.user_index);
        }
    }
}
