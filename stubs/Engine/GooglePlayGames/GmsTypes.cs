// Stand-in for the Android GMS bindings of the Google Play Games plug-in (Com.Google.Android.Gms.*, GooglePlayGames.BasicApi/Native): the types src's own fragments name.
namespace Com.Google.Android.Gms.Common.Api
{
	public class GoogleApiClient
	{
	}

	public class Status
	{
	}

	// R is one of src's Result types, which this library cannot see: no constraint.
	public class PendingResult<R>
	{
	}
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public class Stats_LoadPlayerStatsResultObject
	{
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes
	{
		SuccessCached = -1,
		Success = 0,
		SignInRequired = 4,
		NetworkError = 7,
		InternalError = 8,
		Canceled = 16,
	}
}

namespace GooglePlayGames.Native.PInvoke
{
	public class PlatformConfiguration
	{
	}
}
