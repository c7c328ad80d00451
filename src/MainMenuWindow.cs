/*
 * Runs the main menu: it waits until event content has downloaded and either the table of contents
 * has loaded, the device is offline, or a 30-second countdown runs out, then initializes the HUD
 * and fills a horizontal list of event panels. Update drives this start-up, rebuilds the list when
 * content arrives after a reconnect, and each frame fades a sponsor image and toggles a "new"
 * banner for the panel the scroll helper reports as current. Connection changes arrive from
 * ApplicationManager callbacks and from a 5-second reachability poll. Both routes call
 * OnConnectionLost or OnConnectionGain, and these rebuild the list or mark it for a rebuild.
 */
using System.Collections.Generic;
using RenneVan;
using DaltaZo;
using UnityEngine;
using UnityEngine.UI;
using Sony;
using System;
using DeltaDNA;

public class MainMenuWindow : Window
{
	/// <summary>
	/// Bounds for the sponsor canvas group alpha; MIN is also the value used to hide the sponsor
	/// image.
	/// </summary>
	public const float SPONSOR_IMAGE_ALPHA_MIN = 0.0f;
	public const float SPONSOR_IMAGE_ALPHA_MAX = 1.0f;

	#region InspectorVariables
	[SerializeField]
	GameObject m_Saves;

	[SerializeField]
	Animator m_NewBannerAnimator;
	[AnimatorParameter("m_NewBannerAnimator")]
	public string m_NewBannerInTrigger;
	[AnimatorParameter("m_NewBannerAnimator")]
	public string m_NewBannerOutTrigger;

	[SerializeField]
	[Header("Event List")]
	HorizontalLayoutGroup m_Grid;
	[SerializeField]
	GameObject m_EventPanelPrefab;
	[SerializeField]
	ScrollRectHelper m_ScrollRectHelper;

	[SerializeField]
	GameObject m_EventsObj;

	[SerializeField]
	RawImage m_SponsorImage;
	[SerializeField]
	CanvasGroup m_SponsorCanvasGroup;
	#endregion

	#region PrivateVariables
	// Init stuff
	bool m_TitleAnimInDone = false;
	/// <summary>
	/// Starts true and is set again on reconnect; Update clears it and rebuilds the list once
	/// EventManager reports content downloaded.
	/// </summary>
	bool m_NeedToDownloadTOC = true;
	/// <summary>
	/// Set at the start of InitMainMenu so that neither init branch in Update starts it a second
	/// time.
	/// </summary>
	bool m_MenuInitiated = false;
	/// <summary>
	/// Seconds left before the menu initializes anyway. Update counts this down only while the menu
	/// is not initiated.
	/// </summary>
	float m_MaxTitleInDelay = 30.0f;

	// Event list
	int m_EventPanelIndex = 0;
	/// <summary>
	/// Panels in creation order; a panel's position here equals the index passed to its SetupPanel
	/// and the scroll helper's CurrentPanel.
	/// </summary>
	List<EventPanel> m_EventPanel = new List<EventPanel>();

	// New event canvas
	bool m_ShowingNewBanner = false;
	#endregion

	#region UnityCallback

	protected override void Awake()
	{
		base.Awake();
		// Seeds the connection flag from launch reachability so the first TestConnection poll
		// reports only a real change.
		m_Connected = Application.internetReachability != NetworkReachability.NotReachable;
		SetNone();
	}

