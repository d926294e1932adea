namespace Packet2
{
	public class ShopItemData : Result
	{
		public char u = 'R';
		public ShopItemData() {}

		public int shop_item_index { get; set; }
		
		/// <summary>
		/// ショップカテゴリ管理インデックス
		/// </summary>
		public int shop_category_index { get; set; }
		
		/// <summary>
		/// 商品のアイテム管理インデックス
		/// </summary>
		public int item_index { get; set; }
		
		/// <summary>
		/// 単位数（例：999）
		/// </summary>
		public int quantity_unit { get; set; }
		
		/// <summary>
		/// 購入にかかるキャッシュのアイテム管理インデックス
		/// </summary>
		public int buy_cash_item_index { get; set; }
		
		/// <summary>
		/// 購入に必要なキャッシュ数（NULLならキャッシュ無し）
		/// </summary>
		public int buy_price { get; set; }

		/// <summary>
		/// 表示開始日時
		/// </summary>
		public string begin_time { get; set; }

		/// <summary>
		/// 表示終了日時
		/// </summary>
		public string end_time { get; set; }

		/// <summary>
		/// 表示判定
		/// </summary>
		public bool available { get; set; }
		
		/// <summary>
		/// 購入判定
		/// </summary>
		public bool is_usable { get; set; }
		
		/// <summary>
		/// 購入後判定
		/// </summary>
		public bool shopping { get; set; }
		
		/// <summary>
		/// 購入制限判定
		/// </summary>
		public bool is_quantity_limit { get; set; }
		
		/// <summary>
		/// 購入制限数（0で無制限）
		/// </summary>
		public int quantity { get; set; }
		
		/// <summary>
		/// キャッシュのアイテム管理インデックス
		/// </summary>
		public int cash_item_index { get; set; }
		
		/// <summary>
		/// 価格
		/// </summary>
		public int price { get; set; }
		
		/// <summary>
		/// 新規商品判定
		/// </summary>
		public bool is_new { get; set; }
		
		/// <summary>
		/// 購入数量
		/// </summary>
		public int number { get; set; }
	}
}
