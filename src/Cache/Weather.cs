/*
 * Loads the weather table at startup and returns the first weather row whose weather index
 * matches, or the default value when none does.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;


namespace Cache
{
    public class Weather
    {
        public static List<WeatherData> data = new List<WeatherData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_Weather") as TextAsset);
            data = Function.XmlDeserialize<WeatherData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
        }

        public static WeatherData GetData(int weatherIndex)
        {
            return data.Find(d => d.weather_index.Equals(weatherIndex));
        }
    }
}
