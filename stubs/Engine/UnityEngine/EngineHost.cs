// Host of the UnityEngine stand-in (not part of Unity's API): runs frames, lifecycle, coroutines, invokes, destroys and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float FrameStep = 1f / 60f;
		public static bool RealTimeFrames;
		public static Action<string> LoadLevelHandler;
		public static bool QuitRequested;

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<GameObject> s_PendingScene = new List<GameObject>();
		static readonly List<Behaviour> s_StartQueue = new List<Behaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static HashSet<KeyCode> s_KeysPending = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>();
		static readonly Dictionary<string, int> s_Buttons = new Dictionary<string, int>();
		static string s_PendingLevel;
		static AsyncOperation s_PendingLevelOp;
		static long s_Tick;
		static bool s_QuitSent;
		internal static float s_LevelLoadTime;

		sealed class Invocation
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Time, Rate;
		}

		// ---- Frames ----
		public static void Frame()
		{
			ActivatePendingScene();
			// The delta time set below is always FrameStep, even when frames sleep, unlike Unity,
			// which measures the real time between frames.
			if (RealTimeFrames) Thread.Sleep(Math.Max(1, (int)(FrameStep * 1000f)));
			Time.s_FrameCount++;
			Time.s_UnscaledDeltaTime = FrameStep;
			Time.s_DeltaTime = FrameStep * Time.timeScale;
			Time.s_Time += Time.s_DeltaTime;
			Time.s_UnscaledTime += FrameStep;
			lock (s_KeysPending) { s_KeysDown = s_KeysPending; s_KeysPending = new HashSet<KeyCode>(); }
			NextMouseState();

			// No FixedUpdate is sent in a frame, unlike Unity's fixed-step loop.
			RunStarts();
			CallOnLive("Update");
			RunInvokes();
			RunCoroutines(false);
			CallOnLive("LateUpdate");
			RunCoroutines(true);
			RunDestroys();
			RunLevelLoad();
			if (QuitRequested && !s_QuitSent)
			{
				s_QuitSent = true;
				CallOnLive("OnApplicationQuit");
			}
			s_KeysDown.Clear();
		}

		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; ; i++)
			{
				if (done()) return true;
				if (i >= maxFrames) return false;
				Frame();
			}
		}

		static void RunStarts()
		{
			for (int guard = 0; s_StartQueue.Count > 0 && guard < 100; guard++)
			{
				Behaviour[] list = s_StartQueue.ToArray();
				s_StartQueue.Clear();
				foreach (Behaviour b in list)
				{
					if (b.m_Started || Object.IsNull(b) || !b.m_EnableCalled) continue;
					b.m_Started = true;
					b.OnLifecycle("Start");
				}
			}
		}

		static void CallOnLive(string message)
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.IsLive) continue;
				foreach (Component c in go.m_Components.ToArray())
					if (c is Behaviour b && b.m_Started && b.m_EnableCalled && !b.m_Destroyed) b.OnLifecycle(message);
			}
		}

		internal static void QueueStart(Behaviour b) { s_StartQueue.Add(b); }

		// ---- Objects ----
		internal static void Register(GameObject go) { s_Objects.Add(go); }

		internal static GameObject[] LiveObjects() { return s_Objects.ToArray(); }

		public static GameObject[] AllRootObjects()
		{
			return s_Objects.Where(g => !g.m_Destroyed && g.m_Transform.m_Parent == null).ToArray();
		}

		// "Root/Child/Child", inactive objects included.
		public static GameObject Find(string path)
		{
			string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
			foreach (GameObject root in AllRootObjects())
			{
				if (root.name != parts[0]) continue;
				if (parts.Length == 1) return root;
				Transform t = root.m_Transform.Find(parts[1]);
				if (t != null) return t.gameObject;
			}
			return null;
		}

		public static GameObject CreateSceneObject(string name, params Type[] components)
		{
			// The scene names every component of its own objects: only the references filled below are blank.
			var go = new GameObject(name) { m_Pending = true };
			s_PendingScene.Add(go);
			foreach (Type t in components) go.AddComponentCore(t, false);
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour mb) Blank.FillReferences(mb, null);
			return go;
		}

		internal static Component FindOnPendingScene(Type type, Component except)
		{
			foreach (GameObject go in s_PendingScene)
				foreach (Component c in go.m_Components)
					if (c != except && !Object.IsNull(c) && type.IsInstanceOfType(c)) return c;
			return null;
		}

		static void ActivatePendingScene()
		{
			if (s_PendingScene.Count == 0) return;
			GameObject[] list = s_PendingScene.ToArray();
			s_PendingScene.Clear();
			foreach (GameObject go in list) go.m_Pending = false;
			foreach (GameObject go in list) if (!go.m_Destroyed) go.RefreshLifecycle();
		}

		// ---- Destroy ----
		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			if (s_DestroyQueue.Count == 0) return;
			var due = s_DestroyQueue.Where(p => p.Value <= Time.time).ToList();
			s_DestroyQueue.RemoveAll(p => p.Value <= Time.time);
			foreach (var p in due) DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			if (obj is GameObject go) DestroyGameObject(go);
			else if (obj is Transform t) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c) DestroyComponent(c);
			else obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			List<Transform> all = go.m_Transform.AllInHierarchy().ToList();
			foreach (Transform t in all)
				foreach (Component c in t.gameObject.m_Components.ToArray())
					if (c is Behaviour b && b.m_EnableCalled) { b.m_EnableCalled = false; b.OnLifecycle("OnDisable"); }
			foreach (Transform t in all)
				foreach (Component c in t.gameObject.m_Components.ToArray())
					if (c is Behaviour b && b.m_Awoken && !b.m_Destroyed) b.OnLifecycle("OnDestroy");
			foreach (Transform t in all)
			{
				GameObject g = t.gameObject;
				foreach (Component c in g.m_Components) { c.m_Destroyed = true; if (c is MonoBehaviour mb) Forget(mb); }
				g.m_Destroyed = true;
				s_Objects.Remove(g);
			}
			Transform p = go.m_Transform.m_Parent;
			if (p != null) p.m_Children.Remove(go.m_Transform);
		}

		static void DestroyComponent(Component c)
		{
			if (c is Behaviour b)
			{
				if (b.m_EnableCalled) { b.m_EnableCalled = false; b.OnLifecycle("OnDisable"); }
				if (b.m_Awoken) b.OnLifecycle("OnDestroy");
			}
			c.m_Destroyed = true;
			if (c is MonoBehaviour mb) Forget(mb);
			c.m_GameObject?.m_Components.Remove(c);
		}

		static void Forget(MonoBehaviour mb)
		{
			StopCoroutines(mb, null);
			s_Invokes.RemoveAll(i => i.Owner == (object)mb);
		}

		// ---- Coroutines ----
		internal static void StartCoroutine(Coroutine c)
		{
			s_Coroutines.Add(c);
			Step(c);
		}

		static void Step(Coroutine c)
		{
			if (c.m_Done) return;
			MonoBehaviour owner = c.m_Owner;
			if (Object.IsNull(owner) || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy) { Stop(c); return; }
			bool more;
			try
			{
				more = c.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Finish(c);
				return;
			}
			if (c.m_Done) return;
			if (!more) { Finish(c); return; }
			c.m_YieldFrame = Time.frameCount;
			c.m_YieldTick = ++s_Tick;
			c.m_Ready = null;
			c.m_ResumeAt = -1f;
			c.m_EndOfFrame = false;
			object y = c.m_Routine.Current;
			// Any other yielded value, WaitForFixedUpdate included, resumes on the next frame, as
			// null does.
			if (y is WaitForSeconds ws) c.m_ResumeAt = Time.time + ws.m_Seconds;
			else if (y is WaitForEndOfFrame) c.m_EndOfFrame = true;
			else if (y is Coroutine co) WaitFor(c, co);
			else if (y is IEnumerator e) WaitFor(c, owner.StartCoroutine(e));
			else if (y is WWW www) c.m_Ready = () => www.isDone;
			else if (y is AsyncOperation op) c.m_Ready = () => op.isDone;
		}

		static void WaitFor(Coroutine c, Coroutine child)
		{
			if (child == null || child.m_Done) return;
			(child.m_Waiters ??= new List<Coroutine>()).Add(c);
			c.m_Ready = () => child.m_Done;
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			s_Coroutines.Remove(c);
			if (c.m_Waiters == null) return;
			foreach (Coroutine w in c.m_Waiters.ToArray())
				if (!w.m_Done && w.m_Ready != null) Step(w);   // a parent resumes as soon as its child ends
		}

		static void Stop(Coroutine c)
		{
			c.m_Done = true;
			s_Coroutines.Remove(c);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (c.m_Owner == (object)owner && (match == null || match(c))) Stop(c);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			long phase = ++s_Tick;
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done || c.m_YieldTick >= phase || c.m_EndOfFrame != endOfFrame) continue;
				bool ready;
				if (endOfFrame) ready = true;
				else if (c.m_YieldFrame >= Time.frameCount) ready = false;
				else if (c.m_ResumeAt >= 0f) ready = Time.time >= c.m_ResumeAt;
				else if (c.m_Ready != null) ready = c.m_Ready();
				else ready = true;
				if (ready) Step(c);
			}
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
		{
			s_Invokes.Add(new Invocation { Owner = owner, Method = method, Time = Time.time + delay, Rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_Invokes.RemoveAll(i => i.Owner == (object)owner && (method == null || i.Method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_Invokes.Any(i => i.Owner == (object)owner && (method == null || i.Method == method));
		}

		static void RunInvokes()
		{
			foreach (Invocation i in s_Invokes.ToArray())
			{
				if (Time.time < i.Time || !s_Invokes.Contains(i)) continue;
				if (i.Rate > 0f) i.Time += i.Rate; else s_Invokes.Remove(i);
				if (Object.IsNull(i.Owner)) { s_Invokes.Remove(i); continue; }
				var m = Reflect.FindMessage(i.Owner.GetType(), i.Method, null);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.Owner.GetType().Name + "." + i.Method + " couldn't be called.");
				else if (m.GetParameters().Length == 0) Reflect.Call(i.Owner, m, null);
			}
		}

		// ---- Scene loading ----
		internal static AsyncOperation RequestLevel(string name)
		{
			s_PendingLevel = name;
			s_PendingLevelOp = new AsyncOperation();
			return s_PendingLevelOp;
		}

		static void RunLevelLoad()
		{
			if (s_PendingLevel == null) return;
			string name = s_PendingLevel;
			AsyncOperation op = s_PendingLevelOp;
			s_PendingLevel = null;
			s_PendingLevelOp = null;
			foreach (GameObject root in AllRootObjects())
				if (!root.m_DontDestroy) DestroyNow(root);
			s_DestroyQueue.RemoveAll(p => Object.IsNull(p.Key));
			Application.s_LoadedLevelName = name;
			s_LevelLoadTime = Time.time;
			try
			{
				LoadLevelHandler?.Invoke(name);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			ActivatePendingScene();
			op.m_Done = true;
		}

		// ---- Input ----
		public static void PressKey(KeyCode key) { lock (s_KeysPending) s_KeysPending.Add(key); }

		// A tap: mouse button 0 goes down in one frame and up in the next, on the object named (null: on nothing). There
		// is no geometry, so a ray from the mouse (Physics.Raycast) hits that object's collider while it is active and
		// enabled. Taps queued together follow one another.
		public static void Tap(GameObject target) { lock (s_Taps) s_Taps.Enqueue(target); }

		static readonly Queue<GameObject> s_Taps = new Queue<GameObject>();
		static int s_MouseState;                // 0 none, 1 down this frame, 2 up this frame
		static GameObject s_TapTarget;

		static void NextMouseState()
		{
			if (s_MouseState == 1) { s_MouseState = 2; return; }
			s_MouseState = 0;
			s_TapTarget = null;
			lock (s_Taps)
				if (s_Taps.Count > 0) { s_TapTarget = s_Taps.Dequeue(); s_MouseState = 1; }
		}

		internal static bool MouseDown { get { return s_MouseState == 1; } }
		internal static bool MouseUp { get { return s_MouseState == 2; } }

		internal static bool TapHit(out RaycastHit hit)
		{
			hit = new RaycastHit();
			GameObject go = s_TapTarget;
			if (s_MouseState == 0 || Object.IsNull(go) || !go.activeInHierarchy) return false;
			Collider collider = go.collider;
			if (Object.IsNull(collider) || !collider.enabled) return false;
			hit.collider = collider;
			hit.point = go.transform.position;
			return true;
		}

		internal static bool IsKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

		public static void PressButton(string label)
		{
			s_Buttons.TryGetValue(label, out int n);
			s_Buttons[label] = n + 1;
		}

		internal static bool ConsumeButton(string label)
		{
			if (label == null || !s_Buttons.TryGetValue(label, out int n) || n <= 0) return false;
			if (n == 1) s_Buttons.Remove(label); else s_Buttons[label] = n - 1;
			return true;
		}

		// ---- Reset ----
		public static void Reset()
		{
			foreach (GameObject root in AllRootObjects())
			{
				try { DestroyNow(root); }
				catch (Exception e) { Debug.LogException(e); }
			}
			s_Objects.Clear();
			s_PendingScene.Clear();
			s_StartQueue.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_DestroyQueue.Clear();
			s_KeysPending.Clear();
			s_KeysDown.Clear();
			s_Buttons.Clear();
			lock (s_Taps) s_Taps.Clear();
			s_MouseState = 0;
			s_TapTarget = null;
			s_PendingLevel = null;
			s_PendingLevelOp = null;
			s_LevelLoadTime = 0f;
			QuitRequested = false;
			s_QuitSent = false;
			Time.s_Time = Time.s_UnscaledTime = Time.s_DeltaTime = Time.s_UnscaledDeltaTime = 0f;
			Time.s_FrameCount = 0;
			Time.timeScale = 1f;
			Application.ResetState();
			Resources.ResetState();
			Social.ResetState();
			PlayerPrefs.ResetState();
		}
	}
}
