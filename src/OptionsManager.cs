/*
 * Holds option flags and saves the sound and music switches through SaveGameManager. The switches
 * live in an OptionsSaveInfo object that ResetData replaces and LoadGame reads into, so
 * SoundsActive and MusicActive use whichever object was assigned last. Message listeners for
 * "EnableSound" and "EnableMusic" write to those properties; they are added in Start and removed
 * in OnDestroy. The manager survives scene loads because it sets m_DontDestroyOnLoad before
 * base.Awake runs.
 */
using UnityEngine;
using DravatroSerialization;
using System.IO;

public class OptionsManager : Singleton<OptionsManager>
{
    private OptionsSaveInfo m_SaveGameInfo;

    public bool m_ShowLeaderboard = true;
    public bool m_DisableOfflineLives = true;

	public	bool m_EnablePreview = true;

	/// <summary>
	/// True only when there is no internet connection and m_DisableOfflineLives is set.
	/// </summary>
	public	bool DisableOfflineLives
    {
        get
        {
            return Application.internetReachability == NetworkReachability.NotReachable && m_DisableOfflineLives;
        }
    }

    public class OptionsSaveInfo : IDravatroSerializable
    {
        public bool m_SoundsActive = true;
        public bool m_MusicActive = true;

        public void Clean()
        {
        }

        public void ResetData()
        {
            m_SoundsActive = true;
            m_MusicActive = true;
        }

        /// <summary>
        /// Files older than version 1 are not read, so both switches keep their defaults (true);
        /// the object returns itself.
        /// </summary>
        public IDravatroSerializable ReadBinary(BinaryReader aInput)
        {
            if (Singleton<SaveGameManager>.Instance.GetCurrentFileVersion() >= 1)
            {
                DravatroSerializer<bool>.Read(aInput, ref m_SoundsActive);
                DravatroSerializer<bool>.Read(aInput, ref m_MusicActive);
            }
            return this;
        }

        /// <summary>
        /// The write order must match the read order in ReadBinary.
        /// </summary>
        public void WriteBinary(BinaryWriter aOutput)
        {
            DravatroSerializer<bool>.Write(aOutput, m_SoundsActive);
            DravatroSerializer<bool>.Write(aOutput, m_MusicActive);
        }
    }
    
    public override void Awake()
    {
        // Set before base.Awake runs.
        Singleton<OptionsManager>.m_DontDestroyOnLoad = true;
        base.Awake();
    }

    void Start()
    {
        Singleton<SaveGameManager>.Instance.Register(GetType().ToString(), LoadGame, SaveGame, ResetData);
        MessageManager.AddListener<bool>("EnableSound", EnableSound);
        MessageManager.AddListener<bool>("EnableMusic", EnableMusic);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        MessageManager.RemoveListener<bool>("EnableSound", EnableSound);
        MessageManager.RemoveListener<bool>("EnableMusic", EnableMusic);
    }

    /// <summary>
    /// Cleans any old save object, then starts a new one with both switches on.
    /// </summary>
    public void ResetData()
    {
        if (m_SaveGameInfo != null)
        {
            m_SaveGameInfo.Clean();
        }

        m_SaveGameInfo = new OptionsSaveInfo();
        m_SaveGameInfo.ResetData();
    }

    public void SaveGame(BinaryWriter ao_OutputStream)
    {
        DravatroSerializerClass<OptionsSaveInfo>.Write(ao_OutputStream, m_SaveGameInfo);
    }
    public void LoadGame(BinaryReader ao_InputStream)
    {
        DravatroSerializerClass<OptionsSaveInfo>.Read(ao_InputStream, out m_SaveGameInfo);
    }


    /// <summary>
    /// Reads and writes the current save object, so a value set here is saved with it on the next
    /// SaveGame.
    /// </summary>
    public bool SoundsActive
    {
        get { return m_SaveGameInfo.m_SoundsActive; }
        set { m_SaveGameInfo.m_SoundsActive = value; }
    }
    public bool MusicActive
    {
        get { return m_SaveGameInfo.m_MusicActive; }
        set { m_SaveGameInfo.m_MusicActive = value; }
    }

    private void EnableSound(bool i_Enable)
    {
        SoundsActive = i_Enable;
    }

    private void EnableMusic(bool i_Enable)
    {
        MusicActive = i_Enable;
    }
}
