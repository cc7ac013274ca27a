// Stand-in for the Unity engine: Input (touches, keys, mouse as the host sets them), Touch, TouchPhase, KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { Escape = 27 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] _touches = new Touch[0];
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static bool mouseDown;

		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static int touchCount { get { return _touches.Length; } }
		public static Touch GetTouch(int index) { return _touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static Vector3 mousePosition { get; private set; }

		// Host API. Touches stay until set again (none = no finger); a key press or a mouse
		// button press counts during the next frame only.
		public static void SetTouches(params Touch[] touches) { _touches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }
		public static void PressKey(KeyCode key) { keysDown.Add(key); }
		public static void SetMouse(Vector3 position, bool buttonDownThisFrame) { mousePosition = position; mouseDown = buttonDownThisFrame; }

		// Called by the engine at the end of each frame.
		public static void EndFrame() { keysDown.Clear(); mouseDown = false; }

		public static void ResetForTests() { _touches = new Touch[0]; EndFrame(); mousePosition = Vector3.zero; }
	}
}
