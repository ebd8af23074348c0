/*
 * Declares read-only accessors for a player's session, churn and spending statistics. It also
 * declares a loader that takes an API client and a flag and returns a pending result. A result
 * type pairs those statistics with a status.
 */
using Com.Google.Android.Gms.Common.Api;
using Com.Google.Android.Gms.Games.Stats;

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface PlayerStats
	{
		float getAverageSessionLength();
		float getChurnProbability();
		int   getDaysSinceLastPlayed();
		int   getNumberOfPurchases();
		int   getNumberOfSessions();
		float getSessionPercentile();
		float getSpendPercentile();
		float getSpendProbability();
		float getHighSpenderProbability();
		float getTotalSpendNext28Days();
	}
}//Com.Google.Android.Gms.Games.Stats

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface Stats
	{
		PendingResult<global::Com.Google.Android.Gms.Games.Stats.Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
	
	}

	/// <summary>
	/// Extends the common Result, so a status can be checked alongside the player stats.
	/// </summary>
	public interface Stats_LoadPlayerStatsResult
		: global::Com.Google.Android.Gms.Common.Api.Result
	{
		global::Com.Google.Android.Gms.Games.Stats.PlayerStats getPlayerStats();
	
	}
}//Com.Google.Android.Gms.Games.Stats
