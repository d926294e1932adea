/*
 * Caches special shop reward rows: Initialize takes the downloaded XML asset, decrypts its text
 * and deserializes it into a static list, and GetList returns the rows for one special shop item.
 */
using UnityEngine;
using Model;

namespace Cache
{
    /// <summary>
    ///  스페셜 상품 보상 캐시
    /// </summary>
    public class SpecialShopReward 
    {
        #region 스페셜 상품 보상 캐시

        public static System.Collections.Generic.List<SpecialShopRewardData> data = new System.Collections.Generic.List<SpecialShopRewardData>();

        #endregion

        #region 초기화

        public static void Initialize()
        {
            data = Function.XmlDeserialize<SpecialShopRewardData>(RijndaelAES.DecryptString((Download.Instance.GetData("Xml_SpecialShopReward") as TextAsset).text, "XML_PASSWORD_PLACEHOLDER"), "Elhaz/data");
        }

        #endregion
        
        #region 보상 리스트 검색

        /// <summary>
        /// 보상 리스트 검색.
        /// </summary>
        /// <returns>보상 리스트.</returns>
        /// <param name="specialShopItemIndex">스페셜 상품 인덱스.</param>
        public static System.Collections.Generic.List<SpecialShopRewardData> GetList(int specialShopItemIndex)
        {
            // Returns null rather than an empty list when data is null, so callers must check; an
            // index with no matching rows yields an empty list.
            return data != null 
                   ? data.FindAll(delegate(SpecialShopRewardData d)
                                  { return d.special_shop_item_index.Equals(specialShopItemIndex); })
                   : null;
        }
        

        #endregion
    }
}
