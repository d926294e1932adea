// Part of the UnityEngine stand-in (not Unity's API): builds a placeholder prefab's hierarchy from a text spec.
//
// A spec is a text file, one object a line, its path relative to the prefab root, optionally followed by
// ": Comp1, Comp2" (component class names, found by simple name in the loaded assemblies, Game's included):
//     #prefab
//     ButtonYes
//     Menu/LabelText : UILabel
//     . : UIPanel
// "." is the root; "#" starts a comment (to the end of the line); blank lines are ignored; intermediate parts
// of a path are created as needed. Every object built is blank (lazy GetComponent), and components are added
// after all objects exist, so their serialized references find the descendants named after their fields.
// Recognising a spec: Resources.Load reads any "<path>.prefab" file as a spec; an asset bundle (a plain file whose
// name has lost its extension) is a spec when its first line is exactly "#prefab".
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class PrefabSpec
	{
		internal const string Header = "#prefab";
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		internal static bool IsSpec(byte[] bytes)
		{
			if (bytes == null || bytes.Length == 0) return false;
			string text = Asset.Decode(bytes);
			int end = text.IndexOf('\n');
			return (end < 0 ? text : text.Substring(0, end)).Trim() == Header;
		}

		// A prefab asset (not in the scene) named name, with the hierarchy the spec lists.
		internal static GameObject Build(string name, string text)
		{
			var root = new GameObject(name, true) { m_Blank = true };
			var components = new List<KeyValuePair<GameObject, string>>();
			foreach (string raw in text.Split('\n'))
			{
				string line = raw;
				int hash = line.IndexOf('#');
				if (hash >= 0) line = line.Substring(0, hash);
				line = line.Trim();
				if (line == "") continue;
				int colon = line.IndexOf(':');
				string path = (colon < 0 ? line : line.Substring(0, colon)).Trim();
				GameObject go = path == "." || path == "" ? root : Child(root, path);
				if (colon >= 0)
					foreach (string comp in line.Substring(colon + 1).Split(','))
						if (comp.Trim() != "") components.Add(new KeyValuePair<GameObject, string>(go, comp.Trim()));
			}
			foreach (var p in components)
			{
				Type type = FindType(p.Value);
				if (type == null) Debug.LogWarning("Prefab " + name + ": no component class named " + p.Value);
				else if (p.Key.GetComponentNoAdd(type) == null) p.Key.AddComponentCore(type, true);
			}
			return root;
		}

		// The object at "A/B/C" under root, creating the missing parts.
		static GameObject Child(GameObject root, string path)
		{
			Transform t = root.m_Transform;
			foreach (string part in path.Split('/'))
			{
				string n = part.Trim();
				if (n == "" || n == ".") continue;
				Transform next = t.Find(n);
				if (next == null)
				{
					var go = new GameObject(n, true) { m_Blank = true };
					go.m_Transform.m_Parent = t;
					t.m_Children.Add(go.m_Transform);
					next = go.m_Transform;
				}
				t = next;
			}
			return t.gameObject;
		}

		static Type FindType(string name)
		{
			lock (s_Types)
			{
				if (s_Types.TryGetValue(name, out Type found)) return found;
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = a.GetTypes(); }
					catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type t in types)
						if (t != null && t.Name == name && Blank.CanAdd(t)) { found = t; break; }
					if (found != null) break;
				}
				if (found != null) s_Types[name] = found;
				return found;
			}
		}
	}
}
