/*
 * Shows the details of the current event from EventManager and routes the player onward from it.
 * Start fills the texts, sets the leaderboard button from the options and network state, and hooks
 * the connection callbacks that OnDestroy removes. Play checks the entry cost against the player's
 * lives, then either spends lives and starts the game or sends the player to an out-of-lives
 * popup. Back returns to the main menu. Both paths call Close, and StateOutro_Exit then opens the
 * chosen next window, possibly after an interstitial ad.
 */
using UnityEngine;
using UnityEngine.UI;
using DaltaZo;
using System;

public class EventDetailsWindow : Window
{
	#region member
	/// <summary>
	/// Window to open once the outro ends. Only StartNewGame assigns it, so the back path leaves it
	/// unset.
	/// </summary>
	private WindowID.ID m_NextWindow;

	[SerializeField] private GameObject	m_LivesGO = null;
	[SerializeField] private GameObject 	m_HeartIcon = null;
	[SerializeField] private RawImage 	m_EventIcon = null;

	[Header ("Text")]
	[SerializeField] private TMPro.TextMeshProUGUI	m_TitleTxt = null;
	[SerializeField] private TMPro.TextMeshProUGUI	m_EventTitle = null;
	[SerializeField] private TMPro.TextMeshProUGUI	m_EventExpiration = null;
	[SerializeField] private TMPro.TextMeshProUGUI	m_EventDescription = null;
	[SerializeField] private TMPro.TextMeshProUGUI	m_EventBest = null;
	[SerializeField] private TMPro.TextMeshProUGUI	m_EventEnterCost = null;
	[SerializeField] private TMPro.TextMeshProUGUI	m_PlayBtnTxt = null;

	[Header ("Button")]
	[SerializeField] private EventButton	m_LeaderboardBtn;
	[SerializeField] private GameObject	m_BackButtonGO = null;
	[SerializeField] private GameObject	m_BotFrameGO = null;

	/// <summary>
	/// Set by SetFirstTuto. It makes the back button ask to quit, and it skips the best-score text
	/// only if it is set before Start runs.
	/// </summary>
	private bool			m_IsFirstTuto;
	/// <summary>
	/// The back path sets this. It blocks StartNewGame and makes StateOutro_Exit restore the main
	/// menu.
	/// </summary>
	private bool			m_BackBtnClicked;
	/// <summary>
	/// Both play and back set this, so further taps are ignored while the window closes.
	/// </summary>
	private bool			m_LeavingScreen;
	/// <summary>
	/// Passed in by SetupGameInfo. It is copied into GameDataManager when a game starts and handed
	/// to the out-of-lives popup.
	/// </summary>
	private GameDataManager.GameInfos	m_GameInfos;
	#endregion

	protected override void Awake()
	{
		base.Awake();
		// These texts are blanked here and filled in Start, so nothing stale shows in between.
		m_PlayBtnTxt.text = string.Empty;
		m_TitleTxt.text = string.Empty;
		m_EventExpiration.text = string.Empty;
	}

	#region specific
	private void Start()
	{
		// When the options turn the leaderboard off, the button is hidden. When there is no
		// network, it is only disabled, as below.
		m_LeaderboardBtn.disabled = !Singleton<OptionsManager>.Instance.m_ShowLeaderboard;
		m_LeaderboardBtn.gameObject.SetActive(Singleton<OptionsManager>.Instance.m_ShowLeaderboard);

		// These subscriptions keep the button's disabled state in step with connectivity.
		Singleton<ApplicationManager>.Instance.m_ConnectionCallback	+= OnConnect;
		Singleton<ApplicationManager>.Instance.m_DisconnectionCallback	+= OnDisconnect;

		m_TitleTxt.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Event_Title);

		if (Application.internetReachability == NetworkReachability.NotReachable || !Singleton<OptionsManager>.Instance.m_ShowLeaderboard)
			m_LeaderboardBtn.disabled = true;

		SetupEventText();

