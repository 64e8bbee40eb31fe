// Stand-in for Unity (UnityEngine): StandIn.Settings, the device facts and folders the stand-in engine reports (stand-in-only API).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace StandIn
{
	public static partial class Settings
	{
		static string s_dataPath;

		// Application.persistentDataPath: env BRAVAVO_DATA, else a fresh folder under the temp dir; created when set or first read.
		public static string DataPath
		{
			get
			{
				if (s_dataPath == null)
				{
					string env = Environment.GetEnvironmentVariable("BRAVAVO_DATA");
					DataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "bravavo-" + Guid.NewGuid().ToString("N").Substring(0, 8)) : env;
				}
				return s_dataPath;
			}
			set
			{
				s_dataPath = Path.GetFullPath(value);
				Directory.CreateDirectory(s_dataPath);
			}
		}
		// Folder Resources.Load reads (env BRAVAVO_RESOURCES); null: nothing to load.
		public static readonly string ResourcesPath = Environment.GetEnvironmentVariable("BRAVAVO_RESOURCES");
		public const string Version = "1.0";
		public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public const int ScreenWidth = 1280, ScreenHeight = 720, GraphicsMemorySize = 512;
		// The phone's memory in MB (a test may stand in a smaller phone).
		public static int SystemMemorySize { get; set; } = 2048;
		public const string DeviceModel = "StandIn";
		// Host name -> "127.0.0.1:port" (env BRAVAVO_HOSTS="a.example=127.0.0.1:5000;b.example=127.0.0.1:5001").
		public static readonly Dictionary<string, string> HostMap = ParseHosts(Environment.GetEnvironmentVariable("BRAVAVO_HOSTS"));
		static Dictionary<string, string> ParseHosts(string spec)
		{
			Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string pair in (spec ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = pair.Split('=');
				if (kv.Length == 2) map[kv[0].Trim()] = kv[1].Trim();
			}
			return map;
		}
		// The URL to really fetch: a host mapped to a loopback address goes there over http; loopback stays;
		// any other http(s) host is refused (InvalidOperationException). Other schemes are returned unchanged.
		public static string MapUrl(string url)
		{
			Uri uri = new Uri(url);
			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return url;
			string target;
			if (HostMap.TryGetValue(uri.Host, out target) && new Uri("http://" + target).IsLoopback)
				return "http://" + target + uri.PathAndQuery;
			if (uri.IsLoopback) return url;
			throw new InvalidOperationException("Host not reachable from the stand-in network: " + uri.Host);
		}
		// Silences the console echo of Debug.Log* (logMessageReceived still gets every message).
		public static bool Quiet { get; set; }
	}
}