	private void Start()
	{
		if(!FacebookManager.Instance.IsFacebookInitiated() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			FacebookManager.Instance.InitFacebook();
			ServerManager.Instance.StartLoad();
		}

		// When a launch deeplink is processed, Start stops here: no menu music, engagement
		// request, connection callbacks, polling or game load. OnDestroy's unsubscribe is still
		// harmless, since removing an absent delegate leaves the event unchanged.
		if(Deeplinks.ProcessLaunchDeeplink())
		{
			return;
		}
		AudioManager.Instance.Stop(AudioID_Global.Music_Game);
		AudioManager.Instance.Stop(AudioID_Global.Music_Result);
		if(!AudioManager.Instance.IsPlaying(AudioID_Global.Music_Menu))
		{
			AudioManager.Instance.Play(AudioID_Global.Music_Menu, null);
		}
		RequestEngagements();

		GameDataManager.Instance.m_CurrentGameInfos.m_StreakId = "0";
		ApplicationManager.Instance.m_ConnectionCallback += OnConnectionGain;
		ApplicationManager.Instance.m_DisconnectionCallback += OnConnectionLost;
		// TestConnection restarts itself, so this single call keeps polling for as long as the
		// window's coroutines run.
		StartCoroutine(TestConnection());

		PlayerDataManager.Instance.UpdateLives();

		if(WindowManager.Instance.GetWindow(WindowID.ID.BackGroundWindow))
		{
			(WindowManager.Instance.GetWindow(WindowID.ID.BackGroundWindow) as BackGroundWindow).SetLineSpeed(0.4f, 1.0f);
		}

		if(WindowManager.Instance.GetWindow(WindowID.ID.EventTimerWindow))
		{
			WindowManager.Instance.GetWindow(WindowID.ID.EventTimerWindow).Close(false);
		}

		StartCoroutine(GameDataManager.Instance.LoadCurrentGame());
	}

	void OnDestroy()
	{
		// Unsubscribes only while the manager still exists, which matters when objects are torn
		// down together.
		if(ApplicationManager.Exists())
		{
			ApplicationManager.Instance.m_ConnectionCallback -= OnConnectionGain;
			ApplicationManager.Instance.m_DisconnectionCallback -= OnConnectionLost;
		}
	}

	protected override void Update()
	{
		base.Update();

		// The branches exclude each other. When online, with content downloaded but the TOC not
		// loaded, the first frame takes the second branch and rebuilds the list before init. Later
		// frames fall to the countdown until the TOC loads or the timer expires.
		if(m_MenuInitiated == false && (Application.internetReachability == NetworkReachability.NotReachable || ClueManager.Instance.m_TOCLoaded == true) && EventManager.Instance.m_ContentDownloaded == true)
		{
			Init();
			StartCoroutine(InitMainMenu());
		}
		else if(m_NeedToDownloadTOC == true && EventManager.Instance.m_ContentDownloaded == true)
		{
			m_NeedToDownloadTOC = false;
			UpdateEventList();
		}
		else if(m_MenuInitiated == false)
		{
			// Example: at 60 fps each frame subtracts about 0.0167, so the fallback fires after
			// roughly 1800 frames.
			m_MaxTitleInDelay -= Time.deltaTime;
			if(m_MaxTitleInDelay <= 0.0f || Application.internetReachability == NetworkReachability.NotReachable)
			{
				Init();
				StartCoroutine(InitMainMenu());
			}
		}

		// Runs every frame, before and after init, and is guarded against an empty list.
		UpdateEventDisplay();
	}
	#endregion

	#region PrivateFunctions
	bool m_Connected = true;
	/// <summary>
	/// Every 5 seconds it compares the stored flag with current reachability and fires a callback
	/// only on a transition, so repeated offline readings call OnConnectionLost once.
	/// </summary>
	IEnumerator<WaitForSeconds> TestConnection()
	{
		yield return new WaitForSeconds(5);

		if(m_Connected == true && Application.internetReachability == NetworkReachability.NotReachable)
		{
			m_Connected = false;
			OnConnectionLost();
		}
		else if(m_Connected == false && Application.internetReachability != NetworkReachability.NotReachable)
		{
			m_Connected = true;
			OnConnectionGain();
		}

		// Each run ends after starting a fresh instance instead of looping, so exactly one poll is
		// pending at a time.
		StartCoroutine(TestConnection());
	}

