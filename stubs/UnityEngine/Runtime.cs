// Stand-in for Unity (UnityEngine): Time, Debug, Application, Screen, SystemInfo, Random, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		internal static double s_time, s_unscaled;
		internal static float s_delta;
		internal static int s_frame;
		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get { return s_delta; } }
		public static int frameCount { get { return s_frame; } }
		public static float timeScale { get; set; } = 1f;
	}

	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogException(Exception exception)
		{
			Exception e = exception is System.Reflection.TargetInvocationException t && t.InnerException != null ? t.InnerException : exception;
			Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? "");
		}

		// Messages logged off the main thread reach logMessageReceived at the start of the next frame, as in Unity.
		internal static int s_mainThread = Environment.CurrentManagedThreadId;
		static readonly Queue<Action> s_pending = new Queue<Action>();
		internal static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			if (!StandIn.Settings.Quiet) Console.WriteLine("[" + type + "] " + text + (type == LogType.Exception ? "\n" + stackTrace : ""));
			if (Environment.CurrentManagedThreadId == s_mainThread) Application.RaiseLog(text, stackTrace ?? "", type);
			else lock (s_pending) s_pending.Enqueue(() => Application.RaiseLog(text, stackTrace ?? "", type));
		}
		internal static void FlushPending(bool deliver)
		{
			s_mainThread = Environment.CurrentManagedThreadId;
			Action[] due;
			lock (s_pending) { due = s_pending.ToArray(); s_pending.Clear(); }
			if (deliver) foreach (Action a in due) a();
		}
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void ClearLogHandlers() { logMessageReceived = null; }
		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handlers = logMessageReceived;
			if (handlers == null) return;
			foreach (LogCallback h in handlers.GetInvocationList())
			{
				try { h(condition, stackTrace, type); }
				catch (Exception e) { Console.WriteLine("[Exception] in log handler: " + e); }
			}
		}

		/// <summary>
		/// The platform is fixed to Android, and isEditor below is fixed to false, unlike Unity,
		/// where both report where the player actually runs.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static string version { get { return StandIn.Settings.Version; } }
		public static string persistentDataPath { get { return StandIn.Settings.DataPath; } }
		public static SystemLanguage systemLanguage { get { return StandIn.Settings.SystemLanguage; } }
		public static NetworkReachability internetReachability { get { return StandIn.Settings.InternetReachability; } }

		/// <summary>
		/// Opens nothing: the URL is only recorded in StandIn.Player.OpenedUrls and printed unless
		/// Quiet, unlike Unity, which hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url)
		{
			StandIn.Player.OpenedUrls.Add(url);
			if (!StandIn.Settings.Quiet) Console.WriteLine("[OpenURL] " + url);
		}
		/// <summary>
		/// Only sets a flag on StandIn.Player, unlike Unity, where Quit closes the application.
		/// </summary>
		public static void Quit() { StandIn.Player.QuitRequested = true; }
		public static void LoadLevelAdditive(string name) { Engine.QueueScene(name, null); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.QueueScene(name, op);
			return op;
		}
	}

	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		public static int width { get { return StandIn.Settings.ScreenWidth; } }
		public static int height { get { return StandIn.Settings.ScreenHeight; } }
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = -2;
		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height }; }
		}
	}

	public static class SystemInfo
	{
		public static int systemMemorySize { get { return StandIn.Settings.SystemMemorySize; } }
		public static int graphicsMemorySize { get { return StandIn.Settings.GraphicsMemorySize; } }
		public static string deviceModel { get { return StandIn.Settings.DeviceModel; } }
		/// <summary>
		/// The device and graphics details below are fixed strings and numbers, unlike Unity, which
		/// reads them from the hardware it runs on.
		/// </summary>
		public static string deviceName { get { return "StandIn"; } }
		public static string operatingSystem { get { return "Android OS 8.1.0 / API-27"; } }
		public static string graphicsDeviceName { get { return "StandIn GPU"; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static string graphicsDeviceVendor { get { return "StandIn"; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static string graphicsDeviceVersion { get { return "OpenGL ES 3.0"; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static NPOTSupport npotSupport { get { return NPOTSupport.Full; } }
	}
	public enum NPOTSupport { None, Restricted, Full }

	public static class Random
	{
		/// <summary>
		/// Seeded with 0, so each run draws the same sequence until InitState is called, unlike
		/// Unity, which picks a different seed at startup.
		/// </summary>
		static System.Random s_rng = new System.Random(0);
		public static void InitState(int seed) { s_rng = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : s_rng.Next(min, max); }
		/// <summary>
		/// NextDouble stays below 1, so max itself is never returned, unlike Unity's float Range,
		/// which can return max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)s_rng.NextDouble() * (max - min); }
	}

	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}
		static Store s_store;
		static string s_folder;

		static string FilePath { get { return Path.Combine(StandIn.Settings.DataPath, "playerprefs.json"); } }
		static Store Current
		{
			get
			{
				if (s_store == null || s_folder != StandIn.Settings.DataPath) Reload();
				return s_store;
			}
		}
		internal static void Reload()
		{
			s_folder = StandIn.Settings.DataPath;
			string file = FilePath;
			s_store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) ?? new Store() : new Store();
		}
		static void Forget(string key) { Current.Ints.Remove(key); Current.Floats.Remove(key); Current.Strings.Remove(key); }

		public static void SetInt(string key, int value) { Forget(key); Current.Ints[key] = value; }
		public static void SetFloat(string key, float value) { Forget(key); Current.Floats[key] = value; }
		public static void SetString(string key, string value) { Forget(key); Current.Strings[key] = value ?? ""; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return Current.Ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { float v; return Current.Floats.TryGetValue(key, out v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Current.Strings.TryGetValue(key, out v) ? v : defaultValue; }
		public static bool HasKey(string key) { return Current.Ints.ContainsKey(key) || Current.Floats.ContainsKey(key) || Current.Strings.ContainsKey(key); }
		public static void DeleteKey(string key) { Forget(key); }
		public static void DeleteAll() { s_store = new Store(); s_folder = StandIn.Settings.DataPath; }
		public static void Save()
		{
			Store store = Current;
			Directory.CreateDirectory(StandIn.Settings.DataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
		}
	}
}
