namespace Packet2
{
	public class UserData : Result
	{
		public char u = 'R';
		public UserData(){}
		
		/// <summary>
		/// ユーザー管理インデックス
		/// </summary>
		public int user_index { get; set; }
		
		/// <summary>
		/// ユーザー名称
		/// </summary>
		public string name { get; set; }
		
		/// <summary>
		/// サムネイル    
		/// </summary>
		public int thumbnail { get; set; }
		
		/// <summary>
		/// 主人公のアイテム管理インデックス
		/// </summary>
		public long leader { get; set; }
		
		/// <summary>
		/// ギルド管理インデックス
		/// </summary>
		public int guild_index { get; set; }
		
		/// <summary>
		/// 街の計画の進捗
		/// </summary>
		public short city_phase { get; set; }
		
		/// <summary>
		/// いつ崩壊するか
		/// </summary>
		public short city_collapse { get; set; }
		
		/// <summary>
		/// 現在のバトルに参加可能がどうか
		/// </summary>
		public short available_battle { get; set; }
		
		/// <summary>
		/// 副官のアイテム管理インデックス
		/// </summary>
		public long sub_leader { get; set; }
		
		/// <summary>
		/// ゴールド
		/// </summary>
		public int gold { get; set; }
		
		/// <summary>
		/// 課金通貨
		/// </summary>
		public int cash { get; set; }
		
		/// <summary>
		/// 非課金通貨
		/// </summary>
		public int coin { get; set; }
		
		/// <summary>
		/// スキルポイント
		/// </summary>
		public int sp { get; set; }
		
		/// <summary>
		/// 戦術ポイント
		/// </summary>
		public int tp { get; set; }
		
		/// <summary>
		/// 攻撃ポイント
		/// </summary>
		public int ap { get; set; }
		
		/// <summary>
		/// 防御ポイント
		/// </summary>
		public int dp { get; set; }
		
		/// <summary>
		/// 最大スキルポイント
		/// </summary>
		public int max_sp { get; set; }
		
		/// <summary>
		/// 最大戦術ポイント
		/// </summary>
		public int max_tp { get; set; }
		
		/// <summary>
		/// 最大攻撃ポイント
		/// </summary>
		public int max_ap { get; set; }
		
		/// <summary>
		/// 最大防御ポイント
		/// </summary>
		public int max_dp { get; set; }
		
		/// <summary>
		/// 所持しているカード数
		/// </summary>
		public int card_count { get; set; }
		
		/// <summary>
		/// フレンド所持数
		/// </summary>
		public int friend_count { get; set; }
		
		/// <summary>
		/// 所持している装備数
		/// </summary>
		public int equip_count { get; set; }
		
		/// <summary>
		/// 最大カード所持数
		/// </summary>
		public int max_card_count { get; set; }
		
		/// <summary>
		/// 最大フレンド所持数
		/// </summary>
		public int max_friend_count { get; set; }
		
		/// <summary>
		/// 最大装備所持数
		/// </summary>
		public int max_equip_count { get; set; }
		
		/// <summary>
		/// カードの破片
		/// </summary>
		public int piece1 { get; set; }
		
		public int piece2 { get; set; }
		
		public int piece3 { get; set; }
		
		public int piece4 { get; set; }
		
		public int piece5 { get; set; }
		
		public int piece6 { get; set; }
		
		/// <summary>
		/// 最後にまで来ていた街の管理インデックス
		/// </summary>
		public int latest_map_area_index { get; set; }
		
		/// <summary>
		/// 現在のシナリオ管理インデックス
		/// </summary>
		public int current_scenario_index { get; set; }
		
		/// <summary>
		/// 現在の活動状態の管理インデックス
		/// </summary>
		public int current_attend_index { get; set; }
		
		/// <summary>
		/// 通知したアイテム管理インデックス
		/// </summary>
		public int notification_character_item_index { get; set; }
		
		/// <summary>
		/// 天気の管理インデックス
		/// </summary>
		public int weather_index { get; set; }
		
		/// <summary>
		/// 挨拶・意気込みみたいな
		/// </summary>
		public string say { get; set; }
		
		/// <summary>
		/// 最終ログイン日時
		/// </summary>
		public string last_login_time { get; set; }
		
		/// <summary>
		/// 最終ログアウト日時
		/// </summary>
		public string last_logout_time { get; set; }
		
		/// <summary>
		/// 試合スコア
		/// </summary>
		public int match_score { get; set; }
		
		/// <summary>
		/// 戦闘スコア
		/// </summary>
		public int battle_score { get; set; }
		
		/// <summary>
		/// 都市スコア
		/// </summary>
		public int city_score { get; set; }
		
		/// <summary>
		/// 現在のコレクション管理インデックス
		/// </summary>
		public int collection_index { get; set; }
		
		/// <summary>
		/// 獲得報酬の受領日時
		/// </summary>
		public string collection_reward_received_time { get; set; }
		
		/// <summary>
		/// コレクション完了日時
		/// </summary>
		public string collection_complete_time { get; set; }
		
		/// <summary>
		/// 登録日
		/// </summary>
		public string collection_register_time { get; set; }
		
		/// <summary>
		/// 攻撃回数％
		/// </summary>
		public float ap_per { get; set; }
		
		/// <summary>
		/// 防御回数％
		/// </summary>
		public float dp_per { get; set; }
		
		/// <summary>
		/// 戦術回数％
		/// </summary>
		public float tp_per { get; set; }
		
		/// <summary>
		/// フレンド管理インデックス
		/// </summary>
		public int friend_index { get; set; }
		
		/// <summary>
		/// 招待
		/// </summary>
		public string invite { get; set; }
		
		/// <summary>
		/// 召喚数
		/// </summary>
		public int summon_count { get; set; }
		
		/// <summary>
		/// 援助数
		/// </summary>
		public int support_count { get; set; }
		
		/// <summary>
		/// コンフィグ
		/// </summary>
		public string config { get; set; }
	}
}