	/// <summary>
	/// Players in the StandardButSkippable group always get the main menu engagement. Other players
	/// get the first matching tutorial, where a "SeenTut_" PlayerPrefs key marks one as seen.
	/// Example: 2 events completed, FIRSTEVENTDONE seen, NOTIFY unseen requests NOTIFY. With 0
	/// completed outside the NoTutorial group, no tutorial branch matches and the main menu
	/// engagement is requested.
	/// </summary>
	void RequestEngagements()
	{
		if (PlayerDataManager.Instance.m_MyPlayerInfos.m_TutorialGroup != (int)DeltaEngagements.TutorialVersion.StandardButSkippable)
		{
			int completedEvents = PlayerDataManager.Instance.m_MyPlayerInfos.m_EventCompleted;
			if (completedEvents == 0 && PlayerDataManager.Instance.m_MyPlayerInfos.m_TutorialGroup == (int)TutorialManager.TutorialABTestingType.NoTutorial)
			{
				DeltaEngagements.RequestTutorial(TutorialType.FIRSTLAUNCH);
			}
			else if (completedEvents >= 1 && !PlayerPrefs.HasKey("SeenTut_" + TutorialType.FIRSTEVENTDONE.ToString()))
			{
				DeltaEngagements.RequestTutorial(TutorialType.FIRSTEVENTDONE);
			}
			else if (completedEvents >= 2 && !PlayerPrefs.HasKey("SeenTut_" + TutorialType.NOTIFY.ToString()))
			{
				DeltaEngagements.RequestTutorial(TutorialType.NOTIFY);
			}
			else if (completedEvents >= 3 && !PlayerPrefs.HasKey("SeenTut_" + TutorialType.LIMITEDEVENTS.ToString()))
			{
				DeltaEngagements.RequestTutorial(TutorialType.LIMITEDEVENTS);
			}
			else
			{
				DeltaEngagements.RequestEngagement("IAM: Main Menu");
			}
		}
		else
		{
			DeltaEngagements.RequestEngagement("IAM: Main Menu");
		}
	}

	#region EventList
	/// <summary>
	/// Sends the banner's in/out triggers only when m_ShowingNewBanner changes, not every frame.
	/// The banner is shown when the current event is unplayed, opens no window and is not in
	/// Preview.
	/// </summary>
	void UpdateEventDisplay()
	{
		if(m_ScrollRectHelper != null)
		{
			int panelIndex = m_ScrollRectHelper.CurrentPanel;
			float distanceFromMiddle = m_ScrollRectHelper.PanelDistanceFromMiddle(panelIndex);

			// Skips the frame when CurrentPanel is out of range, for example before the list is
			// built.
			if(m_EventPanel.Count > panelIndex && panelIndex >= 0)
			{
				PanelDistanceFromMiddle(m_EventPanel[panelIndex].m_Event, distanceFromMiddle);

				if(m_ShowingNewBanner == true)
				{
					if(PlayerDataManager.Instance.m_MyPlayerInfos.HasUserPlayedEvent(m_EventPanel[panelIndex].m_Event.m_ID)
						|| m_EventPanel[panelIndex].m_Event.m_WindowToOpen != WindowID.ID.None
						|| m_EventPanel[panelIndex].m_Event.GetEventState() == EventManager.Event.EventState.Preview)
					{
						m_ShowingNewBanner = false;
						m_NewBannerAnimator.SetTrigger(m_NewBannerOutTrigger);
					}
				}
				else if(!PlayerDataManager.Instance.m_MyPlayerInfos.HasUserPlayedEvent(m_EventPanel[panelIndex].m_Event.m_ID)
					&& m_EventPanel[panelIndex].m_Event.m_WindowToOpen == WindowID.ID.None
					&& m_EventPanel[panelIndex].m_Event.GetEventState() != EventManager.Event.EventState.Preview)
				{
					m_ShowingNewBanner = true;
					m_NewBannerAnimator.SetTrigger(m_NewBannerInTrigger);
				}
			}
		}
	}

