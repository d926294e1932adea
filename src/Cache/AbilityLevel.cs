/*
 * Builds the ability-level table: decrypts the downloaded "Xml_AbilityLevel" asset, deserializes
 * it into the static list, then replaces each row's name and text with localized strings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cache
{
    public static class AbilityLevel
    {
        public static List<Model.AbilityLevelData> data = new List<Model.AbilityLevelData>();

        public static void Initialize()
        {
            // Replaces the whole list; if the asset is missing or not a TextAsset, the as-cast
            // yields null and .text throws.
            data = Function.XmlDeserialize<Model.AbilityLevelData>(RijndaelAES.DecryptString((Download.Instance.GetData("Xml_AbilityLevel") as TextAsset).text, "YOUR_32_CHARACTER_DATA_KEY_HERE!"), "Elhaz/data");

            for(int i = 0; i < data.Count; i++)
            {
                // Keys come from the row, e.g. ability_index 12 gives "N12" and
                // ability_level_index 305 gives "T305".
                data[i].name = LocalizeManager.Instance.GetAbilityString("N" + data[i].ability_index);
                data[i].text = LocalizeManager.Instance.GetAbilityString("T" + data[i].ability_level_index);
            }
        }

        public static Model.AbilityLevelData GetData(int abilityLevelIndex)
        {
            // Linear search that returns the first match, or null before Initialize or when no row
            // matches.
            return data.Find(delegate(Model.AbilityLevelData abilityLevelData)
            {
                return abilityLevelData.ability_level_index == abilityLevelIndex;
            });
        }
    }
}
