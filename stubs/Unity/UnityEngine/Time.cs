// Stand-in for UnityEngine: Time, game time that moves by a fixed step each frame of EngineLoop.
namespace UnityEngine
{
	public static class Time
	{
		internal static float s_Time;
		internal static float s_UnscaledTime;
		internal static float s_DeltaTime;
		internal static float s_FixedTime;
		internal static float s_LevelLoadTime;
		internal static int s_FrameCount;
		internal static bool s_InFixedStep;
		static float s_TimeScale = 1f;
		static float s_FixedDeltaTime = 0.02f;

		public static float time { get { return s_InFixedStep ? s_FixedTime : s_Time; } }
		public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }
		/// <summary>
		/// Returns the value the frame loop stored, not a reading of the wall clock as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
		public static float fixedTime { get { return s_FixedTime; } }
		public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
		public static int frameCount { get { return s_FrameCount; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }
		public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; } }

		internal static void Reset()
		{
			s_Time = s_UnscaledTime = s_DeltaTime = s_FixedTime = s_LevelLoadTime = 0f;
			s_FrameCount = 0;
			s_InFixedStep = false;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
		}
	}
}