	/// <summary>
	/// Fades the sponsor image as the panel leaves the middle. Example: distance 0.25 gives alpha
	/// 0.75, and distance 1.5 gives -0.5, clamped to 0. If no texture is set, the alpha is forced
	/// to MIN.
	/// </summary>
	void PanelDistanceFromMiddle(EventManager.Event i_Event, float distance)
	{
		if(i_Event != null)
		{
			if(i_Event.m_FeaturedImage1 != null)
			{
				float alpha = 1.0f - distance;
				m_SponsorImage.texture = i_Event.m_FeaturedImage1;
				m_SponsorCanvasGroup.alpha = Mathf.Clamp(alpha, SPONSOR_IMAGE_ALPHA_MIN, SPONSOR_IMAGE_ALPHA_MAX);
			}
			else
			{
				m_SponsorImage.texture = null;
			}
		}
		else
		{
			m_SponsorImage.texture = null;
		}

		if(m_SponsorImage.texture == null)
		{
			m_SponsorCanvasGroup.alpha = SPONSOR_IMAGE_ALPHA_MIN;
		}
	}
	#endregion

	/// <summary>
	/// Rebuilding while offline leaves out unlocked and locked events, because both Add methods
	/// check reachability.
	/// </summary>
	void OnConnectionLost()
	{
		ServerManager.Instance.LogNoConnectionError("Internet Connection", LocalizationManager.Instance.GetString(LocID.id_Error_NoInternet));
		UpdateEventList();
		HudManager.Instance.DisableButtons();
	}

	/// <summary>
	/// Raising m_NeedToDownloadTOC makes Update rebuild the list once EventManager reports content
	/// downloaded.
	/// </summary>
	void OnConnectionGain()
	{
		m_NeedToDownloadTOC = true;
		ServerManager.Instance.StartLoad();
		EventManager.Instance.InitEvents();
		HudManager.Instance.EnableButtons();
	}

	/// <summary>
	/// Plays at most once per window; m_Animator comes from the base Window.
	/// </summary>
	public void PlayTitleAnim()
	{
		if(m_TitleAnimInDone == false)
		{
			m_Animator.SetTrigger("In");
			AudioManager.Instance.Play(AudioID_Global.title_intro_animation);
			m_TitleAnimInDone = true;
		}
	}

	/// <summary>
	/// Buttons change only when the A/B group allows it: in AllTutorials once m_LastTutorialIndex
	/// is above 0, in SingleTutorial once no intro tutorial is pending. A group not listed in the
	/// switch changes nothing.
	/// </summary>
	public void ShowButtons(bool show)
	{
		switch(TutorialManager.Instance.TutorialABTesting)
		{
			case TutorialManager.TutorialABTestingType.AllTutorials:
				if(PlayerDataManager.Instance.m_MyPlayerInfos.m_LastTutorialIndex > 0)
				{
					Show(show);
				}
				break;
			case TutorialManager.TutorialABTestingType.NoTutorial:
				Show(show);
				break;
			case TutorialManager.TutorialABTestingType.SingleTutorial:
				if(TutorialManager.Instance.HasIntroTutorial() == null)
				{
					Show(show);
				}
				break;
		}
	}

	/// <summary>
	/// Toggles the four HUD buttons, then restores or removes the HUD buttons as a whole.
	/// </summary>
	void Show(bool show)
	{
		HudManager.Instance.ShowButton(HudManager.ButtonId.Social, show);
		HudManager.Instance.ShowButton(HudManager.ButtonId.Leaderboard, show);
		HudManager.Instance.ShowButton(HudManager.ButtonId.Shop, show);
		HudManager.Instance.ShowButton(HudManager.ButtonId.Setting, show);

		if(show == true)
		{
			HudManager.Instance.RestoreButtons();
		}
		else
		{
			HudManager.Instance.RemoveButtons();
		}
	}

