/*
 * Plays a multitrack arrangement in which each track places segments of audio clips on a shared
 * timeline. Awake decodes the flat serialized arrays (m_BufferInt, m_BufferFloat, m_BufferString,
 * m_BufferAudioEvent) into audio buffers, segments and per-track segment references. It then
 * flattens these into PlayingAudioData entries with start and end times on the timeline and drops
 * the intermediate lists. ChangeOverlapAudioEvent gives entries that overlap across tracks their
 * own AudioEvent instances. Update advances a real-time clock and starts, stops or seeks each
 * track's current entry as the clock crosses its bounds, while Play, Stop, Pause and
 * SetAudioAtTime drive that clock.
 */
using DravatroSerialization;
using System.Collections.Generic;
using UnityEngine;

namespace RenneVan
{
    public class AudioTracker : AudioEventBase
    {
        /// <summary>
        /// One source clip with its AudioEvent and the segments cut from it. It exists only while
        /// Awake builds the tracks.
        /// </summary>
        class AudioBuffer
        {
            public AudioBuffer(string i_PathAudio, AudioEvent i_AudioEvent)
            {
                m_PathAudio = i_PathAudio;
                m_AudioEvent = i_AudioEvent;
                m_ListSegment = new List<Segment>();
            }

            public List<Segment> m_ListSegment;
            public AudioEvent m_AudioEvent;
            public string m_PathAudio;
        }

        /// <summary>
        /// A start and end position within the clip. These are the same units that Update adds to a
        /// timeline offset before calling PlayAtTime.
        /// </summary>
        class Segment
        {
            public Segment(float i_StartAudioClip, float i_EndAudioClip)
            {
                m_StartAudioClip = i_StartAudioClip;
                m_EndAudioClip = i_EndAudioClip;
            }

            public float m_StartAudioClip;
            public float m_EndAudioClip;
        }

        /// <summary>
        /// One timeline row. m_indexPlaying is the one entry Update handles, and it only moves
        /// forward, so entries are handled strictly in list order.
        /// </summary>
        class Track
        {
            public Track()
            {
                m_ListPlayingAudioData = new List<PlayingAudioData>();
                m_ListRefSegment = new List<RefSegment>();
                m_indexPlaying = 0;
            }

            public List<RefSegment> m_ListRefSegment;
            public List<PlayingAudioData> m_ListPlayingAudioData;

            public int m_indexPlaying;

            // Stops the audio this track is playing; a track with no segment plays nothing.
            public void StopPlaying()
            {
                if (m_ListPlayingAudioData.Count > 0)
                    m_ListPlayingAudioData[m_indexPlaying].m_AudioEvent.Stop();
            }
        }

        /// <summary>
        /// Places a segment of a buffer on a track at m_StartTrack. m_IsLinkRight marks that the
        /// segment joins the next entry on the same track.
        /// </summary>
        class RefSegment
        {
            public RefSegment(AudioBuffer i_RefAudioBuffer, Segment i_RefSegment, float i_StartTrack, bool i_IsLinkRight)
            {
                m_RefAudioBuffer = i_RefAudioBuffer;
                m_RefSegment = i_RefSegment;
                m_StartTrack = i_StartTrack;
                m_IsLinkRight = i_IsLinkRight;
            }

            public AudioBuffer m_RefAudioBuffer;
            public Segment m_RefSegment;

            public float m_StartTrack;
            public bool m_IsLinkRight;
        }

        /// <summary>
        /// m_TimeClip is the clip position where playback of the entry begins. m_TimeTrack and
        /// m_EndTimeTrack bound it on the timeline. m_TypeLinkRight is 0 when unlinked, 1 when
        /// linked to a different event, and 2 when linked to the same event.
        /// </summary>
        class PlayingAudioData
        {
            public PlayingAudioData(AudioEvent i_AudioEvent, float i_TimeClip, float i_TimeTrack, float i_EndTimeTrack, int i_TypeLinkRight)
            {
                m_AudioEvent = i_AudioEvent;
                m_TimeClip = i_TimeClip;
                m_TimeTrack = i_TimeTrack;
                m_EndTimeTrack = i_EndTimeTrack;
                m_TypeLinkRight = i_TypeLinkRight;
            }

