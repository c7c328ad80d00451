/*
 * Owns the tutorial entries and the popup, and routes every tutorial query to one of three
 * strategies picked from the player's A/B group. Start makes sure the tutorial popup window
 * exists, keeps a reference to it and builds the strategy array indexed by TutorialABTestingType,
 * so it has to run before any query method. Each query reads TutorialABTesting again, so a change
 * to m_TutorialGroup switches strategy on the next call. OnCallback turns a tutorial page's button
 * action into window changes, player data changes or a login. OnTutorialFinish records progress
 * through the strategy and brings back the main menu.
 */
using System;
using System.Collections.Generic;
using DaltaZo;
using UnityEngine;

public class TutorialManager : Singleton<TutorialManager>
{
	public bool m_IgnoreServerData;
	/// <summary>
	/// SingleTutorial reads this entry, while AllTutorials and CheckForTrigger below use
	/// m_TutorialsInfo.
	/// </summary>
	public TutorialPrefabInfoLinker m_SingleTutorialInfo;
	public TutorialPopup m_TutorialPopup;

	/// <summary>
	/// The array is indexed by the int value of TutorialABTestingType and filled in Start.
	/// </summary>
	private BaseTutorial[] m_BaseTutorial;

	public List<TutorialPrefabInfoLinker> m_TutorialsInfo = new List<TutorialPrefabInfoLinker>();

