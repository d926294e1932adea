/*
 * Builds the equipment level table from its own asset but reuses the card level row type, so
 * equipment levels are looked up by level_index exactly as card levels are.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;


namespace Cache
{
    public class EquipLevel
    {
        public static List<CardLevelData> data = new List<CardLevelData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_EquipLevel") as TextAsset);
            data = Function.XmlDeserialize<CardLevelData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static CardLevelData GetData(int levelIndex)
        {
            return data.Find(cardLevelData => cardLevelData.level_index == levelIndex);
        }
    }
}
