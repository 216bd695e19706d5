// Stand-in for UnityEngine.Time: game time that the Host advances by one step a frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static float m_Time, m_FixedTime, m_DeltaTime, m_UnscaledTime, m_UnscaledDeltaTime, m_Realtime, m_LevelLoadTime;
        internal static int m_FrameCount;
        internal static bool m_InFixedTimeStep;

        public static float time { get { return m_InFixedTimeStep ? m_FixedTime : m_Time; } }
        public static float deltaTime { get { return m_InFixedTimeStep ? fixedDeltaTime : m_DeltaTime; } }
        public static float unscaledTime { get { return m_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return m_UnscaledDeltaTime; } }
        public static float realtimeSinceStartup { get { return m_Realtime; } }
        public static float fixedTime { get { return m_FixedTime; } }
        public static float timeSinceLevelLoad { get { return m_Time - m_LevelLoadTime; } }
        public static int frameCount { get { return m_FrameCount; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float timeScale { get; set; } = 1f;

        internal static void BeginFrame(float step)
        {
            m_FrameCount++;
            m_UnscaledDeltaTime = step;
            m_UnscaledTime += step;
            // realtimeSinceStartup advances by the step the host passes, not by the wall clock
            // that Unity reads.
            m_Realtime += step;
            m_DeltaTime = Mathf.Min(step, maximumDeltaTime) * timeScale;
            m_Time += m_DeltaTime;
        }

        internal static void LevelLoaded() { m_LevelLoadTime = m_Time; }

        internal static void Reset()
        {
            m_Time = m_FixedTime = m_DeltaTime = m_UnscaledTime = m_UnscaledDeltaTime = m_Realtime = m_LevelLoadTime = 0f;
            m_FrameCount = 0;
            m_InFixedTimeStep = false;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1f / 3f;
            timeScale = 1f;
        }
    }
}
