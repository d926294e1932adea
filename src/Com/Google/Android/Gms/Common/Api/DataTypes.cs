/*
 * Result and callback contracts, where a callback accepts only Result types.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result {
		Status getStatus();
	}

	public interface ResultCallback<R> where R : Result {
		void onResult(R arg_Result_1);
	}
}

namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// ReadCacheOrNetwork is zero and so is the default source.
	/// </summary>
	public enum DataSource
	{
		ReadCacheOrNetwork = 0,
		ReadNetworkOnly = 1,
	}
}