		if (Singleton<TutorialManager>.Instance.IsThereTutorialEventRemaining())
		{
			HideBottom();
		}
	}

	private void OnDestroy()
	{
		// The unsubscribe is skipped when the ApplicationManager singleton no longer exists.
		if (Singleton<ApplicationManager>.Exists())
		{
			Singleton<ApplicationManager>.Instance.m_ConnectionCallback	-= OnConnect;
			Singleton<ApplicationManager>.Instance.m_DisconnectionCallback	-= OnDisconnect;
		}
	}

	private void OnConnect ()
	{
		// Reconnecting re-enables the button only if the options allow the leaderboard.
		m_LeaderboardBtn.disabled = !Singleton<OptionsManager>.Instance.m_ShowLeaderboard;
	}

	private void OnDisconnect ()
	{
		m_LeaderboardBtn.disabled = true;
	}
	#endregion

	#region callback / events
	public void SetupGameInfo(GameDataManager.GameInfos i_GameInfos)
	{
		m_GameInfos = i_GameInfos;
	}

	//first tuto
	public void SetFirstTuto ()
	{
		m_IsFirstTuto = true;
		m_BackButtonGO.SetActive(false);
		HideBottom();
		m_LivesGO.SetActive(false);
	}

	//if first tuto
	public void HideBottom ()
	{
		m_BotFrameGO.SetActive(false);
	}

	public void StartNewGame ()
	{
		// Does nothing after back was pressed, so the two exits cannot both run.
		if (!m_BackBtnClicked)
		{
			// The game info is stored before the gameplay manager starts, so the new game can read
			// it.
			Singleton<GameDataManager>.Instance.m_SavedGameInfos = m_GameInfos;
			Singleton<GameplayManager>.Instance.StartNewGame(false);

			Sony.Analytics.DDNA_LifeSpent_Event(Sony.Analytics.LifeSpendType.PLAY);
			// Recorded for StateOutro_Exit, which opens the question window after the close
			// finishes.
			m_NextWindow = WindowID.ID.ShowQuestionWindow;
			Close(false);
		}
	}

	public void ShowButtons (bool show)
	{
		Singleton<HudManager>.Instance.ShowButton(HudManager.ButtonId.Social, show);
		Singleton<HudManager>.Instance.ShowButton(HudManager.ButtonId.Leaderboard, show);
		Singleton<HudManager>.Instance.ShowButton(HudManager.ButtonId.Shop, show);
		Singleton<HudManager>.Instance.ShowButton(HudManager.ButtonId.Setting, show);
		// After the four HUD buttons are toggled, the HUD manager restores or removes its buttons
		// as a group.
		if (show)
			Singleton<HudManager>.Instance.RestoreButtons ();
		else
			Singleton<HudManager>.Instance.RemoveButtons ();
	}

	void SetupEventText ()
	{
		m_EventTitle.text = Singleton<EventManager>.Instance.m_CurrentEvent.m_EventTitle;
		m_EventDescription.text = Singleton<EventManager>.Instance.m_CurrentEvent.m_DescriptionLong;

		// Only timed events get an expiry line. For other events the text stays empty from Awake.
		if (Singleton<EventManager>.Instance.m_CurrentEvent.GetEventType() == EventManager.Event.EventType.timed)
			m_EventExpiration.text = string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_MainMenu_ExpireIn), Singleton<EventManager>.Instance.GetTimeBeforeEndOfEvent(null));

		// A cost of 0 uses the free-play label and hides the heart. Any other cost is printed next
		// to the heart.
		if (Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToEnter == 0)
		{
			m_PlayBtnTxt.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_MainMenu_PlayFree);
			m_EventEnterCost.text = string.Empty;
			m_HeartIcon.SetActive(false);
		}
		else
		{
			m_PlayBtnTxt.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_MainMenu_Play);
			m_EventEnterCost.text = Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToEnter.ToString();
			m_HeartIcon.SetActive(true);
		}

		// Keeps the prefab's texture when the event has no icon.
		if (Singleton<EventManager>.Instance.m_CurrentEvent.m_EventIcon != null)
			m_EventIcon.texture = Singleton<EventManager>.Instance.m_CurrentEvent.m_EventIcon;

		if (!m_IsFirstTuto)
		{
			m_EventBest.text = Singleton<EventManager>.Instance.GetMyBestText(Singleton<EventManager>.Instance.m_CurrentEvent);
		}
	}
	#endregion

	#region new state
	protected override void StateOutro_Exit()
	{
		// Only the play path sets a next window, so the back path skips this block.
		if(m_NextWindow != WindowID.ID.UNDEFINED)
		{

			Action action = () => {
				Singleton<WindowManager>.Instance.AddWindow(m_NextWindow, null);
				Window win = Singleton<WindowManager>.Instance.GetWindow(m_NextWindow);
				win.SetEnable();
			};
				
			// An interstitial is shown when the clues since the last ad reach the configured
			// frequency and the configured placement is PLAY. The next window then opens through
			// the ad callback instead of right away.
			if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_CluesSinceLastAd >= GameConstants.ints["ADS_DISPLAY_FREQUENCY"] && 
				GameConstants.ints["ADS_DISPLAY_PLACEMENT"] == (int) AdLocation.PLAY){
				Sony.Advertising.RequestInterstitial(AdLocation.PLAY, action);
				Sony.Advertising.ShowInterstitial();
			}   else{
				action.Invoke ();
			}
		}

		// Does the same main-menu restore as OnClickBack, again skipped while a friend game window
		// is open.
		if(m_BackBtnClicked)
		{
			if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.FriendGameWindow) == null)
			{
				MainMenuWindow mainMenu = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MainMenuWindow) as MainMenuWindow;
				if (mainMenu == null)
					Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MainMenuWindow, null);
				else
				{
					mainMenu.RestoreButtons ();
					mainMenu.UpdateLifes ();
				}
			}
		}
		// The base exit runs last, after the follow-up windows have been queued.
		base.StateOutro_Exit();
	}
	#endregion

	#region action callback
	public void OnClickPlay()
	{
		if (!m_LeavingScreen)
		{
			m_LeavingScreen = true;

			// For example, cost 3 with 2 lives takes the out-of-lives path. Cost 3 with 5 lives
			// spends 3 and starts. Cost 0 spends nothing.
			if (Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToEnter > Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LifeAmount)
			{
				Action openOutOfLivesPopup = () => {
					Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.OutOfLivesPopup, null);
					OutOfLivesPopup popup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.OutOfLivesPopup) as OutOfLivesPopup;
					if (popup != null)
					{
						popup.Setup(Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToEnter, null, null);
						popup.SetupGameInfo(m_GameInfos);
						popup.SetComingFrom(EventManager.ComingFrom.None);
					}
				};

				// The out-of-lives tutorial is requested only if its PlayerPrefs key is missing
				// and the player is not in the first-visit group. The tutorial then opens the
				// popup through the callback.
				if (!PlayerPrefs.HasKey("SeenTut_" + TutorialType.OUTOFLIVES.ToString()) && Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_TutorialGroup != (int)TutorialGroup.FIRST_VISIT)
					Sony.DeltaEngagements.RequestTutorial(TutorialType.OUTOFLIVES, openOutOfLivesPopup);
				else
					openOutOfLivesPopup();

				Close(false);
			}
			else if (Singleton<LifeManager>.Instance.m_MaxLife > 0)
			{
				if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LifeAmount >= Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToEnter)
				{
					if (Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToEnter > 0)
						Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.ConsumeLife(Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToEnter);

					StartNewGame();
				}
			}
			else
				StartNewGame();
		}
	}

	public void OnClickBack()
	{
		if (!m_BackBtnClicked && !m_LeavingScreen)
		{
			ShowButtons (true);
			m_LeavingScreen = true;
			m_BackBtnClicked = true;

			// While a friend game window exists, the main menu is left alone. Otherwise the main
			// menu is created, or its buttons and lives are refreshed.
			if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.FriendGameWindow) == null)
			{
				MainMenuWindow mainMenu = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MainMenuWindow) as MainMenuWindow;
				if (mainMenu == null)
					Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MainMenuWindow, null);
				else
				{
					mainMenu.RestoreButtons ();
					mainMenu.UpdateLifes ();
				}
			}

			Close(false);
		}
	}

	public void OnClickLeaderboard()
	{
		if (!m_LeavingScreen)
		{
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				Singleton<ServerManager>.Instance.StartLoad();
				// The loader runs while leaderboards are fetched. The callback then adds an event
				// details window.
				Singleton<EventManager>.Instance.DemandLeaderboards(Singleton<EventManager>.Instance.m_CurrentEvent, null, OnDemandLeaderboardCallback, true);
			}
			else
				m_LeaderboardBtn.disabled = true;
		}
	}

	void OnDemandLeaderboardCallback()
	{
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.EventDetailsWindow, null);
	}
		
	/// <summary>
	/// Returns true in both cases. In the first tutorial, back offers to quit the application, with
	/// ConfirmQuit as the confirm action.
	/// </summary>
	public override bool OnBackButton()
	{
		if (m_IsFirstTuto)
		{
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ConfirmationPopup, null);
			ConfirmationPopup popup = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ConfirmationPopup) as ConfirmationPopup;
			popup.Setup(Singleton<LocalizationManager>.Instance.GetString(LocID.id_ConfirmationPopup_QuitTitle),
					   Singleton<LocalizationManager>.Instance.GetString(LocID.id_ConfirmationPopup_QuitMessage),
					   Singleton<LocalizationManager>.Instance.GetString(LocID.id_ConfirmationPopup_QuitConfirm), string.Empty,
					   false, true, ConfirmQuit, null);
		}
		else
			OnClickBack();
		return true;
	}

	void ConfirmQuit ()
	{
		Application.Quit ();
    }
    #endregion
}
