// Stand-in for UnityEngine.Screen, SleepTimeout, SystemInfo (Unity 4 API): a fixed 1280x720 landscape screen; a headless device.
using System;
using System.IO;

namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		static int s_Width = 1280, s_Height = 720;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static float dpi { get { return 320f; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool fullScreen { get; set; } = true;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static bool showCursor { get; set; }
		public static Resolution currentResolution { get { return new Resolution { width = s_Width, height = s_Height, refreshRate = 60 }; } }
		public static Resolution[] resolutions { get { return new[] { currentResolution }; } }

		/// <summary>
		/// Both width and height are stored, but the fullscreen flag is ignored and fullScreen
		/// keeps its value, unlike Unity, where this call also switches full-screen mode.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { s_Width = width; s_Height = height; }
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { s_Width = width; s_Height = height; }
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	public sealed class SystemInfo
	{
		static string s_Id;

		// Kept in $GAME_PREFS/device-id so that it stays the same for one prefs folder.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_Id != null && s_IdFolder == Application.PrefsFolder) return s_Id;
				s_IdFolder = Application.PrefsFolder;
				string file = Path.Combine(s_IdFolder, "device-id");
				if (File.Exists(file)) s_Id = File.ReadAllText(file).Trim();
				if (string.IsNullOrEmpty(s_Id) || !File.Exists(file))
				{
					s_Id = Guid.NewGuid().ToString("N");
					File.WriteAllText(file, s_Id);
				}
				return s_Id;
			}
		}
		static string s_IdFolder;

		public static string deviceModel { get { return "Headless Device"; } }
		public static string deviceName { get { return "headless"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19 (headless)"; } }
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static string graphicsDeviceName { get { return "Headless"; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static bool supportsVibration { get { return false; } }
		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsAccelerometer { get { return false; } }
	}

	public static class Handheld
	{
		/// <summary>
		/// The body is empty, so nothing happens, unlike Unity, which vibrates a handheld that
		/// supports it.
		/// </summary>
		public static void Vibrate() { }
	}
}
