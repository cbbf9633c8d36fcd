// Stands in for UnityEngine.Input (keys, named buttons and axes, mouse, touches), fed by EngineHost from the device script.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public static class Input
	{
		static HashSet<object> held = new HashSet<object>(), down = new HashSet<object>(), up = new HashSet<object>();
		static HashSet<object> nextDown = new HashSet<object>(), nextUp = new HashSet<object>();
		static readonly Dictionary<string, KeyCode> buttonKeys = new Dictionary<string, KeyCode> { { "Cancel", KeyCode.Escape }, { "Submit", KeyCode.Return } };
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Vector3 mouse;
		internal static Touch[] touchList = new Touch[0];

		public static bool simulateMouseWithTouches = true;
		public static bool multiTouchEnabled = true;
		public static Vector2 mouseScrollDelta;

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool mousePresent { get { return !Application.isMobilePlatform; } }
		public static bool touchSupported { get { return Application.isMobilePlatform; } }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static string[] GetJoystickNames() { return (string[])EngineHost.JoystickNames.Clone(); }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		/// <summary>
		/// An unknown button name gives false here; Unity throws an ArgumentException for a button
		/// that is not set up.
		/// </summary>
		public static bool GetButton(string name) { return held.Contains(name) || buttonKeys.ContainsKey(name) && GetKey(buttonKeys[name]); }
		public static bool GetButtonDown(string name) { return down.Contains(name) || buttonKeys.ContainsKey(name) && GetKeyDown(buttonKeys[name]); }
		public static bool GetButtonUp(string name) { return up.Contains(name) || buttonKeys.ContainsKey(name) && GetKeyUp(buttonKeys[name]); }

		public static float GetAxis(string name)
		{
			float v;
			// An unknown axis gives 0 here; Unity throws an ArgumentException for an axis that is
			// not set up.
			return axes.TryGetValue(name, out v) ? v : 0f;
		}

		/// <summary>
		/// Raw and smoothed values are the same here; Unity's GetAxis eases key-driven axes toward
		/// their target over time, while GetAxisRaw does not.
		/// </summary>
		public static float GetAxisRaw(string name) { return GetAxis(name); }

		static KeyCode KeyFromName(string name)
		{
			KeyCode k;
			switch (name)
			{
			case "up": return KeyCode.UpArrow;
			case "down": return KeyCode.DownArrow;
			case "left": return KeyCode.LeftArrow;
			case "right": return KeyCode.RightArrow;
			case "enter": return KeyCode.KeypadEnter;
			}
			// An unknown key name gives KeyCode.None, so the key reads as not pressed; Unity
			// throws an ArgumentException.
			return Enum.TryParse(name.Replace(" ", string.Empty), true, out k) ? k : KeyCode.None;
		}

		internal static void Press(object key, bool isDown)
		{
			if (isDown ? held.Add(key) : held.Remove(key))
				(isDown ? nextDown : nextUp).Add(key);
		}

		internal static void BeginFrame()
		{
			down = nextDown;
			up = nextUp;
			nextDown = new HashSet<object>();
			nextUp = new HashSet<object>();
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
		}

		internal static void Reset()
		{
			held.Clear();
			down.Clear();
			up.Clear();
			nextDown.Clear();
			nextUp.Clear();
			axes.Clear();
			mouse = Vector3.zero;
			touchList = new Touch[0];
			simulateMouseWithTouches = true;
			mouseScrollDelta = Vector2.zero;
		}
	}
}
