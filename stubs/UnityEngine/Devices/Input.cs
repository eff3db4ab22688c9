// Stand-in for UnityEngine's Input, Touch, TouchPhase, KeyCode and Gyroscope: fed by the player.
// As on a phone, the first touch drives the mouse (position, buttons) and a touch that begins on a
// collider sends OnMouseDown to its object (OnMouseUp when it ends).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Quaternion attitude { get; set; } = Quaternion.identity;
	}

	public static class Input
	{
		static Touch[] current = new Touch[0];
		static readonly Dictionary<KeyCode, bool> keys = new Dictionary<KeyCode, bool>(); // true: pressed this frame; false: released this frame
		static Vector3 mouse;

		public static Gyroscope gyro { get; } = new Gyroscope();
		public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Portrait;

		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static Touch GetTouch(int index) { return current[index]; }

		public static Vector3 mousePosition { get { return current.Length > 0 ? (Vector3)current[0].position : mouse; } }

		static bool AnyPhase(params TouchPhase[] phases)
		{
			foreach (Touch t in current)
			{
				if (System.Array.IndexOf(phases, t.phase) >= 0)
				{
					return true;
				}
			}
			return false;
		}

		public static bool GetMouseButtonDown(int button) { return button == 0 && AnyPhase(TouchPhase.Began); }
		public static bool GetMouseButtonUp(int button) { return button == 0 && AnyPhase(TouchPhase.Ended, TouchPhase.Canceled); }

		public static bool GetKeyDown(KeyCode key) { bool down; return keys.TryGetValue(key, out down) && down; }
		public static bool GetKeyUp(KeyCode key) { bool down; return keys.TryGetValue(key, out down) && !down; }

		// Host: the touches of the next frame. A Moved touch without a delta gets the move from
		// the same finger's last position. Began/Moved become Stationary after one frame; Ended
		// and Canceled touches go away after one frame.
		public static void SetTouches(params Touch[] touches)
		{
			for (int i = 0; i < touches.Length; i++)
			{
				foreach (Touch old in current)
				{
					if (old.fingerId == touches[i].fingerId && touches[i].deltaPosition == Vector2.zero && touches[i].phase == TouchPhase.Moved)
					{
						touches[i].deltaPosition = touches[i].position - old.position;
					}
				}
				if (touches[i].tapCount == 0)
				{
					touches[i].tapCount = 1;
				}
			}
			current = (Touch[])touches.Clone();
			if (current.Length > 0)
			{
				mouse = current[0].position;
			}
			StandIn.DeviceRunner.Ensure();
		}

		// Host: the key goes down in the next frame (GetKeyDown, GetKey) and up in the frame after (GetKeyUp).
		public static void PressKey(KeyCode key)
		{
			keys[key] = true;
			StandIn.DeviceRunner.Ensure();
		}

		internal static void EndFrame()
		{
			List<Touch> next = new List<Touch>();
			foreach (Touch t in current)
			{
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					continue;
				}
				Touch s = t;
				s.phase = TouchPhase.Stationary;
				s.deltaPosition = Vector2.zero;
				next.Add(s);
			}
			current = next.ToArray();
			foreach (KeyCode k in new List<KeyCode>(keys.Keys))
			{
				if (keys[k])
				{
					keys[k] = false;
				}
				else
				{
					keys.Remove(k);
				}
			}
		}
	}
}
