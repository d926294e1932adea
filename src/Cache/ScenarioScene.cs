/*
 * Decrypts and deserializes the scenario scene table at startup, then answers lookups by scenario
 * scene index, returning the first matching row or the default value if none matches.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class ScenarioScene
    {
        public static List<ScenarioSceneData> data = new List<ScenarioSceneData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_ScenarioScene") as TextAsset);
            data = Function.XmlDeserialize<ScenarioSceneData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static ScenarioSceneData GetData(int scenarioSceneIndex)
        {
            return data.Find(scenarioSceneData => scenarioSceneData.scenario_scene_index == scenarioSceneIndex);
        }
    }
}
