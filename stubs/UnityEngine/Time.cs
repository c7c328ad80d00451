// Part of the stand-in for Unity: time and the things a coroutine can wait on.
using System.Collections;
using EngineRuntime;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)Loop.s_Time; } }
        public static float deltaTime { get { return Loop.s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return Loop.s_UnscaledDeltaTime; } }
        public static float realtimeSinceStartup { get { return (float)Loop.s_Realtime; } }
        public static float timeScale
        {
            get { return Loop.s_TimeScale; }
            set { Loop.s_TimeScale = value < 0f ? 0f : value; }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal object m_Wait;
        internal int m_Frame;
        internal double m_ResumeAt;
        internal bool m_EndOfFrame;
        internal bool m_Done;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal AsyncOperation(bool done) { m_Done = done; }

        public bool isDone { get { return m_Done; } }
    }
}
