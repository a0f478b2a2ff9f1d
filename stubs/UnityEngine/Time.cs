// Stand-in for UnityEngine.Time: a simulated clock advanced one fixed step per frame by the engine loop.
namespace UnityEngine
{
	public static class Time
	{
		internal static float scaledTime;
		internal static float unscaledNow;
		internal static float scaledDelta;
		internal static float unscaledDelta;
		internal static int frames;
		static float scale = 1f;

		internal static void Reset()
		{
			scaledTime = unscaledNow = scaledDelta = unscaledDelta = 0f;
			frames = 0;
			scale = 1f;
		}

		// One frame of the simulated clock: 1/targetFrameRate seconds (60 fps when unset).
		internal static void Advance()
		{
			int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
			unscaledDelta = 1f / rate;
			scaledDelta = unscaledDelta * scale;
			unscaledNow += unscaledDelta;
			scaledTime += scaledDelta;
			frames++;
		}

		public static float time { get { return scaledTime; } }
		public static float deltaTime { get { return scaledDelta; } }
		public static float unscaledTime { get { return unscaledNow; } }
		public static float unscaledDeltaTime { get { return unscaledDelta; } }
		public static float realtimeSinceStartup { get { return unscaledNow; } }
		public static int frameCount { get { return frames; } }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}
	}
}
