/*
 * Holds the character model table, replaced wholesale by Initialize; before that runs the list is
 * empty, so GetData finds nothing and returns the row type's default value.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class CharaterModel
    {
        public static List<CharacterModelData> data = new List<CharacterModelData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_CharacterModel") as TextAsset);
            data = Function.XmlDeserialize<CharacterModelData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static CharacterModelData GetData(int modelIndex)
        {
            return data.Find(ModelData => ModelData.character_model_index.Equals(modelIndex));
        }
    }
}
