/*
 * Shows the end-of-game popup for an event and records its result. Start stops the game music,
 * ends the game, updates the player's stored score and medal for the current event, and fills the
 * banner and value labels according to whether the game was solo or a challenge against another
 * player. Setup picks the entrance animation and stores whether the result was already relayed,
 * which, together with internet reachability, decides whether the challenge button is disabled. A
 * relay panel built from Resources slides in beside the popup for challenging friends, after a
 * Facebook login when needed. Continue, Next and the back button trigger the OUT animation once,
 * and OnOutAnimCompleted closes the window and opens the event result popup.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EventChallengePopup : DaltaZo.Window
{
    [SerializeField] private TextMeshProUGUI m_ValueType;
    [SerializeField] private TextMeshProUGUI m_ValueToShow;
    [SerializeField] private TextMeshProUGUI m_BannerText;
    [SerializeField] private TextMeshProUGUI m_OpponentValueToShow;
    [SerializeField] private GameObject m_PopupGO;
    [SerializeField] private Transform m_Parent;
    [SerializeField] private Image m_NewBestBanner;
    [SerializeField] private GameObject m_FxStars;

    [Header("Buttons")]
    [SerializeField] private EventButton m_ChallengeBtn;
    [SerializeField] private EventButton m_NextBtn;

    [Header("Text")]
    [SerializeField] private TextMeshProUGUI m_ChallengeBtnTxt;
    [SerializeField] private TextMeshProUGUI m_NextBtnTxt;

    /// <summary>
    /// Copies of the friend entries handed to the relay panel; cleared and rebuilt each time
    /// friends are refreshed, so entries are never duplicated.
    /// </summary>
    private List<PlayerDataManager.PlayerInfos> m_Friends = new List<PlayerDataManager.PlayerInfos>();
    /// <summary>
    /// Mute states saved before the Facebook login mutes audio, and restored in
    /// OnLoginSequenceCompleted.
    /// </summary>
    bool m_MusicWasMuted;
    bool m_SFXWasMuted;

    /// <summary>
    /// When true at login completion, the flow goes to PassToFriend instead of opening the relay
    /// panel; it is reset before that call.
    /// </summary>
    bool m_PassingToFriend;
    /// <summary>
    /// Guards the OUT trigger so repeated clicks or back presses fire it only once.
    /// </summary>
    bool m_ClosingScreen;
    /// <summary>
    /// Stored by Setup; while true the challenge button stays disabled even when online.
    /// </summary>
    bool m_HasRelayed;

    RelayPanel m_RelayPanel;
    /// <summary>
    /// Tells OnBackButton whether a back press should slide the relay panel away or close the
    /// popup.
    /// </summary>
    bool m_ShowingRelay;

    /// <summary>
    /// Remember whether the banner and star effect were shown, because the login flow hides both
    /// and restores them from these flags.
    /// </summary>
    bool m_NewBestBannerWasOn;
    bool m_StarFXWasOn;

    protected override void Awake()
    {
        base.Awake();
        // Every label starts empty and the banner and stars hidden; Start and SetValueToShow fill
        // in only what the game type and scoring field call for.
        m_OpponentValueToShow.text = string.Empty;

        m_ChallengeBtnTxt.text = string.Empty;
        m_ValueToShow.text = string.Empty;
        m_ValueType.text = string.Empty;
        m_BannerText.text = string.Empty;
        m_NextBtnTxt.text = string.Empty;
        m_NewBestBanner.gameObject.SetActive(false);
        m_NewBestBannerWasOn = false;
        m_StarFXWasOn = false;
        m_FxStars.SetActive(false);
    }

    void Start()
    {
        // The button labels are localized here rather than in Awake.
        m_ChallengeBtnTxt.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventChallengePopup_ChallengeBtn);
        m_NextBtnTxt.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventChallengePopup_NextBtn);

        // Setup may run before or after Start; both call UpdateChallengeBtn, so the button ends up
        // matching the latest relayed flag either way.
        UpdateChallengeBtn();
        // Must come before SetupFriends, which passes the friend list to m_RelayPanel and needs
        // the panel to exist.
        InitRelayPanel();
        SetupFriends();

        // These subscriptions are removed in OnDestroy.
        Singleton<ApplicationManager>.Instance.m_ConnectionCallback += OnConnect;
        Singleton<ApplicationManager>.Instance.m_DisconnectionCallback += OnDisconnect;

        Singleton<RenneVan.AudioManager>.Instance.Stop(RenneVan.AudioID_Global.Music_Game);
        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.Music_Result, null);

        Singleton<GameplayManager>.Instance.EndGame();

        // Runs before the banner switch because the solo branch shows the new-best banner only
        // when the stored score was replaced.
        bool bestScoreUpdated = UpdateEventBestScore();

        // Game types other than solo and challenge leave the banner and opponent label as Awake
        // left them.
        switch (Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType)
        {
            case GameDataManager.GAME_TYPE.SOLO:

                if (bestScoreUpdated)
                {
                    m_BannerText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventChallengePopup_NewBest);
                    m_NewBestBanner.sprite = Resources.Load<Sprite>("Streak_banner");
                    m_NewBestBanner.gameObject.SetActive(true);
                    m_FxStars.SetActive(true);
                    m_StarFXWasOn = true;
                    m_NewBestBannerWasOn = true;
                }

                break;

            case GameDataManager.GAME_TYPE.CHALLENGE:

                // The challenger's name and value are formatted into a localized line that depends
                // on which field the event scores on.
                string nameOfChallenger = Singleton<GameDataManager>.Instance.GetChallengerName();

                // This switch has no default case, so another scoring field leaves the opponent
                // label empty.
                switch (Singleton<EventManager>.Instance.m_CurrentEvent.GetScoringField())
                {
                    case EventManager.ScoreOrTieBreaker.dollar:

                        int challengerDollar = Singleton<GameDataManager>.Instance.GetChallengerDollar();
                        m_OpponentValueToShow.text = string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventChallengePopup_ChallengerDollar), nameOfChallenger, challengerDollar);

                        break;

                    case EventManager.ScoreOrTieBreaker.streak:

                        int challengerStreak = Singleton<GameDataManager>.Instance.GetChallengerStreak();
                        m_OpponentValueToShow.text = string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventChallengePopup_ChallengerStreak), nameOfChallenger, challengerStreak);

                        break;

                    case EventManager.ScoreOrTieBreaker.time:

                        float challengerTime = Singleton<GameDataManager>.Instance.GetChallengerTime();
                        m_OpponentValueToShow.text = string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventChallengePopup_ChallengerTime), nameOfChallenger, challengerTime);

                        break;
                }

                // Setup repeats this check to choose between the win and lose entrance animations.
                bool playerWins = Singleton<GameDataManager>.Instance.CheckChallengeResult(Singleton<EventManager>.Instance.m_CurrentEvent);

                if (playerWins)
                {
                    m_FxStars.SetActive(true);
                    m_StarFXWasOn = true;
                    Singleton<GameplayManager>.Instance.WinSkip(Sony.Analytics.SwapEarnedLocationType.CHALLENGE, 1);
                    m_BannerText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventChallengePopup_YouWin);
                    m_NewBestBanner.sprite = Resources.Load<Sprite>("Streak_banner_win");
                }
                else
                {
                    m_BannerText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventChallengePopup_YouLost);
                    m_NewBestBanner.sprite = Resources.Load<Sprite>("Streak_banner_lose");
                }

                // In challenge mode the banner is shown for a win or a loss; only its text and
                // sprite differ.
                m_NewBestBanner.gameObject.SetActive(true);
                break;
        }

        Singleton<GameplayManager>.Instance.EndGame();

        // The question window is optional here; when it is found it is told the game is over.
        ShowQuestionWindow window = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;

        if (window != null)
        {
            window.SendGameOver(null);
        }

        // Saving comes after UpdateEventBestScore so the changed event data, medal and completion
        // count are already in place.
        Singleton<ServerManager>.Instance.SaveGame();

        SetValueToShow();
    }

    void SetupFriends()
    {
        // Friends are loaded only when online and logged in; otherwise the relay panel keeps what
        // it had, and the login path rebuilds the list later.
        if (Application.internetReachability != NetworkReachability.NotReachable && Singleton<FacebookManager>.Instance.IsUserLoggedIn())
        {
            m_Friends.Clear();

            for (int i = 0; i < Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count; i++)
            {
                // Each entry is built through the PlayerInfos constructor from the manager's entry
                // instead of adding the manager's object to the list.
                m_Friends.Add(new PlayerDataManager.PlayerInfos(Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i]));
            }

            m_RelayPanel.SetFriends(m_Friends);
        }
    }

    void OnDestroy()
    {
        // Unsubscribes only while the manager still exists, so destroying the popup during
        // teardown does not reach for a missing manager.
        if (Singleton<ApplicationManager>.Exists())
        {
            Singleton<ApplicationManager>.Instance.m_ConnectionCallback -= OnConnect;
            Singleton<ApplicationManager>.Instance.m_DisconnectionCallback -= OnDisconnect;
        }
    }

    public void Setup(bool hasRelayed, bool comingFromContinue)
    {
        // The continue entrance skips the win, lose and streak handling below; only the relayed
        // flag is updated.
        if (comingFromContinue)
        {
            m_Animator.SetTrigger("IN_Continue");
        }
        else
        {
            // For example, a lost challenge plays IN_Game_Lose, and a solo game plays IN_Game.
            if (Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType == GameDataManager.GAME_TYPE.CHALLENGE)
            {
                if (Singleton<GameDataManager>.Instance.CheckChallengeResult(Singleton<EventManager>.Instance.m_CurrentEvent))
                {
                    m_Animator.SetTrigger("IN_Game_Win");
                }
                else
                {
                    m_Animator.SetTrigger("IN_Game_Lose");
                }
            }
            else
            {
                m_Animator.SetTrigger("IN_Game");
            }

            // Both windows are looked up by ID and may be absent; each is touched only when the
            // cast succeeds.
            ShowQuestionWindow window = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
            if (window != null)
            {
                window.StreakViewLoseOut();
            }

            EventTimerWindow timerWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.EventTimerWindow) as EventTimerWindow;
            if (timerWindow != null)
            {
                timerWindow.ShowEventTimer(false);
            }
        }

        m_HasRelayed = hasRelayed;
        UpdateChallengeBtn();
    }

    void SetValueToShow()
    {
        // Chooses the label and value text from the event's scoring field.
        switch (Singleton<EventManager>.Instance.m_CurrentEvent.GetScoringField())
        {
            case EventManager.ScoreOrTieBreaker.streak:

                m_ValueType.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventChallengePopup_Streak);
                m_ValueToShow.text = Singleton<GameplayManager>.Instance.m_Streak.ToString();
                break;

            case EventManager.ScoreOrTieBreaker.dollar:

                m_ValueType.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventChallengePopup_Score);

                // A gain of zero counts as normal; only a negative amount such as -50 gets the
                // negative gradient and reads "$-50".
                if (Singleton<EventManager>.Instance.m_CurrentEvent.DollarGained >= 0)
                {
                    m_ValueToShow.colorGradient = Singleton<GameplayManager>.Instance.m_NormalDollarColor;
                }
                else
                {
                    m_ValueToShow.colorGradient = Singleton<GameplayManager>.Instance.m_NegativeDollarColor;
                }

                bool dollarCombo = Singleton<EventManager>.Instance.CheckIfEventCompleted();

                if (dollarCombo)
                {
                    m_ValueToShow.text = "$" + Singleton<EventManager>.Instance.m_CurrentEvent.DollarGained.ToString();
                }
                else
                {
                    m_ValueToShow.text = "$" + Singleton<EventManager>.Instance.m_CurrentEvent.DollarGained.ToString();
                }

                break;


            case EventManager.ScoreOrTieBreaker.time:

                m_ValueType.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventChallengePopup_Time);
                // A completed time event shows the game timer formatted to milliseconds; otherwise
                // it shows progress toward the streak limit, e.g. streak 7 and limit 10 give
                // "7/10".
                bool timeCombo = Singleton<EventManager>.Instance.CheckIfEventCompleted();

                if (timeCombo)
                {
                    m_ValueToShow.text = Singleton<EventManager>.Instance.GetTimeLimitInStringFormat(Singleton<EventManager>.Instance.m_GameTimer, EventManager.TimeLimit.MilliSecond);
                }
                else
                {
                    m_ValueToShow.text = string.Format("{0}/{1}", Singleton<GameplayManager>.Instance.m_Streak, Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_StreakLimit);
                }

                break;

            default:

                // The default case leaves m_ValueType empty and shows only the raw streak.
                m_ValueToShow.text = Singleton<GameplayManager>.Instance.m_Streak.ToString();
                break;
        }
    }

    void OnHideChallengeOverlayOver()
    {
        // Runs as the slide-out callback, so the panel stays visible until its move has finished.
        m_RelayPanel.gameObject.SetActive(false);
    }

    void HideChallengeOverlay()
    {
        m_RelayPanel.m_GameTypeToSend = GameDataManager.GAME_TYPE.CHALLENGE;
        m_ShowingRelay = false;
        m_RelayPanel.Refresh();
        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.ui_window_flip, null);
        // Slides the panel 25 units right of its current world x and brings the popup back to
        // world x 0, reversing ShowChallengeOverlay.
        m_RelayPanel.GetComponent<MoveToTarget>().SetTarget(new Vector2(m_RelayPanel.transform.position.x + 25, m_RelayPanel.transform.position.y), OnHideChallengeOverlayOver);
        m_PopupGO.GetComponent<MoveToTarget>().SetTarget(new Vector2(0, m_PopupGO.transform.position.y), null);
    }

    public void ShowChallengeOverlay()
    {
        // The panel is activated before its move starts so the slide is visible; the popup moves
        // 25 units left while the panel moves to x 0.
        m_RelayPanel.gameObject.SetActive(true);
        m_RelayPanel.m_GameTypeToSend = GameDataManager.GAME_TYPE.CHALLENGE;
        m_RelayPanel.Refresh();
        m_ShowingRelay = true;
        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.ui_window_flip, null);
        m_RelayPanel.GetComponent<MoveToTarget>().SetTarget(new Vector2(0, m_RelayPanel.transform.position.y), null);
        m_PopupGO.GetComponent<MoveToTarget>().SetTarget(new Vector2(m_PopupGO.transform.position.x - 25, m_PopupGO.transform.position.y), null);
    }

    void InitRelayPanel()
    {
        // Loads the panel prefab from the Resources path and wires its back button to
        // HideChallengeOverlay and its continue button to the same close path as Continue.
        GameObject prefab = Resources.Load<GameObject>("Panel/RelayPanel");
        m_RelayPanel = Instantiate(prefab).GetComponent<RelayPanel>();
        m_RelayPanel.m_BackCallback += OnBackFromChallenge;
        m_RelayPanel.m_ContinueCallback += OnClickContinue;

        if (m_RelayPanel != null)
        {
            m_RelayPanel.Refresh();
        }

        RectTransform relayPanelRect = m_RelayPanel.GetComponent<RectTransform>();
        // After parenting, anchored position and size delta are zeroed and scale reset to one, so
        // offsets from instantiation do not carry over; the panel starts inactive until
        // ShowChallengeOverlay.
        relayPanelRect.SetParent(m_Parent);
        relayPanelRect.anchoredPosition = Vector2.zero;
        relayPanelRect.sizeDelta = Vector2.zero;
        relayPanelRect.localScale = Vector3.one;
        m_RelayPanel.gameObject.SetActive(false);
    }

    void OnOutAnimCompleted()
    {
        // Closes this popup before the next window is added.
        Close(false);

        //Open next window
        if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_TutorialGroup != (int)Sony.DeltaEngagements.TutorialVersion.StandardButSkippable)
        {
            // Only when the completed-event count is exactly 2, and the tutorial group is not
            // StandardButSkippable, is the result popup deferred until the leaderboard tutorial
            // finishes.
            if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_EventCompleted == 2)
            {
                Sony.DeltaEngagements.RequestTutorial(TutorialType.LEADERBOARDS, () =>
                {
                    Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.EventResultPopup);
                });

                // Returning here keeps the result popup from being added twice, once now and once
                // in the tutorial callback.
                return;
            }
        }

        Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.EventResultPopup);
    }

    void OnClickContinue()
    {
        if (!m_ClosingScreen)
        {
            m_ClosingScreen = true;
            m_Animator.SetTrigger("OUT");
        }
    }

    private void OnBackFromChallenge(bool friendInvited)
    {
        // The friendInvited flag is not used; the overlay slides away either way.
        HideChallengeOverlay();
    }

    void OnConnect()
    {
        UpdateChallengeBtn();
    }

    void OnDisconnect()
    {
        UpdateChallengeBtn();
    }

    void UpdateChallengeBtn()
    {
        // For example, online and not yet relayed leaves the button enabled; going offline or
        // having relayed disables it.
        m_ChallengeBtn.disabled = m_HasRelayed || Application.internetReachability == NetworkReachability.NotReachable;
    }

    bool UpdateEventBestScore()
    {
        PlayerDataManager.PlayerInfos.PlayerEventInfos eventData = Singleton<PlayerDataManager>.Instance.GetPlayerInfoForEvent(Singleton<EventManager>.Instance.m_CurrentEvent.m_ID);

        // Nothing is recorded, and false is returned, when the player has no entry for the event
        // or the event is not completed.
        if (eventData != null)
        {
            bool completed = Singleton<EventManager>.Instance.CheckIfEventCompleted();

            if (completed)
            {
                // The completed-event count rises only the first time this event is completed, and
                // never for a tutorial event.
                if (!eventData.m_Completed && !Singleton<EventManager>.Instance.m_CurrentEvent.IsTutorialEvent())
                {
                    ++Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_EventCompleted;
                }
                eventData.m_Completed = true;
                bool replaceValue = false;

                bool isDescending = Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.GetGoalDirection() == EventManager.Direction.DESC;

                int gainedScore = Singleton<EventManager>.Instance.GetEventScoreOrTieBreaker(Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_ScoringField);
                int gainedTieBreaker = Singleton<EventManager>.Instance.GetEventScoreOrTieBreaker(Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_TieBreakers);
                int currentScore = eventData.m_EventScore;

                // A stored score of 0 means no score yet, so it is replaced by a value that any
                // positive score beats: 0 when higher is better, 9999 when lower is better.
                if (currentScore == 0)
                {
                    currentScore = isDescending ? 0 : 9999;
                }

                // A gained score of 0 or below never replaces the stored one.
                if (gainedScore > 0)
                {
                    // For example, lower-is-better with a stored 0 becomes 9999, and a gained 45
                    // replaces it; higher-is-better with a stored 30 and a gained 42 also
                    // replaces.
                    if (isDescending == false && gainedScore < currentScore || isDescending && gainedScore > currentScore)
                    {
                        replaceValue = true;
                    }
                }

                // Best streak and the streak sum update on every completed game, whether or not
                // the score was replaced.
                eventData.m_BestStreak = Mathf.Max(Singleton<GameplayManager>.Instance.m_Streak, eventData.m_BestStreak);

                int previousSumOfStreak = eventData.m_SumOfStreak;
                eventData.m_SumOfStreak += Singleton<GameplayManager>.Instance.m_Streak;

                // The medal is the highest target the running sum has reached; with bronze 10,
                // silver 20, gold 30, a previous sum of 18 plus a streak of 5 gives 23 and Silver.
                if (Singleton<EventManager>.Instance.m_CurrentEvent.m_GoldTarget <= eventData.m_SumOfStreak)
                {
                    eventData.m_Medal = (int)EventManager.Medal.Gold;
                }
                else if (Singleton<EventManager>.Instance.m_CurrentEvent.m_SilverTarget <= eventData.m_SumOfStreak)
                {
                    eventData.m_Medal = (int)EventManager.Medal.Silver;
                }
                else if (Singleton<EventManager>.Instance.m_CurrentEvent.m_BronzeTarget <= eventData.m_SumOfStreak)
                {
                    eventData.m_Medal = (int)EventManager.Medal.Bronze;
                }
                else
                {
                    eventData.m_Medal = (int)EventManager.Medal.None;
                }

                // The tie-breaker is stored only together with a replaced score, so the pair
                // always comes from the same game.
                if (replaceValue)
                {
                    eventData.m_EventScore = gainedScore;
                    eventData.m_EventTieBreaker = gainedTieBreaker;
                }


                // Each medal event fires only when this game's streak moved the sum across that
                // target; a game crossing both bronze and silver sends both.
                if (previousSumOfStreak < Singleton<EventManager>.Instance.m_CurrentEvent.m_GoldTarget && Singleton<EventManager>.Instance.m_CurrentEvent.m_GoldTarget <= eventData.m_SumOfStreak)
                {
                    //Event medal gold obtained
                    Sony.Analytics.DDNA_EventProgress_Event(Sony.Analytics.MedalType.GOLD);
                }

                if (previousSumOfStreak < Singleton<EventManager>.Instance.m_CurrentEvent.m_SilverTarget && Singleton<EventManager>.Instance.m_CurrentEvent.m_SilverTarget <= eventData.m_SumOfStreak)
                {
                    //Event medal silver obtained
                    Sony.Analytics.DDNA_EventProgress_Event(Sony.Analytics.MedalType.SILVER);
                }

                if (previousSumOfStreak < Singleton<EventManager>.Instance.m_CurrentEvent.m_BronzeTarget && Singleton<EventManager>.Instance.m_CurrentEvent.m_BronzeTarget <= eventData.m_SumOfStreak)
                {
                    // Event medal bronze obtained
                    Sony.Analytics.DDNA_EventProgress_Event(Sony.Analytics.MedalType.BRONZE);
                }

                // True only when the stored score was replaced; Start uses it to show the new-best
                // banner in solo games.
                return replaceValue;
            }
        }

        return false;
    }

    void OnClickNext()
    {
        if (!m_ClosingScreen)
        {
            m_ClosingScreen = true;
            m_Animator.SetTrigger("OUT");
        }
    }

    void OnClickChallenge()
    {
        // When offline, the button state is refreshed and the overlay is hidden instead of
        // starting the challenge flow.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            OnClickGoToChallenge();
        }
        else
        {
            UpdateChallengeBtn();
            HideChallengeOverlay();
        }
    }

    void OnClickGoToChallenge()
    {
        Singleton<SonyGames>.Instance.SwrveNamedEvent("ChallengeFriend_button", null);
        Sony.Analytics.DDNA_UI_Event("challengeFriend_button");

        // A logged-in player goes straight to the relay panel; otherwise a Facebook login runs
        // first.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (Singleton<FacebookManager>.Instance.IsUserLoggedIn())
            {
                ShowChallengeOverlay();
            }
            else
            {
                // Banner and stars are hidden during login; OnLoginSequenceCompleted restores them
                // from the saved flags.
                m_NewBestBanner.gameObject.SetActive(false);
                m_FxStars.gameObject.SetActive(false);

                if (!Singleton<FacebookManager>.Instance.IsFacebookInitiated())
                {
                    Singleton<FacebookManager>.Instance.InitFacebook();
                }

                // The current mute states are saved before both are forced on, so the player's own
                // settings come back after login.
                m_MusicWasMuted = Singleton<GameplayManager>.Instance.MusicMuted;
                m_SFXWasMuted = Singleton<GameplayManager>.Instance.SfxMuted;
                Singleton<GameplayManager>.Instance.MusicMuted = true;
                Singleton<GameplayManager>.Instance.SfxMuted = true;
                Singleton<FacebookManager>.Instance.LoginSequence("fbLogin_challenge", OnLoginSequenceCompleted, FacebookManager.ComingFrom.Challenge);
            }
        }
        else
        {
            UpdateChallengeBtn();
            HideChallengeOverlay();
        }
    }

    private void OnLoginSequenceCompleted(bool connected)
    {
        // Visuals and audio are restored whether or not the login connected.
        m_NewBestBanner.gameObject.SetActive(m_NewBestBannerWasOn);
        m_FxStars.gameObject.SetActive(m_StarFXWasOn);
        Singleton<GameplayManager>.Instance.MusicMuted = m_MusicWasMuted;
        Singleton<GameplayManager>.Instance.SfxMuted = m_SFXWasMuted;

        if (connected)
        {
            Singleton<ServerManager>.Instance.EndLoad();

            if (m_PassingToFriend)
            {
                m_PassingToFriend = false;
                PassToFriend();
            }
            else if (Singleton<FacebookManager>.Instance.IsUserLoggedIn())
            {
                // After a successful login the friend list is rebuilt the same way as in
                // SetupFriends and the relay panel is opened.
                m_Friends.Clear();

                for (int i = 0; i < Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count; i++)
                {
                    m_Friends.Add(new PlayerDataManager.PlayerInfos(Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i]));
                }

                if (m_RelayPanel != null)
                {
                    m_RelayPanel.SetFriends(m_Friends);
                }

                ShowChallengeOverlay();
            }
        }
    }


    void PassToFriend()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            BackGroundWindow backgroundWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.BackGroundWindow) as BackGroundWindow;
            // The background window is used without a null check, so it is expected to be present.
            backgroundWindow.EndColorLerp();

            // Challenge results and the server-side game over are sent only for challenge games;
            // other game types only end the color lerp.
            if (Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType == GameDataManager.GAME_TYPE.CHALLENGE)
            {
                ShowQuestionWindow window = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;

                if (window != null)
                {
                    window.CheckChallengeResults();
                }

                Singleton<ServerData>.Instance.GameOver(null);
            }
        }
        else
        {
            UpdateChallengeBtn();
            HideChallengeOverlay();
        }
    }

    public void PlayNumberInSound()
    {
        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sj_sfx_numbers_in, null);
    }

    public void PlayNumberFastInSound()
    {
        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sj_sfx_numbers_fast, null);
    }

    public override bool OnBackButton()
    {
        // While the relay panel is showing, back slides it away; otherwise back closes the popup
        // through the same guarded path as Continue.
        if (m_ShowingRelay)
        {
            HideChallengeOverlay();
        }
        else
        {
            OnClickContinue();
        }

        return true;
    }
}
