// Game-server stand-in: the message board (guest book), the profile line and the mailbox's receipts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    /// <summary>A message on a user's board: Packet2.TalkData (thumbnail and name are the writer's, when sent).</summary>
    public class TalkRow
    {
        public long user_talk_index;
        public int user_index, talk_index, say_user_index;
        public string text = "", register_time = "";
    }

    public partial class UserState
    {
        public List<TalkRow> talk = new List<TalkRow>();                    // messages on the user's board
    }

    public static class MessageEndpoints
    {
        const int MaxText = 100;
        const string Empty = "EMPTY_TEXT";
        const string TooLong = "TEXT_TOO_LONG";
        const string Banned = "BANNED_WORD";
        const string NoTalk = "NOT_FOUND_TALK";
        const string NoPost = "NOT_FOUND_POST";

        public static void Map(Dictionary<string, Func<Ctx, Reply>> r)
        {
            r["/TalkList"] = TalkList;
            r["/TalkAdd"] = TalkAdd;
            r["/TalkRemove"] = TalkRemove;
            r["/UserSayModify"] = UserSayModify;
            r["/ItemBoxReceive"] = ItemBoxReceive;
            r["/ItemBoxReceiveGold"] = c => ItemBoxReceiveAll(c, 1);
            r["/ItemBoxReceiveCash"] = c => ItemBoxReceiveAll(c, 2);
            r["/ItemBoxReceiveCoin"] = c => ItemBoxReceiveAll(c, 3);
        }

        /// <summary>A new user's mailbox: the welcome gifts (gold, El, coin, a card box, two cards and two weapons).</summary>
        public static void NewUser(Store store, UserState u, Tables tables)
        {
            foreach (var (item, quantity) in new[] { (1, 1000), (2, 30), (3, 100), (1045, 1), (10001, 1), (10002, 1), (30001, 2) })
            {
                if (!tables.Rows("Xml_Item").Any(r => Tables.Int(r, "item_index") == item)) continue;
                bool card = Tables.Int(tables.Rows("Xml_Item").First(r => Tables.Int(r, "item_index") == item), "item_type_index") == 1;
                u.itembox.Add(new ItemBoxRow
                {
                    user_item_box_index = store.next_row_index++, user_index = u.data.user_index,
                    thumbnail = card ? item.ToString() : "SPECIAL", sender = "POST_SENDER_SYSTEM", text = "POST_WELCOME",
                    item_index = item, quantity = quantity, register_time = Store.Now(),
                });
            }
        }

        // ---------------------------------------------------------------- board

        /// <summary>Packet2.TalkData rows of a board (user_index, the user's own by default), newest first, a page of count.</summary>
        static Reply TalkList(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var owner = Board(c, u);
            if (owner == null) return Reply.Fail(Reasons.NoUser);
            if (!int.TryParse(c.Param("page"), out int page) || page < 1) page = 1;
            if (!int.TryParse(c.Param("count"), out int count) || count < 1) count = 50;
            return Reply.List(owner.talk.OrderByDescending(t => t.user_talk_index).Skip((page - 1) * count).Take(count).Select(t =>
            {
                var writer = c.Store.ByIndex(t.say_user_index);
                return new
                {
                    t.user_talk_index, t.user_index, t.talk_index, t.say_user_index,
                    thumbnail = writer?.data.thumbnail ?? 0, name = writer?.data.name ?? "", t.text, t.register_time,
                };
            }));
        }

        static UserState Board(Ctx c, UserState u)
        {
            return int.TryParse(c.Param("user_index"), out int index) && index > 0 ? c.Store.ByIndex(index) : u;
        }

        // The refusal of a text (empty, too long, holding a word of Xml_Filter), else null.
        static string Check(Ctx c, string text)
        {
            if (text.Length == 0) return Empty;
            if (text.Length > MaxText) return TooLong;
            string lower = text.ToLowerInvariant();
            return c.Tables.Lines("Xml_Filter").Any(w => lower.Contains(w)) ? Banned : null;
        }

        /// <summary>Writes on the board of user_index.</summary>
        static Reply TalkAdd(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var owner = Board(c, u);
            if (owner == null) return Reply.Fail(Reasons.NoUser);
            string text = (c.Param("text") ?? "").Trim();
            string refused = Check(c, text);
            if (refused != null) return Reply.Fail(refused);
            var talk = new TalkRow
            {
                user_talk_index = c.Store.next_row_index++, user_index = owner.data.user_index,
                talk_index = owner.talk.Count + 1, say_user_index = u.data.user_index, text = text, register_time = Store.Now(),
            };
            owner.talk.Add(talk);
            c.Changed(owner);
            Console.WriteLine("[server] user " + u.data.user_index + " writes on the board of user " + owner.data.user_index + ": " + text);
            return Reply.Ok(null, talk.user_talk_index);
        }

        /// <summary>Removes a message: its writer or the board's owner may.</summary>
        static Reply TalkRemove(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            long.TryParse(c.Param("user_talk_index"), out long index);
            foreach (var owner in c.Store.users)
            {
                var talk = owner.talk.FirstOrDefault(t => t.user_talk_index == index);
                if (talk == null) continue;
                if (talk.say_user_index != u.data.user_index && owner != u) break;
                owner.talk.Remove(talk);
                c.Changed(owner);
                Console.WriteLine("[server] user " + u.data.user_index + " removes message " + index + " from the board of user " + owner.data.user_index);
                return Reply.Ok(null, index);
            }
            return Reply.Fail(NoTalk);
        }

        /// <summary>The profile line.</summary>
        static Reply UserSayModify(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            string say = (c.Param("say") ?? "").Trim();
            string refused = Check(c, say);
            if (refused != null) return Reply.Fail(refused);
            u.data.say = say;
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " says: " + say);
            return Reply.Ok(null, u.data.user_index);
        }

        // ---------------------------------------------------------------- mailbox

        /// <summary>Receives one post: Packet2.RewardResult with its item and the item rows that changed.</summary>
        static Reply ItemBoxReceive(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            long.TryParse(c.Param("user_item_box_index"), out long index);
            var post = u.itembox.FirstOrDefault(b => b.user_item_box_index == index && b.received_time == "");
            if (post == null) return Reply.Fail(NoPost);
            return Receive(c, u, new List<ItemBoxRow> { post }, post.item_index);
        }

        /// <summary>Receives every post of gold (1), El (2) or coin (3) at once: one reward of their sum.</summary>
        static Reply ItemBoxReceiveAll(Ctx c, int itemIndex)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var posts = u.itembox.Where(b => b.item_index == itemIndex && b.received_time == "").ToList();
            if (posts.Count == 0) return Reply.Fail(NoPost);
            return Receive(c, u, posts, itemIndex);
        }

        static Reply Receive(Ctx c, UserState u, List<ItemBoxRow> posts, int itemIndex)
        {
            var reward = new List<RewardRow> { new RewardRow { index = itemIndex, value = posts.Sum(p => p.quantity), prob = 1f } };
            var items = AdventureEndpoints.Give(c.Store, u, c.Tables, reward);
            foreach (var p in posts) p.received_time = Store.Now();
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " receives " + posts.Count + " post(s): item " + itemIndex + " x" + reward[0].value
                + " (gold " + u.data.gold + ", El " + u.data.cash + ", coin " + u.data.coin + ")");
            return Reply.Ok(new { success = true, reward, item = items, user = u.data });
        }
    }
}
