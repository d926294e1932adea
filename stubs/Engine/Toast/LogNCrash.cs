// Stand-in for the Toast LogNCrash SDK's public facade (Toast.LogNCrash.LogNCrash) and its settings asset (LogNCrashSettings).
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Toast.LogNCrash
{
	/// Forwards to the SDK's implementation classes that ship with the game's scripts
	/// (Toast.LogNCrash.Implementation.LogNCrashManager / LogNCrashQueue). They live in the game's own
	/// assembly, which this library cannot reference, so they are reached by name.
	public static class LogNCrash
	{
		const string ManagerType = "Toast.LogNCrash.Implementation.LogNCrashManager";
		const string QueueType = "Toast.LogNCrash.Implementation.LogNCrashQueue";

		/// Starts reporting (LogNCrashManager.Init sends the init log), then sends the logs that were
		/// queued while the device was offline.
		public static bool Initialize()
		{
			bool result = (bool)Call(ManagerType, "Init");
			if (result) Call(QueueType, "Dequeue");
			return result;
		}

		public static void AddCustomField(string key, string value)
		{
			Call(ManagerType, "AddCustomField", key, value);
		}

		public static void RemoveCustomField(string key)
		{
			Call(ManagerType, "RemoveCustomField", key);
		}

		public static void SendInfo(string message)
		{
			Call(ManagerType, "Info", message);
		}

		// Calls method on the singleton Instance of the named implementation class.
		static object Call(string typeName, string method, params object[] args)
		{
			Type type = null;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(typeName);
				if (type != null) break;
			}
			if (type == null) throw new InvalidOperationException("LogNCrash: " + typeName + " is not loaded");

			try
			{
				object instance = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static).GetValue(null, null);
				return type.GetMethod(method, BindingFlags.Public | BindingFlags.Instance).Invoke(instance, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}

	public static class LogNCrashSettings
	{
		/// The collector's address: env GAME_LOGNCRASH_URI, default http://127.0.0.1:8099.
		public static string GetterUri
		{
			get
			{
				string uri = Environment.GetEnvironmentVariable("GAME_LOGNCRASH_URI");
				return string.IsNullOrEmpty(uri) ? "http://127.0.0.1:8099" : uri;
			}
		}

		public static string GetterAppKey { get { return "LOGNCRASH_APP_KEY_PLACEHOLDER"; } }

		public static string GetterVersion { get { return "1.0.0"; } }
	}
}
