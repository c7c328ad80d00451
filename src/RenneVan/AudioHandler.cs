/*
 * Supplies an AudioController bank and routes play, stop, pause and state queries to it by audio
 * ID. Awake takes the controller from a child (Object) or instantiates a prefab under this object
 * (Resource). The Bundle type instead asks the bundle manager in Start and finishes in
 * AssetLoaded. The handler registers with the AudioManager under the bank name and unregisters in
 * OnDestroy. Every routing call is ignored, or returns false, until the controller has loaded.
 */
using UnityEngine;


namespace RenneVan
{
	public class AudioHandler : MonoBehaviour
	{
		public enum AudioType { Resource, Bundle, Object };

		// External
		public AudioController		m_Resource;
		public string 				m_BundleName;
		public AudioType 			m_AudioType;
		public bool 				m_RegisterBank = true;

		[HideInInspector]
		public AudioController		m_controller;

		private bool m_RessourcesLoaded = false;

		private void Awake()
		{
			switch( m_AudioType )
			{
				case AudioType.Object:
				m_controller = GetComponentInChildren<AudioController>();
				m_RessourcesLoaded = true;
				break;

				case AudioType.Resource:

				if( m_Resource != null )
				{
					m_controller = GameObject.Instantiate( m_Resource );
					m_controller.transform.parent = transform;
					m_RessourcesLoaded = true;
				}
				else
				{
					// Without a prefab there is no controller, so registration is turned off and
					// every call stays ignored.
					m_RegisterBank = false;
				}
				break;
			}

		}

		private void Start()
		{
			// For Object and Resource the controller already exists here; for Bundle it is still
			// null, so registration waits for AssetLoaded.
			if( m_RegisterBank && m_controller != null )
				Singleton< AudioManager >.Instance.Register( m_controller.m_BankName, this );

			if( m_AudioType == AudioType.Bundle )
				Singleton< SoldaNor.BundleManager >.Instance.LoadBundle( m_BundleName, new SoldaNor.BundleManager.BundleLoaded( AssetLoaded ) );

			enabled = false;
		}

		private void OnDestroy()
		{
			if( Singleton< AudioManager >.Exists() && m_RegisterBank && m_controller != null )
				Singleton< AudioManager >.Instance.Unregister( m_controller.m_BankName );
		}

		/// <summary>
		/// Each string overload parses the name through GetID, and an unknown name becomes NONE,
		/// which is still sent to the controller.
		/// </summary>
		public void Play( string i_ID, Transform i_Transform = null )
		{
            Play(GetID(i_ID), i_Transform);	
		}

        public void Play(AudioID_Global i_Event, Transform i_Transform = null)
        {
            if (m_RessourcesLoaded == true)
                m_controller.Play( i_Event, i_Transform);
        }

        public void PlayAtTime( string i_ID, Transform i_Transform = null, float i_StartTime = 0.0f )
		{
            PlayAtTime(GetID(i_ID), i_Transform, i_StartTime);
		}

        public void PlayAtTime( AudioID_Global i_Event, Transform i_Transform = null, float i_StartTime = 0.0f )
		{
            if( m_RessourcesLoaded == true )
                m_controller.PlayAtTime( i_Event, i_Transform, i_StartTime );
		}

		public void Stop( string i_ID )
		{
            Stop(GetID(i_ID));
		}

        public void Stop(AudioID_Global i_Event)
        {
            if (m_RessourcesLoaded == true)
                m_controller.Stop(i_Event);
        }

        public void Pause( string i_ID )
		{
            Pause(GetID(i_ID));
		}

        public void Pause(AudioID_Global i_Event)
        {
            if( m_RessourcesLoaded == true )
                m_controller.Pause(i_Event);
        }

        public bool IsPlaying( string i_ID )
		{
            return IsPlaying(GetID(i_ID));
		}

        public bool IsPlaying(AudioID_Global i_Event)
        {
            if (m_RessourcesLoaded == false)
                return false;

            return m_controller.IsPlaying(i_Event);
        }

        public bool IsLooping( string i_ID )
		{
            return IsLooping(GetID(i_ID));
		}

        public bool IsLooping(AudioID_Global i_Event)
        {
            if (m_RessourcesLoaded == false)
                return false;

            return m_controller.IsLooping(i_Event);
        }

        /// <summary>
        /// Callback for LoadBundle: a null object, or one without an AudioController, leaves the
        /// handler unloaded, while a found controller is placed under this object and marked
        /// loaded.
        /// </summary>
        private void AssetLoaded( GameObject i_GameObject )
		{
			if( i_GameObject == null )
				return;
            m_controller = i_GameObject.GetComponent< AudioController >();
            if (m_controller != null)
            {
                m_controller.transform.parent = transform;
                m_RessourcesLoaded = true;
                if (m_RegisterBank == true)
                {
                    Singleton<AudioManager>.Instance.Register(m_controller.m_BankName, this);
                }
            }
		}

        private AudioID_Global GetID(string i_ID)
        {
            AudioID_Global t_EventID;
            try
            {
                // Enum.Parse throws on null, empty or unknown names; the catch maps all of them to
                // NONE instead of passing the exception on.
                t_EventID = (AudioID_Global)System.Enum.Parse(typeof(AudioID_Global), i_ID);
            }
            catch
            {
                t_EventID = AudioID_Global.NONE;
            }

            return t_EventID;
        }
	}
}
