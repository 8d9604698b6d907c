// Stand-in for the Unity engine's input and screen (Input, Touch, KeyCode, Screen, SleepTimeout).
// The host sets the pointer, keys, axes and acceleration; one touch follows the pointer while its
// button is down.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None,
		Space,
		R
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
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class Input
	{
		private static Vector3 pointer;
		private static Vector3 framePointer;
		private static bool pointerDown;
		private static bool frameDown;
		private static Touch[] frameTouches = new Touch[0];
		private static readonly HashSet<KeyCode> pressedKeys = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> frameKeys = new HashSet<KeyCode>();
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 acceleration = new Vector3(0f, 0f, -1f);

		public static Vector3 mousePosition
		{
			get { return framePointer; }
		}

		public static Touch[] touches
		{
			get { return frameTouches; }
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && frameDown;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return frameKeys.Contains(key);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static void ResetInputAxes()
		{
			axes.Clear();
			frameKeys.Clear();
		}

		/// <summary>Host: moves the pointer (mouse and first touch) to a screen point.</summary>
		public static void SetPointer(Vector3 position)
		{
			pointer = position;
		}

		/// <summary>Host: puts the pointer's button down or up.</summary>
		public static void SetButton(bool down)
		{
			pointerDown = down;
		}

		/// <summary>Host: the key goes down for the next frame.</summary>
		public static void PressKey(KeyCode key)
		{
			pressedKeys.Add(key);
		}

		/// <summary>Host: what GetAxis reads for that axis.</summary>
		public static void SetAxis(string axisName, float value)
		{
			axes[axisName] = value;
		}

		internal static void BeginFrame()
		{
			frameKeys.Clear();
			frameKeys.UnionWith(pressedKeys);
			pressedKeys.Clear();
			Touch touch = new Touch { position = pointer };
			if (pointerDown)
			{
				touch.phase = !frameDown ? TouchPhase.Began : (pointer != framePointer ? TouchPhase.Moved : TouchPhase.Stationary);
				frameTouches = new Touch[] { touch };
			}
			else
			{
				touch.phase = TouchPhase.Ended;
				frameTouches = frameDown ? new Touch[] { touch } : new Touch[0];
			}
			frameDown = pointerDown;
			framePointer = pointer;
		}

		internal static void Reset()
		{
			pointer = framePointer = Vector3.zero;
			pointerDown = frameDown = false;
			frameTouches = new Touch[0];
			pressedKeys.Clear();
			frameKeys.Clear();
			axes.Clear();
			acceleration = new Vector3(0f, 0f, -1f);
		}
	}
}
