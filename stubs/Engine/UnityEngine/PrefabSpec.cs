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
// after all objects exist, so their serialized references find the descendants named after their fields; an array or
// list field gets its elements from descendants named "field[0]", "field[1]"...; a string array or list field gets the
// names of the children of its descendant named after the field ("popupList/items/SORT_COST").
// "Animation(Wait, Work)" adds an Animation holding clips of those names, in that order (what a model's legacy
// animation list gives the code that walks its states). "-field" leaves that serialized field of the object's
// components empty: a reference out of the prefab, which the code sets after instantiating it. "field=value" gives that
// field of the object's components its value: an object path in the prefab ("." the root) for a GameObject or component
// field, else a plain value of the field's type ("target=., functionName=SetSort" wires a button to its manager).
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
			var values = new List<KeyValuePair<GameObject, string>>();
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
					foreach (string comp in Split(line.Substring(colon + 1)))
						if (comp.Trim().StartsWith("-")) (go.m_EmptyFields = go.m_EmptyFields ?? new HashSet<string>()).Add(comp.Trim().Substring(1).Trim());
						else if (comp.Contains('='))
						{
							// Left out of the blank filling, then set once every component exists.
							(go.m_EmptyFields = go.m_EmptyFields ?? new HashSet<string>()).Add(comp.Substring(0, comp.IndexOf('=')).Trim());
							values.Add(new KeyValuePair<GameObject, string>(go, comp.Trim()));
						}
						else if (comp.Trim() != "") components.Add(new KeyValuePair<GameObject, string>(go, comp.Trim()));
			}
			foreach (var p in components)
			{
				string typeName = p.Value;
				string[] clips = null;
				int open = typeName.IndexOf('(');
				if (open > 0 && typeName.EndsWith(")"))
				{
					clips = typeName.Substring(open + 1, typeName.Length - open - 2).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
					typeName = typeName.Substring(0, open).Trim();
				}
				Type type = FindType(typeName);
				if (type == null) Debug.LogWarning("Prefab " + name + ": no component class named " + typeName);
				else if (p.Key.GetComponentNoAdd(type) == null) p.Key.AddComponentCore(type, true);
				if (clips != null && type != null && p.Key.GetComponentNoAdd(type) is Animation animation)
					foreach (string clip in clips) animation.AddClip(new AnimationClip { name = clip }, clip);
			}
			foreach (var p in values)
			{
				string field = p.Value.Substring(0, p.Value.IndexOf('=')).Trim(), value = p.Value.Substring(p.Value.IndexOf('=') + 1).Trim();
				bool set = false;
				foreach (Component c in p.Key.m_Components)
					foreach (FieldInfo f in Serialized.Fields(c.GetType()))
					{
						if (f.Name != field) continue;
						Type ft = f.FieldType;
						GameObject named = ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) ? Child(root, value) : null;
						f.SetValue(c, ft == typeof(GameObject) ? named : named != null ? named.GetComponent(ft)
							: ft.IsEnum ? Enum.Parse(ft, value) : Convert.ChangeType(value, ft, System.Globalization.CultureInfo.InvariantCulture));
						set = true;
					}
				if (!set) Debug.LogWarning("Prefab " + name + ": no field " + field + " on " + p.Key.name);
			}
			return root;
		}

		// The component entries of a line, split on the commas outside parentheses.
		static List<string> Split(string list)
		{
			var parts = new List<string>();
			int depth = 0, start = 0;
			for (int i = 0; i < list.Length; i++)
			{
				if (list[i] == '(') depth++;
				else if (list[i] == ')') depth--;
				else if (list[i] == ',' && depth == 0) { parts.Add(list.Substring(start, i - start)); start = i + 1; }
			}
			parts.Add(list.Substring(start));
			return parts;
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
