/*
 * Bundles the ranking lists, ranking period details and shop items. Each starts as an empty
 * instance.
 */
namespace Packet2
{
	public class SystemInfo : Result
	{
		public SystemInfo(){}

		public System.Collections.Generic.List<RankingData> ranking = new System.Collections.Generic.List<RankingData>();

		public RankingAboutData ranking_about = new RankingAboutData();

		public System.Collections.Generic.List<RankingData> ranking_friend = new System.Collections.Generic.List<RankingData>();

		public System.Collections.Generic.List<ShopItemData> shop = new System.Collections.Generic.List<ShopItemData>();
	}
}
