/*
 * Fades an AudioEvent out before it stops, driven by the stop hook rather than the plain stop
 * event. When a stop is requested, the hook finds the point on the falling curve whose volume
 * matches the event's current volume factor. It sets the timer to the fade time that remains there
 * and enables Update. Update counts down, applies the curve, and calls StopFromFX at zero. A
 * second stop request while fading stops at once, and a new play cancels the fade.
 */
using UnityEngine;

namespace RenneVan
{
	public class AudioFadeOut : AudioFXBase 
	{
		private float m_Timer = 0.0f;
		private bool  m_FxEnable = false;
		private float m_VolumePrecision = 0.05f; // 5% precision 
		public float	        m_FadingTime        = 1.0f;
		public AnimationCurve	m_Curve				= AnimationCurve.Linear( 0.0f, 1.0f, 1.0f, 0.0f );

		protected override void Awake()
		{
			base.Awake();

			m_AudioEvent.m_AudioEffectHookStop		+= EffectHookStopEvent;
			m_AudioEvent.m_AudioPlay				+= PlayEvent;
			m_AudioEvent.m_AudioPause				+= PauseEvent;
			m_AudioEvent.m_AudioStop				+= StopEvent;

			m_FxEnable = false;
			enabled = false;

			m_FadingTime = m_Curve.keys[ m_Curve.length - 1].time;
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
				m_Timer -= Time.deltaTime;
				if( m_Timer <= 0.0f && m_FxEnable == true )
				{ 
					m_AudioEvent.StopFromFX();
					m_FxEnable = false;
					enabled = false;
				}
				else
				{
					// The curve is read at the elapsed fade time, so it moves forward while
					// m_Timer counts down.
					float t_Volume  = Mathf.Clamp01( m_Curve.Evaluate( m_FadingTime - m_Timer ) );
					m_AudioEvent.SetVolume( t_Volume );
				}
			}
		}

		private void OnDestroy()
		{
			if( m_AudioEvent != null )
			{
				m_AudioEvent.m_AudioEffectHookStop		-= EffectHookStopEvent;
				m_AudioEvent.m_AudioPlay				-= PlayEvent;
				m_AudioEvent.m_AudioPause				-= PauseEvent;
				m_AudioEvent.m_AudioStop				-= StopEvent;
			}
		}

		private void EffectHookStopEvent( AudioEventBase i_Audio  )
		{
			if( m_FxEnable )
			{
				m_FxEnable = false;
				enabled = false;
				m_AudioEvent.StopFromFX();
				return ;
			}

			float t_Volume = 1f;
			float t_Time = 0.0f;
			float t_TimeMin = 0.0f;
			float t_TimeMax = m_FadingTime;

			bool t_Equal = false;
			// Bisects from zero to m_FadingTime for the time whose volume lies within
			// m_VolumePrecision of m_VolumeFactor, which requires a falling curve; it also ends
			// once the midpoint stops moving. With the default linear 1-to-0 curve over one second
			// and a factor of 0.5, the first midpoint 0.5 matches, so m_Timer becomes 0.5.
			while( !t_Equal )
			{
				t_Time = ( t_TimeMax - t_TimeMin ) / 2.0f + t_TimeMin; 
				t_Volume = m_Curve.Evaluate( t_Time );
				if( IsVolumeEqualToVolumeFactor( t_Volume ) || t_Time == t_TimeMin || t_Time == t_TimeMax )
				{
					m_Timer = ( m_FadingTime - t_Time );
					t_Equal = true;
				}
				else if( t_Volume < m_AudioEvent.m_VolumeFactor )
				{
					t_TimeMax = t_Time;
				}
				else
				{
					t_TimeMin = t_Time;
				}

			}

			m_FxEnable = true;
			// A stop requested while paused arms the fade without running it; PauseEvent enables
			// it on resume because m_FxEnable is set.
			if( m_AudioEvent.Paused )
				enabled = false;
			else 
				enabled = true;
		}

		private bool IsVolumeEqualToVolumeFactor( float i_Volume ) 
		{
			return ( i_Volume >= ( m_AudioEvent.m_VolumeFactor - m_VolumePrecision) && i_Volume <= ( m_AudioEvent.m_VolumeFactor + m_VolumePrecision ) );
		}

		private void PlayEvent( AudioEventBase i_Audio ) 
		{ 
			m_FxEnable = false;
			enabled = false;
		}

		private void StopEvent( AudioEventBase i_Audio ) 
		{
		}

		private void PauseEvent( AudioEventBase i_Audio )
		{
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
