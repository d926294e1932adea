/*
 * Loads ability effect rows and lists those for one ability and category in sequence order.
 */
using System.Collections.Generic;
using System.Linq;
using Model;
using UnityEngine;

namespace Cache
{
    public class AbilityEffectId
    {
        public static List<AbilityCharacterEffectData> data = new List<AbilityCharacterEffectData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_AbilityEffect") as TextAsset);
            data = Function.XmlDeserialize<AbilityCharacterEffectData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static List<AbilityCharacterEffectData> GetList(int abilityIndex, int categoryIndex)
        {
            List<AbilityCharacterEffectData> list = data.FindAll(abilityEffectIdData => abilityEffectIdData.ability_index == abilityIndex && abilityEffectIdData.category_index == categoryIndex);
            // OrderBy is a stable sort, so rows with equal sequence keep table order; sequences 3,
            // 1, 2 come back as 1, 2, 3, and no match gives an empty list.
            return list.OrderBy(o => o.sequence).ToList();
        }
    }
}
