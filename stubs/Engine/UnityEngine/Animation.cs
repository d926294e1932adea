// Stand-in for UnityEngine.Animation, AnimationState, Animator, AnimatorStateInfo, AnimationInfo (Unity 4 API): blank, headless.
// A played clip counts as playing for its length in game time (a blank clip: until the next frame).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	public sealed class AnimationState
	{
		internal int m_PlayFrame = -1;
		internal float m_PlayTime;
		internal bool m_Playing;

		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public int layer { get; set; }
		public bool enabled { get { return m_Playing; } set { m_Playing = value; } }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip == null ? 0f : clip.length; } }
		public float time
		{
			get { return m_Playing ? (Time.time - m_PlayTime) * speed : 0f; }
			set { m_PlayTime = Time.time - (speed == 0f ? 0f : value / speed); }
		}
		public float normalizedTime
		{
			get { return length > 0f ? time / length : (IsPlaying ? 0f : 1f); }
			set { time = value * length; }
		}
		public float normalizedSpeed { get { return length > 0f ? speed / length : 0f; } set { speed = value * length; } }

		internal void Start()
		{
			m_Playing = true;
			m_PlayFrame = Time.frameCount;
			m_PlayTime = Time.time;
		}

		internal bool IsPlaying
		{
			get
			{
				if (!m_Playing) return false;
				if (Time.frameCount == m_PlayFrame) return true;
				WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : clip != null ? clip.wrapMode : WrapMode.Default;
				if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return true;
				if (speed != 0f && Time.time - m_PlayTime < length / System.Math.Abs(speed)) return true;
				m_Playing = false;
				return false;
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		AnimationClip m_Clip;

		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; if (value != null && Find(value.name) == null) AddClip(value, value.name); } }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }
		public bool cullingType { get; set; }

		public bool isPlaying { get { foreach (AnimationState s in m_States) if (s.IsPlaying) return true; return false; } }

		public AnimationState this[string name] { get { return State(name); } }

		AnimationState Find(string name)
		{
			foreach (AnimationState s in m_States) if (s.name == name) return s;
			return null;
		}

		// A blank object (scene or placeholder) has whatever clip it is asked for, with no length.
		AnimationState State(string name)
		{
			AnimationState s = Find(name);
			if (s == null && name != null && gameObject != null && gameObject.m_Blank)
				s = AddClipState(new AnimationClip { name = name }, name);
			return s;
		}

		AnimationState AddClipState(AnimationClip clip, string name)
		{
			var s = new AnimationState { name = name, clip = clip };
			m_States.Add(s);
			return s;
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }

		public bool Play(PlayMode mode)
		{
			if (m_Clip == null && m_States.Count == 0) return false;
			return Play(m_Clip != null ? m_Clip.name : m_States[0].name, mode);
		}

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = State(animation);
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			// The mode and layers are ignored and every other state stops; Unity's StopSameLayer
			// stops only states on the same layer.
			foreach (AnimationState o in m_States) if (o != s) o.m_Playing = false;
			s.Start();
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
		/// <summary>
		/// Unity's Blend fades the state in without stopping other states; here it is Play, which
		/// stops them all at once.
		/// </summary>
		public void Blend(string animation) { Play(animation); }
		public void Blend(string animation, float targetWeight, float fadeLength) { Play(animation); }
		/// <summary>
		/// Plays the state at once and returns it, where Unity queues a copy of the state to start
		/// after the current ones end.
		/// </summary>
		public AnimationState PlayQueued(string animation) { Play(animation); return State(animation); }
		public AnimationState PlayQueued(string animation, QueueMode queue) { Play(animation); return State(animation); }
		public AnimationState CrossFadeQueued(string animation) { Play(animation); return State(animation); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { Play(animation); return State(animation); }

		public bool IsPlaying(string name)
		{
			AnimationState s = Find(name);
			return s != null && s.IsPlaying;
		}

		public void Stop() { foreach (AnimationState s in m_States) s.m_Playing = false; }
		public void Stop(string name) { AnimationState s = Find(name); if (s != null) s.m_Playing = false; }
		public void Rewind() { foreach (AnimationState s in m_States) s.m_PlayTime = Time.time; }
		public void Rewind(string name) { AnimationState s = Find(name); if (s != null) s.m_PlayTime = Time.time; }
		/// <summary>
		/// Does nothing; Unity applies the current pose of the states here.
		/// </summary>
		public void Sample() { }

		public AnimationClip GetClip(string name) { AnimationState s = State(name); return s == null ? null : s.clip; }
		public int GetClipCount() { return m_States.Count; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			AnimationState s = Find(newName);
			if (s != null) s.clip = clip; else AddClipState(clip, newName);
		}

		/// <summary>
		/// The frame range is ignored and the whole clip is added; Unity cuts the clip to those
		/// frames.
		/// </summary>
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) { AddClip(clip, newName); }

		public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }
		public void RemoveClip(AnimationClip clip) { m_States.RemoveAll(s => s.clip == clip); }

		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
	}

	public struct AnimationInfo
	{
		public AnimationClip clip { get; internal set; }
		public float weight { get; internal set; }
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		public float length { get; internal set; }
		public float normalizedTime { get; internal set; }
		public int nameHash { get { return Animator.StringToHash(m_Name ?? ""); } }
		/// <summary>
		/// Fixed: no state has a tag or loops, unlike Unity, which reads both from the state.
		/// </summary>
		public int tagHash { get { return 0; } }
		public bool loop { get { return false; } }
		public bool IsName(string name) { return name == m_Name; }
		public bool IsTag(string tag) { return false; }
	}

	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
		string m_State = "";
		int m_EnableFrame = -1;
		float m_StateTime;

		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		internal override void OnLifecycle(string message)
		{
			if (message == "OnEnable") { m_EnableFrame = Time.frameCount; m_StateTime = Time.time; }
		}

		public static int StringToHash(string name)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return (int)h;
			}
		}

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { m_State = stateName; m_StateTime = Time.time; }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
		/// <summary>
		/// Keeps the hash as decimal text, so nameHash afterwards is not the hash passed, unlike
		/// Unity.
		/// </summary>
		public void Play(int stateNameHash, int layer, float normalizedTime) { m_State = stateNameHash.ToString(); m_StateTime = Time.time; }
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName); }

		/// <summary>
		/// Stays set until ResetTrigger; Unity clears a trigger once a transition uses it.
		/// </summary>
		public void SetTrigger(string name) { m_Parameters[name] = true; }
		public void ResetTrigger(string name) { m_Parameters.Remove(name); }
		public void SetBool(string name, bool value) { m_Parameters[name] = value; }
		public bool GetBool(string name) { return m_Parameters.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetInteger(string name, int value) { m_Parameters[name] = value; }
		public int GetInteger(string name) { return m_Parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
		public void SetFloat(string name, float value) { m_Parameters[name] = value; }
		public float GetFloat(string name) { return m_Parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }

		// As Unity: length 0 until the first state was evaluated (the frame the animator became active), then a state
		// without motion, which lasts one second.
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			bool evaluated = m_EnableFrame >= 0 && Time.frameCount > m_EnableFrame;
			float length = evaluated ? 1f : 0f;
			float t = evaluated && speed != 0f ? (Time.time - m_StateTime) * speed / length : 0f;
			return new AnimatorStateInfo { m_Name = m_State, length = length, normalizedTime = t };
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public bool IsInTransition(int layerIndex) { return false; }
		public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex) { return new AnimationInfo[0]; }
		public AnimationInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimationInfo[0]; }
	}

	public class RuntimeAnimatorController : Object { }
}
