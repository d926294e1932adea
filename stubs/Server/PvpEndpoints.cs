// Game-server stand-in: the attack post (/BattlePvpUserList, /BattlePvpCheck, /BattlePvpProcess) and the battle log
// (/BattleLog). The battle itself runs on the client; the server names the two teams, reads the outcome off the
// timeline the client reports, moves the spoils and keeps the battle for its replay.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    public partial class UserState
    {
        public PvpCheck pvp;                                                // the attack /BattlePvpCheck opened
    }

    public partial class Store
    {
        public List<BattleRow> battle = new List<BattleRow>();
    }

    /// <summary>An attack opened by /BattlePvpCheck and not yet reported.</summary>
    public class PvpCheck
    {
        public int defense_user_index, piece_index;
        public long user_action_index;                                      // the friend's call for help it answers (0: none)
        public List<CharacterRow> character = new List<CharacterRow>();
    }

    /// <summary>Packet2.CharacterData as the server names a fighter: the card row, its side (1 attacker, 2 defender) and place.</summary>
    public class CharacterRow
    {
        public int item_index, position, forces;
        public ItemRow user_data;
    }

    /// <summary>A battle kept for /BattleLog: Packet.BattleLog with the two users.</summary>
    public class BattleRow
    {
        public long user_battle_index;
        public int offense_user_index, defense_user_index, piece_index;
        public List<CharacterRow> character = new List<CharacterRow>();
        public int victory, collapse;
        public List<JsonElement> timeline = new List<JsonElement>();
        public List<RewardRow> offense_reward = new List<RewardRow>(), offense_spend = new List<RewardRow>();
        public List<RewardRow> defense_reward = new List<RewardRow>(), defense_spend = new List<RewardRow>();
        public string register_time = "";
    }

    public static class PvpEndpoints
    {
        const string Invalid = "INVALID_PARAMETER";
        const string NoAp = "NOT_ENOUGH_AP";
        const string NoTarget = "INVALID_TARGET";
        const string NoBattle = "NOT_FOUND_BATTLE";
        // TeamEnum
        const int ATTACK_TEAM = 2, DEFENSE_TEAM = 3;
        // ScoreEnum rows the ranking reads: offense, defense, victory and defeat counts.
        internal const int OFFENSE_COUNT = 3, DEFENSE_COUNT = 4, VICTORY_COUNT = 9, DEFEAT_COUNT = 10;
        // Match and battle score won by a victory and lost by a defeat.
        const int WIN_SCORE = 20, LOSE_SCORE = 10;

        public static void Map(Dictionary<string, Func<Ctx, Reply>> r)
        {
            r["/BattlePvpUserList"] = BattlePvpUserList;
            r["/BattlePvpCheck"] = BattlePvpCheck;
            r["/BattlePvpProcess"] = BattlePvpProcess;
            r["/BattleLog"] = BattleLog;
        }

        /// <summary>
        /// Packet2.UserData of the users one may attack: named, not oneself, with a defense team. category_index 1: all,
        /// 3: those holding piece_index, 4: user_index alone (revenge, re-attack); nearest match score first, ten at most.
        /// </summary>
        static Reply BattlePvpUserList(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("category_index"), out int category);
            var list = c.Store.users.Where(o => Attackable(u, o));
            switch (category)
            {
                case 1:
                    break;
                case 3:
                    if (!int.TryParse(c.Param("piece_index"), out int piece) || piece < 1 || piece > 6) return Reply.Fail(Invalid);
                    list = list.Where(o => Piece(o.data, piece) > 0);
                    break;
                case 4:
                    int.TryParse(c.Param("user_index"), out int index);
                    list = list.Where(o => o.data.user_index == index);
                    break;
                default:
                    return Reply.Fail(Invalid);
            }
            var rows = list.OrderBy(o => Math.Abs(o.data.match_score - u.data.match_score)).ThenBy(o => o.data.user_index).Take(10).ToList();
            foreach (var o in rows) c.Store.Refresh(o, c.Tables);
            Console.WriteLine("[server] pvp opponents of user " + u.data.user_index + " (category " + category + "): "
                + (rows.Count == 0 ? "none" : string.Join(", ", rows.Select(o => o.data.user_index + " " + o.data.name))));
            return Reply.List(rows.Select(o => o.data));
        }

        /// <summary>
        /// Opens an attack on user_index for piece_index (0: gold): refused for a user one may not attack, an empty attack
        /// team, or attack points (ap) below the cost, 50 + 3 x the attack team's card costs, which is spent. Replies
        /// Packet.BattlePvpCheck: the attack team (forces 1) and the defender's defense team (forces 2) as they stand
        /// on the server. With category_index 4 it marks the attack opened as the answer to a friend's call for help (the
        /// REQUEST_FROM_BATTLE_PVP trace user_action_index, naming user_index as the one to attack) instead.
        /// </summary>
        static Reply BattlePvpCheck(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int.TryParse(c.Param("user_index"), out int defenseIndex);
            if (c.Param("category_index") == "4")
            {
                long.TryParse(c.Param("user_action_index"), out long actionIndex);
                var action = u.action.FirstOrDefault(a => a.user_action_index == actionIndex && a.section == "REQUEST_FROM_BATTLE_PVP" && a.index == defenseIndex);
                if (u.pvp == null || u.pvp.defense_user_index != defenseIndex || action == null) return Reply.Fail(Invalid);
                u.pvp.user_action_index = actionIndex;
                c.Touched();
                return Reply.Ok();
            }

            var defender = c.Store.ByIndex(defenseIndex);
            if (defender == null || !Attackable(u, defender)) return Reply.Fail(NoTarget);
            if (!int.TryParse(c.Param("piece_index"), out int piece) || piece < 0 || piece > 6) return Reply.Fail(Invalid);
            var attack = Fighters(u, ATTACK_TEAM, 1);
            if (attack.Count == 0) return Reply.Fail(Invalid);
            int cost = 50 + 3 * attack.Sum(f => Tables.Int(ItemTable(c, f.item_index), "cost"));
            if (u.data.ap < cost) return Reply.Fail(NoAp);

            u.data.ap -= cost;
            u.pvp = new PvpCheck { defense_user_index = defenseIndex, piece_index = piece, character = attack.Concat(Fighters(defender, DEFENSE_TEAM, 2)).ToList() };
            c.Changed(u);
            Console.WriteLine("[server] user " + u.data.user_index + " attacks user " + defenseIndex + " for piece " + piece + ", " + cost
                + " ap spent (" + u.data.ap + " left): " + string.Join(", ", u.pvp.character.Select(f => f.forces + ":" + f.item_index + "@" + f.position)));
            return Reply.Ok(new
            {
                data = u.pvp.character,
                battle_user_weather_index = defender.data.weather_index,
                user_weather_index = u.data.weather_index,
            });
        }

        /// <summary>
        /// The end of the attack /BattlePvpCheck opened: timeline is the battle as the client played it (TimelineData
        /// entries whose p2 names the targets and p8 their health afterwards). The outcome follows from it: victory (1)
        /// when every defender ends at 0 health and an attacker stands, defeat (0) the other way round, else a draw (2).
        /// A victory takes one of the wished piece (or a tenth of the gold) from the defender, whose defense points drop
        /// by one (at 0 the city collapses) and each of whose buildings with a max_collapse (Xml_BuildingLevel) takes a
        /// damage (dur), collapsing at it; scores move; both users get a battle log row; a friend's call for help the
        /// attack answered is marked answered. Replies Packet.BattlePvpProcess.
        /// </summary>
        static Reply BattlePvpProcess(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            var check = u.pvp;
            var defender = check == null ? null : c.Store.ByIndex(check.defense_user_index);
            if (defender == null) return Reply.Fail(Invalid);
            List<JsonElement> timeline;
            try
            {
                timeline = JsonSerializer.Deserialize<List<JsonElement>>(c.Param("timeline") ?? "[]");
            }
            catch (JsonException)
            {
                return Reply.Fail(Invalid);
            }
            u.pvp = null;

            int victory = Outcome(check.character, timeline);
            var battle = new BattleRow
            {
                user_battle_index = c.Store.next_row_index++, offense_user_index = u.data.user_index, defense_user_index = defender.data.user_index,
                piece_index = check.piece_index, character = check.character, victory = victory, timeline = timeline, register_time = Store.Now(),
            };

            int itemIndex = check.piece_index == 0 ? 1 : 20 + check.piece_index;
            int quantity = 0;
            var collapsed = new List<int>();
            string offense, defense;
            if (victory == 1)
            {
                quantity = check.piece_index == 0 ? defender.data.gold / 10 : Math.Min(1, Piece(defender.data, check.piece_index));
                if (quantity > 0)
                {
                    var loot = new List<RewardRow> { new RewardRow { index = itemIndex, value = quantity } };
                    battle.offense_reward = loot;
                    battle.defense_spend = loot;
                    AdventureEndpoints.Give(c.Store, u, c.Tables, loot);
                    AdventureEndpoints.Give(c.Store, defender, c.Tables, new List<RewardRow> { new RewardRow { index = itemIndex, value = -quantity } });
                    offense = "BATTLE_PVP_VICTORY_ITEM_REWARD";
                    defense = "BATTLE_PVP_FROM_DEPEAT_ITEM_SPEND";
                }
                else
                {
                    offense = "BATTLE_PVP_VICTORY_ITEM_FAILED";
                    defense = "BATTLE_PVP_FROM_DEPEAT_ITEM_SPEND_PROTECT";
                }
                Store.Refill(defender);
                defender.data.dp = Math.Max(0, defender.data.dp - 1);
                if (defender.data.dp == 0 && defender.data.city_collapse == 0)
                {
                    defender.data.city_collapse = 1;
                    battle.collapse = 1;
                }
                // Each standing building whose level has a max_collapse takes one damage (dur); at max_collapse it collapses.
                foreach (var b in defender.building.Where(b => b.position > 0 && b.useable))
                {
                    int max = Tables.Int(CityEndpoints.Level(c.Tables, b.building_index, b.level), "max_collapse");
                    if (max > 0 && ++b.dur >= max)
                    {
                        b.useable = false;
                        collapsed.Add(b.building_index);
                    }
                }
            }
            else
            {
                offense = "BATTLE_PVP_DEPEAT_ITEM_SPEND";
                defense = "BATTLE_PVP_FROM_VICTORY_ITEM_REWARD";
            }

            int offenseScore = victory == 1 ? WIN_SCORE : -LOSE_SCORE;
            int defenseScore = victory == 1 ? -LOSE_SCORE : WIN_SCORE;
            u.data.match_score = Math.Max(0, u.data.match_score + offenseScore);
            u.data.battle_score = Math.Max(0, u.data.battle_score + offenseScore);
            defender.data.match_score = Math.Max(0, defender.data.match_score + defenseScore);
            defender.data.battle_score = Math.Max(0, defender.data.battle_score + defenseScore);
            Count(u, OFFENSE_COUNT);
            Count(defender, DEFENSE_COUNT);
            Count(u, victory == 1 ? VICTORY_COUNT : DEFEAT_COUNT);
            Count(defender, victory == 1 ? DEFEAT_COUNT : VICTORY_COUNT);

            Log(c, u, defender, offense, battle, itemIndex, quantity, offenseScore, defenseScore);
            Log(c, defender, u, defense, battle, itemIndex, quantity, offenseScore, defenseScore);
            if (check.user_action_index > 0)
            {
                var call = u.action.FirstOrDefault(a => a.user_action_index == check.user_action_index);
                if (call != null)
                {
                    var args = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(string.IsNullOrEmpty(call.arguments) ? "{}" : call.arguments)
                        .ToDictionary(kv => kv.Key, kv => (object)kv.Value);
                    args["response"] = 1;
                    call.arguments = JsonSerializer.Serialize(args);
                }
            }
            c.Store.battle.Add(battle);
            c.Changed(u);
            c.Changed(defender);
            Console.WriteLine("[server] battle " + battle.user_battle_index + ": user " + u.data.user_index + " vs user " + defender.data.user_index
                + ", " + timeline.Count + " steps, " + (victory == 1 ? "victory" : victory == 0 ? "defeat" : "draw")
                + (quantity > 0 ? ", " + quantity + " of item " + itemIndex + " taken" : "") + (battle.collapse == 1 ? ", city collapsed" : "")
                + (collapsed.Count > 0 ? ", building " + string.Join(", ", collapsed) + " collapsed" : ""));

            var leader = check.character.FirstOrDefault(f => f.forces == 1);
            return Reply.Ok(new
            {
                victory,
                rep_character_item_index = leader == null ? 0 : leader.item_index,
                timeline,
                reward = battle.offense_reward,
                spend = battle.offense_spend,
                collapse = battle.collapse,
            });
        }

        /// <summary>Packet.BattleLog of a battle the user fought, attacking or defending (user_battle_index).</summary>
        static Reply BattleLog(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            long.TryParse(c.Param("user_battle_index"), out long index);
            var b = c.Store.battle.FirstOrDefault(x => x.user_battle_index == index
                && (x.offense_user_index == u.data.user_index || x.defense_user_index == u.data.user_index));
            if (b == null) return Reply.Fail(NoBattle);
            return Reply.Ok(new
            {
                b.character, b.victory, b.timeline, b.offense_reward, b.offense_spend, b.defense_reward, b.defense_spend, b.collapse,
            });
        }

        /// <summary>
        /// 1 when all of side 2 end at 0 health while side 1 stands, 0 the other way round, else 2. A fighter's health is
        /// the last p8 entry the timeline gives for it (a fighter never hit stands).
        /// </summary>
        public static int Outcome(List<CharacterRow> character, List<JsonElement> timeline)
        {
            var health = new Dictionary<int, int>();
            foreach (var step in timeline)
            {
                if (step.ValueKind != JsonValueKind.Object || !step.TryGetProperty("p", out var p) || p.ValueKind != JsonValueKind.Object) continue;
                if (!p.TryGetProperty("p2", out var targets) || !p.TryGetProperty("p8", out var current)) continue;
                int[] t = Ints(targets), h = Ints(current);
                for (int i = 0; i < t.Length && i < h.Length; i++) health[t[i]] = h[i];
            }
            bool Stands(int forces) => character.Any(f => f.forces == forces && (!health.TryGetValue(forces * 100 + f.position, out int hp) || hp > 0));
            bool attacker = Stands(1), defender = Stands(2);
            return attacker && !defender ? 1 : !attacker && defender ? 0 : 2;
        }

        // A number array given as JSON text ("[201,202]", the way p values travel) or as an array.
        static int[] Ints(JsonElement value)
        {
            var e = value.ValueKind == JsonValueKind.String ? JsonDocument.Parse(value.GetString()).RootElement : value;
            return e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().Select(x => x.ValueKind == JsonValueKind.Number ? x.GetInt32() : int.Parse(x.GetString())).ToArray() : new int[0];
        }

        static bool Attackable(UserState u, UserState o)
        {
            return o != u && !string.IsNullOrEmpty(o.data.name) && o.team.Any(t => t.team_index == DEFENSE_TEAM);
        }

        /// <summary>The cards of a team as fighters of a side, each card row placed at its team position.</summary>
        static List<CharacterRow> Fighters(UserState u, int team, int forces)
        {
            var list = new List<CharacterRow>();
            foreach (var t in u.team.Where(t => t.team_index == team).OrderBy(t => t.position))
            {
                var it = u.item.FirstOrDefault(i => i.user_item_index == t.user_item_index);
                if (it == null) continue;
                var copy = JsonSerializer.Deserialize<ItemRow>(JsonSerializer.Serialize(it, Json.Options), Json.Options);
                copy.team_index = team;
                copy.position = t.position;
                list.Add(new CharacterRow { item_index = it.item_index, position = t.position, forces = forces, user_data = copy });
            }
            return list;
        }

        static Dictionary<string, string> ItemTable(Ctx c, int itemIndex)
        {
            return c.Tables.Rows("Xml_Item").FirstOrDefault(r => Tables.Int(r, "item_index") == itemIndex);
        }

        static int Piece(UserRow d, int piece)
        {
            switch (piece)
            {
                case 1: return d.piece1;
                case 2: return d.piece2;
                case 3: return d.piece3;
                case 4: return d.piece4;
                case 5: return d.piece5;
                case 6: return d.piece6;
            }
            return 0;
        }

        static void Count(UserState u, int scoreIndex)
        {
            u.score[scoreIndex] = (u.score.TryGetValue(scoreIndex, out int n) ? n : 0) + 1;
        }

        /// <summary>A battle log row (Packet2.ActionData, arguments Packet2.ActionArgsData) naming the other user.</summary>
        static void Log(Ctx c, UserState u, UserState other, string section, BattleRow b, int itemIndex, int quantity, int offenseScore, int defenseScore)
        {
            u.action.Add(new ActionRow
            {
                user_action_index = c.Store.next_row_index++, user_index = u.data.user_index, other_user_index = other.data.user_index,
                section = section, index = (int)b.user_battle_index, register_time = b.register_time,
                arguments = JsonSerializer.Serialize(new
                {
                    thumbnail = other.data.thumbnail, name = other.data.name, victory = b.victory, item_index = itemIndex, quantity,
                    attack_battle_score = offenseScore, defense_battle_score = defenseScore, response = 0,
                }),
            });
        }
    }
}
