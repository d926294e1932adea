/*
 * Loads the achievement table and replaces each row's name and text with localized strings, so
 * localization must be ready before Initialize; lookups go by achievement index.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;


namespace Cache
{
    public class Achievement
    {
        public static List<AchievementData> data = new List<AchievementData>();

        public static void Initialize()
        {
            TextAsset textAsset = (Download.Instance.GetData("Xml_Achievement") as TextAsset);
            data = Function.XmlDeserialize<AchievementData>(RijndaelAES.DecryptString(textAsset.text, "YOUR_DATA_KEY"), "Elhaz/data");
            // Keys are built by prefixing the index, so achievement 5 reads "N5" for its name and
            // "T5" for its text.
            for (int i = 0; i < data.Count; i++)
            {
                data[i].name = LocalizeManager.Instance.GetAchievementString("N" + data[i].achievement_index);
                data[i].text = LocalizeManager.Instance.GetAchievementString("T" + data[i].achievement_index);
            }
        }

        public static AchievementData GetData(int achievementIndex)
        {
            return data.Find(achievementData => achievementData.achievement_index.Equals(achievementIndex));
        }
    }    
}
