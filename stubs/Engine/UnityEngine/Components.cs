// Stand-in for UnityEngine's blank built-in components: Renderer, MeshRenderer, MeshFilter, AudioSource, AudioListener, Camera, Light,
// Collider (Box/Sphere/Capsule/Mesh), Rigidbody, ParticleSystem (Unity 4 API): they hold their settings and render nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_Material;
		Material[] m_Materials;

		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }
		public Material material
		{
			// Unlike Unity, which clones the shared material into a per-renderer copy on first
			// read, this getter returns the shared material itself. It makes a new material with a
			// null shader only when none is set, so a change made through it reaches every holder
			// of that material.
			get { return m_Material ??= new Material((Shader)null) { name = name + " (Instance)" }; }
			set { m_Material = value; }
		}
		public Material[] sharedMaterials { get { return m_Materials ?? (m_Material == null ? new Material[0] : new[] { m_Material }); } set { m_Materials = value; m_Material = value != null && value.Length > 0 ? value[0] : null; } }
		/// <summary>
		/// Returns the shared array, not instantiated copies as Unity does.
		/// </summary>
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
		/// <summary>
		/// Unity reports whether any camera sees the renderer, but here the value only reflects
		/// being enabled and active in the hierarchy.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		/// <summary>
		/// A zero-size box at the transform's position, unlike Unity, which gives the world bounds
		/// of the mesh.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }
	public class LineRenderer : Renderer
	{
		public void SetVertexCount(int count) { }
		public void SetPosition(int index, Vector3 position) { }
		public void SetWidth(float start, float end) { }
		public void SetColors(Color start, Color end) { }
	}

	public class MeshFilter : Component { }

	public sealed class AudioSource : Behaviour
	{
		float m_PlayTime = -1f;
		int m_PlayFrame = -1;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get { return m_PlayTime < 0f ? 0f : Time.time - m_PlayTime; } set { } }

		// Playing for the clip's length in game time (a blank clip: until the next frame); a looping source until Stop.
		public bool isPlaying
		{
			get
			{
				if (m_PlayTime < 0f) return false;
				if (loop || Time.frameCount == m_PlayFrame) return true;
				float length = clip == null ? 0f : clip.length;
				return Time.time - m_PlayTime < length / (pitch == 0f ? 1f : System.Math.Abs(pitch));
			}
		}

		public void Play() { m_PlayTime = Time.time; m_PlayFrame = Time.frameCount; }
		/// <summary>
		/// The delay is ignored, so playback starts at once, unlike Unity.
		/// </summary>
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { m_PlayTime = -1f; }
		/// <summary>
		/// Unity keeps the playback position so playback can resume later, but here Pause is the
		/// same as Stop.
		/// </summary>
		public void Pause() { m_PlayTime = -1f; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	// Screen ↔ world maps as a plain orthographic view centred on the camera (rotation ignored).
	public sealed class Camera : Behaviour
	{
		Matrix4x4? m_Projection;

		public bool orthographic { get; set; }
		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public int eventMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } set { } }
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		public float aspect { get { return pixelHeight == 0f ? 1f : pixelWidth / pixelHeight; } set { } }
		public RenderTexture targetTexture { get; set; }
		public bool useOcclusionCulling { get; set; } = true;

		public Matrix4x4 projectionMatrix
		{
			get { return m_Projection ?? DefaultProjection(); }
			set { m_Projection = value; }
		}

		public Matrix4x4 worldToCameraMatrix { get { return transform.worldToLocalMatrix; } set { } }
		public Matrix4x4 cameraToWorldMatrix { get { return transform.localToWorldMatrix; } }

		Matrix4x4 DefaultProjection()
		{
			return orthographic
				? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
				: Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
		}

		public void ResetProjectionMatrix() { m_Projection = null; }
		public void ResetWorldToCameraMatrix() { }
		public void ResetAspect() { }
		public void Render() { }

		float HalfHeight { get { return orthographic ? orthographicSize : 1f; } }

		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float h = HalfHeight, w = h * aspect;
			return new Vector3(c.x + (p.x * 2f - 1f) * w, c.y + (p.y * 2f - 1f) * h, c.z + p.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float h = HalfHeight, w = h * aspect;
			return new Vector3(((p.x - c.x) / w + 1f) / 2f, ((p.y - c.y) / h + 1f) / 2f, p.z - c.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward); }
		public Ray ViewportPointToRay(Vector3 p) { return new Ray(ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward); }

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineHost.LiveObjects())
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponentNoAdd(typeof(Camera)) is Camera c && c.enabled) return c;
				return null;
			}
		}

		/// <summary>
		/// Unity gives the camera that is rendering right now, or null outside rendering, but here
		/// this is always main.
		/// </summary>
		public static Camera current { get { return main; } }

		public static Camera[] allCameras
		{
			get { return Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray(); }
		}
	}

	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
	public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
		public LightShadows shadows { get; set; }
		public float shadowStrength { get; set; } = 1f;
		public int cullingMask { get; set; } = -1;
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		/// <summary>
		/// Never reports a hit, whatever the ray, unlike Unity, which tests the ray against the
		/// collider's shape.
		/// </summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
	}

	public class MeshCollider : Collider { }

	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		/// <summary>
		/// Forces are ignored here, unlike Unity.
		/// </summary>
		public void AddForce(Vector3 force) { }
		public void AddForce(Vector3 force, ForceMode mode) { }
		/// <summary>
		/// Moves the transform at once, while Unity applies the move in the next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
		public void Sleep() { }
		public void WakeUp() { }
	}

	public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
			public float size { get; set; }
			public float rotation { get; set; }
			public float angularVelocity { get; set; }
			public Color32 color { get; set; }
			public uint randomSeed { get; set; }
		}

		bool m_Playing;
		Particle[] m_Particles = new Particle[0];

		public int maxParticles { get; set; } = 1000;
		public float playbackSpeed { get; set; } = 1f;
		public ParticleSystemSimulationSpace simulationSpace { get; set; }
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public bool enableEmission { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public float duration { get; set; } = 5f;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startRotation { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float time { get; set; }
		public int particleCount { get { return m_Particles.Length; } }
		public bool isPlaying { get { return m_Playing; } }
		public bool isStopped { get { return !m_Playing; } }
		public bool isPaused { get { return false; } }

		public int GetParticles(Particle[] particles)
		{
			int n = System.Math.Min(particles.Length, m_Particles.Length);
			System.Array.Copy(m_Particles, particles, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			m_Particles = new Particle[System.Math.Max(0, System.Math.Min(size, particles.Length))];
			System.Array.Copy(particles, m_Particles, m_Particles.Length);
		}

		public void Simulate(float t) { time += t; }
		public void Simulate(float t, bool withChildren) { time += t; }
		public void Simulate(float t, bool withChildren, bool restart) { time = restart ? t : time + t; }
		public void Play() { m_Playing = true; }
		public void Play(bool withChildren) { m_Playing = true; }
		public void Stop() { m_Playing = false; }
		public void Stop(bool withChildren) { m_Playing = false; }
		/// <summary>
		/// Same as Stop here, and isPaused stays false, unlike Unity.
		/// </summary>
		public void Pause() { m_Playing = false; }
		public void Pause(bool withChildren) { m_Playing = false; }
		public void Clear() { m_Particles = new Particle[0]; }
		public void Clear(bool withChildren) { Clear(); }
		/// <summary>
		/// Adds no particles: particleCount changes only through SetParticles and Clear.
		/// </summary>
		public void Emit(int count) { }
		public bool IsAlive() { return m_Playing; }
		public bool IsAlive(bool withChildren) { return m_Playing; }
	}
}