	/// <summary>
	/// The flag is set before the first yield so Update cannot start this again while analytics
	/// initializes.
	/// </summary>
	IEnumerator<WaitForSeconds> InitMainMenu()
	{
		m_MenuInitiated = true;

		while(DeltaDNA.Singleton<Analytics>.Instance.IsInitiated == false)
		{
			yield return null;
		}

		HudManager.Instance.GetMyPlayerSuccess(true);
		HudManager.Instance.InitMenuHud();
		Analytics.DDNA_UI_Event("mainmenu_open");

		// Offline with no sponsor texture, the sponsor area is hidden.
		if(Application.internetReachability == NetworkReachability.NotReachable && m_SponsorImage.texture == null)
		{
			m_SponsorCanvasGroup.alpha = SPONSOR_IMAGE_ALPHA_MIN;
		}

		TutorialManager.TutorialPrefabInfoLinker tutorialInfo = TutorialManager.Instance.HasIntroTutorial();
		// The intro tutorial path runs only when online: it hides buttons and events and hands the
		// tutorial data to the popup. Otherwise the event list is built.
		if(tutorialInfo != null && Application.internetReachability != NetworkReachability.NotReachable)
		{
			ShowButtons(false);
			RemoveButtons();
			HideEvents();
			TutorialPopup tutorialPopup = WindowManager.Instance.GetWindow(WindowID.ID.TutorialPopup) as TutorialPopup;
			tutorialPopup.Setup(tutorialInfo);
		}
		else
		{
			ShowButtons(true);
			UpdateEventList();
		}
	}

	/// <summary>
	/// Destroys the old panel objects and resets the index so new panels are numbered from 0.
	/// </summary>
	void UpdateEventList()
	{
		foreach(EventPanel i_EventPanel in m_EventPanel)
		{
			Destroy(i_EventPanel.gameObject);
		}
		m_EventPanel.Clear();
		m_EventPanelIndex = 0;

		// Tutorial mode shows only the next tutorial event. The clamp raises lives to at least
		// m_MaxLife and keeps larger counts: with a max of 5, 0 becomes 5 and 7 stays 7.
		if(TutorialManager.Instance.IsThereTutorialEventRemaining() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			// Ensure the player can do the tutorial even if he was out of hearts
			PlayerDataManager.Instance.m_MyPlayerInfos.m_LifeAmount = Mathf.Clamp(PlayerDataManager.Instance.m_MyPlayerInfos.m_LifeAmount, LifeManager.Instance.m_MaxLife, int.MaxValue);
			PlayerDataManager.Instance.m_MyPlayerInfos.m_LifeTime = DateTime.MaxValue;
			ServerManager.Instance.SaveGame();

			HudManager.Instance.EnableButton(HudManager.ButtonId.Leaderboard, false);
			HudManager.Instance.EnableButton(HudManager.ButtonId.Shop, false);
			int nextIndex = TutorialManager.Instance.GetNextTutorialIndex();
			// Only the first tutorial event whose index matches becomes the panel and current
			// event. If none matches, the list stays empty and the restart popup below appears.
			for(int i = 0; i < EventManager.Instance.m_TutorialEvents.Count; ++i)
			{
				if(EventManager.Instance.m_TutorialEvents[i].m_TutorialIndex == nextIndex)
				{
					CreateEventNode(EventManager.Instance.m_TutorialEvents[i]);
					EventManager.Instance.m_CurrentEvent = EventManager.Instance.m_TutorialEvents[i];
					break;
				}
			}
		}
		else
		{
			HudManager.Instance.EnableButton(HudManager.ButtonId.Leaderboard, true);
			HudManager.Instance.EnableButton(HudManager.ButtonId.Shop, true);
			// Panel order is unlocked, then offline, then locked events, each group sorted by
			// m_Order.
			AddUnlockedEvents();
			AddOfflineEvents();
			AddLockedEvents();
			CreateEventNode(EventManager.Instance.m_ConnectOnlineEvent); // Need to always be last since it's a pos that is priority
		}
		// Scroll helper setup waits 0.5 seconds after the panels are created.
		StartCoroutine(UpdateScrollRectHelper());
		ServerManager.Instance.EndLoad();

		// An empty list shows a popup whose button calls ReloadMainMenu.
		if(m_EventPanel.Count == 0)
		{
			WindowManager.Instance.AddWindow(WindowID.ID.ConfirmationPopup);
			ConfirmationPopup confirmationPopup = WindowManager.Instance.GetWindow(WindowID.ID.ConfirmationPopup) as ConfirmationPopup;
			if(confirmationPopup != null)
			{
				confirmationPopup.Setup(LocalizationManager.Instance.GetString(LocID.id_Relay_NoConnection_Title),
										LocalizationManager.Instance.GetString(LocID.id_ConfirmationPopup_RestartGame),
										LocalizationManager.Instance.GetString(LocID.id_ConfirmationPopup_Button),
										string.Empty, false, false, HudManager.Instance.ReloadMainMenu);
			}
		}
	}

