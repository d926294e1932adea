// Stand-in for UnityEngine.PlayerPrefs (Unity 4 API): kept in $GAME_PREFS/prefs.json, written on each Set and on Save().
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static readonly object s_Lock = new object();

		static string FilePath { get { return Path.Combine(Application.PrefsFolder, "prefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
				{
					var json = JObject.Parse(File.ReadAllText(FilePath));
					foreach (var p in json)
					{
						if (p.Value.Type == JTokenType.Integer) s_Values[p.Key] = p.Value.Value<int>();
						else if (p.Value.Type == JTokenType.Float) s_Values[p.Key] = p.Value.Value<float>();
						else s_Values[p.Key] = p.Value.ToString();
					}
				}
				return s_Values;
			}
		}

		static void Set(string key, object value)
		{
			// Unity keeps changes in memory until Save or a normal quit, but this stub rewrites
			// the whole prefs.json on every Set, DeleteKey and DeleteAll.
			lock (s_Lock) { Values[key] = value; Save(); }
		}

		static T Get<T>(string key, T defaultValue)
		{
			lock (s_Lock) return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

		public static bool HasKey(string key) { lock (s_Lock) return Values.ContainsKey(key); }

		public static void DeleteKey(string key) { lock (s_Lock) { Values.Remove(key); Save(); } }

		public static void DeleteAll() { lock (s_Lock) { Values.Clear(); Save(); } }

		public static void Save()
		{
			lock (s_Lock)
			{
				var json = new JObject();
				foreach (var kv in Values) json[kv.Key] = JToken.FromObject(kv.Value);
				File.WriteAllText(FilePath, json.ToString(Formatting.Indented));
			}
		}

		internal static void ResetState() { lock (s_Lock) s_Values = null; }
	}
}
