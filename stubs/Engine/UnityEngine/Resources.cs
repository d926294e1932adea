// Stand-in for UnityEngine.Resources (Unity 4 API): reads $GAME_DATA/Resources (a .prefab file is a PrefabSpec); a missing prefab, texture or clip is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] s_TextExtensions = { ".xml", ".txt", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = FindFile(path);
			if (file != null)
			{
				Object asset = LoadFile(file, path);
				if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
				if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(systemTypeInstance)) return prefab.GetComponent(systemTypeInstance);
				// A file found but of another, non-prefab type gives null; a GameObject or
				// Component request still falls through to a placeholder.
				if (!typeof(GameObject).IsAssignableFrom(systemTypeInstance) && !typeof(Component).IsAssignableFrom(systemTypeInstance)) return null;
			}
			// Unity returns null for a path it cannot find; here the caller gets a cached blank
			// placeholder instead, except for TextAsset, abstract or non-Object types.
			return Placeholder(path, systemTypeInstance);
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(Root, path);
			var list = new List<Object>();
			if (Directory.Exists(dir))
				foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				{
					string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
					rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
					Object asset = LoadFile(file, rel);
					if (asset != null && systemTypeInstance.IsInstanceOfType(asset)) list.Add(asset);
				}
			return list.ToArray();
		}

		// Editor-only in Unity; here "Assets/.../Resources/X.ext" reads Resources "X"; any other "Assets/P.ext" reads
		// $GAME_DATA/P.* (Application.dataPath is the Assets folder), a missing prefab or clip being a blank placeholder.
		public static Object LoadAssetAtPath(string assetPath, Type type)
		{
			assetPath = assetPath.Replace('\\', '/');
			int i = assetPath.LastIndexOf("/Resources/", StringComparison.Ordinal);
			if (i < 0 && !assetPath.StartsWith("Assets/", StringComparison.Ordinal)) return null;
			string rel = i < 0 ? assetPath.Substring("Assets/".Length) : assetPath.Substring(i + "/Resources/".Length);
			rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
			if (i >= 0) return Load(rel, type);
			string file = FindFile(Application.dataPath, rel);
			Object asset = file == null ? null : LoadFile(file, rel);
			return asset != null && type.IsInstanceOfType(asset) ? asset : Placeholder(rel, type);
		}

		public static T LoadAssetAtPath<T>(string assetPath) where T : Object { return (T)LoadAssetAtPath(assetPath, typeof(T)); }

		/// <summary>
		/// Nothing is unloaded: the operation is already complete on return, unlike Unity, which
		/// unloads unused assets asynchronously.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }

		/// <summary>
		/// Does nothing here, and the asset stays in the cache; Unity frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }

		internal static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

		// Unity's resource paths ignore case: each part is matched exactly first, then ignoring case.
		static string FindFile(string path) { return FindFile(Root, path); }

		static string FindFile(string root, string path)
		{
			string dir = root;
			string[] parts = path.Replace('\\', '/').Split('/');
			for (int i = 0; i < parts.Length - 1; i++)
			{
				if (parts[i] == "") continue;
				dir = Match(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], parts[i], Path.GetFileName);
				if (dir == null) return null;
			}
			if (!Directory.Exists(dir)) return null;
			return Match(Directory.GetFiles(dir).Where(f => Path.GetExtension(f) != ".meta").ToArray(), parts[parts.Length - 1], Path.GetFileNameWithoutExtension);
		}

		static string Match(string[] entries, string name, Func<string, string> key)
		{
			Array.Sort(entries, StringComparer.Ordinal);
			return entries.FirstOrDefault(e => key(e) == name) ?? entries.FirstOrDefault(e => string.Equals(key(e), name, StringComparison.OrdinalIgnoreCase));
		}

		static Object LoadFile(string file, string path)
		{
			lock (s_Cache)
			{
				if (s_Cache.TryGetValue("file:" + file, out Object cached)) return cached;
				Object asset = Asset.FromFile(file, Path.GetFileName(path));
				if (asset != null) s_Cache["file:" + file] = asset;
				return asset;
			}
		}

		// One placeholder per path: a blank prefab (GameObject asset), or a blank texture, clip, material, font...
		static Object Placeholder(string path, Type type)
		{
			if (type == typeof(TextAsset) || typeof(TextAsset).IsAssignableFrom(type)) return null;
			string name = path.Contains('/') ? path.Substring(path.LastIndexOf('/') + 1) : path;
			lock (s_Cache)
			{
				if (type == typeof(Object) || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
				{
					if (!s_Cache.TryGetValue("prefab:" + path, out Object prefab))
						s_Cache["prefab:" + path] = prefab = new GameObject(name, true) { m_Blank = true };
					var go = (GameObject)prefab;
					if (type == typeof(Object) || type == typeof(GameObject)) return go;
					return go.GetComponent(type);
				}
				if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
				string key = "asset:" + type.FullName + ":" + path;
				if (!s_Cache.TryGetValue(key, out Object asset))
				{
					Type make = type == typeof(Texture) ? typeof(Texture2D) : type;
					asset = (Object)Activator.CreateInstance(make, true);
					asset.name = name;
					s_Cache[key] = asset;
				}
				return asset;
			}
		}

		internal static void ResetState() { lock (s_Cache) s_Cache.Clear(); }
	}
}
