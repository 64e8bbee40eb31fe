// Stand-in for Unity (UnityEngine): WWW, Caching and AssetBundle.
// - WWW fetches on a background task; isDone/progress/error/bytes/text as in Unity. file:// URLs
//   read the file. http(s) URLs go through StandIn.Settings.MapUrl to the content server on
//   127.0.0.1 (no proxy, no redirects followed); a refused host or a failed request gives the
//   exception's message as error, an HTTP error status gives "404 Not Found"-style error with the
//   body still in bytes. responseHeaders holds "STATUS" ("HTTP/1.1 200 OK") and the response headers.
// - Caching keeps one file per URL and version in <persistentDataPath>/UnityCache. With a non-zero
//   crc, LoadFromCacheOrDownload refetches a cached entry whose CRC-32 differs, and fails with
//   "CRC Mismatch..." when the fetched bytes differ too.
// - A bundle's bytes are opaque. LoadAsset gives, per name and type, one placeholder named after the
//   asset: a TextAsset, a 2x2 Texture2D, a 1 s silent AudioClip or a prefab GameObject (other types:
//   null). When the bytes are a JSON object, only its keys are assets and a TextAsset gets the
//   key's text (a non-string value as raw JSON); otherwise every name is there with empty text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = false });

		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		readonly string _url;
		readonly ManualResetEventSlim _finished = new ManualResetEventSlim();
		long _read, _length = -1;
		byte[] _bytes;
		string _error;
		Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		AssetBundle _bundle;

		public WWW(string url) : this(url, false)
		{
			Start(() => Fetch(url));
		}

		WWW(string url, bool unused)
		{
			_url = url;
		}

		void Start(Func<Task> work)
		{
			Task.Run(async () =>
			{
				try
				{
					await work();
				}
				catch (Exception e)
				{
					_error = e is OperationCanceledException ? "Aborted" : e.Message;
				}
				finally
				{
					_finished.Set();
				}
			});
		}

		async Task Fetch(string url)
		{
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = new Uri(url).LocalPath;
				if (!File.Exists(path))
				{
					_error = "Couldn't open file " + path;
					return;
				}
				_bytes = await File.ReadAllBytesAsync(path, _cancel.Token);
				_read = _bytes.Length;
				return;
			}
			if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				_error = "<url> malformed";
				return;
			}
			using (HttpResponseMessage r = await Client.GetAsync(StandIn.Settings.MapUrl(url), HttpCompletionOption.ResponseHeadersRead, _cancel.Token))
			{
				var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				headers["STATUS"] = "HTTP/" + r.Version + " " + (int)r.StatusCode + " " + r.ReasonPhrase;
				foreach (var h in r.Headers)
					headers[h.Key] = string.Join(", ", h.Value);
				foreach (var h in r.Content.Headers)
					headers[h.Key] = string.Join(", ", h.Value);
				_headers = headers;
				_length = r.Content.Headers.ContentLength ?? -1;
				var buffer = new MemoryStream();
				using (Stream s = await r.Content.ReadAsStreamAsync(_cancel.Token))
				{
					byte[] chunk = new byte[16384];
					int n;
					while ((n = await s.ReadAsync(chunk, 0, chunk.Length, _cancel.Token)) > 0)
					{
						buffer.Write(chunk, 0, n);
						Interlocked.Add(ref _read, n);
					}
				}
				_bytes = buffer.ToArray();
				if (!r.IsSuccessStatusCode)
					_error = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
		}

		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0)
		{
			WWW w = new WWW(url, false);
			string entry = Caching.EntryPath(url, version);
			w.Start(async () =>
			{
				byte[] data = File.Exists(entry) ? File.ReadAllBytes(entry) : null;
				if (data == null || crc != 0 && Crc32(data) != crc)
				{
					await w.Fetch(url);
					if (w._error != null)
						return;
					data = w._bytes;
					if (crc != 0 && Crc32(data) != crc)
					{
						w._error = "CRC Mismatch. Provided " + crc + ", calculated " + Crc32(data) + " from data. Will not load AssetBundle '" + url + "'";
						return;
					}
					Caching.Store(entry, data);
				}
				w._bytes = data;
				w._read = data.Length;
			});
			return w;
		}

		internal static uint Crc32(byte[] data)
		{
			uint c = 0xFFFFFFFF;
			foreach (byte b in data)
			{
				c ^= b;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			}
			return ~c;
		}

		// Frames here take no time, so a frame that asks about an unfinished request waits for it up
		// to 50 ms, as a device frame would pass while the data comes in. As in Unity, a request is
		// never done when first asked (it cannot finish within the frame that made it).
		bool _asked;
		public override bool keepWaiting { get { return !isDone; } }
		public bool isDone { get { if (!_asked) { _asked = true; return false; } return _finished.IsSet || _finished.Wait(50); } }
		public float progress { get { return _finished.IsSet ? 1f : _length > 0 ? (float)Interlocked.Read(ref _read) / _length : 0f; } }
		public int bytesDownloaded { get { return (int)Interlocked.Read(ref _read); } }
		public string error { get { return _finished.IsSet ? _error : null; } }
		public byte[] bytes { get { return _finished.IsSet ? _bytes ?? new byte[0] : null; } }
		public Dictionary<string, string> responseHeaders { get { return _headers; } }

		public string text
		{
			get { return _finished.IsSet && _bytes != null ? Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF') : ""; }
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			tex.LoadImage(bytes);
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (_bundle == null && _finished.IsSet && _error == null)
					_bundle = new AssetBundle(_bytes ?? new byte[0], Path.GetFileName(new Uri(_url).AbsolutePath));
				return _bundle;
			}
		}

		public void Dispose()
		{
			_cancel.Cancel();
		}
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }

		static string Root { get { return Path.Combine(Application.persistentDataPath, "UnityCache"); } }

		internal static string EntryPath(string url, int version)
		{
			return Path.Combine(Root, Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))), version.ToString());
		}

		// Storing a version replaces the URL's other versions.
		internal static void Store(string entry, byte[] data)
		{
			string dir = Path.GetDirectoryName(entry);
			if (Directory.Exists(dir))
				Directory.Delete(dir, true);
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(entry, data);
		}

		public static bool IsVersionCached(string url, int version)
		{
			return File.Exists(EntryPath(url, version));
		}

		public static bool CleanCache()
		{
			if (Directory.Exists(Root))
				Directory.Delete(Root, true);
			return true;
		}
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, string> _texts;
		readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		internal AssetBundle(byte[] data, string name)
		{
			this.name = name;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(data))
				{
					if (doc.RootElement.ValueKind == JsonValueKind.Object)
					{
						_texts = new Dictionary<string, string>();
						foreach (JsonProperty p in doc.RootElement.EnumerateObject())
							_texts[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
					}
				}
			}
			catch (JsonException)
			{
			}
		}

		public Object LoadAsset(string name, Type type)
		{
			if (_texts != null && !_texts.ContainsKey(name))
				return null;
			string key = name + "|" + type.FullName;
			Object o;
			if (!_loaded.TryGetValue(key, out o) || o == null)
			{
				o = Placeholder(name, type);
				if (o != null)
					o.name = name;
				_loaded[key] = o;
			}
			return o;
		}

		Object Placeholder(string name, Type type)
		{
			string text;
			if (type.IsAssignableFrom(typeof(TextAsset)))
				return new TextAsset(_texts != null && _texts.TryGetValue(name, out text) ? text : "");
			if (type.IsAssignableFrom(typeof(Texture2D)))
				return new Texture2D(2, 2, TextureFormat.ARGB32, false);
			if (type == typeof(AudioClip))
				return AudioClip.Create(name, 44100, 1, 44100, false);
			if (type == typeof(GameObject))
				return StandIn.Player.NewPrefab(name);
			return null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object o in _loaded.Values)
					if (o != null)
						Object.Destroy(o);
			_loaded.Clear();
			Object.Destroy(this);
		}
	}
}
