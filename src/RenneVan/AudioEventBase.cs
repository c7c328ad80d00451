/*
 * Base component for an audio event. It holds a serialized list of if/then rules, exposes play,
 * stop, pause and query methods that subclasses override, and publishes events that effect
 * components subscribe to. Play, PlayAtTime and Stop each run the rule list, and every rule whose
 * trigger matches sends its own audio ID to the AudioManager singleton. Awake first resolves each
 * rule's text ID into AudioID_Global and then disables the component, so subclasses that rely on
 * Update must enable themselves again. Subclasses raise notifications through the protected Send
 * helpers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


namespace RenneVan
{
	[ExecuteInEditMode]
	public class AudioEventBase : MonoBehaviour
	{


		protected static float              m_EditorDeltatime = 0;

		// Var
		public List<ActionInfo>				m_ActionList;
        /// <summary>
        /// ActionIf names the call that triggers a rule, and ActionThen names the call that is then
        /// sent to the AudioManager for that rule's audio ID.
        /// </summary>
        public enum ActionIf                { NONE, Play, PlayAtTime, Stop, Pause };
        public enum ActionThen              { NONE, Play, PlayAtTime, Stop, Pause };

        public delegate void                AudioEnded(AudioEventBase i_Event);
		public delegate void                AudioEffect(AudioEventBase i_Event);
		public delegate void                AudioUpdate(AudioEventBase i_Event, float i_deltaTime);

        public event AudioEnded             m_AudioEnded;
		/// <summary>
		/// The hook events are separate from the plain ones so that an effect can take over a call;
		/// AudioFadeOut subscribes to the stop hook to start its fade and later calls StopFromFX.
		/// </summary>
		public event AudioEffect            m_AudioEffectHookStop;
		public event AudioEffect            m_AudioEffectHookPlay;
		public event AudioEffect            m_AudioEffectHookPlayAtTime;

		public event AudioEffect            m_AudioStop;
		public event AudioEffect            m_AudioPlay;
		public event AudioEffect            m_AudioPlayAtTime;
		public event AudioEffect            m_AudioPause;

		public string 			m_EventName = string.Empty;
		private bool 			m_Pause		= false;
		public bool 			m_Mute		= false;
		public Color			m_DisplayColor;

		#region ActionInfo Class
		/// <summary>
		/// A single serialized rule: when the triggering call equals m_If, m_Then is applied to
		/// m_AudioEvent through the AudioManager.
		/// </summary>
		[Serializable]
		public class ActionInfo
		{
			public ActionIf     m_If;
			public ActionThen   m_Then;
			/// <summary>
			/// The ID is edited as text through the enum attribute; ReplaceActionTargetID parses it
			/// into m_AudioEvent in Awake, and falls back to NONE.
			/// </summary>
			[Enum( typeof( AudioID_Global ) )]
			public string	    m_sAudioEvent = "NONE";
			public AudioID_Global    m_AudioEvent;

			/// <summary>
			/// Returns at once unless i_Action matches this rule's trigger; i_StartTime is used
			/// only by PlayAtTime, and both play calls pass a null transform.
			/// </summary>
			public void Action( ActionIf i_Action, float i_StartTime = 0.0f )
			{
				if( i_Action != m_If )
					return;

				switch( m_Then )
				{
					case ActionThen.NONE:
					break;

					case ActionThen.PlayAtTime:
                        Singleton<AudioManager>.Instance.PlayAtTime( m_AudioEvent,null, i_StartTime );
                        break;

					case ActionThen.Play:
                        Singleton<AudioManager>.Instance.Play( m_AudioEvent,null );
                        break;

					case ActionThen.Stop:
                        Singleton<AudioManager>.Instance.Stop( m_AudioEvent );
                        break;

					case ActionThen.Pause:
                        Singleton<AudioManager>.Instance.Pause( m_AudioEvent );
                        break;
				}
			}
		}
		#endregion

		#region Property
		public bool Paused
		{
			get
			{
				return m_Pause;
			}
			// Every assignment raises m_AudioPause, even when the value does not change, so
			// listeners read Paused to learn which way it went.
			set
			{
				m_Pause = value;
				if( m_AudioPause != null )
					m_AudioPause( this );
			}
		}
		#endregion

		#region Function
		protected virtual void Awake()
		{
			ReplaceActionTargetID();
			// Starts disabled so that Update does not run until a subclass turns it on.
			enabled = false;
		}

		protected virtual void OnDestroy()
		{
		}

		public virtual void Play( Transform i_Transform = null )
		{
			UpdateAction( ActionIf.Play );
		}

		public virtual void PlayAtTime( Transform i_Transform = null, float i_StartTime = 0 )
		{
			UpdateAction( ActionIf.PlayAtTime, i_StartTime );
		}

		public virtual void Stop()
		{
			UpdateAction( ActionIf.Stop );
		}

		public virtual void Pause()
		{

		}

		public virtual bool IsPlaying()
		{
			return false;
		}

		public virtual bool IsLooping()
		{
			return false;
		}

		public virtual void Mute( bool i_Enable )
		{
			m_Mute = i_Enable;
		}

		public virtual void SetVolume( float i_Volume )
		{

		}

		public virtual void SetTime( float i_Time )
		{

		}

        /// <summary>
        /// Returns true only when an ended listener was attached and has been called.
        /// </summary>
        protected bool SendAudioEnded()
        {
            if (m_AudioEnded != null)
            {
                m_AudioEnded(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// m_AudioStop is raised first if it has subscribers, but the result is true only when a
        /// stop hook is attached and has been called.
        /// </summary>
        protected bool SendAudioStop()
		{
			if( m_AudioStop != null )
				m_AudioStop( this );

			if( m_AudioEffectHookStop != null )
			{
				m_AudioEffectHookStop( this );
				return true;
			}

			return false;
		}

		protected bool SendAudioHookPlay()
		{
			if( m_AudioEffectHookPlay != null )
			{
				m_AudioEffectHookPlay( this );
				return true;
			}

			return false;
		}

		protected bool SendAudioHookPlayAtTime()
		{
			if( m_AudioEffectHookPlayAtTime != null )
			{
				m_AudioEffectHookPlayAtTime( this );
				return true;
			}

			return false;
		}

		protected void SendAudioPlay()
		{
			if( m_AudioPlay != null )
				m_AudioPlay( this );
		}

		protected void SendAudioPlayAtTime()
		{
			if( m_AudioPlayAtTime != null )
				m_AudioPlayAtTime( this );
		}

		private void UpdateAction( ActionIf i_Action, float i_StartTime = 0.0f )
		{
			if( m_ActionList != null )
			{
				// Walks the list from last to first, so the rules run in reverse list order.
				for( int i = m_ActionList.Count - 1; i >= 0; i-- ) 
					m_ActionList[i].Action( i_Action, i_StartTime );
			}
		}

		private void ReplaceActionTargetID()
		{
            if (m_ActionList != null)
            {
                foreach (ActionInfo t_Info in m_ActionList)
                {
                    try
                    {
                        // Enum.Parse throws on null, empty or unknown names, and the catch turns
                        // any of these into NONE; the default text "NONE" parses to NONE directly.
                        t_Info.m_AudioEvent = (AudioID_Global)Enum.Parse(typeof(AudioID_Global), t_Info.m_sAudioEvent);
                    }
                    catch
                    {
                        t_Info.m_AudioEvent = AudioID_Global.NONE;
                    }
                }
            }
		}

		#endregion
	}
}
