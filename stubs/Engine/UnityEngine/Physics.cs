// Stand-in for UnityEngine.Physics and GL (Unity 4 API): no physics world; a ray hits only the object a tap names (EngineHost.Tap); GL calls do nothing.
namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int IgnoreRaycastLayer = 4;
		public const int AllLayers = -1;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		/// <summary>
		/// The overloads without an out hit never hit anything, even when a tap is pending, whereas
		/// Unity reports true for any collider the ray crosses.
		/// </summary>
		public static bool Raycast(Ray ray) { return false; }
		public static bool Raycast(Ray ray, float distance) { return false; }
		public static bool Raycast(Ray ray, float distance, int layerMask) { return false; }
		/// <summary>
		/// The ray, distance and layerMask are ignored: the result and hit come only from
		/// EngineHost.TapHit, not from testing colliders as Unity does.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return EngineHost.TapHit(out hitInfo); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return EngineHost.TapHit(out hitInfo); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return EngineHost.TapHit(out hitInfo); }
		public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { return false; }
		/// <summary>
		/// Origin-and-direction casts never hit here, even for a tapped object; Unity tests them
		/// against colliders like a Ray.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		/// <summary>
		/// RaycastAll, OverlapSphere and the other casts always come back empty, and the
		/// IgnoreCollision calls do nothing.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return new RaycastHit[0]; }
		public static bool Linecast(Vector3 start, Vector3 end) { return false; }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return new Collider[0]; }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return new Collider[0]; }
		public static void IgnoreCollision(Collider collider1, Collider collider2) { }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) { }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { }
	}

	public sealed class GL
	{
		public static void SetRevertBackfacing(bool revertBackFaces) { }
		public static bool invertCulling { get; set; }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void LoadIdentity() { }
	}
}