	public TutorialABTestingType TutorialABTesting
	{
		get
		{
			// Group values above -1 up to AllTutorials (2) are accepted: 1 gives SingleTutorial,
			// while -1, 3 or any other value falls back to NoTutorial, so the result is always 0,
			// 1 or 2.
			if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_TutorialGroup > (int)TutorialABTestingType.Undefined
			    && Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_TutorialGroup <= (int)TutorialABTestingType.AllTutorials)
			{
				return (TutorialABTestingType)Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_TutorialGroup;
			}

			return TutorialABTestingType.NoTutorial;
		}
	}

	private void Start()
	{
		// The popup is added only when missing and then read back, so repeated starts reuse one
		// popup.
		if (Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialPopup) == null)
		{
			Singleton<WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.TutorialPopup);
		}

		m_TutorialPopup = Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialPopup) as TutorialPopup;

		// GetValues counts Undefined too, so the array has 4 slots: i runs from 0 to 3, slots 0 to
		// 2 get strategies, and slot 3 matches no case and stays null; TutorialABTesting never
		// yields 3 or -1.
		int abValueCount = Enum.GetValues(typeof(TutorialABTestingType)).Length;
		m_BaseTutorial = new BaseTutorial[abValueCount];
		for (int i = 0; i < abValueCount; i++)
		{
			switch ((TutorialABTestingType)i)
			{
				case TutorialABTestingType.NoTutorial:
					m_BaseTutorial[i] = new NoTutorial();
					break;
				case TutorialABTestingType.SingleTutorial:
					m_BaseTutorial[i] = new SingleTutorial();
					break;
				case TutorialABTestingType.AllTutorials:
					m_BaseTutorial[i] = new AllTutorials();
					break;
			}
		}
	}

	public bool IsTutorialDone(int tutorialIndex)
	{
		// Every query below repeats this dispatch, and m_BaseTutorial is null until Start has run.
		return m_BaseTutorial[(int)TutorialABTesting].IsTutorialDone(tutorialIndex);
	}

	public TutorialPrefabInfoLinker HasIntroTutorial()
	{
		return m_BaseTutorial[(int)TutorialABTesting].HasIntroTutorial();
	}

	public TutorialPrefabInfoLinker CheckForTutorialCheat()
	{
		return m_BaseTutorial[(int)TutorialABTesting].CheckForTutorialCheat();
	}

	public TutorialPrefabInfoLinker GetTutorialInfoForIndex(int tutorialIndex)
	{
		return m_BaseTutorial[(int)TutorialABTesting].GetTutorialInfoForIndex(tutorialIndex);
	}

	public TutorialPrefabInfoLinker HasInstantTutorial()
	{
		return m_BaseTutorial[(int)TutorialABTesting].HasInstantTutorial();
	}

	public int GetNextTutorialIndex()
	{
		return m_BaseTutorial[(int)TutorialABTesting].GetNextTutorialIndex();
	}

	public bool IsThereTutorialEventRemaining()
	{
		return m_BaseTutorial[(int)TutorialABTesting].IsThereTutorialEventRemaining();
	}

	public void OnCallback(TutorialPrefabInfo.CallbackEnum callback)
	{
		// Most cases close the current tutorial page first. SignInFacebook closes it later through
		// OnLoginComplete, and RefillHearts only after saving.
		switch (callback)
		{
			case TutorialPrefabInfo.CallbackEnum.Close:
			{
				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialPopup) as TutorialPopup).ClosePrefab();
				ShowQuestionWindowIn();
				ShowEventTimer();
				break;
			}
			case TutorialPrefabInfo.CallbackEnum.SmallEventDetail:
			{
				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialPopup) as TutorialPopup).ClosePrefab();
				// The tutorial event is made current before the details window is added.
				Singleton<EventManager>.Instance.m_CurrentEvent = Singleton<EventManager>.Instance.m_TutorialCurrentEvent;
				Singleton<WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.EventDetailsWindow);
				EventDetailsWindow eventDetailsWindow = Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.EventDetailsWindow) as EventDetailsWindow;
				if (eventDetailsWindow != null)
				{
					// This call is the only difference from the EventDetail case below.
					eventDetailsWindow.SetFirstTuto();
				}

				MainMenuWindow mainMenu = Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.MainMenuWindow) as MainMenuWindow;
				if (mainMenu != null)
				{
					// The MainMenu and RefillHearts cases later call RestoreButtons on the same
					// window.
					mainMenu.RemoveButtons();
				}
				break;
			}
			case TutorialPrefabInfo.CallbackEnum.EventDetail:
			{
				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialPopup) as TutorialPopup).ClosePrefab();
				Singleton<EventManager>.Instance.m_CurrentEvent = Singleton<EventManager>.Instance.m_TutorialCurrentEvent;
				Singleton<WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.EventDetailsWindow);

				MainMenuWindow mainMenu = Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.MainMenuWindow) as MainMenuWindow;
				if (mainMenu != null)
				{
					mainMenu.RemoveButtons();
				}

				break;
			}
			case TutorialPrefabInfo.CallbackEnum.EventCompleted:
			{
				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialPopup) as TutorialPopup).ClosePrefab();
				Singleton<WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.TutorialEventCompletedPopup);
				// This may be null when no question window is open; it is passed on to Setup as
				// is.
				ShowQuestionWindow showQuestionWindow = Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialEventCompletedPopup) as TutorialEventCompletedPopup).Setup(false, showQuestionWindow);
				break;
			}
			case TutorialPrefabInfo.CallbackEnum.MainMenu:
			{
				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialPopup) as TutorialPopup).ClosePrefab();
				// The main menu is re-created when missing, so RestoreButtons below has a window
				// to act on.
				if (Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.MainMenuWindow) == null)
				{
					Singleton<WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.MainMenuWindow);
				}

				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.MainMenuWindow) as MainMenuWindow).RestoreButtons();
				break;
			}
			case TutorialPrefabInfo.CallbackEnum.EventResult:
			{
				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialPopup) as TutorialPopup).ClosePrefab();
				Singleton<WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.TutorialEventResultPopup);
				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialEventResultPopup) as TutorialEventResultPopup).Setup(TutorialEventResultPopup.ButtonType.Quit);
				ShowEventTimer();
				break;
			}
			case TutorialPrefabInfo.CallbackEnum.Revive:
			{
				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialPopup) as TutorialPopup).ClosePrefab();
				// This is the EventResult case with the Continue button type instead of Quit.
				Singleton<WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.TutorialEventResultPopup);
				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialEventResultPopup) as TutorialEventResultPopup).Setup(TutorialEventResultPopup.ButtonType.Continue);
				ShowEventTimer();
				break;
			}
			case TutorialPrefabInfo.CallbackEnum.NotifyMe:
			{
				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialPopup) as TutorialPopup).ClosePrefab();
				// The page is closed before the push permission request string is processed.
				Sony.Deeplinks.Process("requestPushPermission");
				break;
			}
			case TutorialPrefabInfo.CallbackEnum.RefillHearts:
			{
				// Lives go to LifeManager's maximum and the life timer restarts at the current
				// game time; the save runs before any window changes.
				Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LifeAmount = Singleton<LifeManager>.Instance.m_MaxLife;
				Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LifeTime = Singleton<GameplayManager>.Instance.GetCurrentTime();
				Singleton<ServerManager>.Instance.SaveGame();
				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialPopup) as TutorialPopup).ClosePrefab();

				DaltaZo.Window eventTimerWindow = Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.EventTimerWindow);
				DaltaZo.Window showQuestionWindow = Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ShowQuestionWindow);
				// Both windows are closed only when present, and then the main menu is shown with
				// its buttons restored.
				if (eventTimerWindow != null)
				{
					eventTimerWindow.Close(false);
				}
				if (showQuestionWindow != null)
				{
					showQuestionWindow.Close(false);
				}

				if (Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.MainMenuWindow) == null)
				{
					Singleton<WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.MainMenuWindow);
				}

				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.MainMenuWindow) as MainMenuWindow).RestoreButtons();

				break;
			}
			case TutorialPrefabInfo.CallbackEnum.SignInFacebook:
			{
				// The page stays open during login; OnLoginComplete then runs the MainMenu case,
				// which closes it.
				Singleton<FacebookManager>.Instance.Login(OnLoginComplete);
				break;
			}
			case TutorialPrefabInfo.CallbackEnum.Relay:
			{
				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialPopup) as TutorialPopup).ClosePrefab();
				Singleton<WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.TutorialEventResultPopup);
				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialEventResultPopup) as TutorialEventResultPopup).Setup(TutorialEventResultPopup.ButtonType.Relay);
				break;
			}
			case TutorialPrefabInfo.CallbackEnum.Swap:
			{
				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialPopup) as TutorialPopup).ClosePrefab();

				ShowQuestionWindow questionWindow = Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
				// Swap state changes only while a question window is open; the event timer is
				// shown either way.
				if (questionWindow != null)
				{
					// Swapping is turned on in the current event's rules before the HUD update
					// calls run.
					Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_AllowSwap = true;
					Singleton<HudManager>.Instance.UpdateSwap();
					Singleton<HudManager>.Instance.DisableSwapBtn(false);
					Singleton<HudManager>.Instance.RestoreButtons();
					questionWindow.StreakViewPlayAgainIN();
					questionWindow.StartSwapTutorial();
				}
				ShowEventTimer();
				break;
			}
			case TutorialPrefabInfo.CallbackEnum.Wrong:
			{
				(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.TutorialPopup) as TutorialPopup).ClosePrefab();

				ShowQuestionWindow questionWindow = Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
				if (questionWindow != null)
				{
					// The same guard as Swap applies, but here the question window resumes and
					// SaveLife runs instead of a swap tutorial.
					questionWindow.StreakViewPlayAgainIN();
					questionWindow.SaveLife();
					Singleton<HudManager>.Instance.RestoreButtons();
				}
				ShowEventTimer();
				break;
			}
		}
	}

	public void OnLoginComplete(FacebookManager.CBRESULT ao_Result, string ao_Error)
	{
		// The result and error are ignored, so success and failure both return to the main menu.
		OnCallback(TutorialPrefabInfo.CallbackEnum.MainMenu);
	}

	private void ShowEventTimer()
	{
		EventTimerWindow eventTimerWindow = Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.EventTimerWindow) as EventTimerWindow;
		// Nothing happens when the timer window is not open.
		if (eventTimerWindow != null)
		{
			eventTimerWindow.ShowEventTimer(true);
		}
	}

	private void ShowQuestionWindowIn()
	{
		Singleton<HudManager>.Instance.RestoreButtons();
	}

	public void OnTutorialFinish(int tutorialIndex)
	{
		// Progress is recorded first; the main menu is added, with its buttons restored, only when
		// it is not already open.
		m_BaseTutorial[(int)TutorialABTesting].OnTutorialFinish(tutorialIndex);

		if (Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.MainMenuWindow) == null)
		{
			Singleton<WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.MainMenuWindow);
			(Singleton<WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.MainMenuWindow) as MainMenuWindow).RestoreButtons();
		}
	}

    public bool CheckForTrigger(TutorialTrigger trigger)
	{
		// While a tutorial runs in the popup, the trigger goes to it; otherwise the first list
		// entry whose first page is Delayed and accepts the trigger starts the popup.
		if (m_TutorialPopup.IsInTutorial())
		{
			return m_TutorialPopup.CheckForTrigger(trigger);
		}

		for (int i = 0; i < m_TutorialsInfo.Count; i++)
		{
			// Only m_Ignore filters entries here; IsDone and the login condition are not
			// consulted, unlike in SingleTutorial's version.
			if (
				!m_TutorialsInfo[i].m_Ignore &&
				m_TutorialsInfo[i].m_TutorialPrefabInfos.Count > 0 &&
				m_TutorialsInfo[i].m_TutorialPrefabInfos[0].GetTutorialType() == TutorialType.Delayed &&
				m_TutorialsInfo[i].m_TutorialPrefabInfos[0].TestTrigger(trigger)
			)
			{
				m_TutorialPopup.Setup(m_TutorialsInfo[i]);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Intro and Instant pages are looked up by the strategies, and Delayed first pages are started
	/// by triggers.
	/// </summary>
	public enum TutorialType
	{
		None = 0,
		Intro,
		Instant,
		DelayedEvent,
		Delayed,
	}

	/// <summary>
	/// Each trigger is passed to CheckForTrigger and tested by an entry's first page.
	/// </summary>
	public enum TutorialTrigger
	{
		None = 0,
		EventCompleted,
		EventSelected,
		Wrongs,
		EventCompletedCount,
		EventCompletedCountWithLoggingToFacebook,
		EventCompletedCountWithoutLoggingToFacebook
	}

	/// <summary>
	/// Values double as indexes into m_BaseTutorial; a value added after AllTutorials falls outside
	/// the range check in TutorialABTesting and maps to NoTutorial.
	/// </summary>
	public enum TutorialABTestingType
	{
		Undefined = -1,
		NoTutorial = 0,
		SingleTutorial,
		AllTutorials,
	}

	public enum TutorialPrefabType
	{
		None = 0,
		MainMenu,
		SecondEvent,
		LivesAndSwap,
		Notification,
		SaveAndSocial,
		WellDone,
	}

    public enum IconType
    {
        None = 0,
        Swap,
        Arrow,
    }

	[Serializable]
	public class TutorialPrefabInfoLinker
	{
		public string m_TutorialName = string.Empty;
		/// <summary>
		/// AllTutorials compares this index with m_LastTutorialIndex, and GetNextTutorialIndex
		/// takes the smallest one among eligible entries.
		/// </summary>
		public int m_TutorialIndex = -1;
		public bool m_Ignore;
		/// <summary>
		/// Setting this requests the tutorial; CheckForTutorialCheat clears it when it returns the
		/// entry.
		/// </summary>
		public bool m_TriggerTutoCheat;
		public bool m_NeedToBeConnectedToFacebook;
		public List<TutorialPrefabInfo> m_TutorialPrefabInfos; // All tutorials pages

		public bool IsDone
		{
			get
			{
				// The answer goes through the manager, so it depends on the active strategy: under
				// NoTutorial every entry is done.
				return Singleton<TutorialManager>.Instance.IsTutorialDone(m_TutorialIndex);
			}
		}

		public bool ValidateFacebookCondition()
		{
			// True when no login is needed or the user is already logged in.
			return !m_NeedToBeConnectedToFacebook || Singleton<FacebookManager>.Instance.IsUserLoggedIn();
		}
	}
}
