/*
 * Plays one child event after a delay of m_StartTime plus a random extra of up to m_RandomPart
 * seconds, and when looping, waits a new random delay after each playback ends before playing
 * again. Update counts the delay down while the component is enabled; at zero it plays the child,
 * subscribes to its end and disables itself. The end callback re-enables the countdown when
 * looping is on and Stop has not been called. Being enabled therefore means waiting to start.
 */
using System;
using UnityEngine;

namespace RenneVan
{
    [RequireComponent(typeof(AudioController))]
    public class AudioRandomStart : AudioEventBase
    {        
        public float m_SliderWeightMaxTime = 5;

        public bool m_Loop;
        public AudioEventBase m_AudioEvent;
        public float m_StartTime;
        public float m_RandomPart = 5;

        private Transform m_PlayPosition;
        private float m_TimeToStart;
        /// <summary>
        /// Set by Stop so that an end callback arriving afterwards does not restart the loop;
        /// cleared by a fresh Play.
        /// </summary>
        private bool m_SoundStopped;

        protected override void Awake()
        {
            base.Awake();
            enabled = false;
            m_SoundStopped = false;
        }
        protected void Update()
        {
            float deltaTime = Time.deltaTime;

            m_TimeToStart -= deltaTime;
            if (m_TimeToStart <= 0)
            {
                // Draws the next loop delay straight away: with a start time of 2 and a random
                // part of 5, the wait is 2 to 7 seconds.
                m_TimeToStart = m_StartTime + UnityEngine.Random.Range(0,m_RandomPart);
                m_AudioEvent.Play(m_PlayPosition);
                // A handler is added on each playback; the callback removes it again when that
                // playback ends.
                m_AudioEvent.m_AudioEnded += CallbackAudioEnded;
                enabled = false;
            }
        }
        public override void Play(Transform i_Transform = null)
        {
            if(Paused)
            {
                Paused = false;
                if(m_AudioEvent != null)
                {
                    if (m_AudioEvent.Paused)
                    {
                        m_AudioEvent.Play();
                    }
                }
                // After a resume, the countdown runs again only if the child is not playing, which
                // is the case when the pause came during the wait; a resumed child is left to
                // finish and trigger the callback.
                enabled = m_AudioEvent == null || !m_AudioEvent.IsPlaying();
            }
            else
            {
                base.Play();

                if (i_Transform == null)
                    m_PlayPosition = transform;
                else
                    m_PlayPosition = i_Transform;

                // A fresh start always draws a new delay and restarts the countdown.
                m_TimeToStart = m_StartTime + UnityEngine.Random.Range(0, m_RandomPart);
                enabled = true;
                m_SoundStopped = false;
            }            
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        public override void Stop()
        {
            Paused = false;
            base.Stop();
            if (m_AudioEvent != null)
            {
                // enabled here means a countdown is still pending, so stopping during the wait
                // also cancels the upcoming start.
                if (m_AudioEvent.IsPlaying() || enabled)
                {
                    m_AudioEvent.Stop();
                    enabled = false;
                    m_SoundStopped = true;
                }
            }           
        }
        public override bool IsPlaying()
        {
            // Counts as playing while waiting, while the child plays, or while paused.
            return (enabled || m_AudioEvent.IsPlaying() || Paused);
        }
        public override void Pause()
        {
            base.Pause();
            if (m_AudioEvent != null && m_AudioEvent.IsPlaying())
            {
                m_AudioEvent.Pause();        
            }
            Paused = true;
            // Disabling freezes m_TimeToStart, so a resume during the wait continues the remaining
            // delay.
            enabled = false;           
        }
        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);
            if (m_AudioEvent != null && m_AudioEvent.IsPlaying())
            {
                m_AudioEvent.Mute(i_Enable);
            }
        }

        public override void SetVolume(float i_Volume)
        {
            base.SetVolume(i_Volume);
            if (m_AudioEvent != null && m_AudioEvent.IsPlaying())
            {
                m_AudioEvent.SetVolume(i_Volume);
            }
        }
        private void CallbackAudioEnded(AudioEventBase i_Event)
        {
            i_Event.m_AudioEnded -= CallbackAudioEnded;
            // Re-enabling restarts Update, which counts down the delay already drawn when this
            // playback began.
            if (m_Loop && !m_SoundStopped)
                enabled = true;
        }
    }
}
