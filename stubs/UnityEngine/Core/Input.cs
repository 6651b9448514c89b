// Stand-in for Unity's UnityEngine.Input (engine not rebuilt): keys, mouse and axes fed by the start program or tests (Simulate* members):
// a tap is down for one frame and up the next; a hold stays down until its release.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), tapped = new HashSet<KeyCode>(), pending = new HashSet<KeyCode>(),
			pendingHold = new HashSet<KeyCode>(), pendingRelease = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>(), pendingAxes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; set; }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Code(name)); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }

		static KeyCode Code(string name)
		{
			name = name.Replace(" ", "");
			if (name.Length == 1 && char.IsDigit(name[0])) name = "Alpha" + name;
			return Enum.TryParse(name, true, out KeyCode k) ? k : throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		/// <summary>Extra of the stand-in: the key goes down in the next frame and up in the one after.</summary>
		public static void SimulateKeyDown(KeyCode key) { pending.Add(key); }
		/// <summary>Extra of the stand-in: moves the mouse (screen pixels); a button >= 0 is clicked (down next frame, up the one after).</summary>
		public static void SimulateMouse(Vector3 position, int button = -1)
		{
			mousePosition = new Vector3(position.x, position.y, 0f); // as in Unity, z is 0
			if (button >= 0) pending.Add(KeyCode.Mouse0 + button);
		}
		/// <summary>Extra of the stand-in: the key goes down in the next frame and stays held until released.</summary>
		public static void SimulateKeyHold(KeyCode key) { pendingHold.Add(key); }
		/// <summary>Extra of the stand-in: a held key goes up in the next frame.</summary>
		public static void SimulateKeyRelease(KeyCode key) { pendingRelease.Add(key); }
		/// <summary>Extra of the stand-in: the mouse button goes down in the next frame and stays held until released.</summary>
		public static void SimulateMouseHold(int button) { SimulateKeyHold(KeyCode.Mouse0 + button); }
		/// <summary>Extra of the stand-in: a held mouse button goes up in the next frame.</summary>
		public static void SimulateMouseRelease(int button) { SimulateKeyRelease(KeyCode.Mouse0 + button); }
		/// <summary>Extra of the stand-in: an axis (e.g. "Mouse ScrollWheel") holds the value for the next frame.</summary>
		public static void SimulateAxis(string axisName, float value) { pendingAxes[axisName] = value; }

		internal static void NextFrame()
		{
			up.Clear();
			foreach (KeyCode k in tapped) { held.Remove(k); up.Add(k); }
			tapped.Clear();
			down.Clear();
			foreach (KeyCode k in pending) { held.Add(k); down.Add(k); tapped.Add(k); }
			pending.Clear();
			foreach (KeyCode k in pendingRelease) if (held.Remove(k)) up.Add(k);
			pendingRelease.Clear();
			foreach (KeyCode k in pendingHold) if (held.Add(k)) down.Add(k);
			pendingHold.Clear();
			axes.Clear();
			foreach (var a in pendingAxes) axes[a.Key] = a.Value;
			pendingAxes.Clear();
		}
		internal static void Reset()
		{
			held.Clear(); down.Clear(); up.Clear(); tapped.Clear(); pending.Clear(); pendingHold.Clear(); pendingRelease.Clear(); axes.Clear(); pendingAxes.Clear();
			mousePosition = Vector3.zero;
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
		Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}
}
