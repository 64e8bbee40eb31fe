// Stand-in for Unity (UnityEngine): StandIn.Player, the player loop, scenes, prefabs and input that the host and tests drive (stand-in-only API).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
	public static partial class Player
	{
		public const float TimeStep = 1f / 30f;
		public static bool QuitRequested { get; set; }
		public static readonly List<string> OpenedUrls = new List<string>();
		public static readonly List<string> LoadedScenes = new List<string>();

		// Raised at the start of each frame, before Start/Update (UnitySendMessage is delivered here).
		public static event Action BeforeUpdate;
		// Raised at the end of each frame, after destroys and scene loads.
		public static event Action EndOfFrame;
		// Raised by Reset() after the engine is cleared, so other stand-ins can clear their own state.
		public static event Action Resetting;

		public static void Frame()
		{
			Time.s_frame++;
			Time.s_unscaled += TimeStep;
			Time.s_delta = TimeStep * Time.timeScale;
			Time.s_time += Time.s_delta;
			Input.BeginFrame();
			Debug.FlushPending(true);
			Raise(BeforeUpdate);
			Engine.RunStarts();
			Engine.RunUpdates("Update");
			Coroutines.Resume(false);
			Engine.RunUpdates("LateUpdate");
			Coroutines.Resume(true);
			Engine.RunDestroys();
			Engine.RunSceneLoads();
			Raise(EndOfFrame);
		}
		static void Raise(Action a)
		{
			if (a == null) return;
			foreach (Action h in a.GetInvocationList())
			{
				try { h(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
		public static void RunFor(float seconds)
		{
			double end = Time.s_unscaled + seconds - 1e-6;
			while (Time.s_unscaled < end) Frame();
		}
		// Runs frames until the condition holds (checked before each frame) or maxSeconds of frame time pass.
		public static bool RunUntil(Func<bool> condition, float maxSeconds = 60f)
		{
			double end = Time.s_unscaled + maxSeconds - 1e-6;
			while (!condition())
			{
				if (Time.s_unscaled >= end) return false;
				Frame();
			}
			return true;
		}

		// Destroys every object at once, forgets scenes, coroutines and input, time back to 0, Screen/Input
		// settings to defaults, PlayerPrefs reloaded from Settings.DataPath, Random seeded with 0, log handlers dropped.
		public static void Reset()
		{
			Engine.Clear();
			Time.s_time = Time.s_unscaled = 0;
			Time.s_delta = 0f;
			Time.s_frame = 0;
			Time.timeScale = 1f;
			Input.Clear();
			Input.multiTouchEnabled = true;
			Screen.fullScreen = true;
			Screen.sleepTimeout = -2;
			UnityEngine.Random.InitState(0);
			PlayerPrefs.Reload();
			Application.ClearLogHandlers();
			Debug.FlushPending(false);
			QuitRequested = false;
			OpenedUrls.Clear();
			LoadedScenes.Clear();
			Raise(Resetting);
		}

		// OnApplicationQuit to every object, then QuitRequested; PlayerPrefs are saved as Unity does.
		public static void Quit()
		{
			Engine.Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
			QuitRequested = true;
		}
		public static void Pause(bool paused)
		{
			Engine.Broadcast("OnApplicationPause", paused);
			if (paused) PlayerPrefs.Save();
		}

		// Roots (prefabs from NewPrefab) that Application.LoadLevelAdditive(name) instantiates.
		public static void RegisterScene(string name, params GameObject[] roots) { Engine.Scenes[name] = roots; }

		// An asset GameObject: no life cycle, not found, not updated; children parented under it become assets too.
		public static GameObject NewPrefab(string name)
		{
			GameObject g = new GameObject(name, true);
			Engine.Assets.Add(g);
			return g;
		}

		// ---- input for the next frame ----
		public static void PressKey(KeyCode key) { Input.s_next.Keys.Add(key); }
		public static void SetMouse(int button, bool down, Vector2 position)
		{
			Input.s_mouse = position;
			if (down) Input.s_next.MouseDown[button] = true; else Input.s_next.MouseUp[button] = true;
		}
		// Touches for the next frame; the first touch also drives mouse button 0 and mousePosition, as on a device.
		public static void SetTouches(params Touch[] touches)
		{
			Input.s_next.Touches = touches;
			if (touches.Length == 0) return;
			Touch t = touches[0];
			Input.s_mouse = t.position;
			if (t.phase == TouchPhase.Began) Input.s_next.MouseDown[0] = true;
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) Input.s_next.MouseUp[0] = true;
		}
		// NGUI-style events, sent at once with SendMessage (no receiver is fine).
		public static void Click(GameObject target)
		{
			target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		}
		public static void Drag(GameObject target, Vector2 delta)
		{
			target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		}
	}
}
