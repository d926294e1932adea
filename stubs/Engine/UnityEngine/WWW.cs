// Stand-in for UnityEngine.WWW, WWWForm, AssetBundle (Unity 4 API): one shared HttpClient (default proxy, so http_proxy applies),
// file:// URLs read local files, response header names in upper case; an AssetBundle is the plain file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler
		{
			UseCookies = false,
			AllowAutoRedirect = true,
			AutomaticDecompression = DecompressionMethods.All
		});

		sealed class Result
		{
			public byte[] Bytes = new byte[0];
			public string Error;
			public Dictionary<string, string> Headers = new Dictionary<string, string>();
		}

		readonly Task<Result> m_Task;
		string m_Text;
		AssetBundle m_Bundle;

		public string url { get; }

		public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) { }

		public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, ToDictionary(headers)) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			var h = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
			m_Task = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Task.FromResult(ReadFile(url)) : Send(url, postData, h);
		}

		static Dictionary<string, string> ToDictionary(Hashtable headers)
		{
			var d = new Dictionary<string, string>();
			if (headers != null) foreach (DictionaryEntry e in headers) d[e.Key.ToString()] = e.Value == null ? "" : e.Value.ToString();
			return d;
		}

		static Result ReadFile(string url)
		{
			string path = url.Substring("file://".Length);
			if (path.StartsWith("/") && path.Length > 2 && path[2] == ':') path = path.Substring(1);
			path = Uri.UnescapeDataString(path);
			var r = new Result();
			try { r.Bytes = File.ReadAllBytes(path); }
			catch (Exception) { r.Error = "Couldn't open file " + path; }
			return r;
		}

		static async Task<Result> Send(string url, byte[] postData, Dictionary<string, string> headers)
		{
			var r = new Result();
			try
			{
				// The proxy (the server stand-in) speaks plain HTTP and cannot open a TLS tunnel: a proxied https URL goes as http.
				var uri = new Uri(url);
				if (uri.Scheme == Uri.UriSchemeHttps && HttpClient.DefaultProxy.GetProxy(uri) != null && !HttpClient.DefaultProxy.IsBypassed(uri))
					url = new UriBuilder(uri) { Scheme = Uri.UriSchemeHttp, Port = uri.IsDefaultPort ? 80 : uri.Port }.Uri.ToString();
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/x-www-form-urlencoded");
				}
				foreach (var kv in headers)
				{
					if (kv.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
					{
						if (request.Content != null) request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(kv.Value);
					}
					else if (!request.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && request.Content != null)
						request.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
				}
				using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
				{
					r.Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					r.Headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var h in response.Headers) r.Headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in response.Content.Headers) r.Headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					if (!response.IsSuccessStatusCode) r.Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				r.Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			return r;
		}

		Result Done { get { return m_Task.IsCompleted ? m_Task.Result : null; } }

		// As in Unity, a request is never done in the frame that made it (a file:// read included).
		readonly int m_Frame = Time.frameCount;
		public bool isDone { get { return m_Task.IsCompleted && Time.frameCount != m_Frame; } }
		/// <summary>
		/// Both progress values stay 0 until isDone and then become 1. Unity's values rise step by
		/// step as the data moves.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		public int size { get { return bytes.Length; } }
		public string error { get { return Done?.Error; } }
		public byte[] bytes { get { return Done?.Bytes ?? new byte[0]; } }
		public Dictionary<string, string> responseHeaders { get { return Done?.Headers ?? new Dictionary<string, string>(); } }

		public string text
		{
			get
			{
				if (!isDone) return "";
				return m_Text ??= Asset.Decode(bytes);
			}
		}

		public Texture2D texture { get { return Texture2D.FromBytes(bytes); } }
		/// <summary>
		/// This stub returns an empty clip whatever the bytes are, where Unity decodes the
		/// downloaded audio.
		/// </summary>
		public AudioClip audioClip { get { return new AudioClip(); } }
		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }

		public AssetBundle assetBundle
		{
			get
			{
				if (!isDone || error != null) return null;
				return m_Bundle ??= new AssetBundle(bytes, Path.GetFileNameWithoutExtension(new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(url).LocalPath : url));
			}
		}

		/// <summary>
		/// Dispose does nothing in this stub. Unity's Dispose stops a running request and frees its
		/// data.
		/// </summary>
		public void Dispose() { }

		/// <summary>
		/// The version is ignored and nothing is cached, so each call downloads again. Unity keeps
		/// the data in its cache, keyed by url and version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public static string EscapeURL(string s) { return HttpUtility.UrlEncode(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e) { return HttpUtility.UrlEncode(s, e); }
		public static string UnEscapeURL(string s) { return HttpUtility.UrlDecode(s, Encoding.UTF8); }
		public static string UnEscapeURL(string s, Encoding e) { return HttpUtility.UrlDecode(s, e); }
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		/// <summary>
		/// The encoding argument is ignored, so the value is always escaped as UTF-8. Unity encodes
		/// it in the given encoding.
		/// </summary>
		public void AddField(string fieldName, string value, Encoding e) { AddField(fieldName, value); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}

		public byte[] data
		{
			get
			{
				var sb = new StringBuilder();
				foreach (var kv in m_Fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(WWW.EscapeURL(kv.Key)).Append('=').Append(WWW.EscapeURL(kv.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	// The downloadable assets are plain files: the main asset is the file's text, a texture for a PNG, a blank prefab for an empty
	// file, the prefab it lists for a "#prefab" spec (PrefabSpec).
	public sealed class AssetBundle : Object
	{
		readonly Object m_MainAsset;

		internal AssetBundle(byte[] bytes, string name)
		{
			this.name = name;
			if (bytes.Length == 0) m_MainAsset = new GameObject(name, true) { m_Blank = true };
			else if (PrefabSpec.IsSpec(bytes)) m_MainAsset = PrefabSpec.Build(name, Asset.Decode(bytes));
			else if (Asset.IsPng(bytes)) m_MainAsset = Texture2D.FromBytes(bytes);
			else m_MainAsset = new TextAsset(bytes);
			m_MainAsset.name = name;
		}

		public Object mainAsset { get { return m_MainAsset; } }

		public bool Contains(string name) { return name == this.name; }
		/// <summary>
		/// Load returns the main asset for any name, unlike Unity, which gives null for a name the
		/// bundle does not hold.
		/// </summary>
		public Object Load(string name) { return m_MainAsset; }
		public Object Load(string name, Type type) { return type.IsInstanceOfType(m_MainAsset) ? m_MainAsset : null; }
		public Object[] LoadAll() { return new[] { m_MainAsset }; }

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) m_MainAsset.m_Destroyed = true;
			m_Destroyed = true;
		}
	}
}
