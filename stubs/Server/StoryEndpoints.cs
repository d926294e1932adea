// Game-server stand-in: the story scenarios (/ScenarioCheck, /ScenarioProcess, /ScenarioComplete) from Xml_Scenario,
// Xml_ScenarioScene and Xml_Scene; the user's current_scenario_index advances along next_scenario_index.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    public partial class UserState
    {
        public int scenario_process;                                        // the scenario /ScenarioProcess opened
        public List<RewardRow> scenario_reward = new List<RewardRow>();     // its rewards, granted by /ScenarioComplete
    }

    /// <summary>Packet2.RewardData (prob: the chance a reward set row gives it).</summary>
    public class RewardRow
    {
        public int index, value;
        public float prob;
    }

    public static class StoryEndpoints
    {
        const string NoScenario = "NOT_FOUND_SCENARIO";     // no story waits, or the index is not in Xml_Scenario
        const string LockedScenario = "LOCKED_SCENARIO";    // a replay of a story not reached yet

        public static void Map(Dictionary<string, Func<Ctx, Reply>> r)
        {
            r["/ScenarioCheck"] = ScenarioCheck;
            r["/ScenarioProcess"] = ScenarioProcess;
            r["/ScenarioComplete"] = ScenarioComplete;
        }

        static Dictionary<string, string> Scenario(Ctx c, int index)
        {
            return index <= 0 ? null : c.Tables.Rows("Xml_Scenario").FirstOrDefault(row => Tables.Int(row, "scenario_index") == index);
        }

        static bool Completed(UserState u, int index)
        {
            return u.complete.Any(x => x.section == "SCENARIO" && x.index == index && !string.IsNullOrEmpty(x.complete_time));
        }

        /// <summary>The user's current scenario waits to be played.</summary>
        static Reply ScenarioCheck(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int index = u.data.current_scenario_index;
            if (Scenario(c, index) == null || Completed(u, index)) return Reply.Fail(NoScenario);
            return Reply.Ok(new { scenario_index = index });
        }

        /// <summary>
        /// Packet2.ScenarioResult of the current scenario, or of scenario_index: the current one, a finished one (a
        /// replay, without rewards) or a tutorial (an index named by SelectionTypeTutorialEnum, 10001 and up).
        /// </summary>
        static Reply ScenarioProcess(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int index = int.TryParse(c.Param("scenario_index"), out var asked) ? asked : u.data.current_scenario_index;
            var row = Scenario(c, index);
            if (row == null) return Reply.Fail(NoScenario);
            bool current = index == u.data.current_scenario_index && !Completed(u, index);
            if (!current && !Completed(u, index) && index < 10001) return Reply.Fail(LockedScenario);

            u.scenario_process = index;
            u.scenario_reward = current ? DrawRewards(c, Tables.Int(row, "reward_set")) : new List<RewardRow>();
            c.Touched();
            Console.WriteLine("[server] scenario " + index + (current ? " played" : " replayed") + ", rewards "
                + string.Join(", ", u.scenario_reward.Select(x => x.index + "x" + x.value)));
            return Reply.Ok(new
            {
                user = u.data,
                reward = u.scenario_reward,
                timeline = Timeline(c, index),
                name = Tables.Str(row, "name"),
                scenario_index = index,
            });
        }

        /// <summary>
        /// Ends the scenario /ScenarioProcess opened. The current one grants its rewards, is recorded as complete
        /// (section SCENARIO) and moves current_scenario_index to its next_scenario_index; a replay changes nothing.
        /// </summary>
        static Reply ScenarioComplete(Ctx c)
        {
            var u = c.User;
            if (u == null) return Reply.Fail(Reasons.NoUser);
            int index = u.scenario_process;
            var row = Scenario(c, index);
            if (row == null) return Reply.Fail(NoScenario);
            u.scenario_process = 0;
            if (index == u.data.current_scenario_index && !Completed(u, index))
            {
                AdventureEndpoints.Give(c.Store, u, c.Tables, u.scenario_reward);
                u.scenario_reward = new List<RewardRow>();
                string now = Store.Now();
                u.complete.Add(new CompleteRow
                {
                    user_complete_index = c.Store.next_row_index++, user_index = u.data.user_index, section = "SCENARIO",
                    index = index, active_time = now, complete_time = now, response_time = now, register_time = now,
                });
                u.data.current_scenario_index = Tables.Int(row, "next_scenario_index");
                Console.WriteLine("[server] scenario " + index + " complete, next " + u.data.current_scenario_index);
                c.Changed(u);
            }
            return Reply.Ok(u.data, u.data.user_index);
        }

        /// <summary>The rows of a reward index (Xml_RewardSet), each drawn with its prob, at most Xml_Reward's count.</summary>
        static List<RewardRow> DrawRewards(Ctx c, int rewardIndex)
        {
            var list = new List<RewardRow>();
            if (rewardIndex <= 0) return list;
            int count = Tables.Int(c.Tables.Rows("Xml_Reward").FirstOrDefault(r => Tables.Int(r, "reward_index") == rewardIndex), "count");
            foreach (var set in c.Tables.Rows("Xml_RewardSet").Where(s => Tables.Int(s, "reward_index") == rewardIndex))
            {
                if (count > 0 && list.Count >= count) break;
                double.TryParse(Tables.Str(set, "prob"), System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out var prob);
                if (Random.Shared.NextDouble() < prob)
                    list.Add(new RewardRow { index = Tables.Int(set, "index"), value = Tables.Int(set, "value") });
            }
            return list;
        }

        /// <summary>
        /// TimelineData entries of a scenario: its Xml_ScenarioScene rows by sequence, each a Xml_Scene row (a =
        /// scene_property_index, an AnimationEnum value; d = timing in ms; c = wait for it), with p holding "data" and
        /// the parameters p1 to p4 (empty when the row does not name them).
        /// </summary>
        static List<object> Timeline(Ctx c, int index)
        {
            var scenes = c.Tables.Rows("Xml_Scene");
            var list = new List<object>();
            foreach (var step in c.Tables.Rows("Xml_ScenarioScene").Where(s => Tables.Int(s, "scenario_index") == index)
                .OrderBy(s => Tables.Int(s, "sequence")))
            {
                var scene = scenes.FirstOrDefault(s => Tables.Int(s, "scene_index") == Tables.Int(step, "scene_index"));
                if (scene == null) continue;
                var p = new Dictionary<string, string> { ["data"] = Tables.Str(scene, "data") ?? "", ["p1"] = "", ["p2"] = "", ["p3"] = "", ["p4"] = "" };
                string parameters = Tables.Str(scene, "parameters");
                if (!string.IsNullOrWhiteSpace(parameters))
                    foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(parameters))
                        p[kv.Key] = kv.Value.ValueKind == JsonValueKind.String ? kv.Value.GetString() : kv.Value.ToString();
                list.Add(new { d = Tables.Int(step, "timing"), a = Tables.Int(scene, "scene_property_index"), i = Tables.Int(step, "sequence"), c = true, p });
            }
            return list;
        }
    }
}
