/*
 * Loads the effect set table and returns the first set with the given index; EffectSetDetail keys
 * its own rows by a field of the same name, effect_set_index.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class EffectSet
    {
        public static List<EffectSetData> data = new List<EffectSetData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_EffectSet") as TextAsset);
            data = Function.XmlDeserialize<EffectSetData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static EffectSetData GetData(int effectSetIndex)
        {
            return data.Find(effectSetData => effectSetData.effect_set_index == effectSetIndex);
        }
    }
}
