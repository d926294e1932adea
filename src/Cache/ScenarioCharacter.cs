/*
 * Loads the scenario character table into a shared static list and returns the first row whose
 * scenario character index equals the argument, or the default value when absent or before
 * Initialize runs.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class ScenarioCharacter
    {
        public static List<ScenarioCharacterData> data = new List<ScenarioCharacterData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_ScenarioCharacter") as TextAsset);
            data = Function.XmlDeserialize<ScenarioCharacterData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static ScenarioCharacterData GetData(int scenarioCharacterIndex)
        {
            return data.Find(d => d.scenario_character_index.Equals(scenarioCharacterIndex));
        }
    }
}
