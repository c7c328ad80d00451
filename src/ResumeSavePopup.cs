/*
 * Popup that describes a saved game and lets the player start a new game or resume the saved one.
 * Setup reads the saved game from GameDataManager, looks up its event and fills the title,
 * descriptions and a run of detail lines chosen by game type (solo, team, challenge) and by the
 * event's scoring field. Start and Update read the event that Setup stores, so Setup has to run
 * before them. The detail helpers each write the next free slot through m_EventDetailsIndex, so
 * their call order sets the line order. Both buttons hide the HUD buttons, close the popup and
 * continue according to which window opened it.
 */
using UnityEngine;
using DaltaZo;
using RenneVan;
using UnityEngine.UI;
using TMPro;

public class ResumeSavePopup : Window
{

    #region _PublicVariables_

    public TextMeshProUGUI m_PopupTitle;
    public TextMeshProUGUI m_NewButton;
    public TextMeshProUGUI m_ResumeButton;

    public TextMeshProUGUI m_Title;
    public TextMeshProUGUI m_Description1;
    public TextMeshProUGUI m_Description2;
    public TextMeshProUGUI m_EventName;
    public TextMeshProUGUI m_EventExpirationCountdown;
    /// <summary>
    /// Filled in order with no bounds check; a challenge can fill four lines (to beat, current,
    /// time remaining, revives), so the array needs at least that many entries.
    /// </summary>
    public TextMeshProUGUI[] m_EventDetails;
    #endregion

    #region _PrivateVariables_
    /// <summary>
    /// Next free detail slot; each game-type branch in Setup resets it to 0 before filling.
    /// </summary>
    private int m_EventDetailsIndex = 0;
    /// <summary>
    /// The window that opened this popup; the button handlers switch on it.
    /// </summary>
    private WindowID.ID m_Provenance;
    /// <summary>
    /// The saved game, always read from GameDataManager in Setup, whatever the caller passes.
    /// </summary>
    private GameDataManager.GameInfos m_GameInfos;
    /// <summary>
    /// The game the caller passed, started only by New when opened from the friend game window.
    /// </summary>
    private GameDataManager.GameInfos m_GameInfosToLoad;
    /// <summary>
    /// Event looked up from the saved game's event ID.
    /// </summary>
    private EventManager.Event m_EventInfo;
    #endregion

    protected override void Awake()
    {
        base.Awake();

        // Labels stay blank until Start and Setup write localized text.
        m_PopupTitle.text = string.Empty;
        m_NewButton.text = string.Empty;
        m_ResumeButton.text = string.Empty;
        m_Title.text = string.Empty;
        m_Description1.text = string.Empty;
        m_Description2.text = string.Empty;
        m_EventName.text = string.Empty;
        m_EventExpirationCountdown.text = string.Empty;
        for (int i = 0; i < m_EventDetails.Length; i++)
        {
            m_EventDetails[i].text = string.Empty;
        }        
    }

    void Start()
    {
        m_PopupTitle.text = LocalizationManager.Instance.GetString(LocID.id_Saved_Resume);
        m_NewButton.text = LocalizationManager.Instance.GetString(LocID.id_Result_PlayAgain);
        m_ResumeButton.text = LocalizationManager.Instance.GetString(LocID.id_Saved_Resume);
        // First countdown value; Update keeps it current.
        m_EventExpirationCountdown.text = EventManager.Instance.GetTimeBeforeEndOfEvent(m_EventInfo);
    }


    protected override void Update()
    {
        base.Update();

        // Refreshed each frame while the event is persistent or its end time has not passed; after
        // that the last text stays on screen.
        if (m_EventInfo.GetEventType() == EventManager.Event.EventType.persistent || m_EventInfo.m_EndTime > GameplayManager.Instance.GetCurrentTime())
        {
            m_EventExpirationCountdown.text = EventManager.Instance.GetTimeBeforeEndOfEvent(m_EventInfo);
        }
    }

    private void SetupEventData()
    {
        m_EventName.text = m_EventInfo.m_EventTitle;
    }

