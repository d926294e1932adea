// Stand-in for UnityEngine.MonoBehaviour (Unity 4 API): plain, headless; messages found by reflection.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; } = true;

		internal override void OnLifecycle(string message)
		{
			MethodInfo m = Reflect.FindMessage(GetType(), message, null);
			if (m == null) return;
			object r = Reflect.Call(this, m, m.GetParameters().Length == 0 ? null : new object[] { null });
			// Any message method that returns an IEnumerator, Awake and OnEnable included, is run
			// as a coroutine here, whereas Unity runs only Start that way and documents that Awake
			// cannot be a coroutine.
			if (r is IEnumerator e) StartCoroutine(e);
		}

		internal override void OnDeactivated()
		{
			EngineHost.StopCoroutines(this, null);
		}

		// ---- Coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutineCore(routine, null);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Reflect.FindMessage(GetType(), methodName, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
			return StartCoroutineCore((IEnumerator)Reflect.Call(this, m, args), methodName);
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

		Coroutine StartCoroutineCore(IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_Owner = this, m_Routine = routine, m_MethodName = methodName };
			EngineHost.StartCoroutine(c);
			return c;
		}

		public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutines(this, c => c.m_Routine == routine); }
		public void StopCoroutine(Coroutine routine) { EngineHost.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(this, c => c.m_MethodName == methodName); }
		public void StopAllCoroutines() { EngineHost.StopCoroutines(this, null); }

		// ---- Invoke ----
		public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { EngineHost.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { EngineHost.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return EngineHost.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return EngineHost.IsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
