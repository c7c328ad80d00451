/*
 * Plays audio events in three phases: an intro list played once, a loop list repeated, and an
 * extro list played when Stop is called. Each item's event raises m_AudioEnded when it finishes.
 * SoundEnded then detaches itself, and HandleSequence advances m_CurrentIndex within the current
 * phase or moves on to the next phase. m_CurrentType is the state that IsPlaying reports, and NONE
 * means idle. Only the current item is subscribed, so each switch away from an item detaches the
 * handler first, keeping a late end event from advancing the sequence.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RenneVan
{
    [RequireComponent(typeof(AudioController))]
    public class AudioSequence : AudioEventBase
    {
        public List<SequenceItem> m_SequenceIntro = new List<SequenceItem>();
        public List<SequenceItem> m_SequenceLoop = new List<SequenceItem>();
        public List<SequenceItem> m_SequenceExtro = new List<SequenceItem>();

        /// <summary>
        /// The item whose event is playing or was last played. It is null before the first Play and
        /// after cleanup.
        /// </summary>
        private SequenceItem m_CurrentSequenceItem;
        private SequenceType m_CurrentType;
        private int m_CurrentIndex;

        protected override void Awake()
        {
            base.Awake();
            m_CurrentSequenceItem = null;
            m_CurrentType = SequenceType.NONE;
            m_CurrentIndex = 0;
            enabled = false;    // par default on disable le script
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_CurrentSequenceItem = null;
        }

        public override void Play(Transform i_Transform = null)
        {
            // A paused sequence resumes its current item instead of restarting from the first
            // item.
            if (Paused)
            {
                Paused = false;
                if (m_CurrentSequenceItem != null)
                {
                    m_CurrentSequenceItem.m_AudioEvent.Play();
                }
                return;
            }
            base.Play();
            // Any fresh Play restarts from index 0 of the earliest non-empty phase.
            m_CurrentIndex = 0;
            if (i_Transform != null)
            {
                transform.position = i_Transform.position;
            }

            // Stop Sound en cour
            if (m_CurrentSequenceItem != null)
            {
                m_CurrentType = SequenceType.INTRO;
                // Detaching before stopping keeps the old item's end event from calling
                // HandleSequence and advancing the new run.
                m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded -= SoundEnded;
                m_CurrentSequenceItem.m_AudioEvent.Stop();
            }

            // Joue le premier Sound de la Sequence
            if (m_SequenceIntro.Count != 0)
            {
                // Phases are tried in the order intro, loop, extro. For example, with no intro
                // items and two loop items, playback starts at loop item 0.
                m_CurrentType = SequenceType.INTRO;
                PlayAudio(m_SequenceIntro[m_CurrentIndex]);
            }
            else if (m_SequenceLoop.Count != 0)
            {
                m_CurrentType = SequenceType.LOOP;
                PlayAudio(m_SequenceLoop[m_CurrentIndex]);
            }
            else if (m_SequenceExtro.Count != 0)
            {
                m_CurrentType = SequenceType.EXTRO;
                PlayAudio(m_SequenceExtro[m_CurrentIndex]);
            }
            else
            {
                // With all three lists empty, nothing plays and IsPlaying returns false.
                m_CurrentType = SequenceType.NONE;
            }
        }

        public override void Stop()
        {
            // The index is reset so the extro starts at its first item.
            m_CurrentIndex = 0;
            Paused = false;
            base.Stop();
            // Stop Sound en cour
            if (m_CurrentSequenceItem != null)
            {
                m_CurrentType = SequenceType.NONE;
                m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded -= SoundEnded;
                m_CurrentSequenceItem.m_AudioEvent.Stop();
            }

            //joue l'extro si il existe
            if (m_SequenceExtro.Count != 0)
            {
                // When an extro exists, Stop does not end playback at once. The extro plays
                // through HandleSequence, and SendAudioEnded fires only after its last item ends.
                m_CurrentType = SequenceType.EXTRO;
                m_CurrentSequenceItem = m_SequenceExtro[m_CurrentIndex];
                m_CurrentSequenceItem.m_AudioEvent.Play();
                m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded += SoundEnded;
            }
            else
            {
                m_CurrentType = SequenceType.NONE;
                // Without an extro, the end notification is sent right away.
                SendAudioEnded();
                if (m_CurrentSequenceItem != null && m_CurrentSequenceItem.m_AudioEvent.IsPlaying())
                {
                    m_CurrentSequenceItem.m_AudioEvent.Stop();
                }
            }
        }

        public override bool IsPlaying()
        {
            // The playing state follows the phase, not the audio source, so the sequence still
            // counts as playing while the extro runs after Stop.
            return m_CurrentType != SequenceType.NONE;
        }

        public override void Pause()
        {
            base.Pause();
            // Only a running sequence pauses. Setting Paused makes the next Play resume rather
            // than restart.
            if (IsPlaying())
            {
                m_CurrentSequenceItem.m_AudioEvent.Pause();
                Paused = true;
            }
        }

        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);
            if (i_Enable)
            {
                // Only muting changes the volume here, setting the current item to 0.
                SetVolume(0);
            }
        }

        public override void SetVolume(float i_Volume)
        {
            // Volume reaches only the item playing now. Items played later are not changed by this
            // call.
            if (m_CurrentSequenceItem == null || m_CurrentSequenceItem.m_AudioEvent == null)
            {
                return;
            }
            m_CurrentSequenceItem.m_AudioEvent.SetVolume(i_Volume);
        }

        private void SoundEnded(AudioEventBase i_Event)
        {
            // The handler removes itself because PlayAudio adds it again for each item it plays.
            i_Event.m_AudioEnded -= SoundEnded;
            HandleSequence();
        }

        private void PlayAudio(SequenceItem i_SequenceItem)
        {
            m_CurrentSequenceItem = i_SequenceItem;
            m_CurrentSequenceItem.m_AudioEvent.Play(transform);
            m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded += SoundEnded;
        }

        private void HandleSequence()
        {
            switch (m_CurrentType)
            {
                // Reached when an end event arrives while the phase is NONE. The item is cleared
                // and the component is disabled.
                case SequenceType.NONE:
                    m_CurrentSequenceItem = null;
                    enabled = false;
                    break;
                case SequenceType.INTRO:
                    // The pre-increment moves to the next item before the bound check. For
                    // example, with 2 intro items, finishing item 1 makes the index 2, which ends
                    // the intro.
                    if (m_SequenceIntro.Count <= ++m_CurrentIndex)
                    {
                        // An intro with no loop phase ends the sequence directly, and the extro
                        // lists are not played here.
                        if (m_SequenceLoop.Count == 0)
                        {
                            m_CurrentType = SequenceType.NONE;
                            SendAudioEnded();
                        }
                        else
                        {
                            m_CurrentIndex = 0;
                            PlayAudio(m_SequenceLoop[0]);
                            m_CurrentType = SequenceType.LOOP;
                        }
                    }
                    else
                    {
                        PlayAudio(m_SequenceIntro[m_CurrentIndex]);
                    }
                    break;
                case SequenceType.LOOP:
                    // The loop wraps: with 3 loop items, the index goes from 2 back to 0, so the
                    // loop repeats until Stop.
                    if (m_SequenceLoop.Count <= ++m_CurrentIndex)
                    {
                        m_CurrentIndex = 0;
                    }
                    PlayAudio(m_SequenceLoop[m_CurrentIndex]);
                    break;
                case SequenceType.EXTRO:
                    // After the last extro item, the sequence becomes idle and reports that it has
                    // ended.
                    if (m_SequenceExtro.Count <= ++m_CurrentIndex)
                    {
                        m_CurrentIndex = 0;
                        m_CurrentSequenceItem = null;
                        m_CurrentType = SequenceType.NONE;
                        SendAudioEnded();
                    }
                    else
                    {
                        PlayAudio(m_SequenceExtro[m_CurrentIndex]);
                    }
                    break;
            }
        }

        [System.Serializable]
        public class SequenceItem
        {
            /// <summary>
            /// The event played for this item. It must raise m_AudioEnded for the sequence to
            /// advance.
            /// </summary>
            public AudioEventBase m_AudioEvent;
        }

        public enum SequenceType
        {
            NONE,
            INTRO,
            LOOP,
            EXTRO,
        }
    }
}
