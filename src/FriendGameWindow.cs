/*
 * Lists the player's friend games as panels in a scroll view and sends a chosen game into play. On
 * Start, the games held by GameDataManager are split into completed, incoming, sent and expired
 * lists, each list is sorted, and they are shown in that order using pooled panels. Selecting a
 * panel destroys the others and shows a details overlay that Awake created hidden. Back closes the
 * overlay and rebuilds the list, or returns to the main menu. Starting a game first offers to
 * resume a saved game, then checks the entry cost against lives before handing off to gameplay.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using RenneVan;
using DaltaZo;
using System;

public class FriendGameWindow : DaltaZo.Window
{
	[SerializeField]	private TextMeshProUGUI			m_TitleTxt						= null;
	[SerializeField]	private Transform				m_FriendGameParent				= null;
	[SerializeField]	[Header("Current Challenges")]
	private RectTransform	m_ActivateGamesContent			= null;
	/// <summary>
	/// Serialized, but InitChallengesScrollList replaces it with the shared list from
	/// GameDataManager.
	/// </summary>
	[SerializeField]	private List<GameDataManager.GameInfos> m_GameInfos							= null;

	private List<GameDataManager.GameInfos> m_CompletedGames		= new List<GameDataManager.GameInfos>();
	private List<GameDataManager.GameInfos> m_IncomingGames		= new List<GameDataManager.GameInfos>();
	private List<GameDataManager.GameInfos> m_SentGames			= new List<GameDataManager.GameInfos>();
	private List<GameDataManager.GameInfos> m_ExpiredGames		= new List<GameDataManager.GameInfos>();

	/// <summary>
	/// Panels currently shown; ClearBoard, OnGamePanelSelected and PanelRemoved keep it in step
	/// with the scene.
	/// </summary>
	private List<FriendGamePanel>			m_Panel					= new List<FriendGamePanel>();
	private string							m_PrefabName;
	private FriendEventDetailsOverlay		m_FriendEventDetailOverlay;
	/// <summary>
	/// Tracks whether the details overlay is visible, which decides what OnBackBtn does.
	/// </summary>
	private bool							m_ShowFriendEventDetailOverlay			= false;

	protected override void Awake()
	{
		base.Awake();
		m_TitleTxt.text			= string.Empty;

		// The overlay is a separate instance loaded from Resources and parented under
		// m_FriendGameParent, so OnDestroy has to destroy it explicitly.
		GameObject friendEventDetailObject = Instantiate(Resources.Load("Windows/FriendEventDetailsWindow") as GameObject);
		RectTransform friendEventDetailRect = friendEventDetailObject.GetComponent<RectTransform>();
		friendEventDetailRect.SetParent(m_FriendGameParent);
		// Zeroes the offset and size delta and resets scale after reparenting, so the overlay's
		// layout depends on its anchors rather than on where it was spawned.
		friendEventDetailRect.anchoredPosition = Vector2.zero;
		friendEventDetailRect.sizeDelta = Vector2.zero;
		friendEventDetailRect.localScale = Vector3.one;
		m_FriendEventDetailOverlay = friendEventDetailObject.GetComponent<FriendEventDetailsOverlay>();
		m_FriendEventDetailOverlay.gameObject.SetActive(m_ShowFriendEventDetailOverlay);
	}

	private void Start()
	{
		Singleton<ApplicationManager>.Instance.m_DisconnectionCallback += OnDisconnect;

		m_TitleTxt.text			= Singleton<LocalizationManager>.Instance.GetString(LocID.id_Friends_Title);
		if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.BackGroundWindow) != null)
		{
			(Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.BackGroundWindow) as BackGroundWindow).SetLineSpeed(0.5f);
		}

		Initiate();
	}

	private void OnDestroy()
	{
		// Unsubscribes only while the ApplicationManager singleton still exists.
		if (Singleton<ApplicationManager>.Exists())
		{
			Singleton<ApplicationManager>.Instance.m_DisconnectionCallback -= OnDisconnect;
		}

		Destroy(m_FriendEventDetailOverlay.gameObject);
	}

	private void OnDisconnect()
	{
		Singleton<ServerManager>.Instance.LogNoConnectionError("Internet Connection", Singleton<LocalizationManager>.Instance.GetString(LocID.id_Error_NoInternet));
	}

	/// <summary>
	/// Function put there cause of how the window manager work.
	/// </summary>
	public void Initiate()
	{
		InitChallengesScrollList();
	}

	#region Get/Display Game Function
	/// <summary>
	/// Reinitialized all the buttons in the scroll view
	/// </summary>
	void InitChallengesScrollList()
	{
		// Builds the lists only once both managers are ready, which is why this runs from Start
		// and not Awake.
		m_GameInfos							= Singleton<GameDataManager>.Instance.m_GamesInfos;
		AssignGameToList();
		ReOrderIncomingOrSentGames(m_IncomingGames);
		ReOrderIncomingOrSentGames(m_SentGames);
		ReOrderCompletedOrExpiredGames(m_CompletedGames);
		ReOrderCompletedOrExpiredGames(m_ExpiredGames);
		SetupGameList();
	}

	private void AssignGameToList()
	{
		for (int i = 0; i < m_GameInfos.Count; i++)
		{
			EventManager.Event		gameEvent				= Singleton<EventManager>.Instance.GetEventFromID(m_GameInfos[i].m_Event.m_ID);
			int						eventTimeRemaining		= (int)Singleton<EventManager>.Instance.GetTimeBeforeEndOfEventInSeconds(gameEvent);
			// Uses the shorter of event time and game time, unless the event is persistent or
			// permanent, in which case the game's own time applies. Example: event 100 s left,
			// game 300 s gives 100; game 50 s gives 50.
			int						remainingTime			= (eventTimeRemaining > m_GameInfos[i].m_SecondsRemaining || gameEvent.GetEventType() == EventManager.Event.EventType.persistent
					|| gameEvent.GetEventType() == EventManager.Event.EventType.permanent) ? m_GameInfos[i].m_SecondsRemaining : eventTimeRemaining;

			// Finished games count as completed whatever their remaining time.
			if (m_GameInfos[i].m_IsGameOver == 1)
			{
				m_CompletedGames.Add(m_GameInfos[i]);
			}
			else if (remainingTime > 0)
			{
				// A live game neither addressed to nor sent by the player goes into no list and is
				// not shown.
				if (m_GameInfos[i].m_ToFacebookID == Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookID)
				{
					m_IncomingGames.Add(m_GameInfos[i]);
				}
				else if (m_GameInfos[i].m_FromPlayerID == Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookID)
				{
					m_SentGames.Add(m_GameInfos[i]);
				}
			}
			else
			{
				m_ExpiredGames.Add(m_GameInfos[i]);
			}
		}
	}

	/// <summary>
	/// instantiate Panel and feed it with the proper info
	/// </summary>
	public void SetupGameList()
	{
		ClearBoard();
		AddGames(m_CompletedGames);
		AddGames(m_IncomingGames);
		AddGames(m_SentGames);
		AddGames(m_ExpiredGames);
	}

	public void LaunchGameByID(int gameId)
	{
		for (int index = 0; index < m_Panel.Count; index++)
		{
			if (m_Panel[index].m_GameInfos.m_GameID == gameId)
			{
				FriendGamePanel panel = m_Panel[index];
				OnGamePanelSelected(panel);
				break;
			}
		}
	}

	private void AddGames(List<GameDataManager.GameInfos> i_GameInfos)
	{
		int						listCount				= i_GameInfos.Count;
		for (int i = 0; i < listCount; i++)
		{
			var						gameInfos						= i_GameInfos[i];
			// The prefab name is the same for every entry, so the empty check below always passes.
			m_PrefabName = "Panel_FriendGame";

			// Games whose streak id is in GameplayManager's ignore set get no panel.
			if (gameInfos != null && !Singleton<GameplayManager>.Instance.m_StreakIdToIgnore.Contains(gameInfos.m_StreakId))
			{
				if (m_PrefabName != string.Empty)
				{
					GameObject panelObject = Singleton<PoolManager>.Instance.GetObjectForType(m_PrefabName, false);
					RectTransform panelRect = panelObject.GetComponent<RectTransform>();
					FriendGamePanel newPanel = panelObject.GetComponent<FriendGamePanel>();
					panelRect.SetParent(m_ActivateGamesContent.transform);
					panelRect.localScale = Vector3.one;
					panelRect.localRotation = Quaternion.identity;
					panelRect.localPosition = Vector3.zero;

					// A panel whose setup fails goes back to the pool instead of into m_Panel.
					if (newPanel.SetupPanel(gameInfos, this))
					{
						m_Panel.Add(newPanel);
					}
					else
					{
						Singleton<PoolManager>.Instance.PoolObject(panelObject);
					}
				}
			}

		}
	}

	public void ClearBoard()
	{
		foreach (FriendGamePanel panel in m_Panel)
		{
			Destroy(panel.gameObject);
		}

		m_Panel.Clear();
	}

	public void PanelRemoved(FriendGamePanel i_Panel)
	{
		// Walks backwards so RemoveAt does not skip entries; every reference to the panel is
		// removed, but the panel itself is not destroyed here.
		for (int i = m_Panel.Count - 1; i >= 0; i--)
		{
			if (m_Panel[i] == i_Panel)
			{
				m_Panel.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Keeps only the chosen panel in m_Panel, so OnBackBtn must call SetupGameList to bring the
	/// others back.
	/// </summary>
	public void OnGamePanelSelected(FriendGamePanel i_Panel)
	{
		//Destroy all panel but the select one.

		for (int i = m_Panel.Count - 1; i >= 0; i--)
		{
			if (m_Panel[i] != i_Panel)
			{
				Destroy(m_Panel[i].gameObject);
				m_Panel.RemoveAt(i);
			}
		}

		m_ShowFriendEventDetailOverlay = true;
		m_FriendEventDetailOverlay.gameObject.SetActive(m_ShowFriendEventDetailOverlay);
		m_FriendEventDetailOverlay.SetupEvent(i_Panel.m_GameInfos);
	}
	#endregion Get/Display Game Function

	#region Sort functions
	public void ReOrderIncomingOrSentGames(List<GameDataManager.GameInfos> i_GameInfos)
	{
		// Ascending by seconds remaining; on a tie, games sent by the player (true) sort after the
		// others, since false compares lower than true.
		i_GameInfos.Sort(delegate (GameDataManager.GameInfos x, GameDataManager.GameInfos y) {
			int		result		= x.m_SecondsRemaining.CompareTo(y.m_SecondsRemaining);
			if (result != 0)
				return result;
			else
				return (x.m_FromPlayerID == Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_PlayerID).CompareTo(y.m_FromPlayerID == Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_PlayerID);
		});
	}

	/// <summary>
	/// Compare and sort games.
	/// First we sort by types then by 'from' then by seconds remaining.
	/// </summary>
	public void ReOrderCompletedOrExpiredGames(List<GameDataManager.GameInfos> i_GameInfos)
	{
		// By game type, then games not sent by the player first, then ascending seconds remaining.
		// Example: two entries of equal type, one sent by the player, put the other one first.
		i_GameInfos.Sort(delegate (GameDataManager.GameInfos x, GameDataManager.GameInfos y) {
			int		result		= x.m_GameType.CompareTo(y.m_GameType);
			if (result != 0)
				return result;
			else
				result			= (x.m_FromPlayerID == Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_PlayerID).CompareTo(y.m_FromPlayerID == Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_PlayerID);
				if (result != 0)
					return result;
				else
					return x.m_SecondsRemaining.CompareTo(y.m_SecondsRemaining);
		});
	}
	#endregion

	public void OnBackBtn()
	{
		// With the overlay open, back rebuilds the full list and hides the overlay. Otherwise it
		// opens the main menu and closes this window, but only if no main menu exists; if one
		// does, nothing happens.
		if (m_ShowFriendEventDetailOverlay)
		{
			m_ShowFriendEventDetailOverlay = false;
			SetupGameList();
			m_FriendEventDetailOverlay.gameObject.SetActive(m_ShowFriendEventDetailOverlay);
		}
		else if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MainMenuWindow) == null)
		{
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MainMenuWindow);
			Close(false);
		}
	}

	public void StartGame(GameDataManager.GameInfos i_GameInfos)
	{
		// A saved game with a non-empty event id sends the player to the resume popup, which is
		// given this window's id and the chosen game.
		if (Singleton<GameDataManager>.Instance.m_SavedGameInfos != null && Singleton<GameDataManager>.Instance.m_SavedGameInfos.m_Event != null &&
				!string.IsNullOrEmpty(Singleton<GameDataManager>.Instance.m_SavedGameInfos.m_Event.m_ID))
			{
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ResumeSavePopup);
			(Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ResumeSavePopup) as ResumeSavePopup).Setup(WindowID.ID.FriendGameWindow, i_GameInfos);
		}
		else
		{
			GoToGame(i_GameInfos);
		}
	}

	public void GoToGame(GameDataManager.GameInfos i_GameInfos, bool i_Resuming = false)
	{
		Singleton<AudioManager>.Instance.Stop(AudioID_Global.Music_Menu);
		Singleton<EventManager>.Instance.m_CurrentEvent			= Singleton<EventManager>.Instance.GetEventFromID(i_GameInfos.m_Event.m_ID);

		// Games other than challenges carry over their saved money, wrong-answer count and timers
		// into the current event.
		if (i_GameInfos.m_GameType != GameDataManager.GAME_TYPE.CHALLENGE)
		{
			Singleton<EventManager>.Instance.m_CurrentEvent.DollarGained		= i_GameInfos.m_Event.DollarGained;
			Singleton<EventManager>.Instance.m_CurrentEvent.m_WrongAnswerAmount	= i_GameInfos.m_Event.m_WrongAnswerAmount;
			Singleton<EventManager>.Instance.m_TimeLimitTimer					= i_GameInfos.m_TimeRemaining;
			Singleton<EventManager>.Instance.m_GameTimer						= i_GameInfos.m_GameTimer;
		}

		// Example: entry cost 1 with 0 lives shows the out-of-lives popup; with 3 lives one life
		// is consumed and the game starts.
		if (Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToEnter > Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LifeAmount)
		{
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.OutOfLivesPopup);
			OutOfLivesPopup window		= Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.OutOfLivesPopup) as OutOfLivesPopup;
			if (window != null)
			{
				window.Setup(Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToEnter, null, null);
				window.SetupGameInfo(i_GameInfos);
				window.SetComingFrom(EventManager.ComingFrom.MainMenuWindow);
			}
		}
		else if (Singleton<LifeManager>.Instance.m_MaxLife > 0)
		{
			if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LifeAmount >= Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToEnter)
			{
				if (Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToEnter > 0)
				{
					Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.ConsumeLife(Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToEnter);
				}
				StartNewGame(i_GameInfos);
			}
		}
		else
		{
			StartNewGame(i_GameInfos);
		}
	}

	public void StartNewGame(GameDataManager.GameInfos i_GameInfos)
	{
		// Stores the game as the saved game before gameplay starts; StartGame reads this value to
		// offer resuming.
		Singleton<GameDataManager>.Instance.m_SavedGameInfos = i_GameInfos;

		Singleton<GameplayManager>.Instance.StartNewGame(true);
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ShowQuestionWindow);
		DaltaZo.Window		window		= Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ShowQuestionWindow);

		window.SetEnable();
	}

	public void OnClickMap()
	{
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MapWindow);
		Close(true);
	}

	public void GetMyGame()
	{
		// Asks the server for this player's games only when a Facebook user is logged in.
		if (Singleton<FacebookManager>.Instance.IsUserLoggedIn())
		{
			Singleton<ServerData>.Instance.GetMyGames(false);
		}
	}

	#region Back Button Interface

	/// <summary>
	/// Always reports the back press as handled, even when OnBackBtn does nothing.
	/// </summary>
	public override bool OnBackButton()
	{
		OnBackBtn();

		return true;
	}

	#endregion
}
