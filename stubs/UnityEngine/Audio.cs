// Stand-in for the Unity engine: AudioClip (real sample arrays), AudioSource and AudioListener (play state on the engine clock), Microphone.
using System;

namespace UnityEngine
{

    public sealed class AudioClip : Object
    {
        [SerializeField] float[] m_Data = new float[0];   // interleaved samples
        [SerializeField] int m_Samples;
        [SerializeField] int m_Channels = 1;
        [SerializeField] int m_Frequency = 44100;

        public int samples { get { return m_Samples; } }
        public int channels { get { return m_Channels; } }
        public int frequency { get { return m_Frequency; } }
        public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0) throw new ArgumentException("Number of channels must be greater than zero.");
            if (frequency <= 0) throw new ArgumentException("Frequency must be greater than zero.");
            if (lengthSamples < 0) throw new ArgumentException("Length of created clip must be larger than 0.");
            AudioClip c = new AudioClip();
            c.m_Name = name;
            c.m_Samples = lengthSamples;
            c.m_Channels = channels;
            c.m_Frequency = frequency;
            c.m_Data = new float[(long)lengthSamples * channels];
            return c;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return Create(name, lengthSamples, channels, frequency, stream);
        }

        /// <summary>Fills data with samples starting at offsetSamples (wrapping round, as Unity does).</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null || m_Data.Length == 0) return false;
            int start = offsetSamples * m_Channels;
            for (int i = 0; i < data.Length; i++) data[i] = m_Data[(start + i) % m_Data.Length];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null || m_Data.Length == 0) return false;
            int start = offsetSamples * m_Channels;
            for (int i = 0; i < data.Length; i++) m_Data[(start + i) % m_Data.Length] = data[i];
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;

        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] double m_StartedAt, m_PausedAt, m_OneShotUntil;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public float maxDistance { get; set; } = 500f;
        public int priority { get; set; } = 128;

        static double Now { get { return Time.s_UnscaledTime; } }

        float Speed { get { return Math.Abs(m_Pitch) < 0.0001f ? 0.0001f : Math.Abs(m_Pitch); } }

        bool MainPlaying
        {
            get
            {
                if (!m_Playing || m_Clip == null) return false;
                if (m_Paused || m_Loop) return !m_Paused;
                return (Now - m_StartedAt) * Speed < m_Clip.length;
            }
        }

        /// <summary>True while the clip (or a one-shot) is within its length on the engine clock.</summary>
        public bool isPlaying
        {
            get { return MainPlaying || (m_OneShotUntil > Now && !m_Paused); }
        }

        public float time
        {
            get
            {
                if (!m_Playing || m_Clip == null || m_Clip.length <= 0f) return 0f;
                double t = ((m_Paused ? m_PausedAt : Now) - m_StartedAt) * Speed;
                return (float)(m_Loop ? t % m_Clip.length : Math.Min(t, m_Clip.length));
            }
            set { m_StartedAt = Now - value / Speed; }
        }

        public int timeSamples
        {
            get { return m_Clip == null ? 0 : (int)(time * m_Clip.frequency); }
            set { if (m_Clip != null) time = (float)value / m_Clip.frequency; }
        }

        public void Play()
        {
            if (!m_Live)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            m_Playing = true;
            m_Paused = false;
            m_StartedAt = Now;
        }

        /// <summary>
        /// The delay is ignored and play starts at once in this stub, unlike Unity, which waits the
        /// given number of samples at 44.1 kHz first.
        /// </summary>
        public void Play(ulong delay) { Play(); }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_OneShotUntil = 0;
        }

        public void Pause()
        {
            if (m_Paused) return;
            m_Paused = true;
            m_PausedAt = Now;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        /// <summary>
        /// This stub makes no sound and ignores volumeScale; it only extends the time isPlaying
        /// reports, taking the later of the current one-shot end and this clip's length divided by
        /// the pitch speed.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !m_Live) return;
            m_OneShotUntil = Math.Max(m_OneShotUntil, Now + clip.length / Speed);
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which creates a temporary object with an
        /// AudioSource at the position, plays the clip and destroys the object when the clip ends.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }

        internal override void EngineEnable()
        {
            if (m_PlayOnAwake && m_Clip != null) Play();
        }

        internal override void EngineDisable() { Stop(); }
    }

    public sealed class AudioListener : Behaviour
    {
        static float s_Volume = 1f;

        public static float volume
        {
            get { return s_Volume; }
            set { s_Volume = Mathf.Clamp01(value); }
        }

        public static bool pause { get; set; }

        internal static void ResetState()
        {
            s_Volume = 1f;
            pause = false;
        }
    }

    /// <summary>One stand-in device that records silence.</summary>
    public static class Microphone
    {
        const string Device = "Stand-in Microphone";
        static AudioClip s_Clip;
        static bool s_Recording, s_Loop;
        static double s_StartedAt;

        public static string[] devices { get { return new[] { Device }; } }

        static bool Known(string deviceName) { return string.IsNullOrEmpty(deviceName) || deviceName == Device; }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (!Known(deviceName))
            {
                Debug.LogError("Microphone: no such device '" + deviceName + "'");
                return null;
            }
            if (lengthSec <= 0 || frequency <= 0)
            {
                Debug.LogError("Microphone: length and frequency must be greater than zero");
                return null;
            }
            s_Clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            s_Recording = true;
            s_Loop = loop;
            s_StartedAt = Time.s_UnscaledTime;
            return s_Clip;
        }

        public static void End(string deviceName)
        {
            if (Known(deviceName)) s_Recording = false;
        }

        public static bool IsRecording(string deviceName)
        {
            if (!Known(deviceName) || !s_Recording || s_Clip == null) return false;
            if (!s_Loop && Time.s_UnscaledTime - s_StartedAt >= s_Clip.length) s_Recording = false;
            return s_Recording;
        }

        /// <summary>Any frequency (0, 0), as Unity reports for a device without limits.</summary>
        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
        {
            minFreq = 0;
            maxFreq = 0;
        }

        internal static void ResetState()
        {
            s_Clip = null;
            s_Recording = false;
        }
    }
}
