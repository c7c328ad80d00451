/*
 * Blends several child audio events along one power value from 0 to AudioEventGroup.m_MaxPower.
 * Each BlendAudioEvent owns a power range inside a group. SetPower, called from Play, Update and
 * ResumeSound, starts the children whose range contains the power and sets their volume from a
 * two-key end or start curve, or from the container volume; it silences and stops the rest.
 * AjustBlendAudioEvents can split the range evenly across a group's events. Stop, Pause, SetVolume
 * and Mute pass through to every child in every group.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RenneVan
{
    [System.Serializable]
    public class AudioBlendContainer : AudioEventBase
    {
        [System.Serializable]
        public class AudioEventGroup
        {
            public string m_GroupName;
            public List<BlendAudioEvent> m_BlendAudioEvents = new List<BlendAudioEvent>();

            /// <summary>
            /// Static, so one value bounds the power for every group and every container; SetPower
            /// clamps to it.
            /// </summary>
            public static float m_MaxPower = 100.0f;

            /// <summary>
            /// Splits 0 to m_MaxPower evenly across the events in list order: four events get 0–25,
            /// 25–50, 50–75 and 75–100. Neighbouring ranges share their borders and IsInRange is
            /// inclusive, so at power 25 both the first and second events play.
            /// </summary>
            public void AjustBlendAudioEvents()
            {
                for (int i = 0; i < m_BlendAudioEvents.Count; i++)
                {
                    m_BlendAudioEvents[i].m_StartPower = Mathf.Clamp((float)i / (float)m_BlendAudioEvents.Count * m_MaxPower, 0.0f, m_MaxPower);
                    m_BlendAudioEvents[i].m_EndPower = Mathf.Clamp((float)(i + 1) / (float)m_BlendAudioEvents.Count * m_MaxPower, 0.0f, m_MaxPower);
                }
            }

        }

        [System.Serializable]
        public class BlendAudioEvent
        {
            public AudioEventBase m_AudioEvent;
            /// <summary>
            /// Inclusive power range in which the child plays; outside it the child is silenced and
            /// stopped.
            /// </summary>
            public float m_StartPower;
            public float m_EndPower;
            /// <summary>
            /// A curve is used only when it has exactly two keys, and its key times bound the
            /// powers where it applies.
            /// </summary>
            public AnimationCurve m_StartCurve = new AnimationCurve();
            public AnimationCurve m_EndCurve = new AnimationCurve();
        }

        [SerializeField]
        public List<AudioEventGroup> m_AudioEventGroupList = new List<AudioEventGroup>();

        /// <summary>
        /// Becomes true once any group holds at least one event; no shown code sets it back to
        /// false.
        /// </summary>
        private bool m_ContainAudioSource = false;
        /// <summary>
        /// Set by Play and cleared by Stop; together with Paused it decides IsPlaying once events
        /// exist.
        /// </summary>
        private bool m_IsPlaying;
        /// <summary>
        /// Scale applied to each child's curve value. SetVolume sets it, and unmuting resets it to
        /// 1.
        /// </summary>
        private float m_Volume = 1.0f;
        /// <summary>
        /// Current blend position. Update reapplies it every frame while playing, so a value
        /// written here takes effect on the next frame.
        /// </summary>
        public float m_BlendPower;

        #region MonoBehaviour_Methods
        protected override void Awake()
        {
            base.Awake();

            m_IsPlaying = false;
            CheckForAudioSource();
        }

        /// <summary>
        /// An empty override, so the base OnDestroy is not run for this class.
        /// </summary>
        protected override void OnDestroy()
        {
        }
        #endregion

        #region AudioEventBase_Methods
        override public void Play(Transform i_Transform = null)
        {
            // A paused container resumes its children instead of starting again.
            if (Paused == true)
            {
                Paused = false;
                ResumeSound();
            }
            else
            {
                if (!IsPlaying())
                {
                    if (!m_IsPlaying)
                        m_IsPlaying = true;
                    // Applying the power starts the children whose ranges contain it.
                    SetPower(m_BlendPower);
                }
                base.Play();
            }
        }

        public void Update()
        {
            // Because this runs every frame, child volumes set directly by SetVolume are replaced
            // with range-based ones on the next frame.
            if (IsPlaying() == true)
                SetPower(m_BlendPower);
        }

        public override void Stop()
        {
            m_IsPlaying = false;
            base.Stop();
            // Every child that is playing is stopped, in range or not.
            for (int g = 0; g < m_AudioEventGroupList.Count; g++)
            {
                for (int e = 0; e < m_AudioEventGroupList[g].m_BlendAudioEvents.Count; e++)
                {
                    if (m_AudioEventGroupList[g].m_BlendAudioEvents[e].m_AudioEvent != null)
                    {
                        if (m_AudioEventGroupList[g].m_BlendAudioEvents[e].m_AudioEvent.IsPlaying())
                            m_AudioEventGroupList[g].m_BlendAudioEvents[e].m_AudioEvent.Stop();
                    }
                }
            }
        }

        public override void Pause()
        {
            // With no events the call does nothing and Paused stays unchanged.
            if (m_ContainAudioSource)
            {
                for (int g = 0; g < m_AudioEventGroupList.Count; g++)
                {
                    for (int e = 0; e < m_AudioEventGroupList[g].m_BlendAudioEvents.Count; e++)
                    {
                        if (m_AudioEventGroupList[g].m_BlendAudioEvents[e].m_AudioEvent != null)
                        {
                            m_AudioEventGroupList[g].m_BlendAudioEvents[e].m_AudioEvent.Pause();
                        }
                    }
                }

                Paused = true;
            }
        }

        public override bool IsPlaying()
        {
            // Until the flag is set, this reruns CheckForAudioSource, which returns true and sets
            // the flag as soon as a group holds an event.
            if (m_ContainAudioSource)
            {
                return (!Paused && m_IsPlaying);
            }

            return CheckForAudioSource();
        }

        /// <summary>
        /// NOTICE: This function will affect on all AudioEvents
        /// </summary>
        /// <param name="i_Volume"></param>
        override public void SetVolume(float i_Volume)
        {
            base.SetVolume(i_Volume);
            // Children get this volume directly, and the next SetPower replaces it with
            // curve-based volumes.
            m_Volume = i_Volume;

            for (int g = 0; g < m_AudioEventGroupList.Count; g++)
            {
                for (int e = 0; e < m_AudioEventGroupList[g].m_BlendAudioEvents.Count; e++)
                {
                    if (m_AudioEventGroupList[g].m_BlendAudioEvents[e].m_AudioEvent != null)
                    {
                        m_AudioEventGroupList[g].m_BlendAudioEvents[e].m_AudioEvent.SetVolume(i_Volume);
                    }
                }
            }
        }
        #endregion

        public void SetPower(float i_Power)
        {
            // For example, 150 becomes 100 and -5 becomes 0. The value is stored even when muted
            // or not playing; child volumes change only when playing and unmuted.
            m_BlendPower = Mathf.Clamp(i_Power, 0.0f, AudioEventGroup.m_MaxPower);
            if (m_Mute == false && IsPlaying())
            {
                for (int g = 0; g < m_AudioEventGroupList.Count; g++)
                {
                    for (int e = 0; e < m_AudioEventGroupList[g].m_BlendAudioEvents.Count; e++)
                    {
                        if (m_AudioEventGroupList[g].m_BlendAudioEvents[e].m_AudioEvent != null)
                        {
                            UpdateBlendAudioEventVolume(m_AudioEventGroupList[g].m_BlendAudioEvents[e]);
                        }
                    }
                }

            }
        }

        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);

            if (m_ContainAudioSource)
            {
                // Muting sets each child to 0, and SetPower then leaves them alone because m_Mute
                // is set.
                if (i_Enable)
                {
                    for (int g = 0; g < m_AudioEventGroupList.Count; g++)
                    {
                        for (int e = 0; e < m_AudioEventGroupList[g].m_BlendAudioEvents.Count; e++)
                        {
                            if (m_AudioEventGroupList[g].m_BlendAudioEvents[e].m_AudioEvent != null)
                            {
                                m_AudioEventGroupList[g].m_BlendAudioEvents[e].m_AudioEvent.SetVolume(0.0f);
                            }
                        }
                    }
                }
                else
                {
                    // Unmuting resets the container volume to 1, discarding any earlier SetVolume
                    // value, and reapplies the power.
                    m_Volume = 1.0f;
                    SetPower(m_BlendPower);
                }
            }
        }

        #region Privates_Methods

        /// <summary>
        /// Sets m_ContainAudioSource as a side effect when it finds an event.
        /// </summary>
        private bool CheckForAudioSource()
        {
            for (int g = 0; g < m_AudioEventGroupList.Count; g++)
            {
                if (m_AudioEventGroupList[g].m_BlendAudioEvents.Count > 0)
                {
                    m_ContainAudioSource = true;
                    return true;
                }
            }
            return false;
        }

        private void UpdateBlendAudioEventVolume(BlendAudioEvent i_AudioEvent)
        {
            // In range: the child is started if needed, then its volume is chosen.
            if (IsInRange(m_BlendPower, i_AudioEvent.m_StartPower, i_AudioEvent.m_EndPower))
            {
                if (!i_AudioEvent.m_AudioEvent.IsPlaying())
                    i_AudioEvent.m_AudioEvent.Play();

                // The end curve is checked first, so where both curves cover the power the end
                // curve wins. With end-curve keys at times 20 and 25, power 22 sets the volume to
                // the curve's value at 22 times m_Volume.
                if (i_AudioEvent.m_EndCurve.keys.Length == 2)
                {
                    if (IsInRange(m_BlendPower, i_AudioEvent.m_EndCurve[0].time, i_AudioEvent.m_EndCurve[1].time))
                    {
                        i_AudioEvent.m_AudioEvent.SetVolume(i_AudioEvent.m_EndCurve.Evaluate(m_BlendPower) * m_Volume);
                        return;
                    }
                }

                if (i_AudioEvent.m_StartCurve.keys.Length == 2)
                {
                    if (IsInRange(m_BlendPower, i_AudioEvent.m_StartCurve[0].time, i_AudioEvent.m_StartCurve[1].time))
                    {
                        i_AudioEvent.m_AudioEvent.SetVolume(i_AudioEvent.m_StartCurve.Evaluate(m_BlendPower) * m_Volume);
                        return;
                    }
                }

                // out of curves, the container's volume
                i_AudioEvent.m_AudioEvent.SetVolume(m_Volume);
            }
            else
            {

                // The volume drops to zero before the stop, so the child is silent even if it
                // keeps playing.
                i_AudioEvent.m_AudioEvent.SetVolume(0);

                if (i_AudioEvent.m_AudioEvent.IsPlaying())
                    i_AudioEvent.m_AudioEvent.Stop();
            }
        }

        private bool IsInRange(float i_Value, float i_Min, float i_Max)
        {
            return (i_Value >= i_Min && i_Value <= i_Max);
        }

        /// <summary>
        /// Every child is restarted, and then SetPower silences and stops those outside the current
        /// range.
        /// </summary>
        private void ResumeSound()
        {
            if (m_ContainAudioSource == true)
            {
                for (int g = 0; g < m_AudioEventGroupList.Count; g++)
                {
                    for (int e = 0; e < m_AudioEventGroupList[g].m_BlendAudioEvents.Count; e++)
                    {
                        if (m_AudioEventGroupList[g].m_BlendAudioEvents[e].m_AudioEvent != null)
                        {
                            m_AudioEventGroupList[g].m_BlendAudioEvents[e].m_AudioEvent.Play();
                        }
                    }
                }
            }
            SetPower(m_BlendPower);
        }
        #endregion
    }
}
