// Part of the stand-in for Unity: Animator and the legacy Animation, reduced to timed clips that fire animation events.
using System;
using System.Collections;
using System.Collections.Generic;
using EngineRuntime;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    [Serializable]
    public sealed class AnimationEvent
    {
        [SerializeField] float m_Time;
        [SerializeField] string m_FunctionName = "";
        [SerializeField] string m_StringParameter = "";
        [SerializeField] float m_FloatParameter;
        [SerializeField] int m_IntParameter;
        [SerializeField, NoPlaceholder] Object m_ObjectReferenceParameter;

        public AnimationEvent() { }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public string functionName { get { return m_FunctionName; } set { m_FunctionName = value; } }
        public string stringParameter { get { return m_StringParameter; } set { m_StringParameter = value; } }
        public float floatParameter { get { return m_FloatParameter; } set { m_FloatParameter = value; } }
        public int intParameter { get { return m_IntParameter; } set { m_IntParameter = value; } }
        public Object objectReferenceParameter { get { return m_ObjectReferenceParameter; } set { m_ObjectReferenceParameter = value; } }

        string function { get { return m_FunctionName; } set { m_FunctionName = value; } }    // short key in prefab files
    }

    // A prefab gives it inline: { "name": "In", "length": 1, "events": [ { "time": 1, "functionName": "Done" } ] }.
    public sealed class AnimationClip : Object
    {
        [SerializeField] float m_Length;
        [SerializeField] AnimationEvent[] m_Events = new AnimationEvent[0];

        public AnimationClip() { }

        public float length { get { return m_Length; } internal set { m_Length = value; } }
        public AnimationEvent[] events { get { return (AnimationEvent[])m_Events.Clone(); } set { m_Events = value ?? new AnimationEvent[0]; } }
        internal AnimationEvent[] EventList { get { return m_Events; } }
    }

    // No state machine: SetTrigger(t) plays the clip listed for trigger t (a clip with trigger "" plays when the
    // Animator is enabled) and fires its events on time; a prefab lists them under "clips":
    // [ { "trigger": "OUT", "length": 0.5, "events": [ { "time": 0.5, "functionName": "Close" } ] } ].
    public sealed class Animator : Behaviour
    {
        [Serializable]
        sealed class Clip
        {
            public string trigger = "";
            public float length;
            public AnimationEvent[] events = new AnimationEvent[0];
        }

        [SerializeField] List<Clip> clips = new List<Clip>();
        [SerializeField] float m_Speed = 1f;
        [SerializeField] AnimatorUpdateMode m_UpdateMode;

        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        Clip m_Playing;
        float m_Time;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public bool isInitialized { get { return m_Awoken; } }

        public void SetTrigger(string name)
        {
            if (!isActiveAndEnabled) return;
            Clip clip = clips.Find(c => c.trigger == name);
            if (clip != null) Play(clip);
        }

        /// <summary>
        /// Empty in this stub, because SetTrigger plays its clip at once and keeps no trigger;
        /// Unity instead clears a trigger that is set but not yet used by a transition.
        /// </summary>
        public void ResetTrigger(string name) { }
        /// <summary>
        /// These parameter values are only stored and never choose a clip, unlike Unity, where
        /// parameters drive the controller's transitions.
        /// </summary>
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetInteger(string name, int value) { m_Ints[name] = value; }
        public void SetBool(string name, bool value) { m_Bools[name] = value; }

        void Play(Clip clip)
        {
            m_Playing = clip;
            m_Time = 0f;
            Loop.AddTicker(this);
        }

        internal override void EngineEnable()
        {
            Clip entry = clips.Find(c => string.IsNullOrEmpty(c.trigger));
            if (entry != null) Play(entry);
        }

        internal override void EngineDisable() { m_Playing = null; }

        internal override bool EngineTick(float deltaTime, float unscaledDeltaTime)
        {
            Clip clip = m_Playing;
            if (clip == null || !isActiveAndEnabled) return false;
            float from = m_Time;
            m_Time += (m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? unscaledDeltaTime : deltaTime) * m_Speed;
            bool end = m_Time >= clip.length;
            Loop.FireAnimationEvents(this, clip.events, from, m_Time, end, () => m_Playing == clip && isActiveAndEnabled);
            if (m_Playing == clip && end) m_Playing = null;
            return m_Playing != null;
        }
    }

    public sealed class AnimationState
    {
        internal readonly AnimationClip m_Clip;
        internal AnimationState(AnimationClip clip) { m_Clip = clip; }

        public AnimationClip clip { get { return m_Clip; } }
        public string name { get { return m_Clip.name; } }
        public float length { get { return m_Clip.length; } }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
    }

    // The legacy component: clips by name, one playing at a time, with a queue; a prefab lists them under "clips"
    // and may name the default one with "clip" (else the first one), played when enabled if playAutomatically.
    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] AnimationClip m_Animation;
        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
        [SerializeField] bool m_PlayAutomatically = true;

        List<AnimationState> m_States;
        AnimationState m_Current;
        readonly Queue<AnimationState> m_Queue = new Queue<AnimationState>();

        public AnimationClip clip { get { return m_Animation; } set { m_Animation = value; m_States = null; } }
        public bool isPlaying { get { return m_Current != null; } }

        List<AnimationState> States
        {
            get
            {
                if (m_States != null) return m_States;
                m_States = new List<AnimationState>();
                foreach (AnimationClip c in clips)
                    if (c != null && m_States.Find(s => s.m_Clip == c) == null) m_States.Add(new AnimationState(c));
                if (m_Animation != null && m_States.Find(s => s.m_Clip == m_Animation) == null) m_States.Add(new AnimationState(m_Animation));
                return m_States;
            }
        }

        public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

        public bool Play() { return m_Animation != null && Play(m_Animation.name); }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            if (!isActiveAndEnabled) return false;
            m_Queue.Clear();
            Start(state);
            return true;
        }

        public AnimationState PlayQueued(string animation)
        {
            AnimationState state = this[animation];
            if (state == null || !isActiveAndEnabled) return null;
            if (m_Current == null) Start(state); else m_Queue.Enqueue(state);
            return state;
        }

        /// <summary>
        /// fadeLength is ignored and the clip starts at once, as Play does; Unity blends from the
        /// current clip over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void Stop() { if (m_Current != null) m_Current.time = 0f; m_Current = null; m_Queue.Clear(); }

        void Start(AnimationState state)
        {
            if (m_Current != null && m_Current != state) m_Current.time = 0f;
            m_Current = state;
            Loop.AddTicker(this);
        }

        internal override void EngineLoaded() { if (m_Animation == null && clips.Count > 0) m_Animation = clips[0]; }
        internal override void EngineEnable() { if (m_PlayAutomatically && m_Animation != null) Play(m_Animation.name); }
        internal override void EngineDisable() { Stop(); }

        internal override bool EngineTick(float deltaTime, float unscaledDeltaTime)
        {
            AnimationState state = m_Current;
            if (state == null || !isActiveAndEnabled) return false;
            float from = state.time;
            state.time += deltaTime * state.speed;
            bool end = state.time >= state.length;
            Loop.FireAnimationEvents(this, state.m_Clip.EventList, from, state.time, end, () => m_Current == state && isActiveAndEnabled);
            if (m_Current == state && end)
            {
                state.time = 0f;
                m_Current = null;
                if (m_Queue.Count > 0) Start(m_Queue.Dequeue());
            }
            return m_Current != null;
        }
    }
}
