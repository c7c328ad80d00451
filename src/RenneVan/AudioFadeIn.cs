/*
 * Defines the shared base for effect components, which fetches the AudioEvent on the same object
 * in Awake, and a fade-in effect built on it. The fade-in listens for play, stop and pause. On
 * play it resets the timer, sets the volume to zero and enables Update. Update then raises the
 * volume along the curve each frame until the curve's last key time. At that point it sets full
 * volume and disables itself, and it also stops early if the event stops playing.
 */
using UnityEngine;


namespace RenneVan
{
	[ExecuteInEditMode]
	[RequireComponent( typeof( AudioSource) , typeof( AudioEvent ) )]
	public class AudioFXBase : MonoBehaviour
	{
		public AudioEvent	m_AudioEvent;

		protected virtual void Awake()
		{
			m_AudioEvent = GetComponent<AudioEvent>();
		}
	}

	public class AudioFXFadeIn :  AudioFXBase
	{
		private float m_Timer = 0.0f;
		private bool  m_FxEnable = false;
		public float	        m_FadingTime        = 1.0f;
		public AnimationCurve	m_Curve				= AnimationCurve.Linear( 0.0f, 0.0f, 1.0f, 1.0f );

		protected override void Awake()
		{
			base.Awake();

			m_AudioEvent.m_AudioPlay				+= PlayEvent;
			m_AudioEvent.m_AudioStop				+= StopEvent;
			m_AudioEvent.m_AudioPause				+= PauseEvent;

			m_FxEnable = false;
			enabled = false;

			// The fade length comes from the curve's last key and overrides the inspector value; a
			// curve whose last key is at 2.0 gives a two-second fade.
			m_FadingTime = m_Curve.keys[ m_Curve.length -1].time;
		}

		private void Update()
		{
			if( m_AudioEvent.IsPlaying() == false )
			{
				m_FxEnable = false;
				enabled = false;
			}
			else
			{
				m_Timer += Time.deltaTime;
				if( m_Timer >= m_FadingTime )
				{ 
					m_AudioEvent.SetVolume( 1.0f );
					m_FxEnable = false;
					enabled = false;
				}
				else
				{
					float t_Volume  = Mathf.Clamp01( m_Curve.Evaluate( m_Timer ) );
					m_AudioEvent.SetVolume( t_Volume );
				}
			}
		}

		private void OnDestroy()
		{
			if( m_AudioEvent != null )
			{
				m_AudioEvent.m_AudioPlay				-= PlayEvent;
				m_AudioEvent.m_AudioStop				-= StopEvent;
				m_AudioEvent.m_AudioPause				-= PauseEvent;
			}
		}

		private void PlayEvent( AudioEventBase i_Audio ) 
		{
			m_Timer = 0;
			m_AudioEvent.SetVolume( 0.0f );
			m_FxEnable = true;
			enabled = true;
		}

		private void StopEvent( AudioEventBase i_Audio ) 
		{
			m_FxEnable = false;
			enabled	= false;
		}

		private void PauseEvent( AudioEventBase i_Audio )
		{
			// Resuming re-enables Update only if a fade was still in progress, so a finished fade
			// stays off.
			if( i_Audio.Paused )
				enabled = false;
			else
			{
				if( m_FxEnable )
					enabled = true;
			}
		}
	}
}
