/*
 * Plays a list of audio events, moving one step further along the list with each Play call. Each
 * Play stops the previous item if it loops, plays the item at m_CurrentIndex, and advances the
 * index, holding at the last item. While enabled, Update lowers the index by one every
 * m_TimeBeforeDecrement seconds. With the reset timer on, it returns to the first item and stops a
 * looping current item after m_TimeBeforeReset seconds. Each Play restarts both timers, and pause
 * and resume are passed on to every item that reports playing.
 */
using UnityEngine;
using System.Collections.Generic;


namespace RenneVan
{
	[RequireComponent( typeof( AudioController))]
	public class AudioIncrementalPlay : AudioEventBase 
	{
		#region SequenceItem Class
		[System.Serializable]
		public class SequenceItem
		{
			public AudioEventBase m_AudioEvent;
		}
		#endregion

		// External
		public List< SequenceItem >	m_Sequence 			= new List< SequenceItem >();
		public float				m_TimeBeforeDecrement = 2;
		public float				m_TimeBeforeReset	= 10;
		public bool					m_UseDecrementTimer	= false;
		public bool					m_UseResetTimer		= false;

		// Internal 
		private SequenceItem m_CurrentSequenceItem		= null;
		private int			 m_CurrentIndex				= 0;
		private float		 m_WorkTimeBeforeDecrement	= 0;
		private float		 m_WorkTimeBeforeReset		= 0;

		protected override void Awake()
		{
			base.Awake();

			m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
			m_WorkTimeBeforeReset = m_TimeBeforeReset;
			m_CurrentSequenceItem = null;
			m_CurrentIndex = 0;
			enabled = false;
		}

		protected void Update()
		{
			float deltaTime = Time.deltaTime;
			if( m_UseDecrementTimer )
			{
				m_WorkTimeBeforeDecrement -= deltaTime;
				if( m_WorkTimeBeforeDecrement <= 0 )
				{
					// Starting at index 3 with a 2 s decrement, the index drops to 2 after 2 s; on
					// reaching 0 the component resets the reset timer and disables itself.
					if( ( --m_CurrentIndex) <= 0 )
					{
						m_CurrentIndex = 0;
						m_WorkTimeBeforeReset = m_TimeBeforeReset;
						enabled = false;
					}

					m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
				}
			}

			if( m_UseResetTimer)
			{
				m_WorkTimeBeforeReset -= deltaTime;
				if( m_WorkTimeBeforeReset <= 0 )
				{
					m_CurrentIndex = 0;
					m_WorkTimeBeforeReset = m_TimeBeforeReset;
					m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
					enabled = false;

					if( m_CurrentSequenceItem.m_AudioEvent.IsPlaying() && m_CurrentSequenceItem.m_AudioEvent.IsLooping() )
						m_CurrentSequenceItem.m_AudioEvent.Stop();

					m_CurrentSequenceItem = null;
				}
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			m_CurrentSequenceItem = null;
		}

		public override void Play( Transform i_Transform = null )
		{
			// Play while paused resumes instead of moving on: items that report playing are sent
			// Play again, and the index is left unchanged.
			if( Paused == true )
			{
				for( int i = 0; i < m_Sequence.Count; i++ )
				{
					if( m_Sequence[ i ].m_AudioEvent.IsPlaying() == true )
						m_Sequence[ i ].m_AudioEvent.Play( null );
				}
				Paused	= false;
				enabled = true;
			}
			else
			{
				// The base rule list runs with no transform, before the transform defaults to this
				// object for the sequence item.
				base.Play( null );

                if (i_Transform == null)
                    i_Transform = transform;

                if ( ( m_CurrentSequenceItem != null ) && ( m_CurrentSequenceItem.m_AudioEvent.IsLooping() == true ) )
					m_CurrentSequenceItem.m_AudioEvent.Stop();
				
				m_CurrentSequenceItem = m_Sequence[ m_CurrentIndex ];
				PlayAudio( m_CurrentSequenceItem, i_Transform );
				
				// With 3 items, successive plays use index 0, 1 and 2, then keep replaying index 2
				// until a timer lowers it.
				if( ( ++m_CurrentIndex ) >= m_Sequence.Count )
					m_CurrentIndex = m_Sequence.Count - 1;
				
				m_WorkTimeBeforeDecrement = m_TimeBeforeDecrement;
				m_WorkTimeBeforeReset = m_TimeBeforeReset;
			}
		}

		public override void Stop()
		{
			m_CurrentIndex		= 0;
			Paused				= false;
			enabled				= false;

			base.Stop();
			
			if( m_CurrentSequenceItem != null )
			{
				for( int i = 0; i < m_Sequence.Count; i++ )
				{
					if( m_Sequence[ i ].m_AudioEvent.IsPlaying() == true )
						m_Sequence[ i ].m_AudioEvent.Stop();
				}
			}

			m_CurrentSequenceItem	= null;
		}

		public override bool IsPlaying()
		{
			for( int i = 0; i < m_Sequence.Count; i++ )
			{
				if( m_Sequence[ i ].m_AudioEvent.IsPlaying() == true )
					return true;
			}

			// Still counts as playing while timers run or while paused, even when no item is
			// sounding.
			return enabled || Paused;
		}

		public override void Pause()
		{
			if( IsPlaying() == true )
			{
				for( int i = 0; i < m_Sequence.Count; i++ )
				{
					if( m_Sequence[ i ].m_AudioEvent.IsPlaying() == true )
						m_Sequence[ i ].m_AudioEvent.Pause();
				}

				Paused  = true;
				enabled = false;
			}
		}

		public override void Mute( bool i_Enable ) 
		{
			base.Mute( i_Enable );

			if( i_Enable )
				SetVolume( 0.0f );
		}

		public override void SetVolume( float i_Volume )
		{
			if( ( m_CurrentSequenceItem == null ) || ( m_CurrentSequenceItem.m_AudioEvent == null ) )
                return;

            m_CurrentSequenceItem.m_AudioEvent.SetVolume( i_Volume );
		}

		private void SoundEnded( AudioEventBase i_Event )
		{
			// The handler removes itself, so each subscription made by PlayAudio is used by only
			// one ended notification.
			i_Event.m_AudioEnded -= SoundEnded;
			if( ( m_UseDecrementTimer == false ) && ( m_UseResetTimer == false ) )
				enabled = false;
		}

		private void PlayAudio( SequenceItem i_SequenceItem, Transform i_Transform )
		{
			m_CurrentSequenceItem = i_SequenceItem; 
			m_CurrentSequenceItem.m_AudioEvent.Play( i_Transform );
			m_CurrentSequenceItem.m_AudioEvent.m_AudioEnded += SoundEnded;
			// Update only needs to run when a timer is in use.
			if( m_UseDecrementTimer || m_UseResetTimer )
				enabled = true;
		}
	}
}
