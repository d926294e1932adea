// Stand-in for UnityEngine asset types: TextAsset, Texture, Texture2D, Material, Shader, Font, AudioClip, AnimationClip (Unity 4 API): blank data holders.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	internal static class Asset
	{
		static readonly byte[] s_PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

		// A file as Unity would import it: text-like → TextAsset, PNG/JPG → Texture2D, sound → AudioClip, .prefab spec → GameObject.
		internal static Object FromFile(string file, string name)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			byte[] bytes = File.ReadAllBytes(file);
			Object asset;
			if (ext == ".png" || ext == ".jpg" || ext == ".jpeg") asset = Texture2D.FromBytes(bytes);
			else if (ext == ".wav" || ext == ".mp3" || ext == ".ogg") asset = new AudioClip();
			else if (ext == ".meta") return null;
			else if (ext == ".prefab") asset = PrefabSpec.Build(name, Decode(bytes));
			else asset = new TextAsset(bytes);
			asset.name = name;
			return asset;
		}

		internal static bool IsPng(byte[] bytes)
		{
			if (bytes == null || bytes.Length < 24) return false;
			for (int i = 0; i < s_PngSignature.Length; i++) if (bytes[i] != s_PngSignature[i]) return false;
			return true;
		}

		internal static string Decode(byte[] bytes)
		{
			using (var reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true)) return reader.ReadToEnd();
		}
	}

	public class TextAsset : Object
	{
		byte[] m_Bytes = new byte[0];
		string m_Text;

		public TextAsset() { }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }
		internal TextAsset(string text) { m_Text = text ?? ""; m_Bytes = Encoding.UTF8.GetBytes(m_Text); }

		public string text { get { return m_Text ??= Asset.Decode(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }

		public override string ToString() { return text; }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		internal int m_Width, m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
		public Vector2 texelSize { get { return new Vector2(m_Width == 0 ? 0f : 1f / m_Width, m_Height == 0 ? 0f : 1f / m_Height); } }
	}

	public class Texture2D : Texture
	{
		byte[] m_Data;

		public Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }

		public TextureFormat format { get; private set; } = TextureFormat.ARGB32;
		public int mipmapCount { get { return 1; } }

		internal static Texture2D FromBytes(byte[] bytes)
		{
			var t = new Texture2D();
			t.LoadImage(bytes);
			return t;
		}

		// Reads the size from a PNG header; the pixels themselves are not decoded.
		public bool LoadImage(byte[] data)
		{
			// Here, any non-empty data that is not a PNG gives an 8×8 texture and true, so a JPG
			// gets no real size. Unity decodes both PNG and JPG and takes their real size.
			if (!Asset.IsPng(data)) { m_Width = m_Height = 8; m_Data = data; return data != null && data.Length > 0; }
			m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			m_Data = data;
			return true;
		}

		/// <summary>
		/// EncodeToPNG returns the bytes given to LoadImage unchanged, or an empty array, while
		/// Unity encodes the current pixels as a new PNG.
		/// </summary>
		public byte[] EncodeToPNG() { return m_Data ?? new byte[0]; }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height) { m_Width = width; m_Height = height; return true; }
		/// <summary>
		/// GetPixel always gives white and SetPixel ignores its arguments in this stub, while Unity
		/// reads and writes the stored pixel.
		/// </summary>
		public Color GetPixel(int x, int y) { return Color.white; }
		public Color GetPixelBilinear(float u, float v) { return Color.white; }
		public void SetPixel(int x, int y, Color color) { }
		public Color[] GetPixels() { var c = new Color[m_Width * m_Height]; for (int i = 0; i < c.Length; i++) c[i] = Color.white; return c; }
		public void SetPixels(Color[] colors) { }
		public Color32[] GetPixels32() { return new Color32[m_Width * m_Height]; }
		public void SetPixels32(Color32[] colors) { }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
		public static RenderTexture active { get; set; }
		public bool Create() { return true; }
		public void Release() { }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Shader.Find makes a new shader for any name in this stub, while Unity returns null when
		/// no shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public bool isSupported { get { return true; } }
	}

	public class Material : Object
	{
		internal Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;
		public int renderQueue { get; set; } = 3000;

		/// <summary>
		/// SetColor only keeps "_Color" and SetTexture only "_MainTex", and HasProperty is always
		/// true. Unity sets and reports each named shader property.
		/// </summary>
		public void SetColor(string propertyName, Color color) { if (propertyName == "_Color") this.color = color; }
		public Color GetColor(string propertyName) { return color; }
		public void SetTexture(string propertyName, Texture texture) { if (propertyName == "_MainTex") mainTexture = texture; }
		public Texture GetTexture(string propertyName) { return mainTexture; }
		public void SetFloat(string propertyName, float value) { }
		public float GetFloat(string propertyName) { return 0f; }
		public void SetVector(string propertyName, Vector4 vector) { }
		public bool HasProperty(string propertyName) { return true; }
		public void CopyPropertiesFromMaterial(Material mat) { color = mat.color; mainTexture = mat.mainTexture; }
	}

	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public Material material { get; set; }
		public bool dynamic { get { return true; } }
	}

	public sealed class AudioClip : Object
	{
		public AudioClip() { }
		public float length { get; set; }
		/// <summary>
		/// samples is always 0 and frequency fixed at 44100, whatever clip was loaded, while Unity
		/// reports the clip's real data.
		/// </summary>
		public int samples { get { return 0; } }
		public int channels { get { return 1; } }
		public int frequency { get { return 44100; } }
		public bool isReadyToPlay { get { return true; } }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	public sealed class AnimationClip : Object
	{
		public AnimationClip() { }
		public float length { get; set; }
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; } = true;
		public Bounds localBounds { get; set; }
		public void AddEvent(AnimationEvent evt) { }
	}

	public sealed class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
		public string stringParameter { get; set; }
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
	}
}
