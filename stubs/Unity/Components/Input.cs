// Stand-in for Unity's Input: no keyboard, mouse, touch or gyroscope input ever arrives.
namespace UnityEngine
{
	public static class Input
	{
		private static readonly Gyroscope gyroscope = new Gyroscope();

		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		public static Gyroscope gyro
		{
			get { return gyroscope; }
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return false;
		}
	}

	/// The device has no gyroscope: enabling it is remembered, and the attitude stays level.
	public class Gyroscope
	{
		public bool enabled { get; set; }

		public Quaternion attitude
		{
			get { return Quaternion.identity; }
		}
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}
}
