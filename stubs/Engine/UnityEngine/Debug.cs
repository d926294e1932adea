// Stand-in for UnityEngine.Debug (Unity 4 API): prints to the console as "[Log] ...", "[Warning] ...", "[Error] ...".
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		/// <summary>
		/// Always true here, while Unity gives true only in the editor or a development build.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context object is ignored here, and in the other overloads too.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { LogException(exception, null); }

		public static void LogException(Exception exception, Object context)
		{
			Console.WriteLine("[Error] " + exception);
			Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void Break() { }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			string tag = type == LogType.Log ? "[Log] " : type == LogType.Warning ? "[Warning] " : "[Error] ";
			Console.WriteLine(tag + text);
			Application.RaiseLog(text, "", type);
		}
	}
}