            public AudioEvent m_AudioEvent;
            public float m_TimeClip;
            public float m_TimeTrack;
            public float m_EndTimeTrack;
            public int m_TypeLinkRight;
        }

        /// <summary>
        /// m_Time is the elapsed timeline time. m_LastTime is the realtimeSinceStartup of the last
        /// tick and is used to compute each delta.
        /// </summary>
        class MyTimer
        {
            public void Pause()
            {
                m_IsPause = true;
            }
            public void UnPause()
            {
                if (m_IsPause)
                {
                    m_IsPause = false;
                    // Resetting m_LastTime on unpause keeps the paused interval out of m_Time. For
                    // example, pausing at 5 for 10 seconds of real time resumes at 5, not 15.
                    m_LastTime = Time.realtimeSinceStartup;
                }
            }

            public float m_Time;
            public float m_LastTime;

            public bool m_IsActive;
            public bool m_IsPause;
            public float m_TimePause;
        }

        /// <summary>
        /// Timeline length, read from m_BufferFloat[1]. When the clock reaches it, playback ends or
        /// loops.
        /// </summary>
        private float m_TotalLenght;
        private bool m_IsPlayLoop;
        private List<AudioBuffer> m_ListAudioBuffer = new List<AudioBuffer>();
        private List<Track> m_ListTrack = new List<Track>();
        private MyTimer m_Timer = new MyTimer();

        /// <summary>
        /// Flat serialized buffers that Awake reads with running cursors. Their layout must match
        /// the read order in Awake.
        /// </summary>
        [HideInInspector] public AudioEvent[] m_BufferAudioEvent;
        [HideInInspector] public int[] m_BufferInt;
        [HideInInspector] public float[] m_BufferFloat;
        [HideInInspector] public string[] m_BufferString;

        private void ResetAllIndexPlaying()
        {
            foreach (var l_track in m_ListTrack)
            {
                l_track.m_indexPlaying = 0;
            }
        }

        public override void Play(Transform i_Transform = null)
        {
            // After a Pause, Play only resumes the clock. Otherwise it restarts at time 0 with
            // every track on its first entry. Starting the audio itself is left to Update.
            if (m_Timer.m_IsPause)
            {
                m_Timer.UnPause();
            }
            else
            {
                ResetAllIndexPlaying();
                m_Timer.m_IsActive = true;
                m_Timer.m_Time = 0;
                m_Timer.m_LastTime = Time.realtimeSinceStartup;
            }
        }

        public override void Stop()
        {
            base.Stop();

            // Resets the clock to 0 and stops each track's current entry. Track indices are reset
            // by the next Play.
            m_Timer.m_IsActive = false;
            m_Timer.m_Time = 0;
            if (m_Timer.m_IsPause)
            {
                m_Timer.UnPause();
            }
            foreach (var l_track in m_ListTrack)
            {
                l_track.StopPlaying();
            }
        }

        public void SetAudioAtTime(float i_TimeSec)
        {
            // Times at or beyond the total length are ignored. Track indices are left as they are,
            // and Update restarts audio for any current entry whose span covers the new time.
            if (i_TimeSec < m_TotalLenght)
            {
                // Pausing then unpausing sets m_LastTime to now, so the next tick adds only time
                // from this point. A tracker that was paused before the call ends up unpaused.
                m_Timer.Pause();
                foreach (var l_track in m_ListTrack)
                {
                    l_track.StopPlaying();
                }
                m_Timer.UnPause();

                m_Timer.m_Time = i_TimeSec;
            }
        }

        public override void Pause()
        {
            // The isPause setter freezes the clock and stops each track's current audio.
            isPause = true;
            Paused = true;
        }