    private void SetupEventBasedToBeatData()
    {
        // For a challenge, the opponent is the first user entry whose facebookID differs from the
        // player's; with no such entry the value shown is 0.
        switch (m_EventInfo.GetScoringField())
        {
            case EventManager.ScoreOrTieBreaker.streak:
                int streakToBeat = 0;
                for (int i = 0; i < m_GameInfos.m_UsersInfos.Count; i++)
                {
                    if (m_GameInfos.m_UsersInfos[i].m_Infos["facebookID"] != PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookID)
                    {
                        streakToBeat = int.Parse(m_GameInfos.m_UsersInfos[i].m_Infos["streak"]);
                        break;
                    }
                }
                m_EventDetails[m_EventDetailsIndex].text = string.Format(LocalizationManager.Instance.GetString(LocID.id_Saved_StreakToBeat), streakToBeat);
                m_EventDetailsIndex++;
                break;

            case EventManager.ScoreOrTieBreaker.dollar:
                int scoreToBeat = 0;
                for (int i = 0; i < m_GameInfos.m_UsersInfos.Count; i++)
                {
                    if (m_GameInfos.m_UsersInfos[i].m_Infos["facebookID"] != PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookID)
                    {
                        scoreToBeat = int.Parse(m_GameInfos.m_UsersInfos[i].m_Infos["dollarGained"]);
                        break;
                    }
                }
                m_EventDetails[m_EventDetailsIndex].text = string.Format(LocalizationManager.Instance.GetString(LocID.id_Saved_ScoreToBeat), scoreToBeat);
                m_EventDetailsIndex++;
                break;

            case EventManager.ScoreOrTieBreaker.time:
                float timeToBeat = 0;
                for (int i = 0; i < m_GameInfos.m_UsersInfos.Count; i++)
                {
                    if (m_GameInfos.m_UsersInfos[i].m_Infos["facebookID"] != PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookID)
                    {
                        // timeRemaining is parsed as an int before the float conversion, then
                        // formatted in seconds.
                        timeToBeat = int.Parse(m_GameInfos.m_UsersInfos[i].m_Infos["timeRemaining"]);
                        break;
                    }
                }
                m_EventDetails[m_EventDetailsIndex].text = string.Format(LocalizationManager.Instance.GetString(LocID.id_Saved_TimeToBeat), EventManager.Instance.GetTimeLimitInStringFormat(timeToBeat, EventManager.TimeLimit.Second));
                m_EventDetailsIndex++;
                break;
        }
    }

    /// <summary>
    /// Shows the player's own progress from the saved game, one line for the event's scoring field;
    /// other scoring values add no line.
    /// </summary>
    private void SetupEventBasedData()
    {
        switch (m_EventInfo.GetScoringField())
        {
            case EventManager.ScoreOrTieBreaker.streak:
                    m_EventDetails[m_EventDetailsIndex].text = string.Format(LocalizationManager.Instance.GetString(LocID.id_Saved_CurrentStreak), m_GameInfos.m_CurrentStreak);
                m_EventDetailsIndex++;
                break;

            case EventManager.ScoreOrTieBreaker.dollar:
                m_EventDetails[m_EventDetailsIndex].text = string.Format(LocalizationManager.Instance.GetString(LocID.id_Saved_CurrentScore), m_GameInfos.m_Event.DollarGained);
                m_EventDetailsIndex++;
                break;

            case EventManager.ScoreOrTieBreaker.time:
                // The saved timer is truncated to whole seconds before formatting.
                string currentGameTimer = EventManager.Instance.GetTimeFromSeconds((int)m_GameInfos.m_GameTimer);
                m_EventDetails[m_EventDetailsIndex].text = string.Format(LocalizationManager.Instance.GetString(LocID.id_Saved_CurrentTimer), currentGameTimer);
                m_EventDetailsIndex++;
                break;
        }
    }

    private void SetupEventLimitData()
    {
        // The time line appears only when time is left; zero or negative adds no line.
        if (m_GameInfos.m_TimeRemaining > 0.0f)
        {
            string timeLeft = EventManager.Instance.GetTimeLimitInStringFormat(m_GameInfos.m_TimeRemaining, EventManager.TimeLimit.Second);
            m_EventDetails[m_EventDetailsIndex].text = string.Format(LocalizationManager.Instance.GetString(LocID.id_Saved_TimeRemaining), timeLeft);
            m_EventDetailsIndex++;
        }

        if (m_EventInfo.m_EventRules.m_WrongLimit > 0)
        {
            // Revives left are the limit minus wrong answers so far: a limit of 3 with 1 wrong
            // shows 2.
            m_EventDetails[m_EventDetailsIndex].text = string.Format(LocalizationManager.Instance.GetString(LocID.id_Saved_RevivesRemaining), (m_EventInfo.m_EventRules.m_WrongLimit - m_GameInfos.m_Event.m_WrongAnswerAmount));
            m_EventDetailsIndex++;
        }
    }

    private string GetSenderName()
    {
        // m_FromPlayerID is passed to a lookup by FacebookID; the name is first and last name
        // joined by a space.
        PlayerDataManager.PlayerInfos playerInfos = PlayerDataManager.Instance.GetFriendFromFacebookID(m_GameInfos.m_FromPlayerID);
        return playerInfos.m_FirstName + " " + playerInfos.m_LastName;
    }

