/*
 * Decrypts and deserializes the card level table into a static list at startup, then returns the
 * first row whose level index matches, or the default value when none does.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;


namespace Cache
{
    public class CardLevel
    {
        public static List<CardLevelData> data = new List<CardLevelData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_CardLevel") as TextAsset);
            data = Function.XmlDeserialize<CardLevelData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static CardLevelData GetData(int levelIndex)
        {
            return data.Find(cardLevelData => cardLevelData.level_index == levelIndex);
        }
    }
}