	/// <summary>
	/// Exchange sort, ascending by m_Order, done in place on the given list. Swaps happen only on
	/// strictly smaller values, but equal orders may still change places: [A2, C2, B1] becomes [B1,
	/// C2, A2]. An empty or single-item list is left as is.
	/// </summary>
	void SortEventsAndCreateThem(List<EventManager.Event> i_Events)
	{
		for(int i = 0; i < i_Events.Count - 1; ++i)
		{
			for(int j = i + 1; j < i_Events.Count; ++j)
			{
				if(i_Events[j].m_Order < i_Events[i].m_Order)
				{
					EventManager.Event tmp = i_Events[i];
					i_Events[i] = i_Events[j];
					i_Events[j] = tmp;
				}
			}
		}

		for(int i = 0; i < i_Events.Count; ++i)
		{
			CreateEventNode(i_Events[i]);
		}
	}

	/// <summary>
	/// Offline, the list stays empty, so no panels are created.
	/// </summary>
	void AddUnlockedEvents()
	{
		List<EventManager.Event> eventsToSort = new List<EventManager.Event>();
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			for(int i = 0; i < EventManager.Instance.m_Events.Count; ++i)
			{
				if(EventManager.Instance.m_Events[i].IsEventUnlocked() == true)
				{
					eventsToSort.Add(EventManager.Instance.m_Events[i]);
				}
			}
		}
		SortEventsAndCreateThem(eventsToSort);
	}

	void AddLockedEvents()
	{
		List<EventManager.Event> eventsToSort = new List<EventManager.Event>();
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			for(int i = 0; i < EventManager.Instance.m_Events.Count; ++i)
			{
				if(EventManager.Instance.m_Events[i].IsEventUnlocked() == false)
				{
					eventsToSort.Add(EventManager.Instance.m_Events[i]);
				}
			}
		}
		SortEventsAndCreateThem(eventsToSort);
	}

	/// <summary>
	/// Added whether online or not; when online, CreateEventNode skips events flagged
	/// m_ShowOffline.
	/// </summary>
	void AddOfflineEvents()
	{
		List<EventManager.Event> eventsToSort = new List<EventManager.Event>();
		for(int i = 0; i < EventManager.Instance.m_OfflineEvents.Count; ++i)
		{
			eventsToSort.Add(EventManager.Instance.m_OfflineEvents[i]);
		}
		SortEventsAndCreateThem(eventsToSort);
	}

	IEnumerator<WaitForSeconds> UpdateScrollRectHelper()
	{
		yield return new WaitForSeconds(0.5f);

		m_ScrollRectHelper.Setup(m_EventPanel.Count);
	}

	/// <summary>
	/// Skipped events do not advance m_EventPanelIndex, so panel indices stay contiguous with
	/// m_EventPanel.
	/// </summary>
	void CreateEventNode(EventManager.Event eventData)
	{
		if(eventData.m_Ignore)
		{
			return;
		}
		if(eventData.m_ShowOffline && Application.internetReachability != NetworkReachability.NotReachable)
		{
			return;
		}
		GameObject entry = PoolManager.Instance.GetObjectForType(m_EventPanelPrefab.name, false);
		RectTransform rt = entry.GetComponent<RectTransform>();
		EventPanel eventPanel = entry.GetComponent<EventPanel>();
		// After reparenting into the grid, the local transform is reset so every panel starts from
		// the same scale, rotation and position.
		rt.SetParent(m_Grid.transform);
		rt.localScale = Vector3.one;
		rt.localRotation = Quaternion.identity;
		rt.localPosition = Vector3.zero;
		eventPanel.SetupPanel(eventData, m_EventPanelIndex, m_ScrollRectHelper);

		m_EventPanel.Add(eventPanel);
		m_EventPanelIndex += 1;
	}

	/// <summary>
	/// Sets any unset registration flags and saves at most once, even when both change.
	/// </summary>
	void CheckSave()
	{
		bool needToSave = false;

		if(FacebookManager.Instance.IsUserLoggedIn() && PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookRegistred == false)
		{
			PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookRegistred = true;
			needToSave = true;
		}

		if(PlayerDataManager.Instance.m_MyPlayerInfos.m_LocationRegistred == false)
		{
			PlayerDataManager.Instance.m_MyPlayerInfos.m_LocationRegistred = true;
			needToSave = true;
		}

		if(needToSave == true)
		{
			ServerManager.Instance.SaveGame();
		}
	}
	#endregion

	#region PublicFunctions
	/// <summary>
	/// Hides the menu buttons, then closes this window.
	/// </summary>
	public void OnEventClicked()
	{
		ShowButtons(false);
		Close(false);
	}

	/// <summary>
	/// Expects a LifeVisual component on the same GameObject.
	/// </summary>
	public void UpdateLifes()
	{
		GetComponent<LifeVisual>().UpdateVisual();
	}

	/// <summary>
	/// Events and the saves object are hidden and shown together.
	/// </summary>
	public void HideEvents()
	{
		m_EventsObj.SetActive(false);
		m_Saves.SetActive(false);
	}

	public void ShowEvents()
	{
		m_EventsObj.SetActive(true);
		m_Saves.SetActive(true);
	}

	/// <summary>
	/// RemoveButtons and RestoreButtons also toggle m_Saves alongside the HUD.
	/// </summary>
	public void RemoveButtons()
	{
		HudManager.Instance.RemoveButtons();
		m_Saves.SetActive(false);
	}

	public void RestoreButtons()
	{
		HudManager.Instance.RestoreButtons();
		m_Saves.SetActive(true);
	}

	void OnClickEvent()
	{
		int panelIndex = m_ScrollRectHelper.CurrentPanel;
		// Checks the upper bound and a null entry before forwarding the click to the current
		// panel.
		if(m_EventPanel.Count > panelIndex && m_EventPanel[panelIndex] != null)
		{
			m_EventPanel[panelIndex].OnClickEvent();
		}
	}

	/// <summary>
	/// Opens a quit confirmation whose confirm callback is ConfirmQuit.
	/// </summary>
	public override bool OnBackButton()
	{
		WindowManager.Instance.AddWindow(WindowID.ID.ConfirmationPopup);
		ConfirmationPopup confirmationPopup = WindowManager.Instance.GetWindow(WindowID.ID.ConfirmationPopup) as ConfirmationPopup;
		confirmationPopup.Setup(	LocalizationManager.Instance.GetString(LocID.id_ConfirmationPopup_QuitTitle),
									LocalizationManager.Instance.GetString(LocID.id_ConfirmationPopup_QuitMessage),
									LocalizationManager.Instance.GetString(LocID.id_ConfirmationPopup_QuitConfirm),
									string.Empty, false, true, ConfirmQuit);
		return true;
	}

	public void ConfirmQuit()
	{
		Application.Quit();
	}

	#endregion
}
