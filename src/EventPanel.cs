/*
 * Drives one event card in a scrolling carousel. Each frame it fades the card by its distance from
 * the middle of the scroll view (through ScrollRectHelper), refreshes the expiration text, and
 * recomputes the event's state from the current game time. The state (None, Completed, Preview,
 * Over, Inactive) picks the status banner text, hides the card while the event is not yet visible,
 * and decides whether a click opens anything. SetupPanel must be called before the first Update,
 * because Update reads m_Event without a null check. OnClickEvent routes a click to a tutorial
 * popup, a resume-save popup, the event details window or the event's own window.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DaltaZo;

public class EventPanel : MonoBehaviour
{
    public const float TEXT_ALPHA_MIN  = 0f;
    public const float TEXT_ALPHA_MAX  = 1f;
    public const float BANNER_ALPHA_MIN  = 0f;
    public const float BANNER_ALPHA_MAX  = 1f;
    /// <summary>
    /// The icon never fades below half alpha, so even far-off or locked cards keep a visible icon.
    /// </summary>
    public const float ICON_ALPHA_MIN  = .5f;
    public const float ICON_ALPHA_MAX  = 1f;

    [SerializeField] private TextMeshProUGUI m_EventTitle       = null;
    [SerializeField] private TextMeshProUGUI m_EventExpiration  = null;
    [SerializeField] private TextMeshProUGUI m_EventDescription = null;
    [SerializeField] private RawImage        m_EventIcon        = null;

    // Banner Img/Text
    [Header("Banner")]
    [SerializeField] private GameObject              m_EventStatusBanner     = null;
    [SerializeField] private Image                   m_EventStatusBannerIcon = null;
    [SerializeField] private TextMeshProUGUI         m_EventStatusBannerText = null;

    [SerializeField] private CanvasGroup             m_TextCanvasGroup       = null;
    [SerializeField] private CanvasGroup             m_IconCanvasGroup       = null;
    [SerializeField] private CanvasGroup             m_BannerCanvasGroup     = null;

    [SerializeField] private GameObject              m_TimerIcon             = null;
    [SerializeField] private GameObject              m_TimerIconFX           = null;

    [SerializeField] private GameObject              m_ClockGO               = null;
    [SerializeField] private GameObject              m_ClockLockBGGO         = null;
    [SerializeField] private GameObject              m_LockGO                = null;

    /// <summary>
    /// Set only by SetupPanel. The fade, status and click logic all read it.
    /// </summary>
    public  EventManager.Event                       m_Event                 = null;                                                                             

    /// <summary>
    /// Position of this card in the scroll view, passed to the helper to measure its distance from
    /// the middle.
    /// </summary>
    private int                                      m_Index                 = 0;
    /// <summary>
    /// Starts at Default so the first SetEventState call always differs and applies its visuals.
    /// </summary>
    private EventManager.Event.EventState            m_EventState            = EventManager.Event.EventState.Default;
    private ScrollRectHelper                         m_ScrollRectHelper      = null;

    /// <summary>
    /// Clears placeholder text and hides the timer, lock and clock objects until SetupPanel fills
    /// them.
    /// </summary>
    private void Awake()
    {
        m_EventTitle.text       = string.Empty;
        m_EventExpiration.text  = string.Empty;
        m_EventDescription.text = string.Empty;

        m_EventStatusBannerText.text = string.Empty;

        m_TimerIcon.SetActive(false);
        m_TimerIconFX.SetActive(false);

        m_LockGO.SetActive(false);
        m_ClockLockBGGO.SetActive(false);
        m_ClockGO.SetActive(false);
    }

    private void Update()
    {
        UpdateFade();
        UpdateExpirationTime();

        UpdateEventStatus();
    }

    /// <summary>
    /// Skipped until SetupPanel supplies the helper, so the card keeps its authored alphas until
    /// then.
    /// </summary>
    private void UpdateFade()
    {
        if (m_ScrollRectHelper != null)
        {
            float distance = m_ScrollRectHelper.PanelDistanceFromMiddle(m_Index);
            PanelDistanceFromMiddle(distance);
        }
    }

    /// <summary>
    /// Icon alpha goes to ICON_ALPHA_MIN (0.5) rather than zero when hidden.
    /// </summary>
    private void ShowPanel(bool show)
    {
        if (show == true)
        {
            m_TextCanvasGroup.alpha   = TEXT_ALPHA_MAX;
            m_IconCanvasGroup.alpha   = ICON_ALPHA_MAX;
            m_BannerCanvasGroup.alpha = BANNER_ALPHA_MAX;
        }
        else
        {
            m_TextCanvasGroup.alpha   = TEXT_ALPHA_MIN;
            m_IconCanvasGroup.alpha   = ICON_ALPHA_MIN;
            m_BannerCanvasGroup.alpha = BANNER_ALPHA_MIN;
        }
    }

    /// <summary>
    /// Alpha falls off linearly with distance. For example, distance 0.3 gives 0.7 for text, banner
    /// and icon. Distance 0.8 gives 0.2 for text and banner, while the icon is held at 0.5.
    /// Distance 1 or more hides text and banner. A card in Preview keeps its icon at the minimum
    /// whatever its position.
    /// </summary>
    private void PanelDistanceFromMiddle(float distance)
    {
        float remapDistance = 1f - (distance / 1f);

        m_TextCanvasGroup.alpha   = Mathf.Clamp(remapDistance, TEXT_ALPHA_MIN, TEXT_ALPHA_MAX);
        m_BannerCanvasGroup.alpha = Mathf.Clamp(remapDistance, BANNER_ALPHA_MIN, BANNER_ALPHA_MAX);

        if (m_Event.GetEventState() == EventManager.Event.EventState.Preview)
        {
            m_IconCanvasGroup.alpha = ICON_ALPHA_MIN;
        }
        else
            m_IconCanvasGroup.alpha = Mathf.Clamp(remapDistance, ICON_ALPHA_MIN, ICON_ALPHA_MAX);
    }

    /// <summary>
    /// The expiration text is rebuilt every frame so the countdown stays live. The timer effect is
    /// switched off once the current time reaches the end time.
    /// </summary>
    private void UpdateExpirationTime()
    {
        if(m_Event != null)
        {
            m_EventExpiration.text = m_Event.GetExpirationTime();

            if(m_Event.m_EndTime <= GameplayManager.Instance.GetCurrentTime())
            {
                m_TimerIconFX.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only timed events show the timer icon and its effect. A Preview event shows the lock and
    /// lock background instead of the clock. A missing event icon keeps the texture already on the
    /// RawImage.
    /// </summary>
    public void SetupPanel(EventManager.Event i_Event, int index, ScrollRectHelper scrollRectHelper)
    {
        m_Event               = i_Event;
        m_Index               = index;

        m_ScrollRectHelper    = scrollRectHelper;

        m_EventTitle.text = m_Event.m_EventTitle;

        m_EventDescription.text = m_Event.m_DescriptionShort;

        if (m_Event.m_EventIcon != null)
        {
            m_EventIcon.texture = m_Event.m_EventIcon;
        }

        m_TimerIcon.SetActive(m_Event.GetEventType()   == EventManager.Event.EventType.timed);
        m_TimerIconFX.SetActive(m_Event.GetEventType() == EventManager.Event.EventType.timed);

        if (m_Event.GetEventState() == EventManager.Event.EventState.Preview)
        {
            m_LockGO.SetActive(true);
            m_ClockLockBGGO.SetActive(true);
            m_ClockGO.SetActive(false);
        }
        else
        {
            m_LockGO.SetActive(false);
            m_ClockLockBGGO.SetActive(false);
            m_ClockGO.SetActive(true);
        }

        // Runs the per-frame refreshes once right away, so the card is correct before its first
        // Update.
        UpdateExpirationTime();
        UpdateEventStatus();
    }

    /// <summary>
    /// Persistent and tutorial events are always None. For the rest, once the preview start has
    /// passed: inside [start, end) gives Completed or None depending on the player's record, before
    /// start gives Preview, and after end gives Over. When the time equals the end exactly, none of
    /// these tests match and the state falls through to None. Before the preview start, the card is
    /// None only inside [start, end). Otherwise it is Inactive and hidden.
    /// </summary>
    private void UpdateEventStatus()
    {
        if (m_Event.GetEventType() == EventManager.Event.EventType.persistent
        ||  m_Event.GetEventType() == EventManager.Event.EventType.tutorial)
        {
            SetEventState(EventManager.Event.EventState.None);
        }
        else
        {
            var timeNow = GameplayManager.Instance.GetCurrentTime();

            if(m_Event.m_PreviewStartTime <= timeNow)
            {
                if (m_Event.m_StartTime <= timeNow && timeNow < m_Event.m_EndTime)
                {
                    if (PlayerDataManager.Instance.m_MyPlayerInfos.CheckForEventCompleted(m_Event))
                    {
                        SetEventState(EventManager.Event.EventState.Completed);
                    }
                    else
                    {
                        SetEventState(EventManager.Event.EventState.None);
                    }
                }
                else if (m_Event.m_StartTime > timeNow)
                {
                    SetEventState(EventManager.Event.EventState.Preview);
                }
                else if (m_Event.m_EndTime < timeNow)
                {
                    SetEventState(EventManager.Event.EventState.Over);
                }
                else
                    SetEventState(EventManager.Event.EventState.None);
            }
            else if (m_Event.m_StartTime <= timeNow && timeNow < m_Event.m_EndTime)
            {
                SetEventState(EventManager.Event.EventState.None);
            }
            else
            {
                SetEventState(EventManager.Event.EventState.Inactive);
                Invoke("UpdateEventStatus", 1f); // hidden, so no Update: look again each second
            }
        }
    }

    /// <summary>
    /// Does nothing when the state is unchanged, so banner text and active flags are set once per
    /// transition rather than every frame.
    /// </summary>
    private void SetEventState(EventManager.Event.EventState eventState)
    {
        if( m_EventState != eventState)
        {
            m_EventState = eventState;

            // Every state except Inactive re-enables the card and its description, undoing a hide
            // from an earlier Inactive or Preview state.
            if(m_EventState != EventManager.Event.EventState.Inactive)
            {
                gameObject.SetActive(true);
                m_EventDescription.gameObject.SetActive(true);
            }

            switch (m_EventState)
            {
                case EventManager.Event.EventState.None:
                {
                    if (m_EventStatusBanner != null)
                    {
                        m_EventStatusBanner.SetActive(false);
                    }

                    break;
                }
                case EventManager.Event.EventState.Completed:
                {
                    if (m_EventStatusBanner != null)
                    {
                        m_EventStatusBanner.SetActive(true);
                    }
            
                    if (m_EventStatusBannerText != null)
                    {
                        m_EventStatusBannerText.text = LocalizationManager.Instance.GetString(LocID.id_Gameplay_Completed);
                    }

                    break;
                }
                case EventManager.Event.EventState.Inactive:
                {
                    gameObject.SetActive(false);

                    break;
                }
                case EventManager.Event.EventState.Over:
                {
                    if (m_EventStatusBanner != null)
                    {
                        m_EventStatusBanner.SetActive(true);
                    }

                    if (m_EventStatusBannerText != null)
                    {
                        m_EventStatusBannerText.text = LocalizationManager.Instance.GetString(LocID.id_Gameplay_Over);
                    }

                    break;
                }
                // A preview that the event has marked as unlocked behaves like a live event. The
                // call recurses with Completed or None, which differs from the Preview just
                // stored, so it applies that state's visuals instead.
                case EventManager.Event.EventState.Preview:
                {
                    if(m_Event.m_PreviewHasBeenUnlocked)
                    {
                        if (PlayerDataManager.Instance.m_MyPlayerInfos.CheckForEventCompleted(m_Event))
                        {
                            SetEventState(EventManager.Event.EventState.Completed);
                        }
                        else
                        {
                            SetEventState(EventManager.Event.EventState.None);
                        }

                        break;
                    }

                    if (m_EventStatusBanner != null)
                    {
                        m_EventStatusBanner.SetActive(true);
                    }

                    if (m_EventStatusBannerText != null)
                    {
                        m_EventStatusBannerText.text = LocalizationManager.Instance.GetString(LocID.id_Gameplay_Preview);
                    }

                    // A locked preview hides its description. The next non-Inactive state turns it
                    // back on.
                    if(m_EventDescription != null)
                    {
                        m_EventDescription.gameObject.SetActive(false);
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Builds the tutorial popup from the current event's tutorial index. The popup is fetched from
    /// WindowManager and filled here, not added.
    /// </summary>
    private void SetupTutorial()
    {
        var specificTutorial = TutorialManager.Instance.GetTutorialInfoForIndex(EventManager.Instance.m_CurrentEvent.m_TutorialIndex);
        TutorialPopup tutorialPopup = WindowManager.Instance.GetWindow(WindowID.ID.TutorialPopup) as TutorialPopup;
        tutorialPopup.Setup(specificTutorial);
    }

    /// <summary>
    /// Clicks are ignored on Completed, Preview and Over cards. The clicked event becomes
    /// EventManager's current event before any routing, since the tutorial and details paths read
    /// it from there.
    /// </summary>
    public void OnClickEvent()
    {
        if(m_EventState != EventManager.Event.EventState.Completed && m_EventState != EventManager.Event.EventState.Preview && m_EventState != EventManager.Event.EventState.Over)
        {
            MainMenuWindow mainMenuWindow = WindowManager.Instance.GetWindow(WindowID.ID.MainMenuWindow) as MainMenuWindow;

            EventManager.Instance.m_CurrentEvent = m_Event;

            // A tutorial event does nothing unless TutorialManager has info for its index.
            if (EventManager.Instance.m_CurrentEvent.GetEventType() == EventManager.Event.EventType.tutorial)
            {
                var specificTutorial = TutorialManager.Instance.GetTutorialInfoForIndex(EventManager.Instance.m_CurrentEvent.m_TutorialIndex);

                if (specificTutorial != null)
                {
                    if(mainMenuWindow != null)
                        mainMenuWindow.OnEventClicked();

                    SetupTutorial();
                }
            }
            else
            {
                if (m_Event.m_WindowToOpen == WindowID.ID.EventDetailsWindow)
                {
                    // Window Save Confirmation
                    if (GameDataManager.Instance.m_SavedGameInfos != null && GameDataManager.Instance.m_SavedGameInfos.m_Event != null && !string.IsNullOrEmpty(GameDataManager.Instance.m_SavedGameInfos.m_Event.m_ID))
                    {
                            // When offline or not logged in, only a solo save offers to resume.
                            // Any other save only notifies the main menu and opens nothing.
                            if(Application.internetReachability == NetworkReachability.NotReachable || !FacebookManager.Instance.IsUserLoggedIn() )
                            {
                                if (GameDataManager.Instance.m_SavedGameInfos.m_GameType == GameDataManager.GAME_TYPE.SOLO)
                                {
                                    WindowManager.Instance.AddWindow(WindowID.ID.ResumeSavePopup);
                                    (WindowManager.Instance.GetWindow(WindowID.ID.ResumeSavePopup) as ResumeSavePopup).Setup(WindowID.ID.MainMenuWindow);

                                    return;
                                }
                                else
                                    if (mainMenuWindow != null)
                                        mainMenuWindow.OnEventClicked();

                                return;
                            }

                        WindowManager.Instance.AddWindow(WindowID.ID.ResumeSavePopup);
                        (WindowManager.Instance.GetWindow(WindowID.ID.ResumeSavePopup) as ResumeSavePopup).Setup(WindowID.ID.MainMenuWindow);

                        return;
                    }

                    // The game-types tutorial is requested first only when the event is not scored
                    // by time, has no streak limit, and the player is outside that tutorial group
                    // and has no "SeenTut_GAMETYPES" preference stored. The details window then
                    // opens in the tutorial's completion callback.
                    if (m_Event.m_EventRules.m_ScoringField != "time" 
                    &&  m_Event.m_EventRules.m_StreakLimit == 0 
                    &&  PlayerDataManager.Instance.m_MyPlayerInfos.m_TutorialGroup != (int)TutorialGroup.GAMETYPES
                    &&  !PlayerPrefs.HasKey("SeenTut_" + TutorialType.GAMETYPES.ToString()))
                    {
                        Sony.DeltaEngagements.RequestTutorial(TutorialType.GAMETYPES, () => { WindowManager.Instance.AddWindow(WindowID.ID.EventDetailsWindow); });
                    }
                    else
                        WindowManager.Instance.AddWindow(WindowID.ID.EventDetailsWindow);

                    if (mainMenuWindow != null)
                        mainMenuWindow.OnEventClicked();
                }
                else
                    WindowManager.Instance.AddWindow(m_Event.m_WindowToOpen);
            }
        }
    }
}