        public bool isPause
        {
            get { return m_Timer.m_IsPause; }
            set
            {
                // Assigning false does nothing here. Resuming goes through Play.
                if (value)
                {
                    m_Timer.Pause();
                    foreach (var l_track in m_ListTrack)
                    {
                        l_track.StopPlaying();
                    }
                }
            }
        }

        public override bool IsPlaying()
        {
            return m_Timer.m_IsActive && !m_Timer.m_IsPause;
        }

        public override bool IsLooping()
        {
            return m_IsPlayLoop;
        }

        public bool isPlayLoop
        {
            get { return m_IsPlayLoop; }
            set { m_IsPlayLoop = value; }
        }

        public float GetAudioTrackerTime()
        {
            return m_Timer.m_Time;
        }

        public AudioEvent GetAudioEventfFromTrack(int i_Index)
        {
            // Returns the current entry's event only while it is playing and the clock lies within
            // its span. It returns null for an index at or past the track count, an empty track,
            // or any other state.
            if (i_Index >= m_ListTrack.Count || m_ListTrack[i_Index].m_ListPlayingAudioData.Count == 0)
            {
                return null;
            }

            float l_TimeTrack = m_ListTrack[i_Index].m_ListPlayingAudioData[m_ListTrack[i_Index].m_indexPlaying].m_TimeTrack;
            float l_TimeEndTrack = m_ListTrack[i_Index].m_ListPlayingAudioData[m_ListTrack[i_Index].m_indexPlaying].m_EndTimeTrack;
            AudioEvent l_AudioEvent = m_ListTrack[i_Index].m_ListPlayingAudioData[m_ListTrack[i_Index].m_indexPlaying].m_AudioEvent;
            if (l_AudioEvent.IsPlaying() && l_TimeTrack <= m_Timer.m_Time && l_TimeEndTrack >= m_Timer.m_Time)
            {
                return l_AudioEvent;
            }

            return null;
        }

        /// <summary>
        /// Searches backward from i_Index for an earlier entry on the same track with the same
        /// clip, so the track can reuse that event instead of cloning a new one.
        /// </summary>
        private AudioEvent FindSameAudioEvent(List<PlayingAudioData> i_ListData, int i_Index)
        {
            var l_CurrentItem = i_ListData[i_Index];
            for (int i = i_Index - 1; i >= 0; --i)
            {
                if (l_CurrentItem.m_AudioEvent.m_MySource.clip == i_ListData[i].m_AudioEvent.m_MySource.clip)
                {
                    return i_ListData[i].m_AudioEvent;
                }
            }

            return null;
        }

