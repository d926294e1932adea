// Part of the UnityEngine stand-in: which fields Unity would serialize, blank filling of scene references, and Instantiate's deep copy.
#pragma warning disable SYSLIB0050 // FieldAttributes.NotSerialized: [NonSerialized] fields are not serialized, as in Unity
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serialized
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly s_Engine = typeof(Object).Assembly;

		// Fields a scene file or prefab would hold for this component type (Unity's rules; stand-in classes of this library keep all their state).
		internal static FieldInfo[] Fields(Type type)
		{
			lock (s_Fields)
			{
				if (s_Fields.TryGetValue(type, out FieldInfo[] found)) return found;
				var list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Flags))
					{
						if (f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
						if (t.Assembly == s_Engine)
						{
							// engine components keep everything; stand-in behaviours (NGUI...) keep their serializable state
							// (a [NonSerialized] reference of theirs is one that is not filled with a blank object)
							if (!typeof(MonoBehaviour).IsAssignableFrom(t) || (!f.IsInitOnly && IsSerializable(f.FieldType))) list.Add(f);
						}
						else if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))
							list.Add(f);
					}
				return s_Fields[type] = list.ToArray();
			}
		}

		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			// This check recurses into the element type, so it accepts nested containers such as a
			// list of lists, which Unity does not serialize.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.Assembly == s_Engine && t.IsValueType) return true;
			return IsCustomSerializable(t);
		}

		internal static bool IsCustomSerializable(Type t)
		{
			return !t.IsAbstract && !t.IsInterface && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
				&& t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
		}
	}

	internal static class Blank
	{
		const int MaxDepth = 8;

		internal static bool CanAdd(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
				&& t != typeof(Transform) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
		}

		// Fills null serialized references (a scene file would have set them): a descendant named after the field, else a
		// blank child named after the field.
		internal static void FillReferences(MonoBehaviour owner, HashSet<Type> chain)
		{
			chain = chain == null ? new HashSet<Type>() : new HashSet<Type>(chain);
			chain.Add(owner.GetType());
			if (chain.Count > MaxDepth) return;
			// Unity leaves an unassigned GameObject or Component reference null after loading a
			// scene. This loop instead points it at a named descendant, another existing component
			// or a new blank child, so code that expects a wired reference gets an object.
			foreach (FieldInfo f in Serialized.Fields(owner.GetType()))
			{
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
				if (f.IsNotSerialized || (owner.gameObject.m_EmptyFields != null && owner.gameObject.m_EmptyFields.Contains(f.Name))) continue;
				Type ft = f.FieldType;
				object v = f.GetValue(owner);
				if (ft == typeof(GameObject))
				{
					if (Object.IsNull((Object)v)) f.SetValue(owner, Named(owner, f.Name) ?? NewChild(owner, f.Name));
				}
				else if (typeof(Component).IsAssignableFrom(ft))
				{
					if (!Object.IsNull((Object)v)) continue;
					GameObject named = Named(owner, f.Name);
					Component existing = named == null ? null : named.GetComponentNoAdd(ft)
						?? (named.m_Blank && CanAdd(ft) && !chain.Contains(ft) ? named.AddComponentCore(ft, true, chain) : null);
					if (existing == null && ft != typeof(Transform)) existing = Existing(owner, ft);
					if (existing != null) f.SetValue(owner, existing);
					else if (ft == typeof(Transform)) f.SetValue(owner, NewChild(owner, f.Name).transform);
					else if (CanAdd(ft) && !chain.Contains(ft)) f.SetValue(owner, NewChild(owner, f.Name).AddComponentCore(ft, true, chain));
				}
				else if (Elements(owner, f, chain) is IList elements)
				{
					// A placeholder prefab's "field[0]", "field[1]"... descendants are the elements of an array or list field.
					if (ft.IsArray)
					{
						Array array = Array.CreateInstance(ft.GetElementType(), elements.Count);
						elements.CopyTo(array, 0);
						f.SetValue(owner, array);
					}
					else
					{
						IList list = (IList)Activator.CreateInstance(ft);
						foreach (object e in elements) list.Add(e);
						f.SetValue(owner, list);
					}
				}
				else if (v != null) continue;
				else if (ft.IsArray) f.SetValue(owner, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(owner, Activator.CreateInstance(ft));
				else if (ft == typeof(string)) f.SetValue(owner, "");
				else if (Serialized.IsCustomSerializable(ft) && ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(owner, Activator.CreateInstance(ft));
			}
		}

		// The elements of an array or list of GameObject/Component named by "field[i]" descendants, i = 0, 1, ...; null when
		// there is no "field[0]" (or the field holds something else).
		static List<object> Elements(MonoBehaviour owner, FieldInfo f, HashSet<Type> chain)
		{
			Type ft = f.FieldType;
			Type et = ft.IsArray ? ft.GetElementType()
				: ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
			if (et == typeof(string))
			{
				// A string array or list (a popup list's items): the names of the children of the descendant named after the field.
				GameObject holder = Named(owner, f.Name);
				if (holder == null || holder.m_Transform.m_Children.Count == 0) return null;
				var names = new List<object>();
				foreach (Transform t in holder.m_Transform.m_Children) names.Add(t.gameObject.name);
				return names;
			}
			if (et == null || (et != typeof(GameObject) && !typeof(Component).IsAssignableFrom(et))) return null;
			List<object> elements = null;
			for (int i = 0; ; i++)
			{
				GameObject named = Named(owner, f.Name + "[" + i + "]");
				if (named == null) return elements;
				object e = named;
				if (et != typeof(GameObject))
					e = named.GetComponentNoAdd(et) ?? (named.m_Blank && CanAdd(et) && !chain.Contains(et) ? named.AddComponentCore(et, true, chain) : null);
				(elements = elements ?? new List<object>()).Add(e);
			}
		}

		// What the scene file would have pointed at: another component of that type on the owner's own object or on one of
		// its parents (a prefab's parts pointing at its root's manager), or on a root object of the scene being created.
		static Component Existing(MonoBehaviour owner, Type type)
		{
			foreach (Component c in owner.gameObject.m_Components)
				if (c != owner && !Object.IsNull(c) && type.IsInstanceOfType(c)) return c;
			for (Transform t = owner.gameObject.m_Transform.m_Parent; t != null; t = t.m_Parent)
			{
				Component c = t.gameObject.GetComponentNoAdd(type);
				if (c != null) return c;
			}
			if (!owner.gameObject.m_Transform.root.gameObject.m_Pending) return null;
			return EngineHost.FindOnPendingScene(type, owner);
		}

		// A descendant of the owner's object named like the field, ignoring case (a placeholder prefab's child, see PrefabSpec).
		static GameObject Named(MonoBehaviour owner, string name)
		{
			foreach (Transform t in owner.gameObject.m_Transform.AllInHierarchy())
				if (t != owner.gameObject.m_Transform && !t.gameObject.m_Destroyed && string.Equals(t.gameObject.name, name, StringComparison.OrdinalIgnoreCase))
					return t.gameObject;
			return null;
		}

		static GameObject NewChild(MonoBehaviour owner, string name)
		{
			GameObject parent = owner.gameObject;
			var go = new GameObject(name, parent.m_Asset) { m_Blank = true, layer = parent.layer };
			go.m_Transform.m_Parent = parent.m_Transform;
			parent.m_Transform.m_Children.Add(go.m_Transform);
			return go;
		}
	}

	internal static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				// MemberwiseClone is shallow, so the copy shares every reference-type field with
				// the original. Unity instead copies an asset's serialized data when it is
				// instantiated.
				var copy = (Object)MemberwiseCopy(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(src, null, map, pairs);
			root.name = src.name + "(Clone)";
			root.m_Transform.localPosition = position ?? src.m_Transform.position;
			root.m_Transform.localRotation = rotation ?? src.m_Transform.rotation;
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			root.m_Pending = false;
			root.RefreshLifecycle();
			return original is GameObject ? root : map[original];
		}

		static GameObject CopyTree(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name, false) { m_Pending = parent == null, m_ActiveSelf = src.m_ActiveSelf, m_Blank = src.m_Blank, m_EmptyFields = src.m_EmptyFields, layer = src.layer, tag = src.tag };
			map[src] = go;
			map[src.m_Transform] = go.m_Transform;
			Transform t = go.m_Transform, st = src.m_Transform;
			if (parent != null)
			{
				t.m_Parent = parent.m_Transform;
				parent.m_Transform.m_Children.Add(t);
			}
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || Object.IsNull(c)) continue;
				var n = (Component)Reflect.New(c.GetType());
				n.m_GameObject = go;
				go.m_Components.Add(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in st.m_Children) CopyTree(child.gameObject, go, map, pairs);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour fb) ((Behaviour)to).m_Enabled = fb.m_Enabled;
			foreach (FieldInfo f in Serialized.Fields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out Object r) ? r : o;
			if (depth > 10) return v;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(CopyValue(e, map, depth + 1));
				return n;
			}
			if (v is IDictionary d && t.GetConstructor(Type.EmptyTypes) != null)
			{
				var n = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in d) n[e.Key] = CopyValue(e.Value, map, depth + 1);
				return n;
			}
			if (!t.IsValueType && (Serialized.IsCustomSerializable(t) || (t.Assembly == typeof(Object).Assembly && !typeof(Delegate).IsAssignableFrom(t))))
			{
				object n = RuntimeHelpers.GetUninitializedObject(t);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
				return n;
			}
			return v;
		}

		static object MemberwiseCopy(object o)
		{
			MethodInfo m = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			object copy = m.Invoke(o, null);
			((Object)copy).NewIdentity();
			return copy;
		}
	}
}
