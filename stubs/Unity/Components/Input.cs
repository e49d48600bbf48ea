// Stand-in for Unity's Input: no keyboard, touch or gyroscope input ever arrives; the pointer stays where it was last put.
namespace UnityEngine
{
	public static class Input
	{
		private static readonly Gyroscope gyroscope = new Gyroscope();

		/// The pointer's position on the screen in pixels; (0, 0) until something moves it.
		public static Vector3 mousePosition { get; set; }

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
