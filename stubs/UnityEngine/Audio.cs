// Part of the stand-in for Unity: audio as plain state (nothing is heard).
using System.Collections.Generic;
using EngineRuntime;

namespace UnityEngine
{
    // A prefab may give one inline: { "name": "Click", "length": 0.4 }.
    public sealed class AudioClip : Object
    {
        [SerializeField] float m_Length;
        [SerializeField] int m_Frequency = 44100;
        [SerializeField] int m_Samples = -1;

        internal AudioClip() { }

        public float length { get { return m_Length; } internal set { m_Length = value; } }
        public int frequency { get { return m_Frequency; } internal set { m_Frequency = value; } }
        public int samples { get { return m_Samples >= 0 ? m_Samples : (int)(m_Length * m_Frequency); } internal set { m_Samples = value; } }
    }

    // Plays for clip.length of scaled time unless looping.
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_audioClip;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] float m_StereoPan;

        bool m_Playing;
        float m_Time;

        public AudioClip clip { get { return m_audioClip; } set { m_audioClip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public float panStereo { get { return m_StereoPan; } set { m_StereoPan = Mathf.Clamp(value, -1f, 1f); } }
        public bool isPlaying { get { return m_Playing; } }

        public float time
        {
            get { return m_Time; }
            set { m_Time = value < 0f ? 0f : value; }
        }

        public int timeSamples
        {
            get { return m_audioClip == null ? 0 : (int)(m_Time * m_audioClip.frequency); }
            set { time = m_audioClip == null ? 0f : (float)value / m_audioClip.frequency; }
        }

        public void Play()
        {
            if (m_audioClip == null || !isActiveAndEnabled) return;
            m_Time = 0f;
            m_Playing = true;
            Loop.AddTicker(this);
        }

        public void Pause() { m_Playing = false; }
        public void Stop() { m_Playing = false; m_Time = 0f; }

        internal override void EngineDisable() { Stop(); }

        internal override bool EngineTick(float deltaTime, float unscaledDeltaTime)
        {
            if (!m_Playing || !isActiveAndEnabled || m_audioClip == null) { m_Playing = false; return false; }
            // Playback here advances by scaled delta time and ignores pitch. Unity's audio ignores
            // Time.timeScale and plays faster at a higher pitch.
            m_Time += deltaTime;
            float length = m_audioClip.length;
            if (m_Time >= length)
            {
                if (m_Loop && length > 0f) m_Time %= length;
                else if (!m_Loop) Stop();
            }
            return m_Playing;
        }
    }
}

namespace UnityEngine.Audio
{
    public sealed class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        internal AudioMixer() { }

        /// <summary>
        /// In this stub it always stores the value and returns true; Unity returns false when the
        /// mixer exposes no parameter of that name.
        /// </summary>
        public bool SetFloat(string name, float value) { m_Values[name] = value; return true; }
    }

    public sealed class AudioMixerGroup : Object
    {
        [SerializeField] AudioMixer m_AudioMixer;
        internal AudioMixerGroup() { }

        public AudioMixer audioMixer { get { return m_AudioMixer; } }
    }
}
