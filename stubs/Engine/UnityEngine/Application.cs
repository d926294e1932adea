// Stand-in for UnityEngine.Application (Unity 4 API): scene loads go to EngineHost; paths come from GAME_DATA / GAME_PREFS.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, PS3 = 9, XBOX360 = 10, Android = 11, NaCl = 12, LinuxPlayer = 13,
		FlashPlayer = 15, MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20, WP8Player = 21, BB10Player = 22,
		TizenPlayer = 23, PSP2 = 24, PS4 = 25, PSMPlayer = 26, XboxOne = 27
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, Unknown, Hungarian = Hugarian
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static string s_LoadedLevelName = "";
		static LogCallback s_LogCallback;
		static string s_DataPath;

		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		/// <summary>
		/// loadedLevel is always 0 and isLoadingLevel always false in this stub, whatever
		/// EngineHost has loaded, while Unity reports the index of the last loaded level and true
		/// while a load is running.
		/// </summary>
		public static int loadedLevel { get { return 0; } }
		public static bool isLoadingLevel { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return true; } }
		public static bool isWebPlayer { get { return false; } }
		/// <summary>
		/// The platform is fixed to Android and the language to Korean here, unlike Unity, which
		/// reports the real device and operating-system language.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.Korean; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string unityVersion { get { return "4.6.0"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string bundleIdentifier { get { return "com.example.game"; } }

		public static void LoadLevel(string name) { EngineHost.RequestLevel(name); }

		public static AsyncOperation LoadLevelAsync(string levelName) { return EngineHost.RequestLevel(levelName); }

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineHost.QuitRequested = true;
		}

		/// <summary>
		/// OpenURL only writes a log line in this stub, while Unity hands the URL to the system
		/// browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }
		public static void RegisterLogCallbackThreaded(LogCallback handler) { s_LogCallback = handler; }

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback cb = s_LogCallback;
			if (cb == null) return;
			try
			{
				s_LogCallback = null;   // a log written by the callback itself does not come back to it
				cb(condition, stackTrace, type);
			}
			catch (Exception e)
			{
				Console.WriteLine("[Error] log callback: " + e);
			}
			finally
			{
				if (s_LogCallback == null) s_LogCallback = cb;
			}
		}

		// The data folder: GAME_DATA, or the nearest "data" folder walking up from the current directory, then from the program's folder.
		public static string dataPath
		{
			get
			{
				if (s_DataPath != null) return s_DataPath;
				string env = Environment.GetEnvironmentVariable("GAME_DATA");
				if (!string.IsNullOrEmpty(env)) return s_DataPath = Path.GetFullPath(env);
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					{
						string candidate = Path.Combine(d.FullName, "data");
						if (Directory.Exists(candidate)) return s_DataPath = candidate;
					}
				return s_DataPath = Path.Combine(Directory.GetCurrentDirectory(), "data");
			}
		}

		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

		internal static string PrefsFolder
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("GAME_PREFS");
				if (string.IsNullOrEmpty(env))
					env = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-prefs");
				Directory.CreateDirectory(env);
				return env;
			}
		}

		public static string persistentDataPath
		{
			get
			{
				string p = Path.Combine(PrefsFolder, "persistent");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string p = Path.Combine(PrefsFolder, "cache");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		internal static void ResetState()
		{
			s_LoadedLevelName = "";
			s_LogCallback = null;
			s_DataPath = null;
		}
	}
}
