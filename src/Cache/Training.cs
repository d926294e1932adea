/*
 * Loads the training table once from its encrypted asset and finds a training row by index,
 * returning the first match or the default value when none exists.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;

namespace Cache
{
    public class Training
    {
        public static List<TrainingData> data = new List<TrainingData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_Training") as TextAsset);
            data = Function.XmlDeserialize<TrainingData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static TrainingData GetData(int trainingIndex)
        {
            return data.Find(trainingData => trainingData.training_index == trainingIndex);
        }
    }
}
