/*
 * Interfaces for loading player statistics: Stats.loadPlayerStats returns a pending result, and
 * the result type exposes its status through Result and the figures through PlayerStats.
 */
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface PlayerStats {
		float getAverageSessionLength();
		int getDaysSinceLastPlayed();
		int getNumberOfPurchases();
		int getNumberOfSessions();
		float getSessionPercentile();
		float getSpendPercentile();
	}

	public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result {
		PlayerStats getPlayerStats();
	}

	public interface Stats {
		PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(
			GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
	}
}
