// Stand-in for Unity (UnityEngine): Input, Touch, KeyCode, TouchPhase; set per frame through StandIn.Player.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// One frame of input: StandIn.Player fills s_next; Frame() makes it the current frame's state.
		internal sealed class State
		{
			internal readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
			internal readonly bool[] MouseDown = new bool[3], MouseUp = new bool[3], MouseHeld = new bool[3];
			internal Touch[] Touches = new Touch[0];
		}
		internal static State s_next = new State(), s_now = new State();
		internal static Vector3 s_mouse;

		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get { return s_mouse; } }
		public static bool GetKey(KeyCode key) { return s_now.Keys.Contains(key); }
		/// <summary>
		/// GetKeyUp here gives the same answer as GetKey, true in every frame the key is in the
		/// set, while Unity's GetKeyUp is true only in the frame the key is released.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return s_now.Keys.Contains(key); }
		public static bool GetMouseButton(int button) { return s_now.MouseDown[button] || s_now.MouseHeld[button] && !s_now.MouseUp[button]; }
		public static bool GetMouseButtonDown(int button) { return s_now.MouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return s_now.MouseUp[button]; }
		public static bool GetButtonDown(string buttonName) { return GetMouseButtonDown(Button(buttonName)); }
		public static bool GetButtonUp(string buttonName) { return GetMouseButtonUp(Button(buttonName)); }
		static int Button(string name)
		{
			if (name != "Fire1") throw new System.ArgumentException("Input Button " + name + " is not setup.");
			return 0;
		}
		public static int touchCount { get { return s_now.Touches.Length; } }
		public static Touch GetTouch(int index) { return s_now.Touches[index]; }
		public static Touch[] touches { get { return (Touch[])s_now.Touches.Clone(); } }

		internal static void BeginFrame()
		{
			s_now = s_next;
			s_next = new State();
			for (int i = 0; i < 3; i++) s_next.MouseHeld[i] = (s_now.MouseHeld[i] || s_now.MouseDown[i]) && !s_now.MouseUp[i];
		}
		internal static void Clear() { s_next = new State(); s_now = new State(); s_mouse = Vector3.zero; }
	}
}
