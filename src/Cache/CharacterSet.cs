/*
 * Loads the character set table once and returns the first row whose character set index matches,
 * or the default value when the index is absent or Initialize has not run.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class CharacterSet
    {
        public static List<CharacterSetData> data = new List<CharacterSetData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_CharacterSet") as TextAsset);
            data = Function.XmlDeserialize<CharacterSetData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static CharacterSetData GetData(int characterSetIndex)
        {
            return data.Find(characterSetData => characterSetData.character_set_index == characterSetIndex);
        }
    }
}
