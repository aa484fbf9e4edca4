// Stand-in for the Unity engine (UnityEngine.Time): the clock of EngineLoop's frames. Each frame advances by a fixed
// step (EngineLoop.FrameStep, default 1/30 s), so time is deterministic and not the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time, s_UnscaledTime, s_DeltaTime, s_UnscaledDeltaTime, s_TimeSinceLevelLoad, s_LevelLoadTime;
        internal static int s_FrameCount;
        static float s_TimeScale = 1f;

        public static float time { get { return s_Time; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        /// <summary>
        /// No smoothing is done here: the value equals deltaTime, where Unity averages it over
        /// recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return s_DeltaTime; } }
        public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
        /// <summary>
        /// Both give the frame clock, not a clock that moves in fixedDeltaTime steps as in Unity.
        /// </summary>
        public static float fixedTime { get { return s_Time; } }
        public static float fixedUnscaledTime { get { return s_UnscaledTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get { return s_FrameCount; } }
        public static int renderedFrameCount { get { return s_FrameCount; } }
        public static float captureFramerate { get; set; }
        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float step)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = step;
            s_DeltaTime = step * s_TimeScale;
            s_UnscaledTime += step;
            s_Time += s_DeltaTime;
        }

        internal static void ResetClock()
        {
            s_Time = s_UnscaledTime = s_DeltaTime = s_UnscaledDeltaTime = s_LevelLoadTime = 0f;
            s_FrameCount = 0;
            s_TimeScale = 1f;
        }
    }
}
