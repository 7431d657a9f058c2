// Stand-in for the Unity engine: ParticleSystem (settings and play state only, no particles are simulated).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a particle system's settings and a play clock but simulates no particles: MainModule
    /// and EmissionModule are views that write straight into the owning ParticleSystem's fields,
    /// and Play, Pause, Stop and Simulate move a clock read from Time, from which isPlaying,
    /// IsAlive and time are worked out.
    /// </summary>
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// Only constants are held here; a mode of Curve or TwoCurves can be set but carries no
        /// curve, unlike Unity, whose MinMaxCurve also stores animation curves and a multiplier.
        /// </summary>
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] ParticleSystemCurveMode m_Mode;
            [SerializeField] float m_Min, m_Max;

            public MinMaxCurve(float constant) { m_Mode = ParticleSystemCurveMode.Constant; m_Min = constant; m_Max = constant; }
            public MinMaxCurve(float min, float max) { m_Mode = ParticleSystemCurveMode.TwoConstants; m_Min = min; m_Max = max; }

            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float constant { get { return m_Max; } set { m_Min = value; m_Max = value; } }
            public float constantMin { get { return m_Min; } set { m_Min = value; } }
            public float constantMax { get { return m_Max; } set { m_Max = value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] Color m_Min, m_Max;

            public MinMaxGradient(Color color) { m_Min = color; m_Max = color; }
            public MinMaxGradient(Color min, Color max) { m_Min = min; m_Max = max; }

            public Color color { get { return m_Max; } set { m_Min = value; m_Max = value; } }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        [Serializable]
        public struct Burst
        {
            [SerializeField] float m_Time;
            [SerializeField] MinMaxCurve m_Count;
            [SerializeField] int m_Cycles;
            [SerializeField] float m_Interval;

            public Burst(float time, short count) : this(time, (float)count) { }
            public Burst(float time, short minCount, short maxCount) : this(time, new MinMaxCurve(minCount, maxCount)) { }
            public Burst(float time, float count) : this(time, new MinMaxCurve(count)) { }
            public Burst(float time, MinMaxCurve count) { m_Time = time; m_Count = count; m_Cycles = 1; m_Interval = 0.01f; }

            public float time { get { return m_Time; } set { m_Time = value; } }
            public MinMaxCurve count { get { return m_Count; } set { m_Count = value; } }
            public short minCount { get { return (short)m_Count.constantMin; } set { m_Count.constantMin = value; } }
            public short maxCount { get { return (short)m_Count.constantMax; } set { m_Count.constantMax = value; } }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_PS;
            internal MainModule(ParticleSystem ps) { m_PS = ps; }

            public float duration { get { return m_PS.m_Duration; } set { m_PS.m_Duration = value; } }
            public bool loop { get { return m_PS.m_Loop; } set { m_PS.m_Loop = value; } }
            public bool playOnAwake { get { return m_PS.m_PlayOnAwake; } set { m_PS.m_PlayOnAwake = value; } }
            public MinMaxCurve startSize { get { return m_PS.m_StartSize; } set { m_PS.m_StartSize = value; } }
            public MinMaxCurve startLifetime { get { return m_PS.m_StartLifetime; } set { m_PS.m_StartLifetime = value; } }
            public MinMaxGradient startColor { get { return m_PS.m_StartColor; } set { m_PS.m_StartColor = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_PS;
            internal EmissionModule(ParticleSystem ps) { m_PS = ps; }

            public bool enabled { get { return m_PS.m_EmissionEnabled; } set { m_PS.m_EmissionEnabled = value; } }
            public int burstCount
            {
                get { return m_PS.m_Bursts.Length; }
                set { Array.Resize(ref m_PS.m_Bursts, Math.Max(0, value)); }
            }

            public void SetBursts(Burst[] bursts) { SetBursts(bursts, bursts == null ? 0 : bursts.Length); }

            public void SetBursts(Burst[] bursts, int size)
            {
                m_PS.m_Bursts = new Burst[Math.Max(0, size)];
                if (bursts != null) Array.Copy(bursts, m_PS.m_Bursts, Math.Min(size, bursts.Length));
            }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] MinMaxCurve m_StartSize = 1f;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] float m_SimSpeed = 1f;
        [SerializeField] bool m_Unscaled;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] Burst[] m_Bursts = new Burst[0];

        [NonSerialized] bool m_Playing, m_Paused, m_Emitting;
        [NonSerialized] double m_StartedAt, m_StopAt;
        [NonSerialized] float m_SimTime;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        double Clock { get { return m_Unscaled ? Time.s_UnscaledTime : Time.s_Time; } }

        float Elapsed
        {
            get
            {
                if (m_Paused || !m_Playing) return m_SimTime;
                return m_SimTime + (float)((Clock - m_StartedAt) * m_SimSpeed);
            }
        }

        /// <summary>Playing while it emits (a non-looping system for its duration) and its last particles live.</summary>
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused) return false;
                if (m_Emitting && m_Loop) return true;
                double end = m_Emitting ? m_Duration + m_StartLifetime.constantMax : m_StopAt;
                if (Elapsed < end) return true;
                m_Playing = false;
                return false;
            }
        }

        public float time
        {
            get { float t = Elapsed; return m_Loop ? t % Math.Max(m_Duration, 0.0001f) : Math.Min(t, m_Duration); }
            set { m_SimTime = value; m_StartedAt = Clock; }
        }

        // compatibility members of the older API
        public float duration { get { return m_Duration; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float startSize { get { return m_StartSize.constant; } set { m_StartSize = value; } }
        public Color startColor { get { return m_StartColor.color; } set { m_StartColor = value; } }
        public float startLifetime { get { return m_StartLifetime.constant; } set { m_StartLifetime = value; } }

        ParticleSystem[] Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren)) ps.PlaySelf();
        }

        void PlaySelf()
        {
            if (m_Paused)
            {
                m_Paused = false;
                m_StartedAt = Clock;
                return;
            }
            if (m_Playing && m_Emitting && isPlaying) return;
            m_Playing = true;
            m_Emitting = true;
            m_SimTime = 0f;
            m_StartedAt = Clock;
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (!ps.m_Playing) continue;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) { ps.m_Playing = false; ps.m_Paused = false; continue; }
                float t = ps.Elapsed;
                ps.m_Emitting = false;
                ps.m_StopAt = t + ps.m_StartLifetime.constantMax;
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (ps.m_Paused) continue;
                ps.m_SimTime = ps.Elapsed;
                ps.m_Paused = true;
            }
        }

        public void Clear() { Clear(true); }
        /// <summary>
        /// Does nothing in this stub, so a running system keeps reporting isPlaying and IsAlive;
        /// Unity's Clear removes the live particles.
        /// </summary>
        public void Clear(bool withChildren) { }

        public bool IsAlive() { return IsAlive(true); }
        /// <summary>
        /// Since no particles exist, this answers from the play clock (still emitting, or within
        /// the start lifetime after emission ends), while Unity checks for particles that are still
        /// alive.
        /// </summary>
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren)) if (ps.isPlaying) return true;
            return false;
        }

        public void Simulate(float t) { Simulate(t, true, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true, true); }
        public void Simulate(float t, bool withChildren, bool restart) { Simulate(t, withChildren, restart, true); }

        /// <summary>Moves the system's clock by t and leaves it paused, as Unity does.</summary>
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (restart || !ps.m_Playing)
                {
                    ps.m_SimTime = 0f;
                    ps.m_Emitting = true;
                }
                else ps.m_SimTime = ps.Elapsed;
                ps.m_Playing = true;
                ps.m_Paused = true;
                ps.m_SimTime += t;
            }
        }

        internal override void EngineEnable()
        {
            if (m_PlayOnAwake) PlaySelf();
        }

        internal override void EngineDisable()
        {
            m_Playing = false;
            m_Paused = false;
        }
    }

}
