/*
 * Loads the scenario table once and finds a scenario by index with a linear search, returning the
 * first match or the default value when nothing matches.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class Scenario
    {
        public static List<ScenarioData> data = new List<ScenarioData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_Scenario") as TextAsset);
            data = Function.XmlDeserialize<ScenarioData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static ScenarioData GetData(int scenarioIndex)
        {
            return data.Find(scenarioData => scenarioData.scenario_index == scenarioIndex);
        }
    }
}
