/*
 * Holds the travel-event table, decrypted and deserialized from the "Xml_TravelEvent" asset, and
 * looks rows up by travel_event_index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cache
{
    public class TravelEvent
    {
        public static List<Model.TravelEventData> data = new List<Model.TravelEventData>();

        public static void Initialize()
        {
            data = Function.XmlDeserialize<Model.TravelEventData>(RijndaelAES.DecryptString((Download.Instance.GetData("Xml_TravelEvent") as TextAsset).text, "YOUR_32_CHARACTER_DATA_KEY_HERE!"), "Elhaz/data");
        }

        public static Model.TravelEventData GetData(int travelEventIndex)
        {
            // Matches travel_event_index, not the row's index property, so when several rows share
            // it only the first is returned.
            return data.Find(delegate(Model.TravelEventData travelEventData)
            {
                return travelEventData.travel_event_index == travelEventIndex;
            });
        }
    }
}
