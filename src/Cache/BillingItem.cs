using UnityEngine;
using Torvevan;
using Model;

namespace Cache
{
    /// <summary>
    ///  과금 상품 캐시
    /// </summary>
    public class BillingItem 
    {
        #region 상품 캐시

        public static System.Collections.Generic.List<BillingItemData> data = new System.Collections.Generic.List<BillingItemData>();

        #endregion

        #region 초기화

        public static void Initialize()
        {
            data = Function.XmlDeserialize<BillingItemData>(RijndaelAES.DecryptString((Download.Instance.GetData("Xml_BillingItem") as TextAsset).text, "XML_PASSWORD_PLACEHOLDER"), "Elhaz/data");
        }

        #endregion
        
        #region 상품 데이터 검색

        /// <summary>
        /// 상품 데이터 검색.
        /// </summary>
        /// <returns>상품 데이터.</returns>
        /// <param name="itemID">상품 아이템 ID.</param>
        public static BillingItemData GetData(string itemID)
        {
            return BillingItem.data.Find(delegate(BillingItemData d)
                                         { return d.item_id.Equals(itemID) && d.store_type.Equals(InappStore.GetStoreType().ToString()); });
        }
        
        #endregion

        #region 상품 데이터 검색

        /// <summary>
        /// 상품 데이터 검색.
        /// </summary>
        /// <returns>상품 데이터.</returns>
        /// <param name="itemIndex">상품 아이템 인덱스.</param>
        public static BillingItemData GetData(int itemIndex)
        {
            return BillingItem.data.Find(delegate(BillingItemData d)
                                         { return d.item_index.Equals(itemIndex) && d.store_type.Equals(InappStore.GetStoreType().ToString()); });
        }
        
        #endregion
        

        #region 해당 상점 타입 상품 리스트를 얻어오기

        /// <summary>
        /// 해당 상점 타입 상품 리스트를 얻어오기.
        /// </summary>
        /// <returns>해당 상점 타입 상품 리스트.</returns>
        /// <param name="type">상점 타입.</param>
        public static System.Collections.Generic.List<BillingItemData> GetList(InappStoreType type)
        {
            return BillingItem.data.FindAll(delegate(BillingItemData d) { return d.store_type.Equals(type.ToString()); });
        }
        

        #endregion
    }
}
