// Stand-in for the engine's Input (not the real engine): named buttons, keys, axes and the mouse, set by the host
// between frames; Down/Up hold for the frame after the change.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, Return, Alpha1, Alpha2, Keypad1, Keypad2, Keypad3, Keypad7, Keypad9, UpArrow, DownArrow, RightArrow, LeftArrow,
		A, B, C, D, E, F, G, H, I, J, L, N, P, Q, R, S, T, V, W, X, Z
	}

	public sealed class Input
	{
		// buttons (string), keys (KeyCode) and mouse buttons (int) held by the host, this frame and the frame before
		internal static HashSet<object> sHeld = new HashSet<object>(), sNow = new HashSet<object>(), sPrev = new HashSet<object>();
		internal static readonly Dictionary<string, float> sAxes = new Dictionary<string, float>();
		internal static Vector3 sMouse;
		static bool sCleared;

		internal static void NewFrame()
		{
			sPrev = sCleared ? new HashSet<object>(sHeld) : sNow;
			sNow = new HashSet<object>(sHeld);
			sCleared = false;
		}

		internal static void Reset()
		{
			sHeld.Clear();
			sNow.Clear();
			sPrev.Clear();
			sAxes.Clear();
			sMouse = Vector3.zero;
			sCleared = false;
		}

		static bool Down(object o) { return sNow.Contains(o) && !sPrev.Contains(o); }
		static bool Up(object o) { return !sNow.Contains(o) && sPrev.Contains(o); }

		static KeyCode Key(string name)
		{
			KeyCode k;
			Enum.TryParse(char.IsDigit(name[0]) ? "Alpha" + name : name, true, out k);
			return k;
		}

		public static Vector3 mousePosition { get { return sMouse; } }

		public static float GetAxis(string axisName)
		{
			float v;
			return !sCleared && sAxes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static bool GetButton(string buttonName) { return sNow.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return Down(buttonName); }
		public static bool GetButtonUp(string buttonName) { return Up(buttonName); }
		public static bool GetKey(KeyCode key) { return sNow.Contains(key); }
		public static bool GetKey(string name) { return GetKey(Key(name)); }
		public static bool GetKeyDown(KeyCode key) { return Down(key); }
		public static bool GetKeyDown(string name) { return Down(Key(name)); }
		public static bool GetKeyUp(KeyCode key) { return Up(key); }
		public static bool GetKeyUp(string name) { return Up(Key(name)); }
		public static bool GetMouseButton(int button) { return sNow.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return Down(button); }
		public static bool GetMouseButtonUp(int button) { return Up(button); }

		// nothing is held, pressed or released for the rest of the frame, and what is still held gives no Down after
		public static void ResetInputAxes()
		{
			sCleared = true;
			sNow = new HashSet<object>();
			sPrev = new HashSet<object>();
		}
	}
}
