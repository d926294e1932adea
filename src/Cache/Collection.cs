/*
 * Reads, decrypts and deserializes the collection table into a public static list that any caller
 * can read or replace, and looks rows up by collection index with a linear search.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class Collection
    {
        public static List<CollectionData> data = new List<CollectionData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_Collection") as TextAsset);
            data = Function.XmlDeserialize<CollectionData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static CollectionData GetData(int collectionIndex)
        {
            return data.Find(collectionData => collectionData.collection_index == collectionIndex);
        }
    }
}
