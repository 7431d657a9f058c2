// Stand-in for the Unity engine: Time, advanced by Engine.Step.
namespace UnityEngine
{
    /// <summary>
    /// Unity's Time has more members, such as fixedTime, realtimeSinceStartup and
    /// timeSinceLevelLoad. This stub exposes only the ones below.
    /// </summary>
    public static class Time
    {
        internal static double s_Time, s_UnscaledTime, s_FixedTime, s_FixedUnscaledTime, s_Realtime, s_LevelStart;
        internal static float s_Delta, s_UnscaledDelta;
        internal static bool s_InFixed;
        internal static int s_FrameCount, s_FixedCount;
        static float s_TimeScale = 1f;
        static float s_FixedDelta = 0.02f;
        static float s_MaxDelta = 0.3333333f;

        public static float time { get { return (float)(s_InFixed ? s_FixedTime : s_Time); } }
        public static double timeAsDouble { get { return s_InFixed ? s_FixedTime : s_Time; } }
        public static float deltaTime { get { return s_InFixed ? s_FixedDelta : s_Delta; } }
        public static float unscaledTime { get { return (float)(s_InFixed ? s_FixedUnscaledTime : s_UnscaledTime); } }
        public static float unscaledDeltaTime { get { return s_InFixed ? s_FixedDelta : s_UnscaledDelta; } }
        public static int frameCount { get { return s_FrameCount; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDelta; }
            set { s_FixedDelta = value > 0.0001f ? value : 0.0001f; }
        }

        public static float maximumDeltaTime
        {
            get { return s_MaxDelta; }
            set { s_MaxDelta = value; }
        }

        internal static void BeginFrame(float dt)
        {
            s_FrameCount++;
            s_UnscaledDelta = dt;
            s_Delta = System.Math.Min(dt, s_MaxDelta) * s_TimeScale;
            s_Time += s_Delta;
            s_UnscaledTime += dt;
            s_Realtime += dt;
        }

        internal static void BeginFixed()
        {
            s_FixedCount++;
            s_FixedTime += s_FixedDelta;
            s_FixedUnscaledTime = s_UnscaledTime;
            s_InFixed = true;
        }

        internal static void EndFixed() { s_InFixed = false; }

        internal static void ResetState()
        {
            s_Time = s_UnscaledTime = s_FixedTime = s_FixedUnscaledTime = s_Realtime = s_LevelStart = 0;
            s_Delta = s_UnscaledDelta = 0f;
            s_InFixed = false;
            s_FrameCount = s_FixedCount = 0;
            s_TimeScale = 1f;
            s_FixedDelta = 0.02f;
            s_MaxDelta = 0.3333333f;
        }
    }
}
