/*
 * Internal client contracts: IClientImpl fetches player stats through a status-and-stats callback
 * and creates a platform configuration and a TokenClient. The TokenClient returns an email, an
 * access token, and an authorization code and ID token, each requested with a server client ID.
 */
using System;
using UnityEngine;

using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames
{
	internal interface IClientImpl {
		void GetPlayerStats(
			System.IntPtr apiClient,
			System.Action<GooglePlayGames.BasicApi.CommonStatusCodes, PlayGamesLocalUser.PlayerStats> callback);
        
		PlatformConfiguration CreatePlatformConfiguration();
		TokenClient CreateTokenClient();
	}

	internal interface TokenClient {
		String GetEmail();

		String GetAccessToken();

		String GetAuthorizationCode(string serverClientId);

		String GetIdToken(string serverClientId);
	}
}
