/*
 * Shows the end-of-event result screen. The game is paused when the window opens and resumed when
 * it is destroyed. Start fills the event texts and the retry cost, and when the event's medal
 * targets are valid, Update slides the player's score along a medal progress bar for three seconds
 * after a half-second delay. Leaderboard rows come from PlayerDataManager lists, and every rebuild
 * through Refresh also refreshes the three tab headers. The replay, back and end-event buttons
 * share the m_ClosingScreen guard, end with an out-animation trigger, and may show an interstitial
 * ad before going to the main menu or restarting the question flow.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EventResultPopup : DaltaZo.Window
{
	/// <summary>
	/// Every object here is activated when the medal targets pass MedalValuesAreGood and
	/// deactivated otherwise.
	/// </summary>
	[SerializeField] private GameObject[] m_NoMedalsGO;
	
	[SerializeField, Header("Text")] private TMPro.TextMeshProUGUI m_TitleFrameTxt = null;
    [SerializeField] private TMPro.TextMeshProUGUI m_RankLabel = null;		    // rank label
	[SerializeField] private TMPro.TextMeshProUGUI m_NameLabel = null;			// name label
	[SerializeField] private TMPro.TextMeshProUGUI m_ScoreLabel= null;			// score label
	
	[SerializeField, Header("Event")] private RawImage m_EventIcon = null;		// event icon
	[SerializeField] private GameObject m_EventIconParent = null;
	[SerializeField] private TMPro.TextMeshProUGUI m_TitleTxt = null;		    // event name
	[SerializeField] private TMPro.TextMeshProUGUI m_ExpireTxt = null;		    // time before event
    
    [SerializeField, Header("Buttons")] private EventButton m_ReplayBtn = null;
    [SerializeField] private TMPro.TextMeshProUGUI m_ReplayBtnText = null;	
    [SerializeField] private GameObject m_ReplayValue = null;         
	[SerializeField] private TMPro.TextMeshProUGUI m_ReplayValueText = null;	
    
    [SerializeField, Header("Leaderboard")] private LeaderboardElement[] m_LeaderBoardGroups = null;
	[SerializeField] private ScrollRect m_ScrollList = null;
    [SerializeField] private VerticalLayoutGroup m_Grid = default;
	[SerializeField] private RectTransform m_Content = null;
    [SerializeField] private GameObject m_LeaderboardPrefab = null;		
    
    [SerializeField, Header("Badges")]private Color m_BronzeColor;
    [SerializeField]private Color m_SilverColor;
    [SerializeField]private Color m_GoldColor;
    
    [SerializeField]private Animator m_ProgressBarAnimator;
    [SerializeField] private Image m_ProgressBar;
    [SerializeField]private GameObject m_ProgressBarParentGO;
    
    [SerializeField]private GameObject m_BarLeftSideGO;
    [SerializeField]private GameObject m_BronzeGO;
    [SerializeField]private GameObject m_SilverGO;
    [SerializeField]private GameObject m_GoldGO;
    
    [SerializeField]private TMPro.TextMeshProUGUI m_BronzeText;
    [SerializeField]private TMPro.TextMeshProUGUI m_SilverText;
    [SerializeField]private TMPro.TextMeshProUGUI m_GoldText;
    
    [SerializeField] private TMPro.TextMeshProUGUI m_PlayerScoreText;
    /// <summary>
    /// Local x of the progress-bar parent at zero score. The target formula in
    /// CalculateTheAnimPosition assumes this is negative, so the bar slides right toward local x 0
    /// at the gold target.
    /// </summary>
    [SerializeField] private float m_FarLeftPosition = -450;
    
    /// <summary>
    /// World positions the event icon moves between; CalculateTheAnimPosition sets them.
    /// </summary>
    private Vector3 m_StartAnimPosition = Vector3.zero;
    private Vector3 m_EndAnimPosition = Vector3.zero;

    /// <summary>
    /// Elapsed animation time, not a start timestamp. It grows each frame up to m_AnimTime, and
    /// because it stays positive after the run, the animation does not start again.
    /// </summary>
    private float m_AnimStartTime;
    private float m_AnimTime = 3f;
    /// <summary>
    /// Countdown before the bar animation starts. It keeps decreasing afterwards but has no further
    /// effect once m_AnimStartTime is positive.
    /// </summary>
    private float m_TimeBeforeAnimate = 0.5f;

    /// <summary>
    /// True only while the bar animation is running.
    /// </summary>
    private bool m_Animate;
    
    private List<LeaderboardPanel> m_LeaderboardPanel = new List<LeaderboardPanel>();
    /// <summary>
    /// Set by the first replay, back or end-event action so that later taps are ignored; the
    /// out-of-lives popup callbacks clear it again.
    /// </summary>
    private bool m_ClosingScreen = false;
    /// <summary>
    /// Tells CloseWindow to also close the timer and question windows.
    /// </summary>
    private bool m_GoingHome = false;
    /// <summary>
    /// Mute states saved by ConnectFacebook and restored when the login completes.
    /// </summary>
    private bool m_MusicWasMuted = false;
    private bool m_SFXWasMuted = false;

    private EventManager.Event m_CurrentEvent;

    private LeaderBoard_Type m_SelectedLeaderboardGroup = LeaderBoard_Type.Global;

    /// <summary>
    /// Final local x of the progress-bar parent, computed in CalculateTheAnimPosition.
    /// </summary>
    private float m_TargetPosition;

    /// <summary>
    /// Bronze target as a fraction of the gold target. It stays at 1 until CalculateTheAnimPosition
    /// runs, so no medal tier can fire before then.
    /// </summary>
    private float m_BronzePercent = 1f;
    
    /// <summary>
    /// Each Reached flag makes its medal effect fire only once.
    /// </summary>
    private bool m_BronzeReached;
    private float m_SilverPercent = 1f;
    
    private bool m_SilverReached;
    
    private bool m_GoldReached;

    /// <summary>
    /// The values double as indices: SetupLeaderBoard casts its int to this enum, and
    /// UpdateLeaderboardGroups fills tabs 0, 1 and 2 in the same order.
    /// </summary>
    private enum LeaderBoard_Type
    {
        Global = 0,
        Friends,
        Relay,
    }
	
    protected override void Awake()
    {
        base.Awake();

        m_TitleFrameTxt.text = string.Empty;
        m_TitleTxt.text = string.Empty;
        m_RankLabel.text = string.Empty;
        m_ScoreLabel.text = string.Empty;
        m_NameLabel.text = string.Empty;
        m_ExpireTxt.text = string.Empty;
        
        m_BronzeText.text = string.Empty;
        m_SilverText.text = string.Empty;
        m_GoldText.text = string.Empty;
        
        m_PlayerScoreText.text = string.Empty;
        
        // Places the icon at the bar's left end in world space, then zeroes its local y so only
        // the horizontal placement is kept.
        m_EventIconParent.transform.position = m_BarLeftSideGO.transform.position;
        Vector3 position = m_EventIconParent.transform.localPosition;
        position.y = 0f;
        m_EventIconParent.transform.localPosition = position;
    }
    
    private void Start()
    {
        // The event is read once here, and every later method uses this cached reference.
        m_CurrentEvent = Singleton<EventManager>.Instance.m_CurrentEvent;

        // The callback rebuilds the board through Refresh. The SetupLeaderBoard call at the end of
        // Start also builds it from the lists already held.
        Singleton<EventManager>.Instance.DemandLeaderboards(m_CurrentEvent, OnDemandLeaderboardCallback);

        m_TitleFrameTxt.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Result_EventResults);
        m_TitleTxt.text = m_CurrentEvent.m_EventTitle;
        m_ExpireTxt.text = m_CurrentEvent.GetExpirationTime();
        m_RankLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventResultPopup_Rank);
        m_NameLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventResultPopup_Name);

        // With valid targets, the bar animates in Update, so the score text stays empty here.
        // Otherwise the icon is parked halfway along the bar and the raw score is shown at once.
        if (MedalValuesAreGood())
        {
            for (int i = 0; i < m_NoMedalsGO.Length; ++i)
            {
                m_NoMedalsGO[i].SetActive(true);
            }
            
            m_BronzeText.text   = m_CurrentEvent.m_BronzeTarget.ToString();
            m_SilverText.text = m_CurrentEvent.m_SilverTarget.ToString();
            m_GoldText.text = m_CurrentEvent.m_GoldTarget.ToString();
        }
        else
        {
            m_EventIconParent.transform.position = Vector3.Lerp(m_BarLeftSideGO.transform.position, m_GoldGO.transform.position, 0.5f);
            Vector3 position = m_EventIconParent.transform.localPosition;
            position.y = 0f;
            m_EventIconParent.transform.localPosition = position;
            
            m_PlayerScoreText.text = Singleton<EventManager>.Instance.GetEventPlayerClues(m_CurrentEvent.m_ID).ToString();
            
            for (int i = 0; i < m_NoMedalsGO.Length; ++i)
            {
                m_NoMedalsGO[i].SetActive(false);
            }
        }
               
        // Scoring fields that are not listed leave the score label empty.
        switch (m_CurrentEvent.GetScoringField())
        {
            case EventManager.ScoreOrTieBreaker.dollar:
                m_ScoreLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventChallengePopup_Score);
                break;
            case EventManager.ScoreOrTieBreaker.streak:
                m_ScoreLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventChallengePopup_Streak);
                break;
            case EventManager.ScoreOrTieBreaker.time:
                m_ScoreLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventChallengePopup_Time);
                break;
        }


        // A positive cost shows the cost badge; zero or less shows the free-replay label.
        if (m_CurrentEvent.m_EventRules.m_CostToRetry > 0)
        {
            m_ReplayValue.SetActive(true);
            m_ReplayValueText.text = m_CurrentEvent.m_EventRules.m_CostToRetry.ToString();
			m_ReplayBtnText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Result_Replay);
		}
        else
        {
            m_ReplayValue.SetActive(false);
            m_ReplayBtnText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Result_ReplayFree);
		}
		
        m_EventIcon.texture = m_CurrentEvent.m_EventIcon;
		
        // Paired with ResumeGame in OnDestroy, which uses the same position value.
        Singleton<EventManager>.Instance.PauseGame(EventManager.TimeStoppedPosition.EventCompletedPopup);
		UpdateLeaderboardGroups();

		// Index 0 selects the Global board.
		SetupLeaderBoard(0);
    }

    protected override void Update()
    {
        base.Update();

        // Nothing animates when the medal targets are invalid.
        if (MedalValuesAreGood())
        {
            if (m_Animate)
            {
                // With m_AnimTime at 3, the ratio below reaches 0.5 after 1.5 seconds.
                m_AnimStartTime += Time.deltaTime;

                // Clamps the elapsed time to the full duration, so the last frame lands exactly on
                // the end positions and the animation stops.
                if (m_AnimTime < m_AnimStartTime)
                {
                    m_AnimStartTime = m_AnimTime;
                    m_Animate = false;
                    
                }
            
                m_EventIconParent.transform.position = Vector3.Lerp(m_StartAnimPosition, m_EndAnimPosition, m_AnimStartTime / m_AnimTime);
                
                Vector3 position = m_EventIconParent.transform.localPosition;
                position.y = 0f;
                m_EventIconParent.transform.localPosition = position;
                
                Vector3 pos = m_ProgressBarParentGO.transform.localPosition;
                // The bar x moves linearly from m_FarLeftPosition to m_TargetPosition, using the
                // same ratio as the icon.
                pos.x = Mathf.Lerp(m_FarLeftPosition, m_TargetPosition, m_AnimStartTime / m_AnimTime);
                
                // Maps the bar x back to a 0..1 fill. With -450, x = -450 gives 0, x = -225 gives
                // 0.5 and x = 0 gives 1. The shown score is ceil(fill × gold): a fill of 0.5 with
                // gold 100 reads 50, and scores past gold read gold because the bar is capped.
                float percent             = 1 - (pos.x / m_FarLeftPosition);
                float percentBronze       = m_BronzePercent;
                float percentSilver       = m_SilverPercent;
                // Gold is reached only at a full bar, which needs a score at or above the gold
                // target.
                float percentGold         = 1;
                
                // management of the score
                
                m_PlayerScoreText.text = Mathf.Ceil((percent) * m_CurrentEvent.m_GoldTarget).ToString();
                
                // management of the medal color
                if (percent < percentBronze)
                {
                }
                else if (percent < percentSilver)
                {
                    // The tier checks run every frame, but each flag lets the marker hiding, the
                    // animator trigger and the colour change happen once. For example, bronze 30
                    // and silver 60 with gold 100 fire at fills 0.3 and 0.6.
                    if (!m_BronzeReached)
                    {
                        m_BronzeReached = true;
                        m_BronzeGO.SetActive(false);
                        m_ProgressBarAnimator.SetTrigger("IN");
                        m_ProgressBar.color = m_BronzeColor;
                    }
                }
                else if (percent < percentGold)
                {
                    if (!m_SilverReached)
                    {
                        m_SilverReached = true;
                        m_SilverGO.SetActive(false);
                        m_ProgressBarAnimator.SetTrigger("IN");
                        m_ProgressBar.color = m_SilverColor;
                    }
                }
                else
                {
                    if (!m_GoldReached)
                    {
                        m_GoldReached = true;
                        m_GoldGO.SetActive(false);
                        m_ProgressBarAnimator.SetTrigger("IN");
                        m_ProgressBar.color = m_GoldColor;
                    }
                }
                
                // The computed x is applied to the bar parent only after the tier checks.
                m_ProgressBarParentGO.transform.localPosition = pos;
            }
            else
            {
                // The start condition needs m_AnimStartTime to still be 0, so the animation runs
                // only once.
                m_TimeBeforeAnimate -= Time.deltaTime;
                if (m_TimeBeforeAnimate < 0 && m_AnimStartTime <= 0)
                {
                    m_Animate = true;
                    CalculateTheAnimPosition();
                }
            }   
        }
        
    }

    private void OnDestroy()
    {
        // Skips the resume when no EventManager exists.
        if (Singleton<EventManager>.Exists())
        {
            Singleton<EventManager>.Instance.ResumeGame(EventManager.TimeStoppedPosition.EventCompletedPopup);
        }
    }    

    /// <summary>
    /// Also guarantees a nonzero gold target for the divisions in CalculateTheAnimPosition and
    /// GetPosition, and bronze &lt; silver &lt; gold, so the tier fractions rise and stay below 1.
    /// </summary>
    private bool MedalValuesAreGood()
    {
        return m_CurrentEvent.m_BronzeTarget > 0 && m_CurrentEvent.m_SilverTarget > 0 && m_CurrentEvent.m_GoldTarget > 0 
                && m_CurrentEvent.m_BronzeTarget < m_CurrentEvent.m_SilverTarget && m_CurrentEvent.m_SilverTarget < m_CurrentEvent.m_GoldTarget;
    }
    
    private void CalculateTheAnimPosition()
    {
        m_StartAnimPosition = m_BarLeftSideGO.transform.position;

        // The score comes from the same GetEventPlayerClues call that Start uses for the static
        // text.
        int playerScore = Singleton<EventManager>.Instance.GetEventPlayerClues(m_CurrentEvent.m_ID);
        
        // The score's fraction of gold is capped at 1 and scaled onto the bar. A score of 50 with
        // gold 100 and -450 gives |0.5 × -450| - 450 = -225.
        m_TargetPosition = Mathf.Abs(Mathf.Min((float) playerScore / m_CurrentEvent.m_GoldTarget, 1) * m_FarLeftPosition) + m_FarLeftPosition;
        
        m_EndAnimPosition = GetPosition(playerScore);

        m_BronzePercent = (float) m_CurrentEvent.m_BronzeTarget / m_CurrentEvent.m_GoldTarget;
        // The medal markers are moved to their proportional spots on the bar before the run
        // starts.
        m_BronzeGO.transform.position = GetPosition(m_CurrentEvent.m_BronzeTarget);
        
        m_SilverPercent = (float) m_CurrentEvent.m_SilverTarget / m_CurrentEvent.m_GoldTarget;
        m_SilverGO.transform.position = GetPosition(m_CurrentEvent.m_SilverTarget);
    }

    private Vector3 GetPosition(int position)
    {
        // Interpolates from the bar's left end to the gold marker by value/gold, clamped to 0..1.
        // Bronze 30 with gold 100 lands 30% of the way. Negative values stay at the left end, and
        // values past gold stay at the gold marker.
        return m_BarLeftSideGO.transform.position + (m_GoldGO.transform.position - m_BarLeftSideGO.transform.position) * Mathf.Clamp01((float) position / m_CurrentEvent.m_GoldTarget);
    }
    
    /// <summary>
    /// The timer and question windows are closed only on the going-home paths. The trigger chooses
    /// the out-animation, with OUT as the default.
    /// </summary>
    public void CloseWindow(string trigger = "OUT")
    {
        if (m_GoingHome)
        {
            EventTimerWindow _timerWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.EventTimerWindow) as EventTimerWindow;
            if (_timerWindow != null)
            {
                _timerWindow.Close(false);
            }

            ShowQuestionWindow _questionWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
            if (_questionWindow != null)
            {
                _questionWindow.Close(false);
            }
        }

        // m_Animator comes from the Window base class.
        m_Animator.SetTrigger(trigger);
    }

    void OnAnimOutCompleted()
    {
		
        // The main menu is added either at once or from the ad callback. The ad path needs enough
        // clues since the last ad, placement setting 0 and no open pause popup.
        if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_CluesSinceLastAd >= GameConstants.ints["ADS_DISPLAY_FREQUENCY"] &&
        GameConstants.ints["ADS_DISPLAY_PLACEMENT"] == 0 &&
        Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.PausePopup) == null)
        {
            PlayAdAndContinue(AdLocation.MOREEVENTS, () => 
            {
                Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.MainMenuWindow);
            });
        }
        else
        {
            Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.MainMenuWindow);
        }
        
        // This window closes right away, without waiting for the ad callback.
        Close(false);
    }

    private void PlayAdAndContinue(AdLocation location, System.Action callback)
    {
        // The callback is registered before the interstitial is shown.
        Sony.Advertising.RequestInterstitial(location, callback);

        Sony.Advertising.ShowInterstitial();
    }

    /// <summary>
    /// Only closes; the retry flow is driven by SendRetry.
    /// </summary>
    void OnAnimOutReplayCompleted( )
    {
        Close(false);
    }

    void OnDemandLeaderboardCallback( )
    {
        Refresh( );
    }

    private void Refresh()
    {
        // Old rows are destroyed first, so each refresh shows exactly one set.
        ClearBoard( );

        int currentCount = 0;
        switch (m_SelectedLeaderboardGroup)
        {
            case LeaderBoard_Type.Friends:
                currentCount = Singleton<PlayerDataManager>.Instance.m_LeaderBoardFriendsInfos.Count;
            break;
            case LeaderBoard_Type.Global:
                currentCount = Singleton<PlayerDataManager>.Instance.m_LeaderBoardInfos.Count;
            break;
            case LeaderBoard_Type.Relay:
                currentCount = Singleton<PlayerDataManager>.Instance.m_LeaderboardRelayInfos.Count;
                break;
            default:
                currentCount = 0;
                break;
        }

        // Rows are taken from the pool by prefab name and get a reset local transform under the
        // grid. The displayed rank is the list position plus one, so list order is treated as rank
        // order.
        for (int i = 0; i < currentCount; ++i)
        {
            GameObject go = Singleton<PoolManager>.Instance.GetObjectForType(m_LeaderboardPrefab.name, false);

            RectTransform goTransform = go.GetComponent<RectTransform>();
            LeaderboardPanel panel = go.GetComponent<LeaderboardPanel>();

            goTransform.SetParent(m_Grid.transform);
            goTransform.localScale = Vector3.one;
            goTransform.localRotation = Quaternion.identity;
            goTransform.localPosition = Vector3.zero;
            
            switch (m_SelectedLeaderboardGroup)
            {
				case LeaderBoard_Type.Global:
				    panel.SetAllPlayerInfos(m_CurrentEvent, Singleton<PlayerDataManager>.Instance.m_LeaderBoardInfos[i], i + 1);
				    break;
				case LeaderBoard_Type.Friends:
				    panel.SetAllPlayerInfos(m_CurrentEvent, Singleton<PlayerDataManager>.Instance.m_LeaderBoardFriendsInfos[i], i + 1);
				    break;
                case LeaderBoard_Type.Relay:
				    panel.SetAllPlayerInfos(m_CurrentEvent, Singleton<PlayerDataManager>.Instance.m_LeaderboardRelayInfos[i], i + 1);
					break;
            }
            m_LeaderboardPanel.Add(panel);
        }
        // The tab headers are refreshed after every rebuild so their counts and selection state
        // match.
        UpdateLeaderboardGroups();
    }
	
    private void UpdateLeaderboardGroups()
    {
		int rank = Singleton<EventManager>.Instance.GetEventPlayerRank(m_CurrentEvent.m_ID);

		int friend = 0;
		// Scans the whole friends list for the local player's id. The last match wins, and a
		// failed parse leaves 0.
		for (int i = 0; i < Singleton<PlayerDataManager>.Instance.m_LeaderBoardFriendsInfos.Count; ++i)
		{
            if(Singleton<PlayerDataManager>.Instance.m_LeaderBoardFriendsInfos[i].m_PlayerID == Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_PlayerID)
            {
				int.TryParse(Singleton<PlayerDataManager>.Instance.m_LeaderBoardFriendsInfos[i].m_PlayerRank, out friend);
			}
		}
		
		// Adds one whenever the friends list is not empty: a stored rank of 2 shows as 3, and a
		// player missing from the list shows 1.
		if(Singleton<PlayerDataManager>.Instance.m_LeaderBoardFriendsInfos.Count > 0)
		{			
			friend++;
		}		
		
        // Needs at least three entries in m_LeaderBoardGroups. The relay tab always gets rank 0.
        m_LeaderBoardGroups[0].Setup(Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventResultPopup_Global), rank, Singleton<PlayerDataManager>.Instance.m_LeaderBoardInfos.Count, m_SelectedLeaderboardGroup == LeaderBoard_Type.Global);
        m_LeaderBoardGroups[1].Setup(Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventResultPopup_Friend), friend, Singleton<PlayerDataManager>.Instance.m_LeaderBoardFriendsInfos.Count, m_SelectedLeaderboardGroup == LeaderBoard_Type.Friends);
        m_LeaderBoardGroups[2].Setup(Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventResultPopup_Relay), 0, Singleton<PlayerDataManager>.Instance.m_LeaderboardRelayInfos.Count, m_SelectedLeaderboardGroup == LeaderBoard_Type.Relay);
    }

    private void ClearBoard()
    {
        // Walks backwards so that RemoveAt does not shift entries not yet visited.
        for (int i = m_LeaderboardPanel.Count - 1; i >= 0; --i)
        {
            Destroy(m_LeaderboardPanel[i].gameObject);
            m_LeaderboardPanel.RemoveAt(i);
        }
    }

    private void SetupLeaderBoard(int newIndex)
    {
        // 0 is Global, 1 is Friends and 2 is Relay. Any other value makes Refresh show no rows and
        // no selected tab.
        m_SelectedLeaderboardGroup = (LeaderBoard_Type)newIndex;
        Refresh();
    }

    void SendRetry()
    {
		m_CurrentEvent.m_WrongAnswerAmount = 0;
        
        // Restarts the question window and resets the timer window, each only if it is open.
        System.Action retryCallback = () =>
        {
            ShowQuestionWindow _questionWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
            if (_questionWindow != null)
            {
                _questionWindow.StreakViewPlayAgainIN();
                _questionWindow.Retry();
            }
                
            EventTimerWindow _timerWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.EventTimerWindow) as EventTimerWindow;
            if (_timerWindow != null)
            {
                _timerWindow.Reset();
            }
        };
        
        // Starts the replay out-animation before the ad or the callback runs.
        CloseWindow("OUT_Replay");
        
        //Ad Video on Retry!
        if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_CluesSinceLastAd >= GameConstants.ints["ADS_DISPLAY_FREQUENCY"] && 
            GameConstants.ints["ADS_DISPLAY_PLACEMENT"] == 2) 
        {
            // The retry path shows an ad only with placement setting 2, while the main-menu path
            // uses setting 0.
            Sony.Advertising.RequestInterstitial(AdLocation.REPLAY, retryCallback);
            Sony.Advertising.ShowInterstitial();
        }
        else
        {
			retryCallback();
        }
    }
	
	private void OnClickGlobal()
	{
		SetupLeaderBoard(0);
	}
	
	private void OnClickFriend()
	{
        // Without a login, the tab stays unchanged and the login flow runs. After a successful
        // login, only the leaderboards are requested again.
        if(Singleton<FacebookManager>.Instance.IsUserLoggedIn() )
        {
			SetupLeaderBoard(1);
        }
        else
        {
			ConnectFacebook();
        }
	}

	private void OnClickRelay()
	{
		SetupLeaderBoard(2);
	}

    private void OnClickReplay()
    {
        if (!m_ClosingScreen)
        {
            if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LifeAmount >= m_CurrentEvent.m_EventRules.m_CostToRetry)
            {
                // Set before any work, so repeated taps during EndStreak and the one-second delay
                // are ignored.
                m_ClosingScreen = true;

                Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.ConsumeLife(m_CurrentEvent.m_EventRules.m_CostToRetry);
                Singleton<SonyGames>.Instance.SwrveNamedEvent("Replay_button");
                Sony.Analytics.DDNA_UI_Event("replay_button");

                Singleton<ServerManager>.Instance.StartLoad();

                Sony.Analytics.DDNA_LifeSpent_Event(Sony.Analytics.LifeSpendType.REPLAY);

                Singleton<ApplicationManager>.Instance.EndStreak(() =>
                {
                    // Invoke finds SendRetry by its name string, so renaming that method breaks
                    // this call without a compile error. The retry starts one second after
                    // EndStreak completes.
                    Invoke("SendRetry", 1f);
                });
            }
            else
            {
                // Out-of-lives popup: confirm clears the guard and calls OnClickReplay again,
                // which checks lives again; cancel only clears the guard.
                System.Action _start = () =>
                {
                    Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.OutOfLivesPopup);

                    OutOfLivesPopup _popup = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.OutOfLivesPopup) as OutOfLivesPopup;
                    if (_popup != null)
                    {
                        _popup.SetComingFrom(EventManager.ComingFrom.EventResultPopup);
                        _popup.Setup(m_CurrentEvent.m_EventRules.m_CostToRetry, () =>
                        {
                            m_ClosingScreen = false;
                            OnClickReplay();
                        }, () =>
                        {
                            m_ClosingScreen = false;
                        });
                    }
                };

                // The out-of-lives tutorial runs first and then opens the popup, unless its
                // PlayerPrefs flag is set or the player's tutorial group is StandardButSkippable.
                if (!PlayerPrefs.HasKey("SeenTut_" + TutorialType.OUTOFLIVES.ToString()) && Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_TutorialGroup != (int)Sony.DeltaEngagements.TutorialVersion.StandardButSkippable)
                {
                    Sony.DeltaEngagements.RequestTutorial(TutorialType.OUTOFLIVES, _start);
                }
                else
                {
                    _start();
                }
            }
        }
    }

    private void OnClickBackToMainMenu()
    {
        if (!m_ClosingScreen)
        {
            m_ClosingScreen = true;
            // Must be set before CloseWindow runs so that the timer and question windows are
            // closed too.
            m_GoingHome = true;

            Sony.Analytics.DDNA_UI_Event("eventResult_close_button");

            // The out-animation starts only after EndStreak completes.
            Singleton<ApplicationManager>.Instance.EndStreak(() =>
            {
                CloseWindow("OUT");
            });
        }
    }

    private void OnEndEventClicked()
    {
        if (!m_ClosingScreen)
        {
            m_ClosingScreen = true;
            m_GoingHome = true;

            // Same guard and flags as the back path, but without EndStreak and using the replay
            // out-animation.
            CloseWindow("OUT_Replay");
        }
    }
	
    public void ConnectFacebook()
    {
        // Music and sound are muted during the login, and OnLoginSequenceCompleted restores the
        // saved states.
        m_MusicWasMuted = Singleton<GameplayManager>.Instance.MusicMuted;
        Singleton<GameplayManager>.Instance.MusicMuted = true;

        m_SFXWasMuted = Singleton<GameplayManager>.Instance.SfxMuted;
        Singleton<GameplayManager>.Instance.SfxMuted = true;

        Singleton<FacebookManager>.Instance.LoginSequence("fbLogin_leaderboard", OnLoginSequenceCompleted, FacebookManager.ComingFrom.Leaderboard);
    }
	
	void OnLoginSequenceCompleted(bool connected)
	{
        Singleton<GameplayManager>.Instance.MusicMuted = m_MusicWasMuted;
        Singleton<GameplayManager>.Instance.SfxMuted = m_SFXWasMuted;

        // A successful login requests the leaderboards again; the rebuild happens in
        // OnDemandLeaderboardCallback.
        if (connected)
        {
            Singleton<EventManager>.Instance.DemandLeaderboards(m_CurrentEvent, OnDemandLeaderboardCallback);
        }
	}

    /// <summary>
    /// Back behaves like the back-to-menu button and always returns true.
    /// </summary>
    public override bool OnBackButton()
    {
        OnClickBackToMainMenu();
        return true;
    }
}
