// Stand-in for Unity's Time: the clock that Engine.Step advances.
namespace UnityEngine
{
	public static class Time
	{
		private static float scale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value; }
		}

		internal static void Advance(float realDelta)
		{
			frameCount++;
			unscaledDeltaTime = realDelta;
			unscaledTime += realDelta;
			realtimeSinceStartup += realDelta;
			// No cap applies here, unlike Unity, which holds deltaTime at or under
			// Time.maximumDeltaTime.
			deltaTime = realDelta * scale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			scale = 1f;
			time = 0f;
			deltaTime = 0f;
			unscaledTime = 0f;
			unscaledDeltaTime = 0f;
			realtimeSinceStartup = 0f;
		}
	}
}
