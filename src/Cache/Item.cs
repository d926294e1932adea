/*
 * Loads the item table, then overwrites each row's name with localized text chosen by its type, so
 * localization must be ready first. Lookups return one item by index or all items in a group.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;


namespace Cache
{
    public static class Item
    {
        public static List<ItemData> data = new List<ItemData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_Item") as TextAsset);
            data = Function.XmlDeserialize<ItemData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
            // Names come from the card, item or equipment string table; for item index 1001 the
            // key is "N1001". Types outside these cases keep whatever name the XML gave them.
            for(int i = 0; i < data.Count; i++)
            {
                switch((ItemTypeEnum)data[i].item_type_index)
                {
                    case ItemTypeEnum.CARD:
                        data[i].name = LocalizeManager.Instance.GetCardString("N" + data[i].item_index.ToString());
                        break;
                    case ItemTypeEnum.ITEM:
                        data[i].name = LocalizeManager.Instance.GetItemString("N" + data[i].item_index.ToString());
                        break;
                    case ItemTypeEnum.WEAPON:
                    case ItemTypeEnum.ARMOR:
                    case ItemTypeEnum.TABARD:
                    case ItemTypeEnum.ELEMENTAL:
                        data[i].name = LocalizeManager.Instance.GetEquipString("N" + data[i].item_index.ToString());
                        break;
                }
            }
        }

        public static ItemData GetData(int itemIndex)
        {
            return data.Find(itemData => itemData.item_index == itemIndex);
        }

        /// <summary>
        /// FindAll builds a new list on each call, empty when no item has this group index.
        /// </summary>
        public static List<ItemData> GetList(int groupIndex)
        {
            return data.FindAll(d => d.group_index.Equals(groupIndex));
        }
    }
}
