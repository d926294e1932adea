/*
 * Loads the scene table at startup and returns the first scene whose scene index matches, or the
 * default value when no row has it.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class Scene
    {
        public static List<SceneData> data = new List<SceneData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_Scene") as TextAsset);
            data = Function.XmlDeserialize<SceneData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static SceneData GetData(int sceneIndex)
        {
            return data.Find(SceneData => SceneData.scene_index == sceneIndex);
        }
    }
}
