// Stand-in for UnityEngine.Input and its touch, key and gyroscope types: a device whose touches and
// keys are the host's, each held for one frame and lifted on the next; a touch given again while it
// is held goes on, moved to its new point.
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Quaternion attitude { get { return Quaternion.identity; } }
	}

	public static class Input
	{
		static readonly Gyroscope m_Gyro = new Gyroscope();
		static int touchFrame = -1, beganFrame = -1, keyFrame = -1;
		static Vector2 touchPosition;
		static KeyCode key;

		// The host's: a finger on the screen at a point, or a key down, for the next frame.
		public static void Touch(Vector2 position)
		{
			if (touchCount == 0) beganFrame = Time.frameCount + 1;
			touchPosition = position;
			touchFrame = Time.frameCount + 1;
		}

		public static void Press(KeyCode down)
		{
			key = down;
			keyFrame = Time.frameCount + 1;
		}

		// A new run of the engine starts with nothing held.
		internal static void Reset()
		{
			touchFrame = keyFrame = -1;
		}

		public static int touchCount { get { return Time.frameCount == touchFrame ? 1 : 0; } }

		public static Touch[] touches
		{
			get { return touchCount == 0 ? new Touch[0] : new[] { new Touch { position = touchPosition, phase = Time.frameCount == beganFrame ? TouchPhase.Began : TouchPhase.Moved } }; }
		}

		public static bool multiTouchEnabled { get; set; } = true;

		public static Gyroscope gyro { get { return m_Gyro; } }

		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }

		public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }

		public static bool anyKeyDown { get { return Time.frameCount == keyFrame; } }

		public static bool GetKeyUp(KeyCode up)
		{
			return up == key && Time.frameCount == keyFrame + 1;
		}
	}
}
