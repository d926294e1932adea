// Stand-in for Soomla Profile (Soomla.Profile): signs in the local profile named by env GAME_SOCIAL_USER; contacts from env GAME_SOCIAL_CONTACTS.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Profile
{
	public enum Provider
	{
		FACEBOOK,
		GOOGLE,
		TWITTER,
	}

	public class UserProfile
	{
		public Provider Provider;
		public string ProfileId;
		public string Username;
		public string AvatarLink;

		public UserProfile(Provider provider, string profileId, string username)
		{
			this.Provider = provider;
			this.ProfileId = profileId;
			this.Username = username;
			this.AvatarLink = string.Empty;
		}
	}

	public class SocialPageData<T>
	{
		public List<T> PageData;
		public int PageNumber;
		public bool HasMore;
	}

	public static class ProfileEvents
	{
		public static Action<Provider, bool, string> OnLoginStarted = delegate { };
		public static Action<UserProfile, bool, string> OnLoginFinished = delegate { };
		public static Action<Provider, bool, string> OnLoginCancelled = delegate { };
		public static Action<Provider, string, bool, string> OnLoginFailed = delegate { };

		public static Action<Provider, bool, string> OnGetContactsStarted = delegate { };
		public static Action<Provider, SocialPageData<UserProfile>, string> OnGetContactsFinished = delegate { };
		public static Action<Provider, string, bool, string> OnGetContactsFailed = delegate { };
	}

	public static class SoomlaProfile
	{
		const int ContactsPageSize = 10;

		static readonly Dictionary<Provider, UserProfile> loggedIn = new Dictionary<Provider, UserProfile>();
		static readonly Dictionary<Provider, int> lastContactsPage = new Dictionary<Provider, int>();
		static bool initialized;

		public static void Initialize()
		{
			if (initialized) return;
			initialized = true;
			Debug.Log("[SoomlaProfile] Initialize");
		}

		public static bool IsLoggedIn(Provider provider)
		{
			return loggedIn.ContainsKey(provider);
		}

		/// Logs in the local profile named by GAME_SOCIAL_USER; without one the login fails.
		public static void Login(Provider provider, string payload = "", object reward = null)
		{
			ProfileEvents.OnLoginStarted(provider, false, payload);

			string user = Environment.GetEnvironmentVariable("GAME_SOCIAL_USER");
			if (string.IsNullOrEmpty(user))
			{
				ProfileEvents.OnLoginFailed(provider, "No local profile: GAME_SOCIAL_USER is not set", false, payload);
				return;
			}

			UserProfile profile = new UserProfile(provider, user, user);
			loggedIn[provider] = profile;
			lastContactsPage.Remove(provider);
			Debug.Log("[SoomlaProfile] Logged in " + provider + " as " + user);
			ProfileEvents.OnLoginFinished(profile, false, payload);
		}

		public static void Logout(Provider provider)
		{
			// Raises no events, unlike Soomla, whose logout reports through the logout events of
			// ProfileEvents.
			loggedIn.Remove(provider);
			lastContactsPage.Remove(provider);
			Debug.Log("[SoomlaProfile] Logged out " + provider);
		}

		/// One page of the contacts of GAME_SOCIAL_CONTACTS: the first page when fromStart (or nothing was
		/// read yet), otherwise the page after the last one read.
		public static void GetContacts(Provider provider, bool fromStart = false, string payload = "", object reward = null)
		{
			if (!IsLoggedIn(provider))
			{
				ProfileEvents.OnGetContactsFailed(provider, "Not logged in", fromStart, payload);
				return;
			}

			ProfileEvents.OnGetContactsStarted(provider, fromStart, payload);

			List<UserProfile> contacts = new List<UserProfile>();
			string names = Environment.GetEnvironmentVariable("GAME_SOCIAL_CONTACTS");
			if (!string.IsNullOrEmpty(names))
			{
				foreach (string part in names.Split(','))
				{
					string name = part.Trim();
					if (name.Length > 0) contacts.Add(new UserProfile(provider, name, name));
				}
			}

			int last;
			int page = (!fromStart && lastContactsPage.TryGetValue(provider, out last)) ? last + 1 : 1;
			lastContactsPage[provider] = page;

			int first = (page - 1) * ContactsPageSize;
			SocialPageData<UserProfile> data = new SocialPageData<UserProfile>();
			data.PageData = contacts.GetRange(Math.Min(first, contacts.Count), Math.Max(0, Math.Min(ContactsPageSize, contacts.Count - first)));
			data.PageNumber = page;
			data.HasMore = first + ContactsPageSize < contacts.Count;

			Debug.Log("[SoomlaProfile] Contacts page " + page + ": " + string.Join(", ", data.PageData.ConvertAll(p => p.ProfileId).ToArray())
				+ (data.HasMore ? " (more)" : " (last page)"));
			ProfileEvents.OnGetContactsFinished(provider, data, payload);
		}
	}
}
