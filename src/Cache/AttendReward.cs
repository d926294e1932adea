/*
 * Holds the attendance reward rows in a static list that Initialize replaces wholesale, and
 * GetList filters them by attendance index. Initialize must run before GetList can see downloaded
 * rows; until then the list is empty, not null.
 */
using UnityEngine;
using Model;

namespace Cache
{
    /// <summary>
    ///  출석 보상 정보 캐시.
    /// </summary>
    public class AttendReward 
    {
        #region 출석 보상 캐시

        /// <summary>
        /// Shared by every caller; Initialize swaps the reference rather than refilling the list.
        /// </summary>
        public static System.Collections.Generic.List<AttendRewardData> data = new System.Collections.Generic.List<AttendRewardData>();

        #endregion

        #region 초기화

        public static void Initialize()
        {
            data = Function.XmlDeserialize<AttendRewardData>(RijndaelAES.DecryptString((Download.Instance.GetData("Xml_AttendReward") as TextAsset).text, "XML_PASSWORD_PLACEHOLDER"), "Elhaz/data");
        }

        #endregion
               
        #region 보상 리스트 검색

        /// <summary>
        /// 출석 보상 리스트 검색.
        /// </summary>
        /// <returns>출석 보상 리스트.</returns>
        /// <param name="attendIndex">출석 인덱스.</param>
        public static System.Collections.Generic.List<AttendRewardData> GetList(int attendIndex)
        {
            return data.FindAll(delegate(AttendRewardData d)
                                { return d.attend_index.Equals(attendIndex); });
        }

        #endregion
    }
}
