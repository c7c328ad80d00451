/*
 * Pause screen shown over gameplay. Setup freezes time, fills in the event title, description,
 * best score, expiry text and icon, and shows the HUD home and shop buttons. Start loads a relay
 * panel from Resources, parents it under m_Parent and decides whether the relay button is visible.
 * The main and relay panels slide sideways through MoveToTarget: ChallengeIn brings the relay
 * panel in with the friend list, and the relay panel's back callback brings the summary back.
 * Resume, the back button and OnRelayOver all leave through Close, which also removes the HUD
 * buttons.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DaltaZo;
using RenneVan;

public class PausePopup : Window
{
    [SerializeField]
    private GameObject                  m_MainPanel;

    [SerializeField]
    private GameObject                  m_MyBestGO;

    [SerializeField]
    private GameObject                  m_RelayButtonGO;
    
    /// <summary>
    /// Created at runtime in Start rather than assigned in the inspector.
    /// </summary>
    RelayPanel                          m_RelayPanel;

    [SerializeField]
    private Transform                   m_Parent;

    [SerializeField]
    private RawImage                    m_EventIcon;

    [Header("Text")]
    [SerializeField]
    private TextMeshProUGUI             m_Title;
    [SerializeField]
    private TextMeshProUGUI             m_EventTitle;
    [SerializeField]
    private TextMeshProUGUI             m_EventExpireIn;
    [SerializeField]
    private TextMeshProUGUI             m_EventDescription;
    [SerializeField]
    private TextMeshProUGUI             m_EventBest;
    [SerializeField]
    private TextMeshProUGUI             m_ResumeBtn;

    [Header("Button")]
    [SerializeField]
    private EventButton                 m_RelayBtn;
    
    /// <summary>
    /// Mute states saved before a Facebook login silences audio, and restored when the login
    /// sequence completes.
    /// </summary>
    bool m_MusicWasMuted;
    bool m_SFXWasMuted;

    #region MonoBehaviour

    protected override void Awake()
    {
        base.Awake();
        
        m_Title.text = LocalizationManager.Instance.GetString(LocID.id_Pause_Title);
        m_ResumeBtn.text = LocalizationManager.Instance.GetString(LocID.id_Saved_Resume);
        m_EventExpireIn.text = string.Empty;
    }

    void Start()
    {
        // The prefab is instantiated and then parented under m_Parent with zero position and zero
        // size delta, so with stretched anchors it matches the parent's rectangle.
        GameObject tmpPanel = Resources.Load<GameObject>("Panel/RelayPanel");
        m_RelayPanel = Instantiate(tmpPanel).GetComponent<RelayPanel>();
        // Pressing back on the relay panel calls SummaryIn, which slides the summary back into
        // view.
        m_RelayPanel.m_BackCallback += SummaryIn;

        if (m_RelayPanel != null)
            m_RelayPanel.Refresh();

        RectTransform tmpRect = m_RelayPanel.GetComponent<RectTransform>();
        tmpRect.SetParent(m_Parent);
        tmpRect.anchoredPosition = Vector2.zero;
        tmpRect.sizeDelta = Vector2.zero;
        tmpRect.localScale = Vector3.one;

        SetCurrentEventShownInfo();

        // The tutorial event hides the best score and the relay button.
        if (EventManager.Instance.m_CurrentEvent.m_EventType == EventManager.Event.EventType.ftue.ToString())
        {
            SetTutoInfoShown();
        }

        // A running time limit of 10 seconds or less disables the relay button. For example, 8.5
        // seconds left disables it and 11 does not.
        if(EventManager.Instance.m_TimeLimitInFunction && EventManager.Instance.m_TimeLimitTimer > 0)
        {            
            TimeSpan timeRemaining = TimeSpan.FromSeconds(EventManager.Instance.m_TimeLimitTimer);
            if(timeRemaining.TotalSeconds <= 10)
            {
                m_RelayBtn.disabled = true;
            }
        }
    }

    void OnDestroy()
    {
        if (m_RelayPanel != null)
            m_RelayPanel.m_BackCallback -= SummaryIn;
    }
    #endregion
    void SetCurrentEventShownInfo()
    {               
        // The relay button is hidden when the event forbids relays, when the device is offline, or
        // in challenge games.
        if (!EventManager.Instance.m_CurrentEvent.m_EventRules.m_AllowRelay || Application.internetReachability == NetworkReachability.NotReachable || GameDataManager.Instance.m_CurrentGameInfos.m_GameType == GameDataManager.GAME_TYPE.CHALLENGE)
        {
            m_RelayButtonGO.SetActive(false);
        }
    }

    public void SetTutoInfoShown()
    {
        m_MyBestGO.SetActive(false);
        m_RelayButtonGO.SetActive(false);
    }

    void SummaryIn(bool friendAdded)
    {
        m_RelayPanel.m_GameTypeToSend = GameDataManager.GAME_TYPE.TEAM;
        if (m_RelayPanel != null)
        { 
            m_RelayPanel.Refresh();
        }

        PlayWindowFlipSound();

        // The relay panel moves 25 world units right of its current position while the main panel
        // returns to x 0. ChallengeIn does the opposite, swapping which panel is in view.
        m_RelayPanel.GetComponent<MoveToTarget>().SetTarget(new Vector2(m_RelayPanel.transform.position.x + 25, m_RelayPanel.transform.position.y));
        m_MainPanel.GetComponent<MoveToTarget>().SetTarget(new Vector2(0, m_MainPanel.transform.position.y));
    }

    public void ChallengeIn()
    {
        PlayWindowFlipSound();

        if (m_RelayPanel != null)
        {
            m_RelayPanel.m_GameTypeToSend = GameDataManager.GAME_TYPE.TEAM;

            // Builds a fresh list by passing each friend entry through the PlayerInfos
            // constructor, then hands it to the relay panel.
            List<PlayerDataManager.PlayerInfos> tmpFriend = new List<PlayerDataManager.PlayerInfos>();
            for (int i = 0; i < PlayerDataManager.Instance.m_FriendsInfos.Count; i++)
            {
                tmpFriend.Add(new PlayerDataManager.PlayerInfos(PlayerDataManager.Instance.m_FriendsInfos[i]));
            }
            m_RelayPanel.SetFriends(tmpFriend);

            m_RelayPanel.Refresh();
            m_RelayPanel.GetComponent<MoveToTarget>().SetTarget(new Vector2(0, m_RelayPanel.transform.position.y));
        }

        m_MainPanel.GetComponent<MoveToTarget>().SetTarget(new Vector2(m_MainPanel.transform.position.x - 25, m_MainPanel.transform.position.y));
    }

    public void PlayWindowFlipSound()
    {
        AudioManager.Instance.Play(AudioID_Global.ui_window_flip, null);
    }

    public void Setup()
    {
        // OnClickResume and the non-tutorial branch of OnRelayOver restore the time scale to 1.
        Time.timeScale = 0;       

        SetInfos();
        ShowButtons(true);
    }

    public void ShowButtons(bool show)
    {
        HudManager.Instance.ShowButton(HudManager.ButtonId.Home, show);
        HudManager.Instance.ShowButton(HudManager.ButtonId.Shop, show);

        if (show)
            HudManager.Instance.RestoreButtons();
        else
            HudManager.Instance.RemoveButtons();
    }

    void SetInfos()
    {
        string tmpTimeEvent = EventManager.Instance.GetTimeBeforeEndOfEvent();
        // When GetTimeBeforeEndOfEvent returns empty, the expiry text keeps the empty value set in
        // Awake.
        if(tmpTimeEvent!= string.Empty)
        {
            m_EventExpireIn.text = string.Format(LocalizationManager.Instance.GetString(LocID.id_MainMenu_ExpireIn), tmpTimeEvent);
        }
        m_EventTitle.text = EventManager.Instance.m_CurrentEvent.m_EventTitle;
        m_EventDescription.text = EventManager.Instance.m_CurrentEvent.m_DescriptionLong;
        m_EventBest.text = EventManager.Instance.GetMyBestText(EventManager.Instance.m_CurrentEvent);

        // When the event has no icon, the image keeps its existing texture.
        if (EventManager.Instance.m_CurrentEvent.m_EventIcon != null)
        {
            m_EventIcon.texture = EventManager.Instance.m_CurrentEvent.m_EventIcon;
        }
    }

    public override void Close(bool i_Instant = false)
    {
        // HUD buttons are removed on every close, whichever path triggered it.
        HudManager.Instance.RemoveButtons();

        base.Close(i_Instant);
    }

    #region BUTTONS

    public void OnClickResume()
    {
        // Buttons are hidden and the popup closes before time resumes. The question window then
        // rebuilds its buttons and the HUD refreshes the swap count.
        ShowButtons(false);

        Close(false);
        
        Time.timeScale = 1;  

        ShowQuestionWindow window = WindowManager.Instance.GetWindow(WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;        
        if( window != null)
        {
            window.SetupButtons();
        }

        HudManager.Instance.UpdateSwaps();
    }

    public void OnClickRelay()
    {
        // When offline, a tap disables the relay button and does nothing else.
        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
            SonyGames.Instance.SwrveNamedEvent("ChallengeFriend_button", null);
            Sony.Analytics.DDNA_UI_Event("challengeFriend_button");

            if (FacebookManager.Instance.IsUserLoggedIn())
            {
                ChallengeIn();
            }
            else
            {
                // Facebook is initialised if needed and audio is muted for the login flow.
                // OnLoginSequenceCompleted restores the audio afterward.
                if (!FacebookManager.Instance.IsFacebookInitiated())
                {
                    FacebookManager.Instance.InitFacebook();
                }

                m_MusicWasMuted = GameplayManager.Instance.MusicMuted;
                m_SFXWasMuted = GameplayManager.Instance.SfxMuted;

                GameplayManager.Instance.MusicMuted = true;
                GameplayManager.Instance.SfxMuted = true;

                FacebookManager.Instance.LoginSequence("fbLogin_relay", OnLoginSequenceCompleted, FacebookManager.ComingFrom.Relays);
            }
        }
        else
        {
            m_RelayButtonGO.GetComponent<EventButton>().disabled = true;
        }
    }

    public void OnRelayOver()
    {
        ShowButtons(false);
        // If any of the four event-completion tutorial triggers fires, the timer and question
        // windows are closed without changing the time scale here. Otherwise time resumes and a
        // transition runs from the question window to the main menu.
        if (TutorialManager.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompleted) ||
            TutorialManager.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCount) ||
            TutorialManager.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCountWithLoggingToFacebook) ||
            TutorialManager.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCountWithoutLoggingToFacebook))
        {
            EventTimerWindow eventWindow = WindowManager.Instance.GetWindow(WindowID.ID.EventTimerWindow) as EventTimerWindow;
            if (eventWindow != null)
            {
                eventWindow.Close(false);
            }

           
            ShowQuestionWindow questionWindow = WindowManager.Instance.GetWindow(WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
            if (questionWindow != null)
            {
                questionWindow.Close(false);
            }
        }
        else
        {
            Time.timeScale = 1;
            TransitionManager.Instance.TransitionFromTo( WindowID.ID.ShowQuestionWindow, WindowID.ID.MainMenuWindow);
        }

        Close(false);
    }

    #endregion

    void OnLoginSequenceCompleted(bool connected)
    {
        GameplayManager.Instance.MusicMuted = m_MusicWasMuted;
        GameplayManager.Instance.SfxMuted = m_SFXWasMuted;

        // A failed login only restores audio. A successful one also ends the loader and slides the
        // relay panel in if the user is logged in.
        if (connected)
        {
            ServerManager.Instance.EndLoad();

            if (FacebookManager.Instance.IsUserLoggedIn())
            {
                ChallengeIn();
            }
        }
    }

    /// <summary>
    /// The back button behaves like Resume and reports the press as handled.
    /// </summary>
    public override bool OnBackButton()
    {
        OnClickResume();
        return true;
    }

}
