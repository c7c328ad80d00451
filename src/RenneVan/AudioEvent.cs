/*
 * Drives a single AudioSource as an audio event. A play call moves the object to a target
 * transform. Unless SendAudioHookPlay reports true, it then sets volume, pitch and pan and starts
 * the source. Update follows the target, and near the clip's end it turns the source off,
 * announces the end and returns pool clones. With m_AllowMultipleAudio set, an original registers
 * itself as a PoolManager prefab in Start, and a play that arrives while it is already playing
 * goes to a pooled clone parented under it. Stop, Mute and looping cleanup spread from the
 * original to those clones.
 */
using UnityEngine;

namespace RenneVan
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioEvent : AudioEventBase
    {
        #region members
        //----Body Bank info
        public AudioSource m_MySource = null;

        //----Public members
        [HideInInspector]
        public bool m_Clone;
        /// <summary>
        /// When set, an original that is already playing hands new plays to pooled clones instead
        /// of restarting itself.
        /// </summary>
        public bool m_AllowMultipleAudio = false;
        /// <summary>
        /// Pool size; Start raises values of 0 or less to 1.
        /// </summary>
        public int m_AudioInstanceMax = 0;
        public float m_Pan = 0.0f;

        private bool m_ContainAudioSource = false;
        private bool m_CreatePool = false;
        /// <summary>
        /// Transform the event follows while playing; Update copies its position each frame.
        /// </summary>
        private Transform m_TargetTransform = null;
        private Transform m_MyTransform = null;
        /// <summary>
        /// Clip samples per second: 88200 samples over 2 seconds gives 44100.
        /// </summary>
        private float m_SampleSecond = 0.0f;

        /// <summary>
        /// Last factor given to SetVolume; ForcePlay and ForcePlayAtTime reset it to 1.
        /// </summary>
        [HideInInspector]
        public float m_VolumeFactor = 1.0f;
        public float m_Volume = 1.0f;
        public float m_Pitch = 1.0f;
        #endregion

        #region Properties_Methods
        public float Volume
        {
            get
            {
                // Muted events report 0, so play calls and SetVolume then give the source zero
                // volume.
                if (m_Mute)
                    return 0f;
                else
                    return m_Volume;
            }
        }
        #endregion

        #region MonoBehaviour_Methods
        protected override void Awake()
        {
            base.Awake();

            m_MyTransform = this.transform;
            m_MySource = GetComponent<AudioSource>();
            if (m_MySource != null)
            {
                m_ContainAudioSource = true;
                enabled = true;
                // The source stays disabled until a play call turns it on.
                m_MySource.enabled = false;
            }

            // Pool copies are recognized by Clone in the object name, and only these return to the
            // pool.
            if (gameObject.name.Contains("Clone"))
                m_Clone = true;

            m_SampleSecond = m_MySource.clip.samples / m_MySource.clip.length;
        }

        void Start()
        {
            if (m_MySource != null)
            {
                // Nothing is playing yet, so Update is switched off until a play call enables it.
                if (m_MySource.isPlaying == false)
                    enabled = false;
            }

            // Only an original with multiple audio allowed registers itself as the pool prefab
            // under m_EventName.
            if (!m_Clone && m_AllowMultipleAudio)
            {
                if (m_AudioInstanceMax <= 0)
                    m_AudioInstanceMax = 1;

                // Create AudioEvent pool
                PoolManager.Instance.AddLoadedPrefabToPool(gameObject, m_EventName, null, m_AudioInstanceMax);
                m_CreatePool = true;
            }
        }

        protected void Update()
        {
            if (m_ContainAudioSource == true)
            {
                // Treats the clip as ended once fewer than about 0.0333 seconds of samples remain:
                // at 44100 per second that is (int)1468.53 = 1468 samples.
                if (m_MySource.isPlaying == false || m_MySource.timeSamples + (int)(m_SampleSecond * 0.0333f) >= m_MySource.clip.samples)
                {
                    // Paused or looping sources keep their state; otherwise the component and
                    // source shut down, the end is announced and a clone returns to the pool.
                    if (!Paused && !IsLooping())
                    {
                        enabled = false;
                        m_MySource.enabled = false;
                        SendAudioEnded();
                        StopAndReturnToPool();
                    }
                }

                if (m_MyTransform && m_TargetTransform)
                    m_MyTransform.position = m_TargetTransform.position;
            }
        }

        /// <summary>
        /// Leaves a pooled object with both this component and its source switched off.
        /// </summary>
        private void PoolOnStart()
        {
            enabled = false;
            m_MySource.enabled = false;
        }

        protected override void OnDestroy()
        {
            // Only the original that created the pool removes it, and not once PoolManager has
            // been destroyed. The base OnDestroy is not called.
            if (!this.m_Clone && m_AllowMultipleAudio && m_AudioInstanceMax > 0 && m_CreatePool && !PoolManager.IsDestroyed())
            {
                PoolManager.Instance.RemovePrefabFromPool(m_EventName, gameObject);
            }
        }

        #endregion

        #region AudioEventBase_Methods
        /// <summary>
        /// Play event object sound
        /// </summary>
        public override void Play(Transform i_Transform = null)
        {
            if (Paused == true)
            {
                Paused = false;
                ResumeSound();
            }
            else
            {
                // Without a target the event follows its own transform and so stays where it is.
                m_TargetTransform = i_Transform != null ? i_Transform : m_MyTransform;
                this.transform.position = m_TargetTransform.position;

                // An original that is already busy hands the request to a clone and returns.
                if (PlayFromPool(m_TargetTransform))
                    return;

                base.Play(m_TargetTransform);
                // The source starts here only when SendAudioHookPlay returns false.
                if (!SendAudioHookPlay())
                {
                    ForcePlay();
                }
            }
        }

        public void ForcePlay()
        {
            if (m_ContainAudioSource)
            {
                // The volume starts from m_Volume, dropping any earlier SetVolume factor.
                m_VolumeFactor = 1;
                m_MySource.volume = Volume;
                m_MySource.pitch = m_Pitch;
                m_MySource.panStereo = m_Pan;
                enabled = true;
                m_MySource.enabled = true;
                // The play notification goes out before the source starts.
                SendAudioPlay();
                m_MySource.Play();
            }
        }

        public override void PlayAtTime(Transform i_Transform = null, float i_StartTime = 0f)
        {
            if (Paused == true)
            {
                Paused = false;
                ResumeSound();
            }
            else
            {
                m_TargetTransform = i_Transform != null ? i_Transform : m_MyTransform;
                this.transform.position = m_TargetTransform.position;

                if (PlayFromPool(m_TargetTransform))
                    return;

                base.PlayAtTime(m_TargetTransform, i_StartTime);
                if (!SendAudioHookPlayAtTime())
                {
                    ForcePlayAtTime(i_StartTime);
                }
            }
        }

        public void ForcePlayAtTime(float i_StartTime = 0f)
        {
            if (m_ContainAudioSource)
            {
                m_VolumeFactor = 1;
                m_MySource.volume = Volume;
                m_MySource.pitch = m_Pitch;
                m_MySource.panStereo = m_Pan;
                enabled = true;
                m_MySource.enabled = true;
                SendAudioPlayAtTime();
                m_MySource.Play();
                // The start offset is set right after Play on the enabled source.
                m_MySource.time = i_StartTime;
            }
        }

        public override void Stop()
        {
            base.Stop();

            // For a looping original, all in-use clones are stopped as well.
            if (!m_Clone && m_ContainAudioSource && m_MySource.loop)
            {
                StopAllSounds();
            }

            // ForceStop runs only when SendAudioStop returns false.
            if (!SendAudioStop())
            {
                ForceStop();
            }
        }

        public override void Pause()
        {
            base.Pause();
            if (m_ContainAudioSource)
            {
                // Paused is set only when the source was actually playing, so pausing an idle
                // event changes nothing.
                if (m_MySource.isPlaying)
                {
                    m_MySource.Pause();
                    Paused = true;
                }
            }
        }

        /// <summary>
        /// Stop all the sounds from listener. This function for FX audio.
        /// </summary>
        public void StopFromFX()
        {
            if (m_ContainAudioSource)
            {
                m_MySource.Stop();
                Paused = false;
                enabled = false;
                m_MySource.enabled = false;
                SendAudioEnded();
            }
            StopAndReturnToPool();
        }

        public void ForceStop()
        {
            if (m_ContainAudioSource)
            {
                m_MySource.Stop();
                Paused = false;
                enabled = false;
                m_MySource.enabled = false;
                SendAudioEnded();
            }
            // Clones go back to the pool; originals stay in place.
            StopAndReturnToPool();

            if (!m_Clone && m_ContainAudioSource && m_MySource.loop)
            {
                StopAllSounds();
            }
        }

        public override bool IsPlaying()
        {
            if (m_ContainAudioSource)
            {
                // A paused event still counts as playing.
                return (m_MySource.isPlaying || Paused);
            }

            return false;
        }

        public override bool IsLooping()
        {
            if (m_ContainAudioSource)
            {
                return m_MySource.loop;
            }

            return false;
        }

        public override void SetVolume(float i_Volume)
        {
            m_VolumeFactor = i_Volume;
            base.SetVolume(i_Volume);

            if (m_ContainAudioSource)
            {
                // A factor of 0.5 with m_Volume 0.8 gives 0.4; a muted event gives 0.
                m_MySource.volume = i_Volume * Volume;
            }
        }

        public override void SetTime(float i_Time)
        {
            base.SetTime(i_Time);

            if (m_ContainAudioSource)
            {
                m_MySource.time = i_Time;
            }
        }

        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);

            if (m_ContainAudioSource)
            {
                m_MySource.mute = i_Enable;

                // Muting sets the factor to 0 and unmuting sets it to 1, replacing any earlier
                // factor.
                if (i_Enable == true)
                    SetVolume(0.0f);
                else
                    SetVolume(1.0f);

                // An original passes the state to every child's AudioEvent, which includes the
                // clones PlayFromPool parents under it. Each child is expected to carry an
                // AudioEvent.
                if (m_Clone == false)
                {
                    for (int i = 0; i < transform.childCount; i++)
                        transform.GetChild(i).GetComponent<AudioEvent>().Mute(i_Enable);
                }
            }
        }
        #endregion

        #region Privates_Methods
        private void ResumeSound()
        {
            if (m_ContainAudioSource == true)
            {
                // The component stayed enabled while paused, because Update skips shutdown when
                // Paused is set, so end detection goes on after resuming.
                m_MySource.Play();
            }
        }

        private void StopAndReturnToPool()
        {
            if (m_Clone == true)
            {
                PoolManager.Instance.PoolObject(gameObject);
            }
        }

        /// <summary>
        /// Play audio from pool
        /// </summary>
        /// <param name="i_Transform"></param>
        /// <returns></returns>
        private bool PlayFromPool(Transform i_Transform = null)
        {
            // Taken only when this is the original, it is already playing and multiple audio is
            // allowed. It then returns true even if no clone could be obtained.
            if (m_Clone == false && IsPlaying() && m_AllowMultipleAudio)
            {
                // Get child from AudioEvent
                GameObject targetPool = PoolManager.Instance.GetObjectForType(m_EventName, m_TargetTransform.position, m_TargetTransform.rotation, true);
                // The pool is exhausted, so the first in-use clone that PoolManager reports is
                // force-stopped, which returns it to the pool, and the request is tried again.
                if (targetPool == null)
                {
                    targetPool = PoolManager.Instance.GetUsePoolFirstObject(m_EventName);
                    if (targetPool != null)
                    {
                        targetPool.GetComponent<AudioEvent>().ForceStop();
                    }
                    targetPool = PoolManager.Instance.GetObjectForType(m_EventName, m_TargetTransform.position, m_TargetTransform.rotation, true);
                }

                if (targetPool != null)
                {
                    AudioEvent childEvent = targetPool.GetComponent<AudioEvent>();
                    // Update mute option on childs event
                    childEvent.Mute(m_MySource.mute);
                    // Set parent to child event for accept changing the state of parent event
                    targetPool.transform.SetParent(transform);
                    // Play
                    childEvent.Play(i_Transform);
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Stop all loop sounds (include mute object)
        /// </summary>
        private void StopAllSounds()
        {
            // Only an original that owns a pool has clones to stop; each clone's own Stop ends it
            // and returns it to the pool.
            if (m_Clone == false && m_AllowMultipleAudio == true)
            {
                GameObject[] childrens = PoolManager.Instance.GetUsePoolObject(m_EventName);
                if (childrens != null)
                {
                    foreach (var child in childrens)
                    {
                        child.GetComponent<AudioEvent>().Stop();
                    }
                }
            }
        }

        #endregion

    }
}
