/*
 * Loads the effect table from its encrypted asset and returns the first effect row whose effect
 * index matches, or the default value when none does.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class Effect
    {
        public static List<EffectData> data = new List<EffectData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_Effect") as TextAsset);
            data = Function.XmlDeserialize<EffectData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static EffectData GetData(int effectIndex)
        {
            return data.Find(effectData => effectData.effect_index == effectIndex);
        }
    }
}
