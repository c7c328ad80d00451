/*
 * Offers the player a choice when an event run is stopped: revive by spending the lives the event
 * rules set, relay the run to friends through a slide-in panel, or end. Start pauses the event
 * game and fills texts and button visibility from the current event rules, and OnDestroy resumes
 * the game. The m_ClosingScreen flag lets only one of the continue, revive and end paths run at a
 * time. An optional countdown variant ends the run by itself when its timer hits zero. Closing
 * plays an animator trigger, and the out-animation handlers close the window, the plain one then
 * opening EventChallengePopup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EventContinuePopup : DaltaZo.Window
{
    /// <summary>
    /// Each value's integer is an index into m_ABTestingGroup and a possible value of the
    /// COUNTDOWN_GROUP constant.
    /// </summary>
    public enum ContinueABTestingType { NoCountDown, CountDown }

    /// <summary>
    /// One root per enum value; Awake hides them all and then shows only the one at the index of
    /// ABTestingType.
    /// </summary>
    [SerializeField] GameObject[] m_ABTestingGroup;

    /// <summary>
    /// The instantiated relay panel is reparented here and set to zero offset, zero size delta and
    /// unit scale.
    /// </summary>
    [SerializeField] Transform m_Parent;
    /// <summary>
    /// The popup body slides 25 units left when the relay panel shows and back to x 0 when it
    /// hides.
    /// </summary>
    [SerializeField] GameObject m_PopupGO;

    [Header("Text")]
    [SerializeField] TMPro.TextMeshProUGUI m_Title1;
    [SerializeField] TMPro.TextMeshProUGUI m_Title2;
    [SerializeField] TMPro.TextMeshProUGUI m_ContinueCountdown;

    [Header("Buttons")]
    [SerializeField] EventButton m_ReviveBtn;
    [SerializeField] EventButton m_RelayBtn;
    [SerializeField] EventButton m_EndBtn;

    [SerializeField] GameObject m_ReviveValue;
    [SerializeField] TMPro.TextMeshProUGUI m_ReviveValueText;

    [Header("Buttons Text")]
    [SerializeField] TMPro.TextMeshProUGUI m_ReviveTxt;
    [SerializeField] TMPro.TextMeshProUGUI m_RelayTxt;
    [SerializeField] TMPro.TextMeshProUGUI m_EndTxt;

    RelayPanel m_RelayPanel;

    /// <summary>
    /// Filled by SetupFriends only when online and logged in; otherwise it keeps its earlier
    /// contents, which start empty.
    /// </summary>
    List<PlayerDataManager.PlayerInfos> m_Friends = new List<PlayerDataManager.PlayerInfos>();

    /// <summary>
    /// Any COUNTDOWN_GROUP outside 0 to enum count minus one falls back to NoCountDown; for example
    /// 1 gives CountDown, while 2 or -1 give NoCountDown.
    /// </summary>
    ContinueABTestingType ABTestingType
    {
        get
        {
            if (GameConstants.ints["COUNTDOWN_GROUP"] >= 0 && GameConstants.ints["COUNTDOWN_GROUP"] < Enum.GetValues(typeof(ContinueABTestingType)).Length)
                return (ContinueABTestingType)GameConstants.ints["COUNTDOWN_GROUP"];
            return ContinueABTestingType.NoCountDown;
        }
    }

    /// <summary>
    /// True while the relay panel is shown; it pauses the countdown and sends confirm to continue
    /// instead of revive.
    /// </summary>
    bool m_ShowingRelay;
    /// <summary>
    /// Set once a revive starts; it pauses the countdown and makes CloseWindow keep the question
    /// and timer windows as they are.
    /// </summary>
    bool m_IsReviving;
    bool m_IsRelaying = false;
    /// <summary>
    /// Guard set by the first continue, revive or end click; it is cleared when a revive is
    /// declined or the relay panel finishes hiding.
    /// </summary>
    bool m_ClosingScreen = false;

    float m_CountDownTotalTime = 10f;
    float m_CountDownTimer;
    bool m_PassingToFriend = false;
    /// <summary>
    /// Mute states saved before the login flow and restored in OnLoginSequenceCompleted.
    /// </summary>
    bool m_MusicWasMuted = false;
    bool m_SFXWasMuted = false;
    /// <summary>
    /// True while the login flow runs, so the countdown does not tick then.
    /// </summary>
    bool m_LostFocus = false;

    protected override void Awake()
    {
        base.Awake();
        // Texts are cleared here and filled with localized strings in Start.
        m_ReviveTxt.text = string.Empty;
        m_RelayTxt.text = string.Empty;
        m_EndTxt.text = string.Empty;
        m_Title1.text = string.Empty;
        m_Title2.text = string.Empty;
        m_ContinueCountdown.text = string.Empty;

        for (int i = 0; i < m_ABTestingGroup.Length; i++)
            m_ABTestingGroup[i].SetActive(false);

        m_ABTestingGroup[(int)ABTestingType].SetActive(true);

        // The timer is set only for the countdown variant, which is also the only case Update
        // decrements it.
        if (ABTestingType == ContinueABTestingType.CountDown)
            m_CountDownTimer = m_CountDownTotalTime;
    }

    private void Start()
    {
        m_ReviveTxt.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventContinuePopup_ReviveButton);
        m_RelayTxt.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventContinuePopup_RelayButton);
        m_EndTxt.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventContinuePopup_EndButton);
        m_Title1.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventContinuePopup_Title1);
        m_Title2.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventContinuePopup_Title2);

        // Revive and relay buttons follow the event rules; the end button is always shown.
        m_ReviveBtn.gameObject.SetActive(Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_AllowSaves);
        m_RelayBtn.gameObject.SetActive(Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_AllowRelay);
        m_EndBtn.gameObject.SetActive(true);

        // m_RelayPanel stays null when relay is not allowed, which SetupFriends and OnDestroy
        // check before using it.
        if (Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_AllowRelay)
            InitRelayPanel();

        // Runs after InitRelayPanel so the friend list can be handed to the panel.
        SetupFriends();

        // A positive cost shows its number and swaps the revive label set above for the paid one;
        // zero or less hides the number and uses the free label.
        if (Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToSave > 0)
        {
            m_ReviveValue.SetActive(true);
            m_ReviveValueText.text = Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToSave.ToString();
            m_ReviveTxt.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Result_Revive);
        }
        else
        {
            m_ReviveValue.SetActive(false);
            m_ReviveTxt.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Result_ReviveFree);
        }

        // OnDestroy resumes at the same EventResultPopup position.
        Singleton<EventManager>.Instance.PauseGame(EventManager.TimeStoppedPosition.EventResultPopup);
    }

    protected override void Update()
    {
        base.Update();

        // Example with 10 seconds total: at 3.2 left it shows "4". Once the timer reaches zero
        // OnClickEnd runs each frame, but m_ClosingScreen lets only the first call act.
        if (ABTestingType == ContinueABTestingType.CountDown && !m_LostFocus && !m_ShowingRelay && !m_IsReviving)
        {
            m_CountDownTimer -= Time.deltaTime;

            if (m_CountDownTimer <= 0f)
            {
                m_ContinueCountdown.text = "0";
                OnClickEnd();
            }
            else
            {
                m_ContinueCountdown.text = Mathf.Ceil(m_CountDownTimer).ToString();
            }
        }
    }

    private void OnDestroy()
    {
        // The game is resumed only while the EventManager singleton still exists.
        if (Singleton<EventManager>.Exists())
            Singleton<EventManager>.Instance.ResumeGame(EventManager.TimeStoppedPosition.EventResultPopup);

        if (m_RelayPanel != null)
        {
            // Unhooks the handlers InitRelayPanel added.
            m_RelayPanel.m_BackCallback -= OnBackFromRelay;
            m_RelayPanel.m_ContinueCallback -= OnClickContinue;
        }
    }

    public void OnRelayOver()
    {
        // m_IsRelaying is later passed to EventChallengePopup by OnOutAnimCompleted.
        m_IsRelaying = true;
        CloseWindow();
    }

    public void ConfirmQuitOrRetry()
    {
        // Confirm continues while the relay panel is shown, and revives otherwise.
        if (m_ShowingRelay)
        {
            OnClickContinue();
        }
        else
        {
            OnClickRevive();
        }
    }

    public void CloseWindow(bool forceLeavingPlayMode = false, string trigger = "OUT")
    {
        // A revive leaves the streak view and event timer alone because PositiveResponse restores
        // them itself.
        if (!m_IsReviving)
        {
            ShowQuestionWindow showQuestionWin = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
            if (showQuestionWin != null)
                showQuestionWin.StreakViewLoseOut();

            EventTimerWindow eventTimerWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.EventTimerWindow) as EventTimerWindow;
            if (eventTimerWindow != null)
                eventTimerWindow.ShowEventTimer(false);
        }
        // Default trigger is OUT; the revive path passes OUT_Revive.
        m_Animator.SetTrigger(trigger);
    }

    void InitRelayPanel()
    {
        // Loads the panel prefab, hooks the back and continue callbacks, places it under m_Parent
        // and hides it until ShowRelayOverlay.
        GameObject relayPanelAsset = Resources.Load<GameObject>("Panel/RelayPanel");
        GameObject relayPanelGO = Instantiate(relayPanelAsset);
        m_RelayPanel = relayPanelGO.GetComponent<RelayPanel>();
        m_RelayPanel.m_BackCallback += OnBackFromRelay;
        m_RelayPanel.m_ContinueCallback += OnClickContinue;
        if (m_RelayPanel != null)
        {
            m_RelayPanel.Refresh();
        }
        RectTransform rectTransform = m_RelayPanel.GetComponent<RectTransform>();
        rectTransform.SetParent(m_Parent);
        rectTransform.anchoredPosition = Vector2.zero;
        rectTransform.sizeDelta = Vector2.zero;
        // Scale and position are set after SetParent, since Unity keeps world position by default
        // when reparenting.
        rectTransform.localScale = Vector3.one;
        m_RelayPanel.gameObject.SetActive(false);
    }

    void SetupFriends()
    {
        // Friends are copied only when the device is online and the Facebook user is logged in;
        // the panel is refreshed either way.
        if (Application.internetReachability != NetworkReachability.NotReachable && Singleton<FacebookManager>.Instance.IsUserLoggedIn())
        {
            m_Friends.Clear();
            for (int i = 0; i < Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count; i++)
            {
                // Each entry is rebuilt as a new PlayerInfos in this popup's own list.
                m_Friends.Add(new PlayerDataManager.PlayerInfos(Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i]));
            }
            if (m_RelayPanel != null)
                m_RelayPanel.SetFriends(m_Friends);
        }
        if (m_RelayPanel != null)
        {
            m_RelayPanel.Refresh();
        }
    }

    void OnBackFromRelay(bool friendInvited)
    {
        // If friends were invited, close the popup, otherwise just close the relay panel
        if (friendInvited)
        {
            // After an invite both revive and relay are disabled before closing, so neither can be
            // used again.
            m_ReviveBtn.disabled = true;
            m_RelayBtn.disabled = true;
            CloseWindow();
        }
        else
        {
            HideRelayOverlay();
        }
    }

    void OnClickContinue()
    {
        if (!m_ClosingScreen)
        {
            m_ClosingScreen = true;
            // If any of the four event-completed tutorial triggers fires, the timer and question
            // windows are closed right away and this popup's out animation is not played.
            if (Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompleted) ||
                Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCount) ||
                Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCountWithLoggingToFacebook) ||
                Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCountWithoutLoggingToFacebook))
            {
                Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.EventTimerWindow).Close(false);
                Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ShowQuestionWindow).Close(false);
            }
            else
            {
                CloseWindow();
            }
        }
    }

    void OnOutAnimCompleted()
    {
        // Closes this window, then adds EventChallengePopup and sets it up with m_IsRelaying and
        // true.
        base.Close(false);

        Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.EventChallengePopup);
        EventChallengePopup eventChallengeWin = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.EventChallengePopup) as EventChallengePopup;
        if (eventChallengeWin != null)
            eventChallengeWin.Setup(m_IsRelaying, true);
    }

    void OnOutReviveAnimCompleted()
    {
        // The revive close does not open EventChallengePopup.
        base.Close(false);
    }

    void OnHideRelayOverlayOver()
    {
        // Runs as the callback when the hide movement ends, clearing the click guard and
        // deactivating the panel.
        m_ClosingScreen = false;
        m_RelayPanel.gameObject.SetActive(false);
    }

    void HideRelayOverlay()
    {
        m_ShowingRelay = false;
        m_RelayPanel.m_GameTypeToSend = GameDataManager.GAME_TYPE.TEAM;
        m_RelayPanel.Refresh();
        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.ui_window_flip, null);
        // The panel moves 25 units right of where it is, and it is deactivated only after it
        // arrives.
        m_RelayPanel.GetComponent<MoveToTarget>().SetTarget(new Vector2(m_RelayPanel.transform.position.x + 25f, m_RelayPanel.transform.position.y), OnHideRelayOverlayOver);
        // The popup body returns to x 0, undoing the 25-unit shift from ShowRelayOverlay.
        m_PopupGO.GetComponent<MoveToTarget>().SetTarget(new Vector2(0f, m_PopupGO.transform.position.y), null);
    }

    void ShowRelayOverlay()
    {
        m_ShowingRelay = true;
        m_RelayPanel.gameObject.SetActive(true);
        m_RelayPanel.m_GameTypeToSend = GameDataManager.GAME_TYPE.TEAM;
        m_RelayPanel.Refresh();
        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.ui_window_flip, null);
        m_RelayPanel.GetComponent<MoveToTarget>().SetTarget(new Vector2(0f, m_RelayPanel.transform.position.y), null);
        m_PopupGO.GetComponent<MoveToTarget>().SetTarget(new Vector2(m_PopupGO.transform.position.x - 25f, m_PopupGO.transform.position.y), null);
    }

    void PassToFriend()
    {
        // Online, the background colour lerp is ended; offline, relay is disabled and the panel
        // hidden.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            BackGroundWindow backGroundWin = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.BackGroundWindow) as BackGroundWindow;
            backGroundWin.EndColorLerp();
        }
        else
        {
            m_RelayBtn.disabled = true;
            HideRelayOverlay();
        }
    }

    void PositiveResponse()
    {
        // HUD buttons are disabled before the streak ends; the rest runs in the EndStreak
        // callback.
        Singleton<HudManager>.Instance.DisableButtons();
        Singleton<ApplicationManager>.Instance.EndStreak(() =>
        {
            // Counts the save used, disables revive and resets the wrong-answer count to 0 so play
            // resumes from a clean slate.
            Singleton<EventManager>.Instance.m_CurrentEvent.m_SaveUsed++;
            m_ReviveBtn.m_Disabled = true;
            Singleton<EventManager>.Instance.m_CurrentEvent.m_WrongAnswerAmount = 0;

            ShowQuestionWindow showQuestionWin = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
            if (showQuestionWin != null)
            {
                showQuestionWin.StreakViewPlayAgainIN();
                showQuestionWin.SaveLife();
            }

            EventTimerWindow eventTimerWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.EventTimerWindow) as EventTimerWindow;
            if (eventTimerWindow != null)
                eventTimerWindow.Reset();

            // Closing with OUT_Revive rather than OUT.
            CloseWindow(false, "OUT_Revive");
        });
    }

    void OnLoginSequenceCompleted(bool connected)
    {
        // Focus and mute states are restored whether or not the login succeeded; only a connected
        // result goes on.
        m_LostFocus = false;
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
            else
            {
                SetupFriends();
                // After a fresh login the friend list is rebuilt before the panel slides in.
                ShowRelayOverlay();
            }
        }
    }

    void OnClickRevive()
    {
        if (!m_ClosingScreen)
        {
            m_ClosingScreen = true;
            m_IsReviving = true;
            // A lives system counts only when m_MaxLife is positive; otherwise the revive is free
            // and goes straight to PositiveResponse.
            if (Singleton<LifeManager>.Instance.m_MaxLife > 0)
            {
                // Example: with 3 lives and a save cost of 2 the player pays 2 and is revived;
                // with 1 life the out-of-lives popup opens instead.
                if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LifeAmount >= Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToSave)
                {
                    // SWRVE
                    Singleton<SonyGames>.Instance.SwrveNamedEvent("GamePlay_Save_consumed", null);

                    Sony.Analytics.DDNA_UI_Event("gameplay_save_consumed");

                    // The reported streak is one above the current streak.
                    SonyGames.SendClueResponseEvent(Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_CurrentStreak + 1, GameDataManager.RESPONSE_TYPE.SPENDLIFE, Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType);
                    Sony.Analytics.DDNA_ClueResponse_Event(Singleton<GameplayManager>.Instance.m_Streak + 1, GameDataManager.RESPONSE_TYPE.SPENDLIFE, Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType, Singleton<GameDataManager>.Instance.m_CurrentQuestion);
                    Sony.Analytics.DDNA_LifeSpent_Event(Sony.Analytics.LifeSpendType.REVIVE);
                    Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.ConsumeLife(Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToSave);
                    PositiveResponse();
                }
                else
                {
                    Action outOfLivesAction = () =>
                    {
                        Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.OutOfLivesPopup);
                        OutOfLivesPopup outOfLivesWin = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.OutOfLivesPopup) as OutOfLivesPopup;
                        if (outOfLivesWin != null)
                        {
                            outOfLivesWin.SetComingFrom(EventManager.ComingFrom.EventResultPopup);
                            // The first callback clears both flags and calls OnClickRevive again,
                            // so the life count is checked anew; the second only clears them,
                            // re-enabling the buttons and the countdown.
                            outOfLivesWin.Setup(
                            Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToSave,
                            () =>
                            {
                                m_IsReviving = false;
                                m_ClosingScreen = false;
                                OnClickRevive();
                            },
                            () =>
                            {
                                m_ClosingScreen = false;
                                m_IsReviving = false;
                            });
                        }
                    };
                    // An out-of-lives tutorial runs first when its seen key is absent and the
                    // player's tutorial group is not StandardButSkippable, and it is given the
                    // popup action to run.
                    if (!PlayerPrefs.HasKey("SeenTut_" + TutorialType.OUTOFLIVES.ToString()) && Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_TutorialGroup != (int)Sony.DeltaEngagements.TutorialVersion.StandardButSkippable)
                    {
                        Sony.DeltaEngagements.RequestTutorial(TutorialType.OUTOFLIVES, outOfLivesAction);
                    }
                    else
                    {
                        outOfLivesAction();
                    }
                }

            }
            else
            {
                PositiveResponse();
            }
        }
    }

    void OnClickRelay()
    {
        if (!m_ClosingScreen)
        {
            // Offline, relay is disabled and the panel hidden; online and logged in, the panel
            // shows; otherwise the login flow starts.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                if (Singleton<FacebookManager>.Instance.IsUserLoggedIn())
                {
                    ShowRelayOverlay();
                }
                else
                {
                    if (!Singleton<FacebookManager>.Instance.IsFacebookInitiated())
                    {
                        Singleton<FacebookManager>.Instance.InitFacebook();
                    }
                    // Audio is muted during login and the countdown paused through m_LostFocus;
                    // OnLoginSequenceCompleted undoes both.
                    m_MusicWasMuted = Singleton<GameplayManager>.Instance.MusicMuted;
                    m_SFXWasMuted = Singleton<GameplayManager>.Instance.SfxMuted;
                    Singleton<GameplayManager>.Instance.MusicMuted = true;
                    Singleton<GameplayManager>.Instance.SfxMuted = true;
                    m_LostFocus = true;
                    Singleton<FacebookManager>.Instance.LoginSequence("fbLogin_relay", OnLoginSequenceCompleted, FacebookManager.ComingFrom.Relays);
                }
            }
            else
            {
                m_ClosingScreen = false;
                m_RelayBtn.disabled = true;
                HideRelayOverlay();
            }
        }
    }

    void OnClickEnd()
    {
        if (!m_ClosingScreen)
        {
            m_ClosingScreen = true;
            // When a tutorial trigger fires the window closes without ending the game or the
            // streak.
            if (Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompleted) ||
                Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCount) ||
                Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCountWithLoggingToFacebook) ||
                Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCountWithoutLoggingToFacebook))
            {
                CloseWindow();
            }
            else
            {
                // The game is ended first and the window closes only once EndStreak calls back.
                Singleton<GameplayManager>.Instance.EndGame();
                Singleton<ApplicationManager>.Instance.EndStreak(() =>
                {
                    CloseWindow();
                });
            }
        }
    }

    /// <summary>
    /// Back hides the relay panel if shown, else continues, and always reports the press as
    /// handled.
    /// </summary>
    public override bool OnBackButton()
    {
        if (m_ShowingRelay)
        {
            HideRelayOverlay();
        }
        else
        {
            OnClickContinue();
        }

        return true;
    }
}
