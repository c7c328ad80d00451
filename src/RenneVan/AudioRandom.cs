/*
 * Picks one child audio event on each Play and plays it, presenting the choice as a single audio
 * event. FullRandom makes a weighted pick; NoRepeat makes the same pick but steps past the entry
 * played last time; Shuffle reads indices in order from a prebuilt buffer of shuffled rounds.
 * Awake sums the weights and builds that buffer only once, so later edits to the list, weights or
 * mode are not picked up. The chosen child is held in m_CurrentPlayedAudio, and its end callback
 * forwards the ended event and clears that field, which is what IsPlaying checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RenneVan
{
    [RequireComponent(typeof(AudioController))]
    public class AudioRandom : AudioEventBase
    {
        [Serializable]
        public class AudioEventCollection
        {
            public AudioEventBase m_AudioEvent;
            /// <summary>
            /// Defaults to the slider maximum, so entries left untouched are equally likely.
            /// </summary>
            public float m_Weight = m_SliderWeightMax;
        }
        public List<AudioEventCollection> m_AudioEventList = new List<AudioEventCollection>();

        public enum RandomType { FullRandom = 0, NoRepeat, Shuffle }

        public RandomType m_RandomType;

        public const float m_SliderWeightMax = 100;
        /// <summary>
        /// Number of shuffled rounds stored in the shuffle buffer.
        /// </summary>
        public const int m_ShuttleLoopMax = 4;

        private float m_WeightMax;
        private AudioEventCollection m_CurrentPlayedAudio;
        private byte[] m_RandomShuttle;
        private int m_RandomShuttleIndex;
        
        protected override void Awake()
        {
            base.Awake();

            m_CurrentPlayedAudio = null;

            CalcutWeight();
            enabled = false;
            // The buffer is filled only if the mode is Shuffle at Awake time.
            PrepareShuttlebuffer();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_CurrentPlayedAudio = null;
        }
        public override void Play(Transform i_Transform = null)
        {
            // If a child is still current, it is resumed and no new pick is made; if it has
            // already ended, control falls through to a fresh pick.
            if(Paused)
            {
                Paused = false;
                if (m_CurrentPlayedAudio != null)
                {
                    m_CurrentPlayedAudio.m_AudioEvent.Play();
                    return;
                }
            }
            base.Play();           
            
            // A null position defaults to this component's own transform.
            if(i_Transform == null)
                i_Transform = transform;

            switch (m_RandomType)
            {
                case RandomType.FullRandom:
                    PlayFullRandom(i_Transform);
                    break;
                case RandomType.NoRepeat:
                    PlayFullRandom(i_Transform);
                    break;
                case RandomType.Shuffle:
                    if (m_RandomShuttle != null)
                    {
                        // The read index grows on every Play and wraps by modulo, so the order
                        // repeats once the buffer is used up; with 3 entries it repeats after 12
                        // plays.
                        m_CurrentPlayedAudio = m_AudioEventList[m_RandomShuttle[m_RandomShuttleIndex++ % m_RandomShuttle.Length]];

                        // Removing the handler before adding it keeps one subscription even when
                        // the same child is picked twice.
                        m_CurrentPlayedAudio.m_AudioEvent.m_AudioEnded -= CallbackAudioEnded;
                        m_CurrentPlayedAudio.m_AudioEvent.Play(i_Transform);
                        m_CurrentPlayedAudio.m_AudioEvent.m_AudioEnded += CallbackAudioEnded;
                    }
                    break;
            }
        }
        public override void Stop()
        {
            Paused = false;
            base.Stop();
            if (m_CurrentPlayedAudio != null)
            {
                m_CurrentPlayedAudio.m_AudioEvent.Stop();
                m_CurrentPlayedAudio = null;
            }
        }
        public override bool IsPlaying()
        {         
            // False once the end callback has cleared the current child.
            return ( m_CurrentPlayedAudio != null && m_CurrentPlayedAudio.m_AudioEvent.IsPlaying() );
        }
        public override void Pause()
        {
            base.Pause();
            if (m_CurrentPlayedAudio != null && m_CurrentPlayedAudio.m_AudioEvent.IsPlaying())
            {
                m_CurrentPlayedAudio.m_AudioEvent.Pause();
                Paused = true;
            }
        }
        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);
            if(i_Enable)
               SetVolume(0);
        }
        public override void SetVolume(float i_Volume)
        {
            if (m_CurrentPlayedAudio == null || m_CurrentPlayedAudio.m_AudioEvent == null)
                return;
            
            m_CurrentPlayedAudio.m_AudioEvent.SetVolume(i_Volume);
        }
        private void PlayFullRandom(Transform i_Transform)
        {
            float weightIncrement = 0;
            // Picks a point on the summed weights and walks the running total: with weights 100,
            // 50, 50 (total 200) and a draw of 120, the total is 100 after entry 0 and 150 after
            // entry 1, so entry 1 is chosen.
            float randomValue = UnityEngine.Random.Range(0, m_WeightMax);

            for (int i = 0; i < m_AudioEventList.Count; i++)
            {
                weightIncrement += m_AudioEventList[i].m_Weight;
                if (weightIncrement >= randomValue)
                {
                    if (m_RandomType == RandomType.NoRepeat && m_CurrentPlayedAudio == m_AudioEventList[i])
                    {
                        // Steps to the next entry, wrapping to 0, whatever that entry's weight;
                        // with only one entry the same entry is played again.
                        i = (i + 1) % m_AudioEventList.Count;
                    }

                    m_CurrentPlayedAudio = m_AudioEventList[i];
                    m_CurrentPlayedAudio.m_AudioEvent.m_AudioEnded -= CallbackAudioEnded;
                    m_CurrentPlayedAudio.m_AudioEvent.Play(i_Transform);
                    m_CurrentPlayedAudio.m_AudioEvent.m_AudioEnded += CallbackAudioEnded;
                    break;
                }
            }
        }
        private void PrepareShuttlebuffer()
        {
            if (m_RandomType != RandomType.Shuffle) return;
            // Holds m_ShuttleLoopMax rounds, each first filled with 0..Count-1 and then shuffled,
            // so within a round every entry appears exactly once.
            m_RandomShuttle = new byte[m_AudioEventList.Count * m_ShuttleLoopMax];
            for (int i = 0; i < m_ShuttleLoopMax; i++)
            {
                for (int j = 0; j < m_AudioEventList.Count; j++)
                    m_RandomShuttle[i * m_AudioEventList.Count + j] = (byte)j;                                  
            }
            for (int i = 0; i < m_ShuttleLoopMax; i++)
            {
                Shuffle(m_RandomShuttle, i * m_AudioEventList.Count, m_AudioEventList.Count);
            }
            // Where a round starts with the same index the previous round ended on, the first two
            // values of the new round are swapped to avoid an immediate repeat; this needs at
            // least two entries.
            for (int i = 1; i < m_ShuttleLoopMax && m_AudioEventList.Count > 1; i++)
            {
                if (m_RandomShuttle[i * m_AudioEventList.Count - 1] == m_RandomShuttle[i * m_AudioEventList.Count])
                {
                    byte temp = m_RandomShuttle[i * m_AudioEventList.Count];
                    m_RandomShuttle[i * m_AudioEventList.Count] = m_RandomShuttle[i * m_AudioEventList.Count + 1];
                    m_RandomShuttle[i * m_AudioEventList.Count + 1] = temp;
                }
            }
            m_RandomShuttleIndex = 0;
        }
        private void Shuffle(byte[] list, int i_StartIndex, int i_Size)
        {
            // Fisher-Yates shuffle of the slice starting at i_StartIndex; the integer Range
            // excludes its upper bound, so n + 1 lets an element stay in place.
            int n = i_Size - 1;
            byte temp;
            int r;
            while (n > 0)
            {
                r = UnityEngine.Random.Range(0, n + 1);
                temp = list[r + i_StartIndex];
                list[r + i_StartIndex] = list[n + i_StartIndex];
                list[n + i_StartIndex] = temp;
                n--;
            }
        }
        private void CallbackAudioEnded(AudioEventBase i_Event)
        {
            // The child is unsubscribed and cleared so that IsPlaying turns false and later Pause
            // or Stop calls leave the finished child alone.
            SendAudioEnded();
            i_Event.m_AudioEnded -= CallbackAudioEnded;
            m_CurrentPlayedAudio = null;
        }
        private void CalcutWeight()
        {
            // This total is the upper bound for the weighted draw in PlayFullRandom.
            m_WeightMax = 0;
            for (int i = 0; i < m_AudioEventList.Count; i++)
            {
                m_WeightMax += m_AudioEventList[i].m_Weight;
            }
        }
    }
}
