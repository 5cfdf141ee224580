// Stand-in for the Unity engine (UnityEngine): simulated time, advanced by the host's frames.
namespace UnityEngine {
	public static class Time {
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }

		/// <summary>
		/// Time moves only through Advance, so even realtimeSinceStartup counts simulated frames
		/// rather than Unity's real clock.
		/// </summary>
		internal static void Advance(float dt) {
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			frameCount++;
		}

		internal static void Reset() {
			time = deltaTime = realtimeSinceStartup = unscaledTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
