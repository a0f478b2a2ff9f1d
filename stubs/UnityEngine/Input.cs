// Stand-in for UnityEngine.Input and its touch, key and gyroscope types: a device with no touches,
// no keys down and no pointer movement.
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

		public static int touchCount { get { return 0; } }

		public static Touch[] touches { get { return new Touch[0]; } }

		public static bool multiTouchEnabled { get; set; } = true;

		public static Gyroscope gyro { get { return m_Gyro; } }

		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }

		public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }

		public static bool anyKeyDown { get { return false; } }

		public static bool GetKeyUp(KeyCode key)
		{
			return false;
		}
	}
}
