/*
 * Gives each play of the sibling AudioEvent a random pitch: it subscribes to m_AudioPlay and sets
 * the source pitch to the event's base pitch plus a value between the min and max fields.
 */
using UnityEngine;

namespace RenneVan
{
	public class AudioFXRandomPitch : AudioFXBase
	{
		public float m_RandomPichRangeMin = 0.1f;
		public float m_RandomPichRangeMax = 0.1f;

		protected override void Awake()
		{
			base.Awake();

			m_AudioEvent.m_AudioPlay += PlayEvent;
			enabled = false;
		}

		private void OnDestroy()
		{
			if( m_AudioEvent != null )
				m_AudioEvent.m_AudioPlay -= PlayEvent;
		}

		private void PlayEvent( AudioEventBase i_Audio ) 
		{
			float t_RandomPitch	= Random.Range( m_RandomPichRangeMin, m_RandomPichRangeMax );
			m_AudioEvent.m_MySource.pitch = m_AudioEvent.m_Pitch + t_RandomPitch;
		}
	}
}
