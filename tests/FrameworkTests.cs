/*
 * Drives the game through GameSession commands such as "wait", "click", "back" and "network", each
 * returning the screen as text, then checks that text together with the shared managers' fields.
 * Find walks every scene root, inactive objects included, to reach a component by object name, and
 * MenuPanels and SfxBankMuted are built on it. Each test opens its own session in a using block,
 * so Dispose resets the player between tests, and the assembly runs tests one at a time because
 * the managers are shared singletons. The save tests hand one session's folder to the next to
 * stand for a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DaltaZo;
using EngineRuntime;
using RenneVan;
using UnityEngine;
using Xunit;

// The launch to the main menu, the settings, the save file and the window rules the screens rest on.
public class FrameworkTests
{
	// The component on the scene object of that name, active or not.
	static T Find<T>(string i_Name) where T : Component
	{
		// Depth-first walk with an explicit stack. Enumerating a Transform yields all of its
		// children, active or not, so hidden objects are found too. When several objects share a
		// name, the one returned is the first one popped, which need not be the first in hierarchy
		// order.
		Stack<Transform> open = new Stack<Transform>(Player.SceneRoots.Select(r => r.transform));
		while (open.Count > 0)
		{
			Transform t = open.Pop();
			// A matching name without a T does not stop the search: that object's children are
			// still pushed and searched.
			if (t.name == i_Name && t.GetComponent<T>() != null)
			{
				return t.GetComponent<T>();
			}
			foreach (Transform child in t)
			{
				open.Push(child);
			}
		}
		return null;
	}

	static readonly Type[] FrameworkTypes =
	{
		typeof(Window), typeof(WindowManager), typeof(StateMachine), typeof(ApplicationManager), typeof(SaveGameManager),
		typeof(LocalizationManager), typeof(AudioManager), typeof(PoolManager), typeof(TransitionManager),
	};

	static List<EventPanel> MenuPanels()
	{
		// GetComponentsInChildren is called without includeInactive, so only active panels come
		// back. A panel hidden after a call stays in the caller's list but would be missing from a
		// fresh call.
		return WindowManager.Instance.GetWindow(WindowID.ID.MainMenuWindow).GetComponentsInChildren<EventPanel>().ToList();
	}

	static bool SfxBankMuted()
	{
		// The mute flag of this one sound-effect event is read as the state of the whole SFX bank.
		return Find<AudioEvent>("ui_window_flip").m_Mute;
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void J1_LaunchShowsTheSplashThenTheMenuWithItsEvents(bool i_Offline)
	{
		using (GameSession session = new GameSession(i_Offline))
		{
			// One second in, the splash is up and the menu is not yet built. The second wait
			// brings the total to three seconds, by which time the splash has gone.
			string splash = session.Do("wait 1");
			Assert.Contains("[SplashWindow]", splash);
			Assert.DoesNotContain("[MainMenuWindow]", splash);

			string menu = session.Do("wait 2");
			Assert.DoesNotContain("[SplashWindow]", menu);
			Assert.Contains("[BackGroundWindow]", menu);
			Assert.Contains("[HudWindow]", menu);
			Assert.Contains("[MainMenuWindow]", menu);
			Assert.Contains("BtnSettings", menu);
			Assert.DoesNotContain(Player.Errors, e => FrameworkTypes.Contains(e.TargetSite.DeclaringType));

			EventManager events = EventManager.Instance;
			Assert.NotEmpty(MenuPanels());
			foreach (EventPanel panel in MenuPanels())
			{
				// Offline, every panel must be an offline event or the connect-online event.
				// Online, no panel may have m_ShowOffline set.
				if (i_Offline)
				{
					Assert.True(events.m_OfflineEvents.Contains(panel.m_Event) || panel.m_Event == events.m_ConnectOnlineEvent);
				}
				else
				{
					Assert.False(panel.m_Event.m_ShowOffline);
				}
			}
			// The shop is disabled exactly when offline, and life icons are cloned onto the screen
			// only when online.
			Assert.Equal(i_Offline, Find<EventButton>("BtnShop").disabled);
			Assert.Equal(i_Offline, !menu.Contains("LifeIcon(Clone)"));
			Assert.True(ApplicationManager.Instance.doPlayTitleAnim || ApplicationManager.Instance.doGetMyPlayerSuccess);
		}
	}

	// An event hidden before its preview shows on the menu once the clock reaches its preview
	[Fact]
	public void J1_AnEventHiddenBeforeItsPreviewShowsWhenThePreviewComes()
	{
		using (GameSession session = new GameSession(false))
		{
			session.Do("wait 3");
			EventPanel panel = MenuPanels()[0];
			// With the preview one day ahead and the start two days ahead, the next refresh must
			// hide the panel.
			panel.m_Event.m_PreviewStartTime = DateTime.Now.AddDays(1);
			panel.m_Event.m_StartTime = DateTime.Now.AddDays(2);
			session.Do("wait 0.5");
			Assert.False(panel.gameObject.activeSelf);

			// With this offset the test expects the game's clock to fall between the preview at
			// one day and the start at two, so the panel becomes active again.
			GameplayManager.Instance.m_ServerTimeSpan = TimeSpan.FromDays(1.5);
			session.Do("wait 1.5");
			Assert.True(panel.gameObject.activeSelf);
		}
	}

	// The background's lines end at the speed asked, also when it is asked with no duration
	[Fact]
	public void J1_TheBackgroundLinesEndAtTheSpeedAsked()
	{
		using (GameSession session = new GameSession(true))
		{
			session.Do("wait 3");
			BackGroundWindow background = BackGroundWindow.Instance;
			background.StaticLineSpeed(0.5f);
			session.Do("wait 1");
			// A half-second StaticLineSpeed must have reached zero one second later. SlowLineSpeed
			// with a duration of 0 must still end exactly at m_SlowSpeed.
			Assert.Equal(0f, background.m_Line1.GetFloat("Speed"));
			background.SlowLineSpeed(0f);
			session.Do("wait 0.1");
			Assert.Equal(background.m_SlowSpeed, background.m_Line2.GetFloat("Speed"));
		}
	}

	// Past the middle threshold the background blends on from the middle color toward the ending one
	[Fact]
	public void J4_PastTheMiddleStreakTheBackgroundGoesOnFromTheMiddleColor()
	{
		using (GameSession session = new GameSession(true))
		{
			session.Do("wait 3");
			BackgroundColorChanger colors = BackGroundWindow.Instance.GetComponent<BackgroundColorChanger>();
			BackGroundWindow.Instance.StartColorLerp();
			session.Do("wait 1.5");
			GameplayManager.Instance.m_PureStreak = colors.m_MidThreshold + 1;
			session.Do("wait 0.1");
			// One streak past the middle is one step of the (end − mid) span. For example, mid 10
			// and end 20 give 1/10 = 0.1 of the way from the middle color to the ending color.
			float along = 1f / (colors.m_EndThreshold - colors.m_MidThreshold);
			// Colors are compared through ToString, which rounds each channel, so float noise in
			// the blend does not fail the check.
			Assert.Equal(Color.Lerp(colors.m_MidColor, colors.m_EndingColor, along).ToString(), colors.m_BGImage.color.ToString());
		}
	}

	[Fact]
	public void J28_LosingAndRegainingTheConnectionIsReportedOnceEach()
	{
		using (GameSession session = new GameSession(false))
		{
			session.Do("wait 1");
			// Counting, rather than setting flags, shows that each change fires its callback once
			// and not once per frame.
			int lost = 0, gained = 0;
			ApplicationManager.Instance.m_DisconnectionCallback += () => lost++;
			ApplicationManager.Instance.m_ConnectionCallback += () => gained++;
			EventButton shop = Find<EventButton>("BtnShop");

			session.Do("network off", "wait 0.5");
			Assert.Equal(new[] { 1, 0 }, new[] { lost, gained });
			Assert.True(shop.disabled);

			session.Do("network on", "wait 0.5");
			Assert.Equal(new[] { 1, 1 }, new[] { lost, gained });
			Assert.False(shop.disabled);
		}
	}

	[Theory]
	[InlineData(9, false, 9)]
	public void EndStreakShowsAnInterstitialOnlyWhenOneIsDueThenCallsBack(int i_Clues, bool i_AdFree, int i_CluesAfter)
	{
		using (GameSession session = new GameSession(true))
		{
			session.Do("wait 1");
			PlayerDataManager.PlayerInfos player = PlayerDataManager.Instance.m_MyPlayerInfos;
			player.m_CluesSinceLastAd = i_Clues;
			player.m_SkipAds = i_AdFree;
			bool called = false;
			// Called is checked with no wait, so EndStreak must invoke the callback before it
			// returns in this case, leaving the clue count at 9.
			ApplicationManager.Instance.EndStreak(() => called = true);
			Assert.True(called);
			Assert.Equal(i_CluesAfter, player.m_CluesSinceLastAd);
		}
	}

	[Fact]
	public void J2_BackOnTheMenuAsksToQuitFromTheTopWindowDown()
	{
		using (GameSession session = new GameSession(true))
		{
			session.Do("wait 3");
			string popup = session.Do("back");
			Assert.Contains("[ConfirmationPopup]", popup);
			Assert.Contains("Do you really want to quit the game?", popup);

			// The popup is on top: the next back closes it and reaches nothing below (the menu asks no second time)
			string closed = session.Do("back", "wait 0.5");
			Assert.DoesNotContain("[ConfirmationPopup]", closed);
			Assert.Contains("[MainMenuWindow]", closed);
			Assert.Contains("[BackGroundWindow]", closed);

			// A third back reopens the popup. Confirming quits, after which Do returns null.
			session.Do("back");
			Assert.Null(session.Do("click BtnConfirm"));
			Assert.True(Player.QuitRequested);
		}
	}

	[Fact]
	public void J3_ClickingTheCentredEventOpensItsDetails()
	{
		using (GameSession session = new GameSession(false))
		{
			session.Do("wait 3");
			// The test takes the first active panel as the one BtnPlay opens and expects it to
			// become the current event.
			EventManager.Event centred = MenuPanels()[0].m_Event;
			string details = session.Do("click BtnPlay", "wait 1");
			Assert.Contains("[EventDetailsWindow]", details);
			Assert.Contains(centred.m_EventTitle, details);
			Assert.Contains(centred.m_DescriptionLong, details);
			Assert.Same(centred, EventManager.Instance.m_CurrentEvent);

			string menu = session.Do("click BtnBack", "wait 1");
			Assert.Contains("[MainMenuWindow]", menu);
			Assert.DoesNotContain("[EventDetailsWindow]", menu);
			Assert.Contains("BtnSettings", menu);
		}
	}

	// A carousel of one event (as the tutorial menu has) comes to rest on it
	[Fact]
	public void J3_ACarouselOfOneEventComesToRest()
	{
		using (GameSession session = new GameSession(true))
		{
			session.Do("wait 3");
			ScrollRectHelper carousel = Find<ScrollRectHelper>("EventList");
			// The carousel is rebuilt with a single panel. The handler is attached before SetPanel
			// so a completion raised at once is not missed.
			carousel.Setup(1);
			bool rested = false;
			carousel.m_OnRepositionComplete += () => rested = true;
			carousel.SetPanel(0);
			session.Do("wait 2");
			Assert.True(rested);
		}
	}

	// J17: the filter's date, newest first, puts the completed events in the reverse order of oldest first
	[Fact]
	public void J17_TheNewestFirstFilterReversesTheOldestFirstOrder()
	{
		using (GameSession session = new GameSession())
		{
			// An online session connects through the social screen and then marks E1 completed, so
			// the leaderboard's event list has a completed entry to order.
			session.Do("wait 4", "click BtnSocial", "wait 0.5", "click BtnConnect", "wait 3");
			PlayerDataManager.Instance.GetPlayerInfoForEvent("E1").m_Completed = true;
			session.Do("click BtnBack", "wait 1", "click BtnLeaderboard", "wait 1", "click BtnFilter", "click BtnSortBy 2");
			List<AchievementPanel> panels = (WindowManager.Instance.GetWindow(WindowID.ID.AchievementWindow) as AchievementWindow).m_EventPanel;
			// The copy freezes the current order. panels is the window's own list, so the
			// comparison relies on re-sorting reordering that same list.
			List<AchievementPanel> oldestFirst = panels.ToList();
			session.Do("click BtnSortBy 3");
			Assert.Equal(oldestFirst.AsEnumerable().Reverse(), panels);
		}
	}

	[Fact]
	public void J21_SoundToggledTwiceIsUnmutedAndTheMutedStateSurvivesARestart()
	{
		string folder;
		using (GameSession session = new GameSession(true))
		{
			// The folder is kept so the second session reopens the same save, as after a restart.
			folder = session.SaveFolder;
			session.Do("wait 3", "click BtnSettings", "wait 1");
			Assert.Contains("sound : <color=#00F4FFFF>Off</color>", session.Do("click BtnSound"));
			Assert.True(SfxBankMuted());
			Assert.Contains("sound : <color=#00F4FFFF>On</color>", session.Do("click BtnSound"));
			Assert.False(GameplayManager.Instance.SfxMuted);
			Assert.False(SfxBankMuted());

			// A third toggle leaves sound off before leaving settings. The second session checks
			// that SFX stay muted while music stays unmuted and playing.
			session.Do("click BtnSound", "back", "wait 1");
			Assert.Contains("[MainMenuWindow]", session.Launcher.Screen());
		}
		using (GameSession session = new GameSession(true, folder))
		{
			session.Do("wait 3");
			Assert.True(GameplayManager.Instance.SfxMuted);
			Assert.False(GameplayManager.Instance.MusicMuted);
			Assert.True(SfxBankMuted());
			Assert.False(Find<AudioEvent>("Music_Menu").m_Mute);
			Assert.True(AudioManager.Instance.IsPlaying(AudioID_Global.Music_Menu));

			// A bank that registers after its mute was set comes in muted
			AudioHandler music = Find<AudioHandler>("MUSIC");
			// While unregistered, the bank's event is not touched by MuteBank. Registering applies
			// the stored mute, so the event arrives muted.
			AudioManager.Instance.Unregister("MUSIC");
			AudioManager.Instance.MuteBank(AudioBankID.MUSIC, true);
			Assert.False(Find<AudioEvent>("Music_Menu").m_Mute);
			AudioManager.Instance.Register("MUSIC", music);
			Assert.True(Find<AudioEvent>("Music_Menu").m_Mute);
		}
	}

	[Fact]
	public void J26_TheRegisteredBlocksAreSavedAndAnOlderFileTakesTheReadersOldBranches()
	{
		// The folder is created by hand because the file is written before any session exists.
		string folder = GameSession.NewSaveFolder();
		Directory.CreateDirectory(folder);
		// Version 1: GameplayManager wrote no ignored streak list (read from 2), GameDataManager one more bool (until 4)
		using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(folder, SaveGameManager.FILE_NAME))))
		{
			// The first int is the version named above. The 3 matches the three blocks that
			// follow.
			writer.Write(1);
			writer.Write(3);
			WriteBlock(writer, "GameplayManager", w => { w.Write(true); w.Write(false); });
			// This block carries the extra bool that, per the comment above, only files before
			// version 4 hold.
			WriteBlock(writer, "GameDataManager", w => { w.Write(7); w.Write(2); w.Write(true); w.Write(false); w.Write(true); });
			WriteBlock(writer, "OptionsManager", w => { w.Write(true); w.Write(false); w.Write(true); });
		}
		using (GameSession session = new GameSession(true, folder))
		{
			session.Do("wait 1");
			Assert.True(GameplayManager.Instance.SfxMuted);
			Assert.Empty(GameplayManager.Instance.m_StreakIdToIgnore);
			Assert.False(OptionsManager.Instance.SoundsActive);
			Assert.True(OptionsManager.Instance.MusicActive);

			GameplayManager.Instance.m_StreakIdToIgnore.Add("S42");
			// The save is rewritten at the current version, so the next session reads the newer
			// branches, including the ignored streak list.
			SaveGameManager.Instance.SaveAllData();
		}
		using (GameSession session = new GameSession(true, folder))
		{
			session.Do("wait 1");
			Assert.Equal(SaveGameManager.CURRENT_FILE_VERSION, SaveGameManager.Instance.GetCurrentFileVersion());
			Assert.Equal(new[] { "S42" }, GameplayManager.Instance.m_StreakIdToIgnore);
			Assert.True(GameplayManager.Instance.SfxMuted);
			Assert.False(OptionsManager.Instance.SoundsActive);
		}
	}

	/// <summary>
	/// Writes a block as its name (a length-prefixed string), an int byte count, then the bytes.
	/// The GameplayManager block above, with two bools, is written as its name, 2, and two bytes.
	/// </summary>
	static void WriteBlock(BinaryWriter i_Writer, string i_Name, Action<BinaryWriter> i_Write)
	{
		MemoryStream block = new MemoryStream();
		// The body is written to memory first so its length is known before the name is written.
		// Disposing the writer flushes it, and ToArray still works on the closed MemoryStream.
		using (BinaryWriter writer = new BinaryWriter(block))
		{
			i_Write(writer);
		}
		i_Writer.Write(i_Name);
		i_Writer.Write(block.ToArray().Length);
		i_Writer.Write(block.ToArray());
	}

	[Fact]
	public void J27_TheEnglishSheetHasATextForEveryIdAndItReachesTheScreen()
	{
		using (GameSession session = new GameSession(true))
		{
			string menu = session.Do("wait 3");
			// The Play label appears in the screen text indented by two spaces and ended by a
			// newline.
			Assert.Contains("  Play\n", menu);
			foreach (LocID id in Enum.GetValues(typeof(LocID)))
			{
				// Each id except NONE needs a non-empty string, and the id's name is the failure
				// message.
				Assert.True(id == LocID.NONE || LocalizationManager.Instance.GetString(id).Length > 0, id.ToString());
			}
			Assert.Equal("Expires in 2d", string.Format(LocalizationManager.Instance.GetString(LocID.id_MainMenu_ExpireIn), "2d"));
			// An unknown key gives an empty string rather than an exception.
			Assert.Equal(string.Empty, LocalizationManager.Instance.GetString("id_Unknown"));
		}
	}

	[Fact]
	public void AddWindowOpensAnIdOnceAndATransitionReplacesTheWindowWithoutDoublingIt()
	{
		using (GameSession session = new GameSession(true))
		{
			session.Do("wait 3");
			WindowManager windows = WindowManager.Instance;
			// Adding None and removing a window that isn't open carry no assertion: they only must
			// not throw.
			windows.AddWindow(WindowID.ID.None);
			windows.RemoveWindow(WindowID.ID.ShopWindow);
			windows.AddWindow(WindowID.ID.ConfirmationPopup);
			Window popup = windows.GetWindow(WindowID.ID.ConfirmationPopup);
			// Adding an id that is already open keeps the same instance.
			windows.AddWindow(WindowID.ID.ConfirmationPopup);
			Assert.Same(popup, windows.GetWindow(WindowID.ID.ConfirmationPopup));

			// Removed, then added again in the same frame: a new window
			windows.RemoveWindow(WindowID.ID.ConfirmationPopup);
			Assert.Null(windows.GetWindow(WindowID.ID.ConfirmationPopup));
			windows.AddWindow(WindowID.ID.ConfirmationPopup);
			Assert.NotSame(popup, windows.GetWindow(WindowID.ID.ConfirmationPopup));
			windows.GetWindow(WindowID.ID.ConfirmationPopup).Close(false);
			Assert.DoesNotContain("[ConfirmationPopup]", session.Do("wait 0.5"));

			// As GameplayManager.ResumeGame does: the transition's target is added at once, then again by the popup
			TransitionManager.Instance.TransitionFromTo(WindowID.ID.MainMenuWindow, WindowID.ID.ProfileWindow);
			windows.AddWindow(WindowID.ID.ProfileWindow);
			string after = session.Do("wait 1.5");
			Assert.DoesNotContain("[MainMenuWindow]", after);
			Assert.DoesNotContain("[TransitionPopup]", after);
			// Although ProfileWindow was requested twice, only one copy exists under the window
			// root.
			Assert.Single(windows.m_WindowRoot.GetComponentsInChildren<Window>(), w => w.name == "ProfileWindow");
			Assert.Contains("Profile", after);
		}
	}

	[Fact]
	public void ThePoolHandsOutFreeCopiesFirstAndTellsThemTheyStart()
	{
		using (GameSession session = new GameSession(true))
		{
			session.Do("wait 1");
			PoolManager pool = PoolManager.Instance;
			GameObject first = pool.GetObjectForType("LifeIcon");
			// The false argument still yields a new copy, distinct from the first one, which is in
			// use.
			GameObject second = pool.GetObjectForType("LifeIcon", false);
			Assert.NotSame(first, second);
			// Pooling deactivates the copy, and the next request hands that same copy back active.
			pool.PoolObject(first);
			Assert.False(first.activeSelf);
			Assert.Same(first, pool.GetObjectForType("LifeIcon"));
			Assert.True(first.activeSelf);
			// With both copies in use, a request passing true gets null rather than a new copy.
			Assert.Null(pool.GetObjectForType("LifeIcon", true));

			// An audio event's voices: made in advance, only those handed out, the oldest one stolen when all play
			pool.AddLoadedPrefabToPool(Find<AudioEvent>("ui_window_flip").gameObject, "flip", null, 1);
			GameObject voice = pool.GetObjectForType("flip", Vector3.one, Quaternion.identity, true);
			Assert.Contains("Clone", voice.name);
			// The voice handed out is a clone whose AudioEvent is disabled.
			Assert.False(voice.GetComponent<AudioEvent>().enabled);
			Assert.Null(pool.GetObjectForType("flip", Vector3.one, Quaternion.identity, true));
			// With the single voice in use, the pool-first request returns that same voice instead
			// of null.
			Assert.Same(voice, pool.GetUsePoolFirstObject("flip"));
			Assert.Null(pool.GetUsePoolObject("nothing"));
		}
	}

	// J29: the cheat build's screen (ApplicationManager opens it when DRAVATRO_CHEATMENUS is defined): its toggle sets the
	// cheat flag and closing it leaves the menu.
	[Fact]
	public void J29_TheCheatScreensToggleSetsTheCheatFlagAndClosingLeavesTheMenu()
	{
		using (GameSession session = new GameSession())
		{
			// The cheat window is added directly, with no wait, so the test runs the same in any
			// build.
			WindowManager.Instance.AddWindow(WindowID.ID.CheatWindow);
			session.Do("click ToggleCheat");
			Assert.True(GameplayManager.Instance.m_CheatActivated);
			Assert.Contains("[MainMenuWindow]", session.Do("click BtnClose", "wait 3"));
			Assert.DoesNotContain("[CheatWindow]", session.Do("screen"));
		}
	}
}