        private void ChangeOverlapAudioEvent()
        {
            Track l_TrackCurrent;
            Track l_TrackNext;
            PlayingAudioData l_DataCurrent;
            PlayingAudioData l_DataNext;

            float l_CurrentStartTrack = 0;
            float l_CurrentEndTrack = 0;
            float l_NextStartTrack = 0;
            float l_NextEndTrack = 0;

            for (int i = 0; i < m_ListTrack.Count; ++i)
            {
                l_TrackCurrent = m_ListTrack[i];
                for (int j = 0; j < l_TrackCurrent.m_ListPlayingAudioData.Count; ++j)
                {
                    l_DataCurrent = l_TrackCurrent.m_ListPlayingAudioData[j];
                    l_CurrentStartTrack = l_DataCurrent.m_TimeTrack;
                    l_CurrentEndTrack = l_DataCurrent.m_EndTimeTrack;

                    for (int k = i + 1; k < m_ListTrack.Count; ++k)
                    {
                        l_TrackNext = m_ListTrack[k];
                        for (int l = 0; l < l_TrackNext.m_ListPlayingAudioData.Count; ++l)
                        {
                            l_DataNext = l_TrackNext.m_ListPlayingAudioData[l];

                            l_NextStartTrack = l_DataNext.m_TimeTrack;
                            l_NextEndTrack = l_DataNext.m_EndTimeTrack;

                            // The four tests together catch any overlap of the two spans: the next
                            // entry starts inside the current one, ends inside it, contains it, or
                            // lies within it. For example, current 0–4 and next 3–6 match the
                            // first test.
                            if ((l_CurrentStartTrack <= l_NextStartTrack && l_CurrentEndTrack > l_NextStartTrack) ||
                                (l_CurrentStartTrack < l_NextEndTrack && l_CurrentEndTrack >= l_NextEndTrack) ||
                                (l_CurrentStartTrack >= l_NextStartTrack && l_CurrentEndTrack <= l_NextEndTrack) ||
                                (l_CurrentStartTrack <= l_NextStartTrack && l_CurrentEndTrack >= l_NextEndTrack))
                            {
                                // Only entries that share the very same AudioEvent object are
                                // changed, since otherwise two tracks would drive one event.
                                if (l_DataCurrent.m_AudioEvent.m_MySource.clip == l_DataNext.m_AudioEvent.m_MySource.clip
                                    && l_DataCurrent.m_AudioEvent == l_DataNext.m_AudioEvent)
                                {
                                    AudioEvent l_Event = FindSameAudioEvent(l_TrackNext.m_ListPlayingAudioData, l);
                                    if (l_Event != null)
                                    {
                                        // Reuses the event of an earlier entry on this track with
                                        // the same clip.
                                        l_DataNext.m_AudioEvent = l_Event;
                                    }
                                    else
                                    {
                                        // With nothing to reuse, the event is cloned under this
                                        // tracker, and m_Clone is cleared on the copy.
                                        l_DataNext.m_AudioEvent = Object.Instantiate<AudioEvent>(l_DataCurrent.m_AudioEvent);
                                        l_DataNext.m_AudioEvent.gameObject.transform.parent = transform;
                                        l_DataNext.m_AudioEvent.m_Clone = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            enabled = true; //update quand tout est pret

            // Without serialized buffers, the tracker stays empty and Update finds no entries.
            if (m_BufferInt != null)
            {
                // A value of 1 here skips decoding entirely.
                if (m_BufferInt[12] == 1)
                {
                    return;
                }

                m_TotalLenght = m_BufferFloat[1];

                int idx_string = 0;
                int idx_audio = 0;
                // The int and float cursors start at fixed offsets 13 and 7. Every read or bare
                // increment below advances a cursor, so the order of steps must match the
                // serialized layout exactly, including slots that are skipped.
                int idx_int = 13;
                int idx_float = 7;

                int l_NumberBlocAudio = m_BufferInt[6];
                int l_NumberBlocTracker = m_BufferInt[0];
                int l_NumberBlocAudioSegment = 0;
                int l_NumberBlocAudioTrack = 0;

                AudioEvent l_AudioEvent = null;
                int l_Index = 0;
                string l_Path = string.Empty;

                float l_StartClip = 0f;
                float l_EndClip = 0f;
                bool l_IsLink = false;
                // Each audio block holds a path string and its AudioEvent, then a segment count
                // and each segment's start and end clip positions.
                for (int i = 0; i < l_NumberBlocAudio; ++i)
                {
                    l_Path = m_BufferString[idx_string++];
                    idx_float++;

                    l_AudioEvent = m_BufferAudioEvent[idx_audio++];
                    // A missing AudioEvent stops decoding, drops the buffers read so far and
                    // leaves no tracks.
                    if (l_AudioEvent == null)
                    {
                        m_ListAudioBuffer.Clear();
                        return;
                    }
                    m_ListAudioBuffer.Add(new AudioBuffer(l_Path, l_AudioEvent));
                    l_Index = m_ListAudioBuffer.Count - 1;

                    l_NumberBlocAudioSegment = m_BufferInt[idx_int++];
                    idx_float++;
                    idx_int++; //taille

                    for (int j = 0; j < l_NumberBlocAudioSegment; j++)
                    {
                        idx_string++;

                        l_StartClip = m_BufferFloat[idx_float++];
                        l_EndClip = m_BufferFloat[idx_float++];
                        idx_int++;

                        m_ListAudioBuffer[l_Index].m_ListSegment.Add(new Segment(l_StartClip, l_EndClip));
                    }
                }

                int l_IndexAudioBuffer;
                int l_IndexSegment;
                float l_StartSegmentTrack;
                for (int i = 0; i < l_NumberBlocTracker; ++i)
                {
                    m_ListTrack.Add(new Track());
                    l_Index = m_ListTrack.Count - 1;
                    // Each track block holds its entry count. Each entry then gives a buffer
                    // index, a segment index, a timeline start and a link flag, and the indices
                    // refer to the buffers and segments decoded above.
                    l_NumberBlocAudioTrack = m_BufferInt[idx_int++];
                    idx_int++; //taille
                    idx_int++; //num track

                    for (int j = 0; j < l_NumberBlocAudioTrack; j++)
                    {
                        l_IndexAudioBuffer = m_BufferInt[idx_int++];
                        l_IndexSegment = m_BufferInt[idx_int++];

                        l_StartSegmentTrack = m_BufferFloat[idx_float++];
                        idx_float++;
                        l_IsLink = m_BufferInt[idx_int++] == 1;

                        idx_int++;

                        m_ListTrack[l_Index].m_ListRefSegment.Add(new RefSegment(m_ListAudioBuffer[l_IndexAudioBuffer], m_ListAudioBuffer[l_IndexAudioBuffer].m_ListSegment[l_IndexSegment],
                                                                                    l_StartSegmentTrack, l_IsLink));
                    }
                }

                float l_StartSegmentClip = 0;
                float l_EndSegmentTrack = 0;

                int l_TypeLinkRight;
                foreach (var l_track in m_ListTrack)
                {
                    for (int j = 0; j < l_track.m_ListRefSegment.Count; j++)
                    {
                        l_AudioEvent = l_track.m_ListRefSegment[j].m_RefAudioBuffer.m_AudioEvent;
                        l_StartSegmentClip = l_track.m_ListRefSegment[j].m_RefSegment.m_StartAudioClip;
                        l_StartSegmentTrack = l_track.m_ListRefSegment[j].m_StartTrack;
                        // The timeline end is the start plus the segment length. For example, a
                        // clip segment from 2 to 5 placed at 10 spans 10 to 13.
                        l_EndSegmentTrack = l_StartSegmentTrack + (l_track.m_ListRefSegment[j].m_RefSegment.m_EndAudioClip - l_StartSegmentClip);
                        if (l_track.m_ListRefSegment[j].m_IsLinkRight)
                        {
                            // A linked entry is compared with the next entry on the track, so it
                            // needs a following entry since j + 1 is read. The same event gives
                            // type 2, so Update only seeks. A different event gives type 1, so
                            // Update stops one and starts the other.
                            if (l_AudioEvent == l_track.m_ListRefSegment[j + 1].m_RefAudioBuffer.m_AudioEvent)
                            {
                                l_TypeLinkRight = 2;
                            }
                            else
                            {
                                l_TypeLinkRight = 1;
                            }
                        }
                        else
                        {
                            l_TypeLinkRight = 0;
                        }
                        l_track.m_ListPlayingAudioData.Add(new PlayingAudioData(l_AudioEvent, l_StartSegmentClip, l_StartSegmentTrack, l_EndSegmentTrack, l_TypeLinkRight));
                    }
                }

                // After flattening, the buffers and references are no longer needed, because
                // PlayingAudioData holds the events and times.
                foreach (var item in m_ListAudioBuffer)
                {
                    item.m_ListSegment.Clear();
                }
                m_ListAudioBuffer.Clear();

                foreach (var track in m_ListTrack)
                {
                    track.m_ListRefSegment.Clear();
                }

                // This must run after every track is flattened, since it compares entries across
                // tracks.
                ChangeOverlapAudioEvent();
            }
        }

        private void Update()
        {
            // While paused, the clock stays frozen and nothing is started or stopped.
            if (m_Timer.m_IsActive && m_Timer.m_IsPause)
            {
                return;
            }

            if (m_Timer.m_IsActive)
            {
                // Adds the real time elapsed since the last tick, which Time.timeScale does not
                // affect.
                m_Timer.m_Time += Time.realtimeSinceStartup - m_Timer.m_LastTime;
                m_Timer.m_LastTime = Time.realtimeSinceStartup;

                // At the end, the clock returns to 0 and stays active only when looping. Every
                // track stops and goes back to its first entry. For example, with length 30 and
                // looping, a tick at 30.02 restarts from 0.
                if (m_Timer.m_Time >= m_TotalLenght)
                {
                    m_Timer.m_IsActive = m_IsPlayLoop;
                    m_Timer.m_Time = 0;

                    if (m_Timer.m_IsPause)
                    {
                        m_Timer.UnPause();
                    }
                    foreach (var track in m_ListTrack)
                    {
                        track.StopPlaying();
                    }
                    ResetAllIndexPlaying();
                }
                else
                {
                    float l_OffsetTime = 0;
                    foreach (var track in m_ListTrack)
                    {
                        if (track.m_ListPlayingAudioData.Count > 0)
                        {
                            PlayingAudioData l_data = track.m_ListPlayingAudioData[track.m_indexPlaying];
                            // Within the span, an entry that is not playing is started at the
                            // matching clip position. For example, an entry at 10 on the timeline
                            // with clip start 2 plays from 2.5 when the clock reads 10.5. The same
                            // check restarts audio after a pause or a seek.
                            if (m_Timer.m_Time >= l_data.m_TimeTrack && m_Timer.m_Time <= l_data.m_EndTimeTrack)
                            {
                                if (!l_data.m_AudioEvent.IsPlaying())
                                {
                                    l_OffsetTime = Mathf.Abs(l_data.m_TimeTrack - m_Timer.m_Time);
                                    l_data.m_AudioEvent.PlayAtTime(null, l_data.m_TimeClip + l_OffsetTime);
                                }
                            }
                            else if (m_Timer.m_Time > l_data.m_EndTimeTrack)
                            {
                                // Once past the span, the link type decides how the track hands
                                // over to its next entry.
                                switch (track.m_ListPlayingAudioData[track.m_indexPlaying].m_TypeLinkRight)
                                {
                                    case 0:
                                        // Unlinked: the entry stops, and the next entry starts on
                                        // a later tick when the clock enters its span. The last
                                        // entry stays current.
                                        if (track.m_indexPlaying < track.m_ListPlayingAudioData.Count - 1)
                                        {
                                            ++track.m_indexPlaying;
                                        }
                                        l_data.m_AudioEvent.Stop();
                                        break;
                                    case 1:
                                        // Type 1 starts the next entry's event in the same tick
                                        // with the time that has already passed, so there is no
                                        // gap waiting for a later tick.
                                        if (track.m_indexPlaying < track.m_ListPlayingAudioData.Count)
                                        {
                                            ++track.m_indexPlaying;
                                        }
                                        l_data.m_AudioEvent.Stop();
                                        l_data = track.m_ListPlayingAudioData[track.m_indexPlaying];
                                        l_OffsetTime = Mathf.Abs(l_data.m_TimeTrack - m_Timer.m_Time);
                                        l_data.m_AudioEvent.PlayAtTime(null, l_data.m_TimeClip + l_OffsetTime);
                                        break;
                                    case 2:
                                        if (track.m_indexPlaying < track.m_ListPlayingAudioData.Count)
                                        {
                                            ++track.m_indexPlaying;
                                        }
                                        // Type 2 shares the playing event, so it is only moved to
                                        // the next segment's clip position without stopping.
                                        l_data = track.m_ListPlayingAudioData[track.m_indexPlaying];
                                        l_OffsetTime = Mathf.Abs(l_data.m_TimeTrack - m_Timer.m_Time);
                                        l_data.m_AudioEvent.SetTime(l_data.m_TimeClip + l_OffsetTime);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
