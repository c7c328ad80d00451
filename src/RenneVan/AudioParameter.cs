/*
 * Drives exposed audio mixer parameters over time from animation curves, as an audio event. While
 * playing, Update evaluates each parameter's curve at the elapsed time, clamps the result to 0..1,
 * maps it onto that parameter's min..max range and writes it to the mixer with SetFloat. A
 * parameter whose curve has run past its last key is marked over and left alone until the next
 * fresh Play. GetParamMinMaxValues fills a parameter's range from a lookup keyed by its name
 * prefix. AudioParamControl is an empty MonoBehaviour.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine;

public class AudioParamControl : MonoBehaviour
{
}

namespace RenneVan
{
    [Serializable]
    public class AudioParameter : AudioEventBase
    {
        [Serializable]
        public class ModifiableAudioParameter
        {
            public string m_Name;
            public AnimationCurve m_Curve = AnimationCurve.Linear(0, 0, 1, 1);
            public float m_MinValue;
            public float m_MaxValue;
            /// <summary>
            /// Set once the curve has ended; only a fresh, non-resume Play clears it.
            /// </summary>
            public bool m_IsOver;
        }
        /// <summary>
        /// Keys are matched against the text before the first underscore of a parameter name; each
        /// array holds min then max.
        /// </summary>
        public Dictionary<string, float[]> m_ParameterTypes;

        public AudioMixerGroup m_AudioMixer;
        private float m_Time;
        private bool m_IsPlaying;
        public List<ModifiableAudioParameter> m_ModifiableAudioParameters;

        public AudioParameter()
        {
            m_ParameterTypes = new Dictionary<string, float[]> {
                { "pit", new float[]{ 0.01f, 10f } },
                { "vol", new float[] { -80f, 20f } },
                { "thr", new float[] { -80f, 0f } },
                { "rat", new float[] { 0.2f, 10f } }
            };
            m_ModifiableAudioParameters = new List<ModifiableAudioParameter>();
        }

        protected override void Awake()
        {
            base.Awake();
        }
        protected void Update()
        {
            if (IsPlaying())
            {
                // Time only advances while IsPlaying is true, so a pause freezes every curve where
                // it is.
                m_Time += Time.deltaTime;
                for (int i = 0; i < m_ModifiableAudioParameters.Count; i++)
                {
                    if (m_ModifiableAudioParameters[i].m_IsOver)
                        continue;
                    // The time of the curve's last key marks where the curve ends.
                    if (m_Time < m_ModifiableAudioParameters[i].m_Curve.keys[m_ModifiableAudioParameters[i].m_Curve.keys.Length-1].time)
                    {
                        try
                        {
                            // Example: a "vol" parameter with range -80..20 and a curve value of
                            // 0.5 gives 0.5 * 100 + -80 = -30. Curve values outside 0..1 are
                            // pinned to the min or max.
                            m_AudioMixer.audioMixer.SetFloat(m_ModifiableAudioParameters[i].m_Name, Mathf.Clamp01(m_ModifiableAudioParameters[i].m_Curve.Evaluate(m_Time))
                            * (m_ModifiableAudioParameters[i].m_MaxValue - m_ModifiableAudioParameters[i].m_MinValue) 
                            + m_ModifiableAudioParameters[i].m_MinValue);
                        }
                        catch
                        {
                        }
                       
                    }
                    else
                    {
                        // The last value written is from the previous frame, not from the final
                        // key itself.
                        m_ModifiableAudioParameters[i].m_IsOver = true;
                    }
                }
            }
        }
        protected override void OnDestroy()
        {
        }

        public override void Play(Transform i_Transform = null)
        {
            base.Play();
            m_IsPlaying = true;
            enabled = true;
            if(Paused)
            {
                // Resuming keeps m_Time and the over flags, so the curves continue from where they
                // stopped.
                Paused = false;               
            }
            else
            {
                // A fresh start rewinds time and re-arms every parameter.
                m_Time = 0;
                for (int i = 0; i < m_ModifiableAudioParameters.Count; i++)
                    m_ModifiableAudioParameters[i].m_IsOver = false;
            }
        }

        public override void Stop()
        { 
            enabled = false;
            base.Stop();
            m_IsPlaying = false;
        }

        public override void Pause()
        {
            base.Pause();
            // The component stays enabled, but IsPlaying is now false, so Update writes nothing
            // until Play is called again.
            Paused = true;
        }

        public override bool IsPlaying()
        {
            return m_IsPlaying && !Paused;
        }

        public override bool IsLooping()
        {
            return false;
        }
        public void GetParamMinMaxValues(ModifiableAudioParameter i_Param)
        {
            // Example: "vol_Master" looks up "vol" and gets -80 and 20; a prefix with no match
            // leaves the existing min and max unchanged.
            var parts = i_Param.m_Name.Split('_');
            float[] minMax;

            if (m_ParameterTypes.TryGetValue(parts[0], out minMax))
            {
                i_Param.m_MinValue = minMax[0];
                i_Param.m_MaxValue = minMax[1];
            }  
        }
    }
}
