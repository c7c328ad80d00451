/*
 * Plays a list of child audio events at set time offsets from its own start, and presents the
 * whole schedule as a single audio event. While the component is enabled, Update adds frame time
 * to a timer and fires, in list order, each entry whose offset has been reached, using
 * m_CurrentIndex to remember how far it got. Once every entry has fired and m_TimeMax has elapsed,
 * it either restarts the schedule or stops. Play, Pause and Stop forward to the child events and
 * switch enabled, which also serves as the running flag that IsPlaying reports.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenneVan
{
    [RequireComponent(typeof(AudioController))]
    public class AudioOffset : AudioEventBase
    {
        [Serializable]
        public class AudioEventCollection
        {
            public AudioEventBase m_AudioEvent;
            /// <summary>
            /// Seconds after playback starts, compared against m_Timer. Entries must be in
            /// ascending offset order, because Update stops at the first entry not yet due, so a
            /// later entry with a smaller offset waits behind it.
            /// </summary>
            public float m_TimeOffset;
        }
        public List<AudioEventCollection> m_AudioEventList = new List<AudioEventCollection>();
        public bool m_Looping;
        private int m_CurrentIndex;
        private float m_Timer;
        /// <summary>
        /// Length of one cycle in seconds. A loop or stop needs both every entry fired and the
        /// timer at this value, so if it is below the largest offset the cycle ends right after the
        /// last entry fires.
        /// </summary>
        public float m_TimeMax = 10;
        public float Timer { get { return m_Timer; } }
        protected override void Awake()
        {
            base.Awake();

            m_CurrentIndex = 0;
            // Kept disabled so Update does not advance the schedule until Play is called.
            enabled = false;
        }
        void Update()
        {
            float deltaTime = Time.deltaTime;
            m_Timer += deltaTime;
            // Several entries can fire in one frame: with offsets 0, 0.1 and 0.2 and a first frame
            // of 0.25 s, all three start in that Update.
            while (m_CurrentIndex < m_AudioEventList.Count)
            {
                AudioEventCollection eventCollection = m_AudioEventList[m_CurrentIndex];
                if (eventCollection.m_TimeOffset <= m_Timer)
                {
                    if (eventCollection.m_AudioEvent != null)
                    {
                        // An entry whose event is already playing is not restarted, but the index
                        // still moves past it, so it is not retried this cycle.
                        if (!eventCollection.m_AudioEvent.IsPlaying())
                            eventCollection.m_AudioEvent.Play();
                    }
                }
                else
                    break;
                m_CurrentIndex++;
            }
            if (m_CurrentIndex >= m_AudioEventList.Count && m_TimeMax <= m_Timer)
            {
                if (m_Looping)
                {
                    // The restart sets the timer to zero, dropping any time beyond m_TimeMax.
                    m_Timer = 0;
                    m_CurrentIndex = 0;
                }
                else
                {
                    Stop();
                    this.enabled = false;
                }
            }
        }
        public override void Play(Transform i_Transform = null)
        {
            base.Play();
            // Resuming keeps m_Timer and m_CurrentIndex, so the schedule continues from the point
            // where it was paused.
            if (Paused)
            {
                for (int i = 0; i < m_AudioEventList.Count; i++)
                {
                    if(m_AudioEventList[i].m_AudioEvent.IsPlaying())
                        m_AudioEventList[i].m_AudioEvent.Play();
                }
                this.enabled = true;
            }
            else
            {
                m_Timer = 0;
                m_CurrentIndex = 0;
                this.enabled = true;
            }
        }
        public override void Stop()
        {
            base.Stop();
            for (int i = 0; i < m_AudioEventList.Count; i++)
            {
                if (m_AudioEventList[i].m_AudioEvent.IsPlaying())
                    m_AudioEventList[i].m_AudioEvent.Stop();
            }         
            Paused = false;
            this.enabled = false;
            // Reached both from an explicit Stop and from Update when a non-looping cycle
            // finishes, so listeners are told in both cases.
            SendAudioEnded();
        }
        public override bool IsPlaying()
        {
            // A paused schedule still reports as playing.
            return enabled || Paused;
        }
        public override void Pause()
        {
            base.Pause();
            for (int i = 0; i < m_AudioEventList.Count; i++)
            {
                if (m_AudioEventList[i].m_AudioEvent.IsPlaying())
                    m_AudioEventList[i].m_AudioEvent.Pause();
            }
            // With Update no longer running, m_Timer is frozen until the next Play.
            this.enabled = false;
        }
        public override void SetVolume(float i_Volume)
        {
            // Only children playing right now get the new volume; entries that have not fired yet
            // are not changed by this call.
            for (int i = 0; i < m_AudioEventList.Count; i++)
            {
                if (m_AudioEventList[i].m_AudioEvent.IsPlaying())
                    m_AudioEventList[i].m_AudioEvent.SetVolume(i_Volume);
            }
        }

        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);
            for (int i = 0; i < m_AudioEventList.Count; i++)
            {
                // Unlike volume, mute goes to every child, including ones not yet started.
                m_AudioEventList[i].m_AudioEvent.Mute(i_Enable);
            }
        }
    }
}
