// Game-server stand-in: card and equipment upgrade, promotion and awakening (check, then process), gear on a card,
// the team (deck) of a post, and the card dictionary.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    /// <summary>A mix the last /CardMixCheck or /EquipMixCheck accepted, waiting for its process call.</summary>
    public class MixRow
    {
        public bool card;
        public int mix;
        public long user_item_index;
        public List<long> offers = new List<long>();
    }

    public partial class UserState
    {
        public MixRow mix;                                                  // checked, not processed yet
        public List<int> card_book = new List<int>();                       // cards the user had and gave up (dictionary)
    }

    public static class CardEndpoints
    {
        // PopupUpgradeManger.UPGRADETYPE
        const int UPGRADE = 1, PROMOTION = 2, AWAKE = 3;
        // ScoreEnum
        const int CARD_ENCHANT_COUNT = 31, EQUIP_ENCHANT_COUNT = 32, CARD_UPGRADE_COUNT = 37, EQUIP_UPGRADE_COUNT = 38;
        const string Invalid = "INVALID_PARAMETER";
        const string NoItem = "NOT_FOUND_ITEM";
        const string MaxLevel = "MAX_LEVEL";
        const string MaxAwake = "MAX_AWAKE";
        const string NoPromotion = "PROMOTION_NOT_POSSIBLE";
        const string InUse = "MATERIAL_IN_USE";
        const string InTraining = "CARD_IN_TRAINING";
        const string NoCheck = "NO_MIX_CHECK";
        const string OtherTeam = "CARD_IN_OTHER_TEAM";
        const string CostOver = "DECK_COST_OVER";
        const string EmptyDeck = "250";
        const string NoGold = "NOT_ENOUGH_GOLD";

        public static void Map(Dictionary<string, Func<Ctx, Reply>> r)
        {
            r["/CardMixCheck"] = c => MixCheck(c, true);
            r["/EquipMixCheck"] = c => MixCheck(c, false);
            r["/CardMixProcess"] = c => MixProcess(c, true);
            r["/EquipMixProcess"] = c => MixProcess(c, false);
            r["/EquipAdd"] = EquipAdd;
            r["/EquipRemove"] = EquipRemove;
            r["/TeamPositionChoose"] = TeamPositionChoose;
            r["/CardDictionary"] = CardDictionary;
        }

        static Dictionary<string, string> Info(Tables tables, int itemIndex)
        {
            return tables.Rows("Xml_Item").FirstOrDefault(r => Tables.Int(r, "item_index") == itemIndex);
        }

        static int Type(Tables tables, ItemRow it)
        {
            return Tables.Int(Info(tables, it.item_index), "item_type_index");
        }

        static bool IsEquip(int type)
        {
            return type >= 4 && type <= 7;
        }

        static float Float(Dictionary<string, string> row, string key)
        {
            return row != null && row.TryGetValue(key, out var v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : 0f;
        }

        // ---------------------------------------------------------------- mix

        /// <summary>
        /// Checks a mix: the base (user_item_index) and the materials (offer_user_item_index_list, or offer_user_item_index
        /// for one) are the user's, of the base's kind, and free (not locked, in a team, the leader or in training);
        /// upgrade needs a base below max level; promotion and awakening take one card, awakening a copy of a base below
        /// max_awake, promotion a card of the base's grade at max level and max soul (a copy only of a card that has a next
        /// card, another card only where the tables hold a card of the next grade); the gold the upgrade popup shows must be there.
        /// </summary>
        static Reply MixCheck(Ctx c, bool card)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            u.mix = null;
            int.TryParse(c.Param("mix"), out int mix);
            long.TryParse(c.Param("user_item_index"), out long baseIndex);
            string list = c.Param("offer_user_item_index_list") ?? c.Param("offer_user_item_index") ?? "";
            var offers = new List<long>();
            foreach (string s in list.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!long.TryParse(s.Trim(), out long o) || offers.Contains(o) || o == baseIndex) return Reply.Fail(Invalid);
                offers.Add(o);
            }
            var row = new MixRow { card = card, mix = mix, user_item_index = baseIndex, offers = offers };
            string refused = Refusal(c, u, row, out int price);
            if (refused != null)
            {
                Console.WriteLine("[server] user " + u.data.user_index + " mix " + mix + " of " + baseIndex + " refused: " + refused);
                return Reply.Fail(refused);
            }
            u.mix = row;
            Console.WriteLine("[server] user " + u.data.user_index + " mix " + mix + " of " + baseIndex + " with " + list + " checked, " + price + " gold");
            return Reply.Ok();
        }

        static string Refusal(Ctx c, UserState u, MixRow m, out int price)
        {
            price = 0;
            var b = u.item.FirstOrDefault(it => it.user_item_index == m.user_item_index);
            if (b == null) return NoItem;
            int type = Type(c.Tables, b);
            if (m.card ? type != 1 : !IsEquip(type)) return Invalid;
            if (m.offers.Count == 0 || (m.card && m.mix != UPGRADE && m.offers.Count != 1) || (!m.card && m.mix != UPGRADE)) return Invalid;
            var info = Info(c.Tables, b.item_index);
            var offers = new List<ItemRow>();
            foreach (long index in m.offers)
            {
                var o = u.item.FirstOrDefault(it => it.user_item_index == index);
                if (o == null) return NoItem;
                int t = Type(c.Tables, o);
                if (m.card ? t != 1 : !IsEquip(t)) return Invalid;
                if (o.training_index > 0) return InTraining;
                if (o.is_lock > 0 || o.team_index > 0 || o.user_item_index == u.data.leader || Equipped(u, o.user_item_index)) return InUse;
                offers.Add(o);
            }
            if (b.training_index > 0) return InTraining;
            int grade = Tables.Int(info, "grade_index");
            switch (m.mix)
            {
                case UPGRADE:
                    int maxLevel = Tables.Int(info, "max_level");
                    if (maxLevel > 0 && b.level >= maxLevel) return MaxLevel;
                    price = m.card ? new[] { 0, 50, 126, 288, 560, 800, 1600 }[Math.Clamp(grade, 0, 6)] * offers.Count
                                   : new[] { 0, 25, 63, 144, 280, 400, 800 }[Math.Clamp(grade, 0, 6)];
                    break;
                case PROMOTION:
                    // as the popup's list: a card of the base's grade with a job, at its max level and max soul; a copy of
                    // the base only when it has a next card, another card when the tables hold a card of the next grade
                    var oi = Info(c.Tables, offers[0].item_index);
                    if (Tables.Int(oi, "grade_index") != grade || Tables.Int(oi, "job_index") == 0 || Promotions(c.Tables, info, offers[0]).Count == 0) return NoPromotion;
                    if (offers[0].level < Tables.Int(oi, "max_level") || offers[0].soul < offers[0].max_soul) return NoPromotion;
                    price = new[] { 0, 781, 3125, 12500, 50000, 200000, 0 }[Math.Clamp(grade, 0, 6)];
                    break;
                case AWAKE:
                    if (offers[0].item_index != b.item_index) return Invalid;
                    if (b.awake >= Tables.Int(info, "max_awake")) return MaxAwake;
                    break;
                default:
                    return Invalid;
            }
            if (u.data.gold < price) return NoGold;
            return null;
        }

        /// <summary>What a promotion makes of the base card: with a copy, its next card; with another card, a card of the next grade.</summary>
        static List<Dictionary<string, string>> Promotions(Tables tables, Dictionary<string, string> info, ItemRow offer)
        {
            bool copy = offer.item_index == Tables.Int(info, "item_index");
            return tables.Rows("Xml_Item").Where(r => copy ? Tables.Int(r, "item_index") == Tables.Int(info, "next_item_index")
                : Tables.Int(r, "item_type_index") == 1 && Tables.Int(r, "grade_index") == Tables.Int(info, "grade_index") + 1).ToList();
        }

        static bool Equipped(UserState u, long index)
        {
            return u.item.Any(it => it.equip1 == index || it.equip2 == index || it.equip3 == index || it.equip4 == index);
        }

        /// <summary>
        /// Processes the checked mix (checked again): the gold is paid, the materials are used up and the base changes.
        /// Upgrade: a card gains the experience and soul the upgrade popup expects, an equipment 100/50/25/10 experience
        /// a material by grade; levels follow from the experience (Xml_CardLevel, Xml_EquipLevel). Promotion: the card
        /// becomes its next card (with a copy) or a card of the next grade drawn from the tables (with another card) at
        /// level 1. Promotion and awakening: the higher awake of the two cards plus one, up to max_awake. A used material's
        /// gear comes off. Packet2.MixResult.
        /// </summary>
        static Reply MixProcess(Ctx c, bool card)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var m = u.mix;
            u.mix = null;
            if (m == null || m.card != card) return Reply.Fail(NoCheck);
            string refused = Refusal(c, u, m, out int price);
            if (refused != null) return Reply.Fail(refused);
            CityEndpoints.Pay(c, u, 1, price);

            var b = u.item.First(it => it.user_item_index == m.user_item_index);
            var info = Info(c.Tables, b.item_index);
            var offers = m.offers.Select(index => u.item.First(it => it.user_item_index == index)).ToList();
            int preItem = b.item_index, addExp = 0, addSoul = 0, addAwake = 0;
            switch (m.mix)
            {
                case UPGRADE:
                    if (card)
                    {
                        int baseGrade = Tables.Int(info, "grade_index");
                        foreach (var o in offers)
                        {
                            var oi = Info(c.Tables, o.item_index);
                            int diff = baseGrade - Tables.Int(oi, "grade_index");
                            float exp = o.exp * (diff <= 0 ? 0.8f : diff <= 1 ? 0.4f : diff <= 2 ? 0.2f : diff <= 3 ? 0.1f : 1f);
                            addSoul += diff <= 0 ? 8 : diff <= 1 ? 4 : diff <= 2 ? 2 : 0;
                            float offerPrice = Tables.Int(oi, "cost") * 20 + 30 * Math.Clamp(Tables.Int(oi, "grade_index"), 0, 6);
                            addExp += (int)Math.Round(exp + offerPrice + Tables.Int(oi, "enchant_exp"), MidpointRounding.ToEven);
                            addSoul += Tables.Int(oi, "enchant_soul");
                        }
                        b.exp += addExp;
                        b.soul = Math.Min(b.max_soul, b.soul + addSoul);
                        b.level = Math.Max(b.level, CardLevel(c.Tables, b.exp, Tables.Int(info, "max_level")));
                        CityEndpoints.AddScore(u, CARD_UPGRADE_COUNT, 1);
                    }
                    else
                    {
                        int baseGrade = Tables.Int(info, "grade_index");
                        foreach (var o in offers)
                        {
                            int diff = baseGrade - Tables.Int(Info(c.Tables, o.item_index), "grade_index");
                            addExp += diff <= 0 ? 100 : diff <= 1 ? 50 : diff <= 2 ? 25 : diff <= 3 ? 10 : 0;
                        }
                        b.exp += addExp;
                        b.level = Math.Max(b.level, EquipLevel(c.Tables, b.exp));
                        CityEndpoints.AddScore(u, EQUIP_UPGRADE_COUNT, 1);
                    }
                    break;
                case PROMOTION:
                    var drawn = Promotions(c.Tables, info, offers[0]);
                    var next = drawn[Random.Shared.Next(drawn.Count)];
                    b.item_index = Tables.Int(next, "item_index");
                    b.level = 1;
                    b.exp = 0;
                    b.awake = Math.Min(Tables.Int(next, "max_awake"), Math.Max(b.awake, offers[0].awake) + 1);
                    b.ability1 = Tables.Int(next, "ability1");
                    CityEndpoints.AddScore(u, CARD_ENCHANT_COUNT, 1);
                    break;
                case AWAKE:
                    addAwake = 1;
                    b.awake = Math.Min(Tables.Int(info, "max_awake"), Math.Max(b.awake, offers[0].awake) + 1);
                    CityEndpoints.AddScore(u, card ? CARD_ENCHANT_COUNT : EQUIP_ENCHANT_COUNT, 1);
                    break;
            }
            foreach (var o in offers)
            {
                if (Type(c.Tables, o) == 1 && !u.card_book.Contains(o.item_index)) u.card_book.Add(o.item_index);
                long[] worn = { o.equip1, o.equip2, o.equip3, o.equip4 };
                foreach (var gear in u.item.Where(it => worn.Contains(it.user_item_index))) gear.is_lock = 0;
                u.item.Remove(o);
            }
            if (Type(c.Tables, b) == 1 && !u.card_book.Contains(preItem)) u.card_book.Add(preItem);
            c.Store.Refresh(u, c.Tables);
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " mix " + m.mix + ": item " + b.user_item_index + " (" + preItem + " -> " + b.item_index
                + ") level " + b.level + ", exp " + b.exp + ", soul " + b.soul + ", awake " + b.awake + "; " + offers.Count + " material(s) used, "
                + price + " gold (gold " + u.data.gold + ")");
            return Reply.Ok(new
            {
                success = true, b.user_item_index, add_exp = addExp, item_index = b.item_index, spend_gold = price, soul = b.soul,
                offer_user_item_index_list = m.offers, b.awake, b.exp, m.mix, next_item_index = b.item_index,
                offer_user_item_index = m.offers.Count == 1 ? m.offers[0] : 0, add_awake = addAwake, is_ability_upgrade = false,
                experience = new { },
            });
        }

        /// <summary>A card's level from its total experience: level L+1 at Xml_CardLevel's next_exp of L, up to max level.</summary>
        internal static int CardLevel(Tables tables, int exp, int maxLevel)
        {
            int level = 1;
            while (maxLevel <= 0 || level < maxLevel)
            {
                int next = Tables.Int(tables.Rows("Xml_CardLevel").FirstOrDefault(l => Tables.Int(l, "level_index") == level), "next_exp");
                if (next <= 0 || exp < next) break;
                level++;
            }
            return level;
        }

        /// <summary>An equipment's level (1-6) from its total experience, as the upgrade popup expects it (Xml_EquipLevel).</summary>
        static int EquipLevel(Tables tables, int exp)
        {
            int level = 1;
            while (level < 6)
            {
                int next = Tables.Int(tables.Rows("Xml_EquipLevel").FirstOrDefault(l => Tables.Int(l, "level_index") == level), "next_exp");
                if (next <= 0 || exp < next) break;
                level++;
            }
            return level;
        }

        // ---------------------------------------------------------------- gear

        // The slot (priority 1-4) of an equipment type: weapon, armor, tabard, elemental.
        static int Slot(int type)
        {
            return IsEquip(type) ? type - 3 : 0;
        }

        static long Get(ItemRow card, int slot)
        {
            switch (slot)
            {
                case 1: return card.equip1;
                case 2: return card.equip2;
                case 3: return card.equip3;
                case 4: return card.equip4;
            }
            return 0;
        }

        static void Set(ItemRow card, int slot, long value)
        {
            switch (slot)
            {
                case 1: card.equip1 = value; break;
                case 2: card.equip2 = value; break;
                case 3: card.equip3 = value; break;
                case 4: card.equip4 = value; break;
            }
        }

        /// <summary>Puts an equipment (equip_user_item_index, not worn) on a card (user_item_index) in its type's slot.</summary>
        static Reply EquipAdd(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            long.TryParse(c.Param("user_item_index"), out long cardIndex);
            long.TryParse(c.Param("equip_user_item_index"), out long equipIndex);
            var card = u.item.FirstOrDefault(it => it.user_item_index == cardIndex);
            var equip = u.item.FirstOrDefault(it => it.user_item_index == equipIndex);
            if (card == null || equip == null) return Reply.Fail(NoItem);
            int slot = Slot(Type(c.Tables, equip));
            if (Type(c.Tables, card) != 1 || slot == 0) return Reply.Fail(Invalid);
            if (equip.is_lock > 0 || Equipped(u, equipIndex)) return Reply.Fail(InUse);
            var old = u.item.FirstOrDefault(it => it.user_item_index == Get(card, slot));
            if (old != null) old.is_lock = 0;
            Set(card, slot, equipIndex);
            equip.is_lock = 1;
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " equips " + equipIndex + " (item " + equip.item_index + ") on card " + cardIndex + ", slot " + slot);
            return Reply.Ok(null, equipIndex);
        }

        /// <summary>
        /// Takes the equipment of a slot (priority) off a card for the retrieve cost the popup shows (20/100/300/700/1500/3200
        /// gold by the equipment's grade); the reply's identity is the equipment.
        /// </summary>
        static Reply EquipRemove(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            long.TryParse(c.Param("user_item_index"), out long cardIndex);
            int.TryParse(c.Param("priority"), out int slot);
            var card = u.item.FirstOrDefault(it => it.user_item_index == cardIndex);
            if (card == null) return Reply.Fail(NoItem);
            var equip = u.item.FirstOrDefault(it => it.user_item_index == Get(card, slot));
            if (equip == null) return Reply.Fail(NoItem);
            int grade = Tables.Int(Info(c.Tables, equip.item_index), "grade_index");
            int cost = new[] { 20, 20, 100, 300, 700, 1500, 3200 }[Math.Clamp(grade, 0, 6)];
            string refused = CityEndpoints.Pay(c, u, 1, cost);
            if (refused != null) return Reply.Fail(refused);
            Set(card, slot, 0);
            equip.is_lock = 0;
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " takes " + equip.user_item_index + " off card " + cardIndex + " for " + cost + " gold (gold " + u.data.gold + ")");
            return Reply.Ok(null, equip.user_item_index);
        }

        // ---------------------------------------------------------------- team

        /// <summary>
        /// Sets a post's team (team_index 1 hunter, 2 attack, 3 defense): team_position_list holds a card index or nothing
        /// for each position. The cards must be the user's, free of other teams (one standing in this team too passes, as
        /// the leader does in teams 1-3) and training, at most five, within the post level's max_cost; at least one.
        /// Packet2.TeamResult: the cards of the team and those that left it.
        /// </summary>
        static Reply TeamPositionChoose(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("team_index"), out int team);
            if (team < 1 || team > 3) return Reply.Fail(Invalid);
            string[] slots = (c.Param("team_position_list") ?? "").Split(',');
            var chosen = new List<(ItemRow card, int position)>();
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].Trim() == "") continue;
                if (!long.TryParse(slots[i].Trim(), out long index)) return Reply.Fail(Invalid);
                var card = u.item.FirstOrDefault(it => it.user_item_index == index);
                if (card == null || Type(c.Tables, card) != 1 || chosen.Any(x => x.card == card)) return Reply.Fail(Invalid);
                if (card.training_index > 0) return Reply.Fail(InTraining);
                if (card.team_index > 0 && card.team_index != team
                    && !u.team.Any(t => t.team_index == team && t.user_item_index == card.user_item_index)) return Reply.Fail(OtherTeam);
                chosen.Add((card, i + 1));
            }
            if (chosen.Count == 0) return Reply.Fail(EmptyDeck);
            if (chosen.Count > 5) return Reply.Fail(Invalid);
            var post = u.building.FirstOrDefault(b => b.building_index == team);
            int maxCost = post == null ? 0 : Tables.Int(CityEndpoints.Level(c.Tables, team, post.level), "max_cost");
            int cost = chosen.Sum(x => Tables.Int(Info(c.Tables, x.card.item_index), "cost"));
            if (cost > maxCost) return Reply.Fail(CostOver);

            var changed = new List<ItemRow>();
            foreach (var card in u.item.Where(it => it.team_index == team && !chosen.Any(x => x.card == it)))
            {
                card.team_index = 0;
                card.position = 0;
                changed.Add(card);
            }
            u.team.RemoveAll(t => t.team_index == team);
            foreach (var (card, position) in chosen)
            {
                card.team_index = team;
                card.position = position;
                changed.Add(card);
                u.team.Add(new TeamRow
                {
                    user_index = u.data.user_index, team_index = team, system_item_index = card.system_item_index,
                    user_item_index = card.user_item_index, item_index = card.item_index, position = position, register_time = Store.Now(),
                });
            }
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " sets team " + team + ": "
                + string.Join(", ", chosen.Select(x => x.position + "=" + x.card.user_item_index)) + " (cost " + cost + "/" + maxCost + ")");
            return Reply.Ok(new { success = true, item = changed });
        }

        // ---------------------------------------------------------------- dictionary

        /// <summary>Packet.CardDictionaryData rows: every card the user has or had.</summary>
        static Reply CardDictionary(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var cards = u.item.Where(it => Type(c.Tables, it) == 1).Select(it => it.item_index).Concat(u.card_book).Distinct().OrderBy(i => i);
            return Reply.List(cards.Select(i => new { item_index = i }));
        }
    }
}
