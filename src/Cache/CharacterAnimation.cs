/*
 * Loads the character animation table from its downloaded asset, decrypting the text before XML
 * deserialization, and answers lookups by animation index with a linear search that returns the
 * first matching row.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class CharacterAnimation
    {
        public static List<CharacterAnimationData> data = new List<CharacterAnimationData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_CharacterAnimation") as TextAsset);
            data = Function.XmlDeserialize<CharacterAnimationData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static CharacterAnimationData GetData(int characterAnimationIndex)
        {
            return data.Find(characterAnimationData => characterAnimationData.character_animation_index == characterAnimationIndex);
        }
    }
}
