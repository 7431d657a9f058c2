// Stand-in for the Unity engine: AnimationClip, legacy Animation and Animator (clips run on the engine clock; their events are sent with SendMessage).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
    }

    public sealed class AnimationClip : Object
    {
        [SerializeField] float m_Length = 1f;
        [SerializeField] List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public AnimationClip() { }

        /// <summary>Host: a clip of that length with events (time, function name).</summary>
        public AnimationClip(string name, float length, params (float time, string fn)[] events)
        {
            m_Name = name;
            m_Length = length;
            foreach ((float time, string fn) e in events) m_Events.Add(new AnimationEvent { time = e.time, functionName = e.fn });
        }

        public float length { get { return m_Length; } set { m_Length = value; } }
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        public bool isLooping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }
        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set { m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); }
        }

        // Sends the events in (from, to] of the clip's own time to the object's scripts.
        internal void Fire(GameObject go, float from, float to)
        {
            foreach (AnimationEvent e in m_Events.ToArray())
            {
                if (!(e.time > from + 1e-5f && e.time <= to + 1e-5f)) continue;
                if (!Messages.Send(go, e.functionName, e, true, SendMessageOptions.DontRequireReceiver) && e.messageOptions == SendMessageOptions.RequireReceiver)
                    Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + name + "' has no receiver! Are you missing a component?");
                if (!IsAlive(go)) return;
            }
        }
    }

    public sealed class AnimationState
    {
        internal AnimationClip m_Clip;
        public string name;
        public float speed = 1f;
        public float weight = 1f;
        public bool enabled;
        public WrapMode wrapMode;
        internal float m_Time;

        public AnimationClip clip { get { return m_Clip; } }
        public float length { get { return m_Clip == null ? 0f : m_Clip.length; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
        public float normalizedTime { get { return length > 0f ? m_Time / length : 1f; } set { m_Time = value * length; } }
        internal bool Loops { get { WrapMode w = wrapMode != WrapMode.Default ? wrapMode : m_Clip.wrapMode; return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever; } }
    }

    /// <summary>Legacy animation component: clips added with AddClip play by name.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] AnimationClip m_Clip;
        [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
        [SerializeField] bool m_PlayAutomatically = true;
        [SerializeField] WrapMode m_WrapMode;
        [NonSerialized] Dictionary<string, AnimationState> m_States;
        [NonSerialized] AnimationState m_Current;

        public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; if (value != null && !m_Clips.Contains(value)) m_Clips.Add(value); } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

        Dictionary<string, AnimationState> States
        {
            get
            {
                if (m_States == null)
                {
                    m_States = new Dictionary<string, AnimationState>();
                    foreach (AnimationClip c in m_Clips)
                        if (c != null) m_States[c.name] = new AnimationState { m_Clip = c, name = c.name, wrapMode = m_WrapMode };
                }
                return m_States;
            }
        }

        public AnimationState this[string name]
        {
            get { AnimationState s; return States.TryGetValue(name, out s) ? s : null; }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            if (clip.name != newName)
            {
                AnimationClip renamed = (AnimationClip)clip.CloneShallow();
                renamed.m_Name = newName;
                clip = renamed;
            }
            m_Clips.RemoveAll(c => c != null && c.name == newName);
            m_Clips.Add(clip);
            States[newName] = new AnimationState { m_Clip = clip, name = newName, wrapMode = m_WrapMode };
            if (m_Clip == null) m_Clip = clip;
        }

        public bool isPlaying { get { return m_Current != null && m_Current.enabled && (m_Current.Loops || m_Current.m_Time < m_Current.length); } }

        public bool IsPlaying(string name) { return isPlaying && m_Current.name == name; }

        public bool Play() { return m_Clip != null && Play(m_Clip.name); }
        /// <summary>
        /// The PlayMode argument is ignored in this stub, which keeps a single current state; Unity
        /// uses it to choose whether only the same layer's animations or all of them stop.
        /// </summary>
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation, PlayMode mode) { return Play(animation); }

        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null || !m_Live) return false;
            if (m_Current != null && m_Current != s) m_Current.enabled = false;
            m_Current = s;
            s.m_Time = 0f;
            s.enabled = true;
            s.m_Clip.Fire(m_GameObject, -1f, 0f);
            Engine.AddTicker(this);
            return true;
        }

        /// <summary>
        /// CrossFade starts the clip at once in this stub, with no fade, whereas Unity fades the
        /// new animation in and the others out over fadeLength.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }
        /// <summary>
        /// Blend does nothing in this stub; Unity moves the named animation's weight toward
        /// targetWeight over fadeLength while the other animations keep playing.
        /// </summary>
        public void Blend(string animation) { }
        public void Blend(string animation, float targetWeight) { }
        public void Blend(string animation, float targetWeight, float fadeLength) { }
        public void Rewind() { if (m_Current != null) m_Current.m_Time = 0f; }
        public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.m_Time = 0f; }

        public void Stop()
        {
            if (m_Current != null) { m_Current.enabled = false; m_Current.m_Time = 0f; }
            m_Current = null;
        }

        public void Stop(string name)
        {
            if (m_Current != null && m_Current.name == name) Stop();
        }

        public IEnumerator GetEnumerator() { return States.Values.GetEnumerator(); }

        internal override bool EngineTick()
        {
            AnimationState s = m_Current;
            if (s == null || !s.enabled || !m_Live) return false;
            float len = s.length;
            float from = s.m_Time;
            float to = from + Time.deltaTime * s.speed;
            s.m_Time = to;
            if (s.Loops && len > 0f)
            {
                while (to > len)
                {
                    s.m_Clip.Fire(m_GameObject, from, len);
                    from = 0f;
                    to -= len;
                    s.m_Time = to;
                    s.m_Clip.Fire(m_GameObject, -1f, 0f);
                }
                s.m_Clip.Fire(m_GameObject, from, to);
                return true;
            }
            s.m_Clip.Fire(m_GameObject, from, Math.Min(to, len));
            if (to >= len) { s.enabled = false; return false; }
            return true;
        }

        internal override void EngineEnable()
        {
            if (m_PlayAutomatically && m_Clip != null) Play(m_Clip.name);
        }

        internal override void EngineDisable() { Stop(); }
    }

    /// <summary>Animator: Play(state) runs the clip that the host added under that name; its events are
    /// sent with SendMessage to the object's scripts when the clip's time passes them.</summary>
    public class Animator : Behaviour
    {
        [SerializeField] float m_Speed = 1f;
        [SerializeField] AnimatorUpdateMode m_UpdateMode;
        [SerializeField] Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();
        [SerializeField] Dictionary<string, bool> m_Loops = new Dictionary<string, bool>();
        [NonSerialized] Dictionary<string, object> m_Params = new Dictionary<string, object>();
        [NonSerialized] string m_State;
        [NonSerialized] float m_Time;
        [NonSerialized] bool m_Running;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        /// <summary>Host: a state named name whose clip lasts length seconds and sends fn at each time.</summary>
        public void AddClip(string name, float length, params (float time, string fn)[] events)
        {
            AddClip(name, length, false, events);
        }

        /// <summary>Host: as AddClip, for a looping clip when loop is true.</summary>
        public void AddClip(string name, float length, bool loop, params (float time, string fn)[] events)
        {
            AnimationClip clip = new AnimationClip(name, length, events);
            clip.wrapMode = loop ? WrapMode.Loop : WrapMode.Once;
            m_Clips[name] = clip;
            m_Loops[name] = loop;
        }

        /// <summary>The state playing now (null before the first Play).</summary>
        public string currentState { get { return m_State; } }

        /// <summary>
        /// This stub hashes with string.GetHashCode, which .NET Core and later randomize per
        /// process, so a hash is only good within one run; Unity's StringToHash gives the same
        /// number for a name in every run.
        /// </summary>
        public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

        /// <summary>
        /// The layer argument is ignored in this stub, which runs one state at a time; Unity plays
        /// the state on the given layer.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (!m_Live) return;
            m_State = stateName;
            AnimationClip clip;
            m_Clips.TryGetValue(stateName ?? "", out clip);
            m_Time = clip != null && !float.IsNegativeInfinity(normalizedTime) ? normalizedTime * clip.length : 0f;
            m_Running = clip != null;
            if (m_Running)
            {
                clip.Fire(m_GameObject, m_Time > 0f ? m_Time : -1f, m_Time);
                Engine.AddTicker(this);
            }
        }

        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            foreach (string n in m_Clips.Keys)
                if (StringToHash(n) == stateNameHash) { Play(n, layer, normalizedTime); return; }
        }

        /// <summary>
        /// CrossFade switches straight to the state in this stub; Unity blends into it over the
        /// given share of the state's length.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Play(stateName); }

        public void SetFloat(string name, float value) { m_Params[name] = value; }
        /// <summary>
        /// dampTime and deltaTime are ignored in this stub, so the parameter takes the value at
        /// once; Unity moves it toward the value with damping.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { m_Params[name] = value; }
        public float GetFloat(string name) { object v; return m_Params.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public void Update(float deltaTime) { Advance(deltaTime); }

        internal override bool EngineTick()
        {
            if (!m_Running || !m_Live) return false;
            float dt = m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            Advance(dt);
            return m_Running;
        }

        void Advance(float dt)
        {
            AnimationClip clip;
            if (!m_Running || m_State == null || !m_Clips.TryGetValue(m_State, out clip)) return;
            string state = m_State;
            float len = clip.length;
            float from = m_Time;
            float to = from + dt * m_Speed;
            m_Time = to;
            if (clip.isLooping && len > 0f)
            {
                while (to > len && m_State == state)
                {
                    clip.Fire(m_GameObject, from, len);
                    from = 0f;
                    to -= len;
                    m_Time = to;
                    clip.Fire(m_GameObject, -1f, 0f);
                }
                if (m_State == state) clip.Fire(m_GameObject, from, to);
                return;
            }
            clip.Fire(m_GameObject, from, Math.Min(to, len));
            if (m_State == state && to >= len)
            {
                m_Time = len;
                m_Running = false;
            }
        }

        internal override void EngineDisable()
        {
            m_Running = false;
        }
    }
}
