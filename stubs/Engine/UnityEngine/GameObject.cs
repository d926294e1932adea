// Stand-in for UnityEngine.GameObject (Unity 4 API): plain, headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_Blank;          // answers GetComponent<T>() by adding a T (scene objects, placeholders)
		internal HashSet<string> m_EmptyFields; // serialized fields left empty (a prefab spec's "-field")
		internal bool m_Asset;          // a prefab/asset: no lifecycle, not found in the scene
		internal bool m_DontDestroy;
		internal bool m_Pending;        // scene object waiting for its Awake at the next frame

		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when a tag is set that
		/// is not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool isStatic { get; set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_Asset = asset;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!asset) EngineHost.Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf) return false;
				Transform p = m_Transform.m_Parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		[Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			RefreshLifecycle();
		}

		[Obsolete] public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in m_Transform.AllInHierarchy()) t.gameObject.m_ActiveSelf = state;
			RefreshLifecycle();
		}

		// Lifecycle may run: not an asset, not waiting for the scene load, active.
		internal bool IsLive
		{
			get
			{
				if (m_Asset || !activeInHierarchy) return false;
				return !m_Transform.root.gameObject.m_Pending;
			}
		}

		// Brings Awake/OnEnable/OnDisable of this object and its children up to date.
		internal void RefreshLifecycle()
		{
			foreach (Transform t in m_Transform.AllInHierarchy())
				foreach (Component c in t.gameObject.m_Components.ToArray())
					if (c is Behaviour b) b.SyncLifecycle();
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		// ---- Components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			return AddComponentCore(componentType, m_Blank);
		}

		internal Component AddComponentCore(Type type, bool fill, HashSet<Type> chain = null)
		{
			if (type == typeof(Transform)) return m_Transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponentNoAdd(req) == null) AddComponentCore(req, fill, chain);
			Component c = (Component)Reflect.New(type);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (fill && c is MonoBehaviour mb) Blank.FillReferences(mb, chain);
			if (c is Behaviour b) b.SyncLifecycle();
			return c;
		}

		internal Component GetComponentNoAdd(Type type)
		{
			foreach (Component c in m_Components)
				if (!IsNull(c) && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(Type type)
		{
			Component c = GetComponentNoAdd(type);
			// When m_Blank is set, a missing component that Blank.CanAdd accepts is added and
			// returned, so this lookup and the shortcut properties below can succeed where Unity's
			// GetComponent returns null.
			if (c == null && m_Blank && Blank.CanAdd(type)) c = AddComponentCore(type, true);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (!IsNull(c) && c.GetType().Name == type) return c;
			return null;
		}

		public Component GetComponentInChildren(Type type)
		{
			if (activeInHierarchy)
				foreach (Transform t in m_Transform.AllInHierarchy())
				{
					if (!t.gameObject.activeInHierarchy) continue;
					Component c = t.gameObject.GetComponentNoAdd(type);
					if (c != null) return c;
				}
			// This is the same blank fallback as GetComponent: if nothing is found, a blank object
			// adds the component to itself, where Unity returns null.
			if (m_Blank && Blank.CanAdd(type)) return AddComponentCore(type, true);
			return null;
		}

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

		public Component[] GetComponents(Type type)
		{
			return m_Components.Where(c => !IsNull(c) && type.IsInstanceOfType(c)).ToArray();
		}

		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			foreach (Transform t in m_Transform.AllInHierarchy())
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				list.AddRange(t.gameObject.GetComponents(type));
			}
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		/// <summary>
		/// Inactive objects are not skipped on this walk up the parents, while Unity's
		/// GetComponentInParent returns only components on active GameObjects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				Component c = t.gameObject.GetComponentNoAdd(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}

		// ---- Shortcuts ----
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		// ---- Messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (Transform t in m_Transform.AllInHierarchy().ToArray())
				any |= t.gameObject.Deliver(methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			for (Transform t = m_Transform; t != null; t = t.m_Parent) any |= t.gameObject.Deliver(methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		// Calls methodName (0 or 1 parameter) on every MonoBehaviour of this object; an IEnumerator result runs as a coroutine.
		internal bool Deliver(string methodName, object value)
		{
			if (m_Destroyed || !activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in m_Components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || IsNull(mb)) continue;
				MethodInfo m = Reflect.FindMessage(mb.GetType(), methodName, value);
				if (m == null) continue;
				any = true;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
				object r = Reflect.Call(mb, m, args);
				if (r is IEnumerator e) mb.StartCoroutine(e);
			}
			return any;
		}

		// ---- Static finds ----
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				string first = path.Split('/')[0];
				string rest = path.Length > first.Length ? path.Substring(first.Length + 1) : "";
				foreach (GameObject root in EngineHost.LiveObjects())
				{
					if (root.m_Transform.m_Parent != null || root.name != first || !root.activeInHierarchy) continue;
					if (rest == "") return root;
					Transform t = root.m_Transform.Find(rest);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				if (!name.StartsWith("/"))
					foreach (GameObject go in EngineHost.LiveObjects())
					{
						if (!go.activeInHierarchy || go.name != first) continue;
						Transform t = rest == "" ? go.m_Transform : go.m_Transform.Find(rest);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject go in EngineHost.LiveObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		/// <summary>
		/// A tag that no object uses just matches nothing, so this returns an empty array and
		/// FindGameObjectWithTag returns null, unlike Unity, which throws for a tag that is not
		/// defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineHost.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		/// <summary>
		/// Only an empty object named after the enum value is made, while Unity's CreatePrimitive
		/// also adds a mesh, a renderer and a collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
