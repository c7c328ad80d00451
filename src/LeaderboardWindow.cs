/*
 * Shows an event's leaderboard under three tabs: global, friends and relay. Each tab reads its own
 * list from PlayerDataManager. Setup must run first: it stores the event and the back callback,
 * fills the event header and then opens the global tab. Each tab handler sets the tab type,
 * recolours the three buttons, rewrites the rank and best-score text, and rebuilds the rows from
 * pooled prefabs. The friends tab needs a Facebook login; without one, audio is muted during the
 * login sequence and the tab is retried once leaderboards are requested. Leaving is guarded so the
 * close and the back callback happen only once.
 */
using UnityEngine;
using DaltaZo;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class LeaderboardWindow : Window
{
    /// <summary>
    /// Team is the tab backed by the relay leaderboard list.
    /// </summary>
    enum LEADERBOARD_TYPE { All, Friends, Team }

    /// <summary>
    /// Selected tab; Refresh reads it to choose the source list, so set it before calling Refresh.
    /// </summary>
    private LEADERBOARD_TYPE m_LeaderBoardType;

    [Header("Content")]
    public ScrollRect m_ScrollList;
    public VerticalLayoutGroup m_Grid;
    public RectTransform m_Content;
    public GameObject m_LeaderboardPrefab;

    [Header("Button Section")]
    public Image m_GlobalBtnImage;
    public Image m_FriendBtnImage;
    public Image m_RelayBtnImage;
    public Color m_ActiveBtnColor;
    public Color m_InactiveBtnColor;

    [Header("Event")]
    public TextMeshProUGUI m_Title;
    public TextMeshProUGUI m_EventExpiration;
    public TextMeshProUGUI m_EventTitle;
    public TextMeshProUGUI m_EventBestScore;
    public TextMeshProUGUI m_EventSeparator;
    public TextMeshProUGUI m_EventRank;
    public TextMeshProUGUI m_EventScoreDefinition;
    public RawImage m_EventIcon;


    /// <summary>
    /// Rows currently on screen, in rank order; ClearBoard empties both the list and the grid.
    /// </summary>
    private List<LeaderboardPanel> m_LeaderboardPanel = new List<LeaderboardPanel>();

    /// <summary>
    /// Assigned only in Setup, and most methods dereference it, so no button handler may run before
    /// Setup.
    /// </summary>
    private EventManager.Event m_Event;
    public System.Action m_OnBackCallback;

    /// <summary>
    /// Audio mute states saved by ConnectFacebook and restored by OnLoginSequenceCompleted,
    /// whatever the login result.
    /// </summary>
    private bool m_MusicWasMuted;
    private bool m_SFXWasMuted;

	/// <summary>
	/// Set on the first back press and never cleared in this class, so further presses neither
	/// close the window again nor repeat the callback.
	/// </summary>
	private bool m_LeavingScreen;

    protected override void Awake()
    {
        base.Awake();
        m_Title.text = LocalizationManager.Instance.GetString(LocID.id_Leaderboard_Title);
    }

    void Start()
    {
        ApplicationManager.Instance.m_DisconnectionCallback += OnDisconnect;
    }

    public void OnDestroy()
    {
        if (ApplicationManager.Exists())
        {
            // Exists is checked first so Instance is not reached when the manager reports it is
            // absent.
            ApplicationManager.Instance.m_DisconnectionCallback -= OnDisconnect;
        }
    }

    private void OnDisconnect()
    {
        ServerManager.Instance.LogNoConnectionError("Internet Connection", LocalizationManager.Instance.GetString(LocID.id_Error_NoInternet));
    }

    public void Setup(EventManager.Event i_Event, System.Action onBackCallback)
    {
        m_OnBackCallback = onBackCallback;
        m_Event = i_Event;

        // The header is filled before OnAllButton, so the tab text and rows are drawn after the
        // event fields are in place.
        SetupEventInfos();

        PlayerDataManager.Instance.ReOrderFriendsSolo();

        OnAllButton();
    }

    private void SetupEventInfos()
    {
        m_EventTitle.text = m_Event.m_EventTitle;
        m_EventExpiration.text = EventManager.Instance.GetTimeBeforeEndOfEvent(m_Event);
        // With no event icon, the RawImage keeps whatever texture it already has.
        if (m_Event.m_EventIcon != null)
        {
            m_EventIcon.texture = m_Event.m_EventIcon;
        }
        m_EventScoreDefinition.text = m_Event.m_EventRules.m_ScoringField.ToUpper();
    }

    private void Refresh()
    {
        // Old rows go first, so switching tabs never stacks two boards in the grid.
        ClearBoard();

        int leaderboardSize = 0;
        switch (m_LeaderBoardType)
        {
            case LEADERBOARD_TYPE.Friends: leaderboardSize = PlayerDataManager.Instance.m_LeaderBoardFriendsInfos.Count; break;
            case LEADERBOARD_TYPE.All: leaderboardSize = PlayerDataManager.Instance.m_LeaderBoardInfos.Count; break;
            case LEADERBOARD_TYPE.Team: leaderboardSize = PlayerDataManager.Instance.m_LeaderboardRelayInfos.Count; break;
            // An unexpected type gives a size of zero, which leaves the board empty.
            default: leaderboardSize = 0; break;
        }

        for (int indexPlayer = 0; indexPlayer < leaderboardSize; indexPlayer++)
        {
            // Rows come from the pool, keyed by the prefab's name.
            GameObject panelObject = Singleton<PoolManager>.Instance.GetObjectForType(m_LeaderboardPrefab.name, false);
            RectTransform panelRect = panelObject.GetComponent<RectTransform>();
            LeaderboardPanel panel = panelObject.GetComponent<LeaderboardPanel>();

            panelRect.SetParent(m_Grid.transform);
            // Scale, rotation and position are reset after reparenting so the layout group places
            // each row from a clean transform.
            panelRect.localScale = Vector3.one;
            panelRect.localRotation = Quaternion.identity;
            panelRect.localPosition = Vector3.zero;

            if (m_LeaderBoardType == LEADERBOARD_TYPE.Friends)
            {
                // The rank shown is the list index plus one, so the first entry is rank 1.
                panel.SetAllPlayerInfos(m_Event, PlayerDataManager.Instance.m_LeaderBoardFriendsInfos[indexPlayer], indexPlayer + 1);
            }
            else if (m_LeaderBoardType == LEADERBOARD_TYPE.All)
            {
                panel.SetAllPlayerInfos(m_Event, PlayerDataManager.Instance.m_LeaderBoardInfos[indexPlayer], indexPlayer + 1);
            }
            else if (m_LeaderBoardType == LEADERBOARD_TYPE.Team)
            {
                panel.SetAllPlayerInfos(m_Event, PlayerDataManager.Instance.m_LeaderboardRelayInfos[indexPlayer], indexPlayer + 1);
            }

            m_LeaderboardPanel.Add(panel);
        }
    }

    private void ClearBoard()
    {
        // Iterating backwards lets RemoveAt drop the current entry without shifting any entry not
        // yet visited.
        for (int index = m_LeaderboardPanel.Count - 1; index >= 0; --index)
        {
            Destroy(m_LeaderboardPanel[index].gameObject);
            m_LeaderboardPanel.RemoveAt(index);
        }
    }

    /// <summary>
    /// The tab handlers share one pattern: set the type, recolour the buttons, then UpdateText and
    /// Refresh, which both depend on m_Event.
    /// </summary>
    public void OnAllButton()
    {
        m_LeaderBoardType = LEADERBOARD_TYPE.All;
        m_GlobalBtnImage.color = m_ActiveBtnColor;
        m_FriendBtnImage.color = m_InactiveBtnColor;
        m_RelayBtnImage.color = m_InactiveBtnColor;
        UpdateText();
        Refresh();
    }

    public void OnRelayButton()
    {
        m_LeaderBoardType = LEADERBOARD_TYPE.Team;
        m_GlobalBtnImage.color = m_InactiveBtnColor;
        m_FriendBtnImage.color = m_InactiveBtnColor;
        m_RelayBtnImage.color = m_ActiveBtnColor;
        UpdateText();
        Refresh();
    }

    public void OnFriendsButton()
    {
        // The friends tab is shown only to a logged-in user; otherwise the login flow starts and
        // the current tab stays unchanged.
        if (FacebookManager.Instance.IsUserLoggedIn())
        {
            m_LeaderBoardType = LEADERBOARD_TYPE.Friends;
            m_GlobalBtnImage.color = m_InactiveBtnColor;
            m_FriendBtnImage.color = m_ActiveBtnColor;
            m_RelayBtnImage.color = m_InactiveBtnColor;
            UpdateText();
            Refresh();
        }
        else
        {
            ConnectFacebook();
        }
    }

    /// <summary>
    /// A rank of zero or below shows "-". For time scoring, the best score is divided by 100 and
    /// given an "s": for example, 1234 becomes "12.34s".
    /// </summary>
    private void UpdateText()
    {
        int playerRank = EventManager.Instance.GetEventPlayerRank(m_Event.m_ID);
        string displayRank = "-";
        if(playerRank > 0)
        {
            displayRank = playerRank.ToString();
        }

        m_EventRank.text = string.Format(LocalizationManager.Instance.GetString(LocID.id_Result_MyRank), displayRank);
        
        float bestScore = EventManager.Instance.GetPlayerBestScoreForEvent(m_Event);
        string stringUnit = "";

        if (m_Event.GetScoringField() == EventManager.ScoreOrTieBreaker.time)
        {
            bestScore /= 100.0f;
            stringUnit = "s";
        }
        m_EventBestScore.text = string.Format(LocalizationManager.Instance.GetString(LocID.id_Event_MyBest), bestScore + stringUnit);
        m_EventSeparator.text = "|";
    }

    /// <summary>
    /// Music and effects are muted for the whole login sequence, and their prior states are saved
    /// so they can be restored.
    /// </summary>
    public void ConnectFacebook()
    {
        m_MusicWasMuted = GameplayManager.Instance.MusicMuted;
        GameplayManager.Instance.MusicMuted = true;
        m_SFXWasMuted = GameplayManager.Instance.SfxMuted;
        GameplayManager.Instance.SfxMuted = true;
        FacebookManager.Instance.LoginSequence("fbLogin_leaderboard", OnLoginSequenceCompleted, FacebookManager.ComingFrom.Leaderboard);
    }

    void OnLoginSequenceCompleted(bool connected)
    {
        // Audio is restored before checking the result, so a failed login also gets its sound
        // back.
        GameplayManager.Instance.MusicMuted = m_MusicWasMuted;
        GameplayManager.Instance.SfxMuted = m_SFXWasMuted;

        if (connected)
        {
            // OnFriendsButton is passed as the callback for the leaderboard request. It checks the
            // login again before it draws the friends tab.
            EventManager.Instance.DemandLeaderboards(m_Event, OnFriendsButton);
        }
    }

    public void OnBackBtn()
    {
		if (!m_LeavingScreen)
		{
			m_LeavingScreen = true;
			Close();

			if (m_OnBackCallback != null)
			{

				// The rate-us tutorial is requested only when no leaderboard-tutorial key is
				// stored, more than 10 events are completed and the tutorial group is not DELTA.
				// The back callback is then passed as the request's completion action instead of
				// being called directly.
				if (!PlayerPrefs.HasKey("SeenTut_" + TutorialType.LEADERBOARDS.ToString())
				&& PlayerDataManager.Instance.m_MyPlayerInfos.m_EventCompleted > 10
				&& PlayerDataManager.Instance.m_MyPlayerInfos.m_TutorialGroup != (int)TutorialGroup.DELTA)
				{
					Sony.DeltaEngagements.RequestTutorial(TutorialType.RATEUS, () =>
					{
						m_OnBackCallback();
					});
				}
				else
				{
					m_OnBackCallback();
				}
			}        
		}
    }

    public override bool OnBackButton()
    {
        // The hardware back key acts only when no event details window is found, and it returns
        // true in both cases.
        Window eventDetailWindow = WindowManager.Instance.GetWindow(WindowID.ID.EventDetailsWindow);
        if (eventDetailWindow == null)
            OnBackBtn();

        return true;
    }
}
