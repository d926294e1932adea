/*
 * Loads effect set detail rows and returns those of one effect set ordered by their index field.
 */
using System.Collections.Generic;
using System.Linq;
using Model;
using UnityEngine;

namespace Cache
{
    public class EffectSetDetail
    {
        public static List<EffectSetDetailData> data = new List<EffectSetDetailData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_EffectSetDetail") as TextAsset);
            data = Function.XmlDeserialize<EffectSetDetailData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static List<EffectSetDetailData> GetList(int effectSetIndex)
        {
            List<EffectSetDetailData> list = data.FindAll(
                effectSetDetailData => effectSetDetailData.effect_set_index == effectSetIndex);
            // OrderBy is stable and builds a new list, so the shared table keeps its order and
            // rows with equal index keep table order.
            return list.OrderBy(o => o.index).ToList();
        }
    }
}
