/*
 * Routes audio commands by AudioID_Global to the AudioEventBase components under this object.
 * Awake collects them once into a dictionary, keyed by parsing each event's m_EventName as an enum
 * member name, and then disables the component. Each public method looks the ID up and forwards
 * the call; an unknown ID does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RenneVan
{
    public class AudioController : MonoBehaviour
    {
        /// <summary>
        /// Filled by BuildEventsDic in Awake; the lookup methods read it, so they need Awake to
        /// have run. IsPlaying and IsLooping give false for unknown IDs.
        /// </summary>
        public Dictionary<AudioID_Global, AudioEventBase> m_AudioEvents = null;
        public string m_BankName = string.Empty;

        private void Awake()
        {
            BuildEventsDic();
            // The controller only dispatches calls, so the component is switched off once the
            // dictionary is built.
            enabled = false;
        }

        /// <summary>
        /// Play event object via unique ID
        /// </summary>
        public void Play(AudioID_Global i_ID, Transform i_Transform = null)
        {
            AudioEventBase audioEvent = null;
            if (m_AudioEvents.TryGetValue(i_ID, out audioEvent))
            {
                audioEvent.Play(i_Transform);
            }
        }

        public void PlayAtTime(AudioID_Global i_ID, Transform i_Transform = null, float i_StartTime = 0f)
        {
            AudioEventBase audioEvent = null;
            if (m_AudioEvents.TryGetValue(i_ID, out audioEvent))
            {
                audioEvent.PlayAtTime(i_Transform, i_StartTime);
            }
        }

        /// <summary>
        /// Stop event object via unique ID
        /// </summary>
        public void Stop(AudioID_Global i_ID)
        {
            AudioEventBase audioEvent = null;
            if (m_AudioEvents.TryGetValue(i_ID, out audioEvent))
            {
                audioEvent.Stop();
            }
        }

        public void Pause(AudioID_Global i_ID)
        {
            AudioEventBase audioEvent = null;
            if (m_AudioEvents.TryGetValue(i_ID, out audioEvent))
            {
                audioEvent.Pause();
            }
        }

        public bool IsPlaying(AudioID_Global i_ID)
        {
            AudioEventBase audioEvent = null;
            if (m_AudioEvents.TryGetValue(i_ID, out audioEvent))
            {
                return audioEvent.IsPlaying();
            }
            return false;
        }

        public bool IsLooping(AudioID_Global i_ID)
        {
            AudioEventBase audioEvent = null;
            if (m_AudioEvents.TryGetValue(i_ID, out audioEvent))
            {
                return audioEvent.IsLooping();
            }
            return false;
        }

        /// <summary>
        /// Check all the event objects and build events Dictionary
        /// </summary>
        private void BuildEventsDic()
        {
            // Clears rather than replaces, so a rebuild reuses the same dictionary object.
            if (m_AudioEvents != null)
                m_AudioEvents.Clear();
            else
                m_AudioEvents = new Dictionary<AudioID_Global, AudioEventBase>();

            // Get all the AudioEvents
            var events = GetComponentsInChildren<AudioEventBase>();
            // Build the Dictionary
            foreach (var audioEvent in events)
            {
                try
                {
                    // Enum.Parse throws when m_EventName is not an AudioID_Global name, and Add
                    // throws for a second event with the same ID. The empty catch skips either
                    // case, so the first event found for an ID wins. Enum.Parse also accepts a
                    // numeric string.
                    var ID = (AudioID_Global)(System.Enum.Parse(typeof(AudioID_Global), audioEvent.m_EventName));
                    m_AudioEvents.Add(ID, audioEvent);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole ID table from the current children.
        /// </summary>
        public void ValueChangeInInspector()
        {
            BuildEventsDic();
        }
    }
}
