/*
 * Keeps the character effect table in a shared static list filled at startup; each lookup walks
 * the list and returns the first row carrying the given effect index, so duplicate indexes hide
 * later rows.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class CharacterEffect
    {
        public static List<CharacterEffectData> data = new List<CharacterEffectData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_CharacterEffect") as TextAsset);
            data = Function.XmlDeserialize<CharacterEffectData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static CharacterEffectData GetData(int characterEffectIndex)
        {
            return data.Find(characterEffectIdData => characterEffectIdData.character_effect_index == characterEffectIndex);
        }
    }
}
