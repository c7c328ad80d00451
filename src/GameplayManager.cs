/*
 * Tracks the player's streak counters and the elapsed play time for one game session, and saves
 * the two mute flags and a list of ignored streak ids through SaveGameManager. StartNewGame,
 * ResumeGame and Retry set the streak counters for the game type (solo, team or challenge) and
 * hand off to GameDataManager and EventManager. They then set m_GameStarted so that Update adds
 * time while the game is not paused. WinGame raises the streak during play, and EndGame writes the
 * local player's result into the current GameInfos user entries. A server clock offset captured in
 * Start lets GetCurrentTime return server-aligned time.
 */
using DravatroSerialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class GameplayManager : Singleton<GameplayManager>
{
    #region Members
    /// <summary>
    /// Set to false in Start; nothing in this class sets it to true.
    /// </summary>
    [HideInInspector]
    public bool m_CheatActivated;
    /// <summary>
    /// Current run length. The Init methods seed it and WinGame increments it. In team games it
    /// also includes the streaks already recorded by teammates.
    /// </summary>
    [HideInInspector]
    public int m_Streak;
    /// <summary>
    /// Set equal to m_Streak by the team and challenge init paths and zeroed by solo init; nothing
    /// else here changes it.
    /// </summary>
    [HideInInspector]
    public int m_LastCheckpointStreak;
    [HideInInspector]
    public int m_StartingCheckpointStreak;
    /// <summary>
    /// Highest m_Streak reached since the last init. WinGame raises it, and it starts equal to
    /// m_Streak.
    /// </summary>
    [HideInInspector]
    public int m_HighestStreak;
    /// <summary>
    /// Seconds of unpaused play. Update accumulates it, and GetGameTime converts it to
    /// milliseconds.
    /// </summary>
    [HideInInspector]
    public float m_GameTime;
    /// <summary>
    /// Server time minus local time, added back in GetCurrentTime.
    /// </summary>
    [HideInInspector]
    public TimeSpan m_ServerTimeSpan;
    public TMPro.VertexGradient m_NormalDollarColor;
    public TMPro.VertexGradient m_NegativeDollarColor;

    /// <summary>
    /// ResetData and LoadGame write this field directly, so the audio bank is only muted or unmuted
    /// when the property setter is used.
    /// </summary>
    private bool m_SfxMuted = false;
    private bool m_MusicMuted = false;
    /// <summary>
    /// Assigning through the property also pushes the new state to the SFX audio bank right away.
    /// </summary>
    public bool SfxMuted
    {
        get
        {
            return m_SfxMuted;
        }
        set
        {
            m_SfxMuted = value;
            Singleton<RenneVan.AudioManager>.Instance.MuteBank(RenneVan.AudioBankID.SFX, m_SfxMuted);
        }
    }
    /// <summary>
    /// Same pattern as SfxMuted, but for the music bank.
    /// </summary>
    public bool MusicMuted
    {
        get
        {
            return m_MusicMuted;
        }
        set
        {
            m_MusicMuted = value;
            Singleton<RenneVan.AudioManager>.Instance.MuteBank(RenneVan.AudioBankID.MUSIC, m_MusicMuted);
        }
    }
    /// <summary>
    /// Counts wins like m_Streak, but only InitSoloGame resets it; the team and challenge init
    /// paths leave it unchanged.
    /// </summary>
    public int m_PureStreak = 0;

    /// <summary>
    /// Gates the timer in Update. Start, resume and retry set it to true, and EndGame sets it to
    /// false.
    /// </summary>
    private bool m_GameStarted = false;
    /// <summary>
    /// Saved and loaded with the mute flags; it is only present in save files of version 2 or
    /// later.
    /// </summary>
    [HideInInspector]
    public List<string> m_StreakIdToIgnore = new List<string>();
    /// <summary>
    /// Stops the timer in Update without ending the session.
    /// </summary>
    public bool m_GamePaused = false;
    #endregion

    #region Methods

    /// <summary>
    /// Registers with SaveGameManager under this type's name with the load, save and reset
    /// callbacks, then takes a first server time offset.
    /// </summary>
    void Start()
    {
        m_CheatActivated = false;
        Singleton<SaveGameManager>.Instance.Register(GetType().ToString(), LoadGame, SaveGame, ResetData);
        SetTimeSpanFromServer();
    }

    /// <summary>
    /// Restores both mute flags to off. m_StreakIdToIgnore is not cleared here.
    /// </summary>
    public void ResetData()
    {
        m_SfxMuted = false;
        m_MusicMuted = false;
    }


    /// <summary>
    /// The write order (two bools, then the list) must match the read order in LoadGame.
    /// </summary>
    public void SaveGame(BinaryWriter ao_OutputStream)
    {
        DravatroSerializer<bool>.Write(ao_OutputStream, m_SfxMuted);
        DravatroSerializer<bool>.Write(ao_OutputStream, m_MusicMuted);
        DravatroSerializer<List<string>, string>.Write(ao_OutputStream, m_StreakIdToIgnore);
    }
    public void LoadGame(BinaryReader ao_InputStream)
    {
        DravatroSerializer<bool>.Read(ao_InputStream, ref m_SfxMuted);
        DravatroSerializer<bool>.Read(ao_InputStream, ref m_MusicMuted);
        // Files older than version 2 have no list, so reading it is skipped and the list keeps its
        // current contents.
        if (Singleton<SaveGameManager>.Instance.GetCurrentFileVersion() >= 2)
        {
            DravatroSerializer<List<string>, string>.Read(ao_InputStream, ref m_StreakIdToIgnore);
        }
    }

    /// <summary>
    /// Clears cached textures, stops the menu music and closes the main menu and friend game
    /// windows, then sets up the streaks for the chosen game type. After that it starts the event
    /// and the timer and sends session-start analytics.
    /// </summary>
    public void StartNewGame(bool isRelayOrChallenge = false)
    {
        Singleton<LazyLoadingManager>.Instance.CleanAssets();
		Singleton<SonyGames>.Instance.SwrveNamedEvent("Gamestart_button", null);
		Sony.Analytics.DDNA_UI_Event("gamestart_button");
        Singleton<RenneVan.AudioManager>.Instance.Stop(RenneVan.AudioID_Global.Music_Menu);
        bool friendGameWindowIsActived = false;
        MainMenuWindow mainMenuWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.MainMenuWindow) as MainMenuWindow;
        if (mainMenuWindow != null)
        {
            mainMenuWindow.Close(true);
        }
        FriendGameWindow friendGameWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.FriendGameWindow) as FriendGameWindow;
        if (friendGameWindow != null)
        {
            friendGameWindow.Close(true);
            friendGameWindowIsActived = true;
        }

        // The saved game type is only used when the friend game window was open. For example, a
        // saved TEAM type with that window closed still starts a solo game.
        if (!friendGameWindowIsActived || Singleton<GameDataManager>.Instance.m_SavedGameInfos.m_GameType == GameDataManager.GAME_TYPE.SOLO)
        {
            InitSoloGame();
        }
        else if (Singleton<GameDataManager>.Instance.m_SavedGameInfos.m_GameType == GameDataManager.GAME_TYPE.TEAM)
        {
            InitTeamGame(Singleton<GameDataManager>.Instance.m_SavedGameInfos);
        }
        else
        {
            InitChallengeGame(Singleton<GameDataManager>.Instance.m_SavedGameInfos);
        }

        // The event starts only after the streak counters are set for the chosen type.
        Singleton<EventManager>.Instance.StartEvent(isRelayOrChallenge);
        m_GameTime = 0;
        m_GameStarted = true;
		
		Singleton<SonyGames>.Instance.SwrveNamedEvent("Gamesession_start", null);
		Sony.Analytics.DDNA_UI_Event("gameSession_start");
    }

    /// <summary>
    /// Does nothing when i_GameInfos is null. Otherwise it resumes the event first and then
    /// restores the streaks per game type with resuming set to true. Only when coming from
    /// FriendGameWindow does it move to the question window, and it ends by saving the game state.
    /// </summary>
    public void ResumeGame(DaltaZo.WindowID.ID i_Provenance, GameDataManager.GameInfos i_GameInfos)
    {
        if (i_GameInfos != null)
        {
            Singleton<EventManager>.Instance.ResumeEvent(i_GameInfos);

            // A solo resume is handed entirely to GameDataManager; the streak fields here are not
            // reset.
            if (i_GameInfos.m_GameType == GameDataManager.GAME_TYPE.SOLO)
            {
                Singleton<GameDataManager>.Instance.ResumeSoloGame(i_GameInfos);
            }
            else if (i_GameInfos.m_GameType == GameDataManager.GAME_TYPE.TEAM)
            {
                InitTeamGame(i_GameInfos, true);
            }
            else
            {
                InitChallengeGame(i_GameInfos, true);
            }
            m_GameTime = 0;
            m_GameStarted = true;

            if (i_Provenance == DaltaZo.WindowID.ID.FriendGameWindow)
            {
                Singleton<TransitionManager>.Instance.TransitionFromTo(i_Provenance, DaltaZo.WindowID.ID.ShowQuestionWindow);
                Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.ShowQuestionWindow);
            }

			Singleton<SonyGames>.Instance.SwrveNamedEvent("Gamesession_start", null);
			Sony.Analytics.DDNA_UI_Event("gameSession_start");
			
            Singleton<GameDataManager>.Instance.SaveGameState(i_GameInfos);
        }
    }

    /// <summary>
    /// Zeroes every streak counter, including m_PureStreak, before GameDataManager sets up its solo
    /// data.
    /// </summary>
    private void InitSoloGame()
    {
        m_Streak = 0;
        m_HighestStreak = 0;
        m_LastCheckpointStreak = 0;
        m_StartingCheckpointStreak = 0;
		
        m_PureStreak = 0;
		
        Singleton<GameDataManager>.Instance.InitSoloGame();
    }

    /// <summary>
    /// Adds up each user's "streak" entry, parsed with int.Parse; users without the key add 0. For
    /// example, entries "3" and "5" plus one user with no key give 8. When resuming with
    /// m_CurrentStreak 2, all four counters become 10.
    /// </summary>
    private void InitTeamGame(GameDataManager.GameInfos i_GameInfos, bool i_Resuming = false)
    {
        int streak = 0;
        for (int cptUser = 0; cptUser < i_GameInfos.m_UsersInfos.Count; ++cptUser)
        {
            if (i_GameInfos.m_UsersInfos[cptUser].m_Infos.ContainsKey("streak"))
            {
                streak += int.Parse(i_GameInfos.m_UsersInfos[cptUser].m_Infos["streak"]);
            }
        }
        if (!i_Resuming)
        {
            m_Streak = streak;
        }
        else
        {
            m_Streak = streak + i_GameInfos.m_CurrentStreak;
        }
        m_HighestStreak = m_Streak;
        m_LastCheckpointStreak = m_Streak;
        m_StartingCheckpointStreak = m_Streak;

        Singleton<GameDataManager>.Instance.InitTeamGame(i_GameInfos, i_Resuming);
    }

    /// <summary>
    /// A new challenge starts every counter at zero. A resumed one starts every counter at the
    /// saved m_CurrentStreak and uses the resume path in GameDataManager.
    /// </summary>
    private void InitChallengeGame(GameDataManager.GameInfos i_GameInfos, bool i_Resuming = false)
    {
        if (!i_Resuming)
        {
            m_StartingCheckpointStreak = 0;
            m_LastCheckpointStreak = 0;
            m_Streak = 0;
            m_HighestStreak = 0;
            Singleton<GameDataManager>.Instance.InitChallengeGame(i_GameInfos);
        }
        else
        {
            m_Streak = i_GameInfos.m_CurrentStreak;
            m_HighestStreak = m_Streak;
            m_LastCheckpointStreak = m_Streak;
            m_StartingCheckpointStreak = m_Streak;
            Singleton<GameDataManager>.Instance.ResumeChallengeGame(i_GameInfos);
        }
    }

    /// <summary>
    /// Stops the timer, updates the best score and adds up every user's recorded "streak" into
    /// streakIgnored. For non-solo games it then updates the entry of the user whose values contain
    /// this player's m_FacebookID.
    /// </summary>
    public void EndGame()
    {
        m_GameStarted = false;

        int streakIgnored = 0;
        CheckBestStreak();
        for (int cpt = 0; cpt < Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos.Count; ++cpt)
        {
            if (Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[cpt].m_Infos.ContainsKey("streak"))
            {
                streakIgnored += int.Parse(Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[cpt].m_Infos["streak"]);
            }
        }

        // In solo games no user entry is written and m_CurrentStreak is left as is.
        if (Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType != GameDataManager.GAME_TYPE.SOLO)
        {
            for (int userCpt = 0; userCpt < Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos.Count; ++userCpt)
            {
                // ContainsValue matches the ID against any value in the entry's dictionary, not
                // against one particular key.
                if (Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[userCpt].m_Infos.ContainsValue(Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookID))
                {
                    // This player has no recorded streak yet. A team game records m_Streak minus
                    // m_CurrentStreak, or the full m_Streak when the game was resumed. A challenge
                    // also records the dollars gained and the event timer.
                    if (!Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[userCpt].m_Infos.ContainsKey("streak"))
                    {
                        if (Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType == GameDataManager.GAME_TYPE.TEAM)
                        {
                            if (!Singleton<GameDataManager>.Instance.m_GameIsResumed)
                            {
                                // Example: m_Streak 12 and m_CurrentStreak 4 store "8".
                                Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[userCpt].m_Infos.Add("streak", (Singleton<GameplayManager>.Instance.m_Streak - Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_CurrentStreak).ToString());
                            }
                            else
                            {
                                Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[userCpt].m_Infos.Add("streak", (Singleton<GameplayManager>.Instance.m_Streak).ToString());
                            }
                        }
                        else
                        {
                            Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[userCpt].m_Infos.Add("streak", Singleton<GameplayManager>.Instance.m_Streak.ToString());
                            Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[userCpt].m_Infos.Add("dollarGained", Singleton<EventManager>.Instance.m_CurrentEvent.DollarGained.ToString());
                            Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[userCpt].m_Infos.Add("gameTimer", Singleton<EventManager>.Instance.m_GameTimer.ToString());
                        }
                    }
                    else
                    {
                        // A streak is already recorded. A team game that was not resumed adds
                        // m_Streak minus streakIgnored; a resumed one adds the number of questions
                        // answered. A challenge overwrites all three values.
                        if (Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType == GameDataManager.GAME_TYPE.TEAM)
                        {
                            if (!Singleton<GameDataManager>.Instance.m_GameIsResumed)
                            {
                                // streakIgnored includes this player's own old value. For example,
                                // with entries 3 and 5 and m_Streak 11, streak is 3 and this
                                // player's 3 becomes 6.
                                int streak = Singleton<GameplayManager>.Instance.m_Streak - streakIgnored;
                                Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[userCpt].m_Infos["streak"] = (int.Parse(Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[userCpt].m_Infos["streak"]) + streak).ToString();
                            }
                            else
                            {
                                Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[userCpt].m_Infos["streak"] = (int.Parse(Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[userCpt].m_Infos["streak"]) + Singleton<GameDataManager>.Instance.m_QuestionsAnswered.Count).ToString();
                            }
                        }
                        else
                        {
                            Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[userCpt].m_Infos["streak"] = Singleton<GameplayManager>.Instance.m_Streak.ToString();
                            Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[userCpt].m_Infos["dollarGained"] = Singleton<EventManager>.Instance.m_CurrentEvent.DollarGained.ToString();
                            Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[userCpt].m_Infos["gameTimer"] = Singleton<EventManager>.Instance.m_GameTimer.ToString();
                        }
                    }
                }
            }

            // Stores the final streak on the game infos; the team and challenge paths read it when
            // the game is resumed.
            Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_CurrentStreak = Singleton<GameplayManager>.Instance.m_Streak;
        }
    }

    /// <summary>
    /// Seconds to whole milliseconds, rounded; for example, 12.3456 s gives 12346.
    /// </summary>
    public int GetGameTime()
    {
        return Mathf.RoundToInt(m_GameTime * 1000);
    }

    /// <summary>
    /// Go to server to retrieve time
    /// </summary>
    public void SetTimeSpanFromServer()
    {
        // Example: server 10:00:05 and local 10:00:00 give an offset of +5 s. The offset is only
        // refreshed when this method runs again.
        DateTime serverTime = JeopardyDashGameServices.GetNetworkTime();
        m_ServerTimeSpan = serverTime - DateTime.Now;
    }

    /// <summary>
    /// Called for each call, when you need the precise time
    /// </summary>
    public DateTime GetCurrentTime()
    {
        return DateTime.Now + m_ServerTimeSpan;
    }

    void Update()
    {
        // Time only accumulates between start and EndGame, and not while paused.
        if (m_GameStarted && !m_GamePaused)
        {
            m_GameTime += Time.deltaTime;
        }
    }


    /// <summary>
    /// Example: m_Streak 4 and m_HighestStreak 4 both become 5, and m_PureStreak also rises by one.
    /// </summary>
    public void WinGame()
    {
        ++m_Streak;
        if (m_HighestStreak < m_Streak)
        {
            m_HighestStreak = m_Streak;
        }

        m_PureStreak++;
    }

    public void WinSkip(Sony.Analytics.SwapEarnedLocationType location, int i_Amount = 1)
    {
        Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.AddSkip(location, i_Amount);
    }

    /// <summary>
    /// Always resets as a solo game, whatever the previous game type was, then restarts the timer
    /// and starts the event as non-relay.
    /// </summary>
    public void Retry()
    {
        InitSoloGame();

        m_GameTime = 0;
        m_GameStarted = true;

        Singleton<EventManager>.Instance.StartEvent(false);
		Singleton<SonyGames>.Instance.SwrveNamedEvent("Gamesession_start", null);
		Sony.Analytics.DDNA_UI_Event("gameSession_start");
    }

    /// <summary>
    /// Only a strictly greater streak replaces the best score; returns true when it did.
    /// </summary>
    public bool CheckBestStreak()
    {
        if (m_Streak > Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.GetCurrentEventBestScore())
        {
            Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.SetBestScore(m_Streak);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses up one skip, then takes the same new-question path as SpendLife.
    /// </summary>
    public void Skip()
    {
        Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.ConsumeSkip();
        Restart();
    }

    /// <summary>
    /// True when the next streak value is a multiple of m_TopBarLevelAmount. For example, with an
    /// amount of 5, m_Streak 4 gives (4+1)%5 == 0, so true; m_Streak 0 is always false.
    /// </summary>
    public bool IsDailyDouble()
    {
        return (m_Streak > 0 && (m_Streak + 1) % Singleton<EventManager>.Instance.m_CurrentEvent.m_TopBarLevelAmount == 0);
    }

    /// <summary>
    /// Only restarts with a new question; no life count is changed in this class.
    /// </summary>
    public void SpendLife()
    {
        Restart();
    }

    /// <summary>
    /// Requests a new question, then runs a transition from the question window back to itself so
    /// it shows that question.
    /// </summary>
    public void Restart()
    {
        Singleton<GameDataManager>.Instance.GetNewQuestion(false, true, 5);

        Singleton<TransitionManager>.Instance.TransitionFromTo(DaltaZo.WindowID.ID.ShowQuestionWindow, DaltaZo.WindowID.ID.ShowQuestionWindow);
    }


    #endregion
}
