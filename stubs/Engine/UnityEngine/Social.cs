// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (ILocalUser, IUserProfile, ISocialPlatform) (Unity 4 API):
// the local platform signs in the profile named by the environment variable GAME_SOCIAL_USER (none when it is empty).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public enum UserState { Online = 0, OnlineAndAway = 1, OnlineAndBusy = 2, Offline = 3, Playing = 4 }

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		bool isFriend { get; }
		UserState state { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
	}

	public class Local : ISocialPlatform
	{
		readonly LocalUser m_User = new LocalUser();

		public ILocalUser localUser { get { return m_User; } }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("ReportProgress " + achievementID + " " + progress);
			callback?.Invoke(m_User.authenticated);
		}

		sealed class LocalUser : ILocalUser
		{
			string m_Id = "";
			bool m_Authenticated;

			public string userName { get { return m_Id; } }
			public string id { get { return m_Id; } }
			public bool authenticated { get { return m_Authenticated; } }
			public bool isFriend { get { return false; } }
			public UserState state { get { return m_Authenticated ? UserState.Online : UserState.Offline; } }
			public Texture2D image { get { return null; } }

			/// <summary>
			/// The sign-in succeeds only when GAME_SOCIAL_USER is set to a non-empty name. Unity's
			/// local platform signs its user in on every call.
			/// </summary>
			public void Authenticate(Action<bool> callback)
			{
				string user = Environment.GetEnvironmentVariable("GAME_SOCIAL_USER") ?? "";
				m_Authenticated = user != "";
				m_Id = user;
				callback?.Invoke(m_Authenticated);
			}
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform s_Active;

		public static ISocialPlatform Active
		{
			get { return s_Active ??= new Local(); }
			set { s_Active = value; }
		}

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }

		internal static void ResetState() { s_Active = null; }
	}
}
