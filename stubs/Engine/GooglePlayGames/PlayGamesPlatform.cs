// Stand-in for the Google Play Games plug-in (PlayGamesPlatform, PlayGamesLocalUser, PlayGamesUserProfile): signs in the local profile named by env GAME_SOCIAL_USER.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		readonly PlayGamesLocalUser mLocalUser;
		string mUserId;

		PlayGamesPlatform()
		{
			mLocalUser = new PlayGamesLocalUser(this);
		}

		/// Makes a new platform (not signed in yet) the one behind Unity's Social API.
		public static PlayGamesPlatform Activate()
		{
			PlayGamesPlatform platform = new PlayGamesPlatform();
			Social.Active = platform;
			return platform;
		}

		public ILocalUser localUser { get { return mLocalUser; } }

		internal bool IsAuthenticated() { return mUserId != null; }

		internal string GetUserId() { return mUserId ?? string.Empty; }

		/// Signs in the local profile named by GAME_SOCIAL_USER; without one the sign-in fails.
		public void Authenticate(Action<bool> callback)
		{
			if (mUserId == null)
			{
				string user = Environment.GetEnvironmentVariable("GAME_SOCIAL_USER");
				if (!string.IsNullOrEmpty(user)) mUserId = user;
				Debug.Log(mUserId != null ? "[PlayGames] Signed in as " + mUserId : "[PlayGames] Sign-in failed: GAME_SOCIAL_USER is not set");
			}
			if (callback != null) callback(mUserId != null);
		}

		/// Achievement progress: accepted (and logged) only for a signed-in player.
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool ok = IsAuthenticated();
			Debug.Log("[PlayGames] ReportProgress " + achievementID + " " + progress + (ok ? "" : " (not signed in)"));
			if (callback != null) callback(ok);
		}
	}

	public class PlayGamesUserProfile : IUserProfile
	{
		string mDisplayName;
		string mPlayerId;
		string mAvatarUrl;

		public PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
		{
			mDisplayName = displayName;
			mPlayerId = playerId;
			mAvatarUrl = avatarUrl;
		}

		public virtual string userName { get { return mDisplayName; } }

		public virtual string id { get { return mPlayerId; } }

		public virtual bool isFriend { get { return true; } }

		public virtual UserState state { get { return UserState.Online; } }

		public virtual Texture2D image { get { return null; } }
	}

	public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
	{
		readonly PlayGamesPlatform mPlatform;

		internal PlayGamesLocalUser(PlayGamesPlatform plaf) : base("localUser", string.Empty, string.Empty)
		{
			mPlatform = plaf;
		}

		public void Authenticate(Action<bool> callback)
		{
			mPlatform.Authenticate(callback);
		}

		public bool authenticated { get { return mPlatform.IsAuthenticated(); } }

		public override string id { get { return mPlatform.GetUserId(); } }

		public override string userName { get { return mPlatform.GetUserId(); } }

		public class PlayerStats
		{
		}
	}
}