    public void Setup(WindowID.ID i_Provenance, GameDataManager.GameInfos i_GameInfos = null)
    {
        m_Provenance = i_Provenance;
        m_GameInfos = GameDataManager.Instance.m_SavedGameInfos;
        m_GameInfosToLoad = i_GameInfos;
        m_EventInfo = EventManager.Instance.GetEventFromID(m_GameInfos.m_Event.m_ID);

        SetupEventData();

        switch (m_GameInfos.m_GameType)
        {
            case GameDataManager.GAME_TYPE.SOLO:

                m_EventDetailsIndex = 0;

                m_Title.text = LocalizationManager.Instance.GetString(LocID.id_Saved_StreakTitle);
                m_Description1.text = LocalizationManager.Instance.GetString(LocID.id_Saved_StreakDescription);

                SetupEventBasedData();

                SetupEventLimitData();             
                break;

            case GameDataManager.GAME_TYPE.TEAM:

                m_EventDetailsIndex = 0;
            
                m_Title.text = LocalizationManager.Instance.GetString(LocID.id_Saved_RelayTitle);
                string numberMore = string.Empty;
                // Only entries beyond two are counted as more players: four entries give 2, two
                // entries leave the text empty.
                if (m_GameInfos.m_UsersInfos.Count > 2)
                {
                    numberMore = string.Format(LocalizationManager.Instance.GetString(LocID.id_Saved_RelayDescription2), (m_GameInfos.m_UsersInfos.Count - 2));
                }
                m_Description1.text = string.Format(LocalizationManager.Instance.GetString(LocID.id_Saved_RelayDescription), GetSenderName(), numberMore);

                SetupEventBasedData();

                SetupEventLimitData();
                m_Description2.text = LocalizationManager.Instance.GetString(LocID.id_Saved_RelayDescription3);
                break;

            case GameDataManager.GAME_TYPE.CHALLENGE:

                m_EventDetailsIndex = 0;
                
                m_Title.text = LocalizationManager.Instance.GetString(LocID.id_Saved_ChallengeTitle);
                m_Description1.text = string.Format(LocalizationManager.Instance.GetString(LocID.id_Saved_ChallengeDescription), GetSenderName());

                // A challenge shows the score to beat first, then current progress, then the
                // limits.
                SetupEventBasedToBeatData();

                SetupEventBasedData();

                SetupEventLimitData();

                m_Description2.text = LocalizationManager.Instance.GetString(LocID.id_Saved_ChallengeDescription2);
                break;
        }
    }

    public void ShowButtons(bool show)
    {
        HudManager.Instance.ShowButton(HudManager.ButtonId.Social, show);
        HudManager.Instance.ShowButton(HudManager.ButtonId.Leaderboard, show);
        HudManager.Instance.ShowButton(HudManager.ButtonId.Shop, show);
        HudManager.Instance.ShowButton(HudManager.ButtonId.Setting, show);

        // The four buttons are toggled first, then the HUD's button set is restored or removed to
        // match.
        if (show)
            HudManager.Instance.RestoreButtons();
        else
            HudManager.Instance.RemoveButtons();
    }

    public void OnClickClose()
    {
        Close();
    }

    public void OnClickNewStreak()
    {
        // HUD buttons are hidden and the popup closed before continuing; the stored fields remain
        // readable after Close.
        ShowButtons(false);
        Close();

        switch (m_Provenance)
        {
            // From the main menu, New runs the menu's event handling and then opens the event
            // details window instead of loading a game.
            case WindowID.ID.MainMenuWindow:

                MainMenuWindow mainMenuWindow = WindowManager.Instance.GetWindow(WindowID.ID.MainMenuWindow) as MainMenuWindow;
                if (mainMenuWindow != null)
                {
                    mainMenuWindow.OnEventClicked();
                }
                WindowManager.Instance.AddWindow(WindowID.ID.EventDetailsWindow, null);
                break;
            case WindowID.ID.FriendGameWindow:

                FriendGameWindow friendGameWindow = WindowManager.Instance.GetWindow(WindowID.ID.FriendGameWindow) as FriendGameWindow;
                // From the friend game window, New starts the game the caller passed, with false
                // rather than the true used by resume.
                friendGameWindow.GoToGame(m_GameInfosToLoad, false);
                break;
        }
    }

    public void OnClickResume()
    {
        ShowButtons(false);
        Close();

        switch (m_Provenance)
        {
            case WindowID.ID.MainMenuWindow:
                MainMenuWindow mainMenuWindow = WindowManager.Instance.GetWindow(WindowID.ID.MainMenuWindow) as MainMenuWindow;
                if (mainMenuWindow != null)
                {
                    mainMenuWindow.OnEventClicked();
                }
                // Resumes the saved game with the main menu as origin, then plays the transition
                // sound, records game-start analytics, stops the menu music and moves to the
                // question window.
                GameplayManager.Instance.ResumeGame(WindowID.ID.MainMenuWindow, m_GameInfos);
                AudioManager.Instance.Play(AudioID_Global.title_intro_animation_out);

				SonyGames.Instance.SwrveNamedEvent("Gamestart_button", null);
				Sony.Analytics.DDNA_UI_Event("gamestart_button");

                AudioManager.Instance.Stop(AudioID_Global.Music_Menu);

                TransitionManager.Instance.TransitionFromTo(WindowID.ID.MainMenuWindow,
                    WindowID.ID.ShowQuestionWindow);
                break;

            case WindowID.ID.FriendGameWindow:

                FriendGameWindow friendGameWindow = WindowManager.Instance.GetWindow(WindowID.ID.FriendGameWindow) as FriendGameWindow;
                // From the friend game window the saved game is handed to the window with true.
                friendGameWindow.GoToGame(m_GameInfos, true);
                break;
        }
    }
}
