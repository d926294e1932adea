namespace Packet2
{
	public class ItemData : Result
	{
		public char u = 'R';
		public Experience experience = new Experience();

		public ItemData(){}

		public ItemData(int item_index)
		{
			Model.ItemData itemData = Cache.Item.GetData(item_index);
			if (itemData != null)
			{
				level = 1;
				this.item_index = itemData.item_index;
				max_soul = 50;
				ability1 = itemData.ability1;
				ability2 = itemData.ability2;
				ability3 = itemData.ability3;
				ability4 = itemData.ability4;
			}
		}

		public ItemData(TeamData data)
		{
			Model.ItemData itemData = Cache.Item.GetData(data.item_index);
			if (itemData != null)
			{
				max_soul = 50;
				ability1 = itemData.ability1;
				ability2 = itemData.ability2;
				ability3 = itemData.ability3;
				ability4 = itemData.ability4;
			}
			level = 1;
			system_item_index = data.system_item_index;
			user_item_index = data.user_item_index;
			item_index = data.item_index;
			user_index = data.user_index;
			team_index = data.team_index;
			position = data.position;
		}

		/// <summary>
		/// システム管理インデックス
		/// </summary>
		public long system_item_index { get; set; }

		/// <summary>
		/// セッション管理インデックス
		/// </summary>
		public long session_item_index { get; set; }

		/// <summary>
		/// ユーザーアイテム管理インデックス
		/// </summary>
		public long user_item_index { get; set; }
		
		/// <summary>
		/// ユーザー管理インデックス
		/// </summary>
		public int user_index { get; set; }
		
		/// <summary>
		/// アイテム管理インデックス
		/// </summary>
		public int item_index { get; set; }
		
		/// <summary>
		/// レベル
		/// </summary>
		public int level { get; set; }
		
		/// <summary>
		/// EXP
		/// </summary>
		public int exp { get; set; }
		
		/// <summary>
		/// 物理ダメージ
		/// </summary>
		public int damage { get; set; }
		
		/// <summary>
		/// 物理防御
		/// </summary>
		public int defense { get; set; }
		
		/// <summary>
		/// 行動順
		/// </summary>
		public int speed { get; set; }
		
		/// <summary>
		/// 精神防御
		/// </summary>
		public int dexterity { get; set; }
		
		/// <summary>
		/// 体力
		/// </summary>
		public int health { get; set; }
		
		/// <summary>
		/// 数量
		/// </summary>
		public int quantity { get; set; }
		
		/// <summary>
		/// 現在の魂
		/// </summary>
		public int soul { get; set; }
		
		/// <summary>
		/// 最大魂
		/// </summary>
		public int max_soul { get; set; }
		
		/// <summary>
		/// 覚醒
		/// </summary>
		public int awake { get; set; }
		
		/// <summary>
		/// 登録日
		/// </summary>
		public string register_time { get; set; }
		
		/// <summary>
		/// ロックフラグ
		/// </summary>
		public int is_lock { get; set; }
		
		/// <summary>
		/// アビリティ１
		/// </summary>
		public int ability1 { get; set; }
		
		/// <summary>
		/// アビリティ２
		/// </summary>
		public int ability2 { get; set; }
		
		/// <summary>
		/// アビリティ３
		/// </summary>
		public int ability3 { get; set; }
		
		/// <summary>
		/// アビリティ４
		/// </summary>
		public int ability4 { get; set; }

		public long equip1 { get; set; }
		
		public long equip2 { get; set; }
		
		public long equip3 { get; set; }
		
		public long equip4 { get; set; }

		public int team_index { get; set; }

		public int position { get; set; }

		public long leader { get; set; }

		public long sub_leader { get; set; }

		public int training_index { get; set; }

		public int training_remaining_time_second { get; set; }

		public int boss { get; set; }

		public int add_damage { get; set; }
		public int add_health { get; set; }
	}
}

namespace Packet2
{
	public class RankingAboutData : Result
	{
		public RankingAboutData(){}
		
		public int ranking_index { get; set; }
		
		public int remaining_time_second { get; set; }
		
		public string end_time { get; set; }
	}
}

namespace Packet2
{
	public class RankingData : Result
	{
		public RankingData(){}
		
		/// <summary>
		/// ユーザーランキング管理インデックス
		/// </summary>
		public int user_ranking_index { get; set; }

		/// <summary>
		/// ランキング管理インデックス
		/// </summary>
		public int ranking_index { get; set; }

		/// <summary>
		/// ユーザー管理インデックス
		/// </summary>
		public int user_index { get; set; }

		/// <summary>
		/// ランキング順位
		/// </summary>
		public int rank { get; set; }
		
		/// <summary>
		/// ユーザー割合
		/// </summary>
		public int percent_rank { get; set; }
		
		/// <summary>
		/// 試合スコア
		/// </summary>
		public int match_score { get; set; }
		
		/// <summary>
		/// 戦闘スコア
		/// </summary>
		public int battle_score { get; set; }
		
		/// <summary>
		/// 攻撃回数
		/// </summary>
		public int offense_count { get; set; }
		
		/// <summary>
		/// 防衛回数
		/// </summary>
		public int defense_count { get; set; }
		
		/// <summary>
		/// 勝利回数
		/// </summary>
		public int victory_count { get; set; }
		
		/// <summary>
		/// 敗北回数
		/// </summary>
		public int defeat_count { get; set; }
		
		/// <summary>
		/// 最終更新日
		/// </summary>
		public string last_update_time { get; set; }
		
		/// <summary>
		/// 登録日
		/// </summary>
		public string register_time { get; set; }
		
		/// <summary>
		/// サムネイル    
		/// </summary>
		public int thumbnail { get; set; }
		
		/// <summary>
		/// ギルド管理インデックス
		/// </summary>
		public int guild_index { get; set; }
		
		/// <summary>
		/// ユーザー名称
		/// </summary>
		public string name { get; set; }    
	}
}
