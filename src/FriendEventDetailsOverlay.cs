/*
 * Overlay that shows a friend's challenge or relay game and lets the player accept or decline it.
 * SetupEvent looks up the event by the game's event ID, fills the title, description, cost and
 * best score, branches on the game type and preloads the game's clues. Play and decline only set
 * flags and fire the animator's OUT trigger. OnAnimOutCompleted then either starts the game
 * through FriendGameWindow or ignores the streak and backs out, and finally hides the overlay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DaltaZo;
using UnityEngine.UI;

public class FriendEventDetailsOverlay : MonoBehaviour
{
    [SerializeField] GameObject m_Leaderboard = null;
	[SerializeField] GameObject m_PlayCostIcon = null;
	[SerializeField] GameObject m_LivesGO = null;

	[Header ("Text")]
	[SerializeField] TMPro.TextMeshProUGUI m_EventTitle = null;
    [SerializeField] TMPro.TextMeshProUGUI m_EventDescription = null;
    [SerializeField] TMPro.TextMeshProUGUI m_ButtonLabel = null;
    [SerializeField] TMPro.TextMeshProUGUI m_PlayCost = null;
    [SerializeField] TMPro.TextMeshProUGUI m_MyBest = null;
    [SerializeField] TMPro.TextMeshProUGUI m_PlayerFromInfo = null;
    [SerializeField] TMPro.TextMeshProUGUI m_PlayerToInfo = null;

	[Header ("Challenge")]
    [SerializeField] GameObject m_ChallengeGO = null;
    [SerializeField] TMPro.TextMeshProUGUI m_VS = null;
    [SerializeField] RawImage m_PlayerFrom = null;
    [SerializeField] RawImage m_PlayerTo = null;

	[Header ("Relay")]
	[SerializeField] GameObject m_RelayGO = null;
	[SerializeField] HorizontalLayoutGroup m_Grid = null;
    [SerializeField] ScrollRectHelper m_ScrollRectHelper = null;

	[Header ("Buttons")]
    [SerializeField] EventButton m_LeaderboardBtn = null;

    private Animator m_Animator;

    private GameDataManager.GameInfos m_GameInfo;

    private bool m_LeavingScreen;
    private bool m_HasDeclinedGame;

    private EventManager.Event m_Event;

    List<RelayDetailPanel> m_RelayDetailPanel = new List<RelayDetailPanel>();

    /// <summary>
    /// Clears the texts and hides both sections, so only what SetupEvent turns on is visible.
    /// Leaderboard visibility follows the options.
    /// </summary>
    void Awake()
    {
        m_EventTitle.text = string.Empty;
        m_EventDescription.text = string.Empty;
        m_VS.text = string.Empty;
        m_ButtonLabel.text = string.Empty;
        m_PlayCost.text = string.Empty;
        m_MyBest.text = string.Empty;
		m_PlayCostIcon.SetActive(false);

        m_RelayGO.SetActive(false);
        m_ChallengeGO.SetActive(false);

		m_Leaderboard.SetActive(Singleton<OptionsManager>.Instance.m_ShowLeaderboard);

		m_Animator = GetComponent<Animator>();
    }
		
    public void SetupEvent(GameDataManager.GameInfos gameInfo)
    {
        // Flags are reset here because the same overlay can be set up again for another game.
        m_HasDeclinedGame = false;
        m_LeavingScreen = false;

        m_GameInfo = gameInfo;

        m_Event = Singleton<EventManager>.Instance.GetEventFromID(m_GameInfo.m_Event.m_ID);

        m_EventTitle.text = m_Event.m_EventTitle;
        m_EventDescription.text = m_Event.m_DescriptionLong;

		// The cost is hidden first and shown only for a positive entry cost. SetupRelay may
		// replace it.
		m_PlayCost.text = string.Empty;
		m_PlayCostIcon.SetActive(false);
		if (m_Event.m_EventRules.m_CostToEnter > 0)
		{
			m_PlayCost.text = m_Event.m_EventRules.m_CostToEnter.ToString();
			m_PlayCostIcon.SetActive(true);
		}
            
        m_MyBest.text = Singleton<EventManager>.Instance.GetMyBestText(m_Event);

        // Other game types get neither section, so both stay hidden.
        switch (m_GameInfo.m_GameType)
        {
            case GameDataManager.GAME_TYPE.CHALLENGE:
                SetupChallenge();
                break;
            case GameDataManager.GAME_TYPE.TEAM:
                SetupRelay();
                break;
        }

		Singleton<ClueManager>.Instance.preloadCluesForEvent(m_Event.m_ID, m_GameInfo.m_ClueIds);
    }
        
    void SetupChallenge()
    {
        m_RelayGO.SetActive(false);
        m_ChallengeGO.SetActive(true);

		if (m_Event.m_EventRules.m_CostToEnter > 0)
		{
			m_PlayCost.text = m_Event.m_EventRules.m_CostToEnter.ToString();
			m_PlayCostIcon.SetActive(true);
		}

        m_VS.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Relay_VS);
        m_ButtonLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Relay_Continue);

        // Pictures and names are cleared first, so a friend who cannot be found shows blank
        // instead of the previous game's player.
        m_PlayerFrom.texture = null;
        m_PlayerFromInfo.text = string.Empty;
        m_PlayerTo.texture = null;
        m_PlayerToInfo.text = string.Empty;
        PlayerDataManager.PlayerInfos fromPlayer = Singleton<PlayerDataManager>.Instance.GetFriendFromFacebookID(m_GameInfo.m_FromPlayerID);

        if (fromPlayer != null)
        {
            m_PlayerFrom.texture = fromPlayer.m_ProfilePic;
            m_PlayerFromInfo.text = string.Format("{0} {1}", fromPlayer.m_FirstName, fromPlayer.m_LastName);
        }

        PlayerDataManager.PlayerInfos toPlayer = Singleton<PlayerDataManager>.Instance.GetFriendFromFacebookID(m_GameInfo.m_ToFacebookID);

        if (toPlayer != null)
        {
            m_PlayerTo.texture = toPlayer.m_ProfilePic;
            m_PlayerToInfo.text = string.Format("{0} {1}", toPlayer.m_FirstName, toPlayer.m_LastName);
        }
    }
        
    void SetupRelay()
    {
        m_ChallengeGO.SetActive(false);
        m_RelayGO.SetActive(true);

        // Relay games show the retry cost instead. When it is 0, the entry cost from SetupEvent
        // stays. For example, entry 2 and retry 1 shows 1, while entry 2 and retry 0 shows 2.
        if (m_Event.m_EventRules.m_CostToRetry > 0)
		{
			m_PlayCost.text = m_Event.m_EventRules.m_CostToRetry.ToString();
			m_PlayCostIcon.SetActive(true);
		}

        m_ButtonLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Relay_Continue);

        SetupRelayDetailScrollList();

        StartCoroutine(UpdateScrollRectHelper());
    }

    void SetupRelayDetailScrollList()
    {
		// Panels from an earlier setup are destroyed first, so repeated calls don't stack rows.
		foreach (RelayDetailPanel panel in m_RelayDetailPanel)
			Destroy(panel.gameObject);
		m_RelayDetailPanel.Clear();

        for (int i = 0; i < m_GameInfo.m_UsersInfos.Count; i++)
            CreateNode(i, m_GameInfo.m_UsersInfos[i]);
    }

    void CreateNode(int index, GameDataManager.GameInfos.UsersInfos userInfo)
    {
        GameObject relayDetailPanel = Instantiate(Resources.Load<GameObject>("Panel/Panel_RelayDetail"));
        RectTransform panelRect = relayDetailPanel.GetComponent<RectTransform>();
        RelayDetailPanel panel = relayDetailPanel.GetComponent<RelayDetailPanel>();

        // SetParent keeps the world transform by default, so scale, rotation and position are
        // reset to fit the grid.
        panelRect.SetParent(m_Grid.transform);
        panelRect.localScale = Vector3.one;
        panelRect.localRotation = Quaternion.identity;
        panelRect.localPosition = Vector3.zero;

        panel.Setup(index, userInfo, m_GameInfo, m_ScrollRectHelper);

        m_RelayDetailPanel.Add(panel);
    }

    IEnumerator UpdateScrollRectHelper()
    {
        // Waits until the end of the frame so the layout group has placed the new panels before
        // the helper is set up.
        yield return new WaitForEndOfFrame();

        m_ScrollRectHelper.Setup(-1);
    }

    public void OnClickLeaderboard()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Singleton<ServerManager>.Instance.StartLoad();
            // The lives display is hidden when the leaderboard opens and shown again from the back
            // callback.
            Singleton<EventManager>.Instance.DemandLeaderboards(m_Event, OnDemandLeaderboardCallback, OnLeaderboardBackCallback, true);
        }
        else
            m_LeaderboardBtn.disabled = true;
    }

    void OnDemandLeaderboardCallback()
    {
		m_LivesGO.SetActive(false);
    }

    void OnLeaderboardBackCallback()
    {
		m_LivesGO.SetActive(true);
    }

    void OnClickPlay()
    {
        if (!m_LeavingScreen)
        {
            // Clearing the decline flag makes OnAnimOutCompleted start the game.
            m_HasDeclinedGame = false;
            m_LeavingScreen = true;
            m_Animator.SetTrigger("OUT");
        }
    }
        
    void OnClickDeclineGame()
    {
        if (!m_LeavingScreen)
        {
            // Set before the prompt opens. CloseCallback clears it if the player backs out of
            // declining.
            m_LeavingScreen = true;

            Singleton<WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.ConfirmationPopup, null);
            ConfirmationPopup popup = Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ConfirmationPopup) as ConfirmationPopup;

			popup.Setup(Singleton<LocalizationManager>.Instance.GetString(LocID.id_ConfirmationPopup_DeclineGameTitle),
                        Singleton<LocalizationManager>.Instance.GetString(LocID.id_ConfirmationPopup_DeclineGameMessage),
                        Singleton<LocalizationManager>.Instance.GetString(LocID.id_ConfirmationPopup_DeclineGameButton1), 
			    		Singleton<LocalizationManager>.Instance.GetString(LocID.id_ConfirmationPopup_DeclineGameButton2),
                		false, false, ConfirmCallback, CloseCallback);
        }
    }

    void CloseCallback()
    {
        m_LeavingScreen = false;
    }

    void ConfirmCallback()
    {
        m_HasDeclinedGame = true;
        m_LeavingScreen = true;
        m_Animator.SetTrigger("OUT");
    }
		
    /// <summary>
    /// Acts on the choice recorded before the OUT trigger. A decline adds the streak ID to the
    /// ignore list once and calls OnBackBtn. An accept starts the game with the stored info. Either
    /// way the overlay is then deactivated.
    /// </summary>
    void OnAnimOutCompleted()
    {
        if (m_HasDeclinedGame)
        {
            if (!Singleton<GameplayManager>.Instance.m_StreakIdToIgnore.Contains(m_GameInfo.m_StreakId))
                Singleton<GameplayManager>.Instance.m_StreakIdToIgnore.Add(m_GameInfo.m_StreakId);

            FriendGameWindow window = Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.FriendGameWindow) as FriendGameWindow;

            if (window != null)
                window.OnBackBtn();
        }
        else
        {
            FriendGameWindow window = Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.FriendGameWindow) as FriendGameWindow;

            if (window != null)            
                window.StartGame(m_GameInfo);
        }

        gameObject.SetActive(false);
    }
}
