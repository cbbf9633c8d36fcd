// Stands in for UnityEngine.Time: a fixed step a frame, scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 1f / 60f;
		static float levelLoadTime;

		public static float timeScale = 1f;
		public static float deltaTime { get; private set; } = Step;
		public static float unscaledDeltaTime { get { return Step; } }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Grows a fixed step per frame here; Unity reads the real clock.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static int frameCount { get; private set; }

		internal static void BeginFrame()
		{
			frameCount++;
			deltaTime = Step * timeScale;
		}

		internal static void EndFrame()
		{
			time += deltaTime;
			unscaledTime += Step;
		}

		internal static void LevelLoaded() { levelLoadTime = time; }

		internal static void Reset()
		{
			timeScale = 1f;
			deltaTime = Step;
			time = unscaledTime = levelLoadTime = 0f;
			frameCount = 0;
		}
	}
}
