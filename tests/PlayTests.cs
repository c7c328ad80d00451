/*
 * Drives the play loop end to end through GameSession, whose Do runs commands such as "click X"
 * and "wait N" and returns the visible screen as text. Each test checks that text and the state of
 * the singleton managers. The helpers build the usual starting points in order: Menu opens a
 * session on the menu, Play opens an event's question screen, Right and Checkpoint move the streak
 * forward, EndToResult reaches the result popup, and NoLives empties the lives. Tests also set
 * manager fields directly, on Me, GameplayManager and EventManager, to force cases such as a due
 * ad or an expired timer.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DaltaZo;
using EngineRuntime;
using UnityEngine;
using Xunit;
using static GameSession;

// The play loop (J4-J13, J18, J20) through the start: the menu, the event's details, the question screen and its popups.
public class PlayTests
{
	/// <summary>
	/// Shorthand for the gameplay singleton read throughout the tests.
	/// </summary>
	static GameplayManager Gameplay { get { return GameplayManager.Instance; } }

	// A session on the menu, the game-types tutorial already seen.
	static GameSession Menu(string i_Folder = null)
	{
		// Passing an earlier session's SaveFolder lets the new session find that session's saved
		// game, as J13 does.
		GameSession session = new GameSession(false, i_Folder);
		// The pref is set before the wait so that the game-types tutorial does not open over the
		// menu.
		PlayerPrefs.SetInt("SeenTut_" + TutorialType.GAMETYPES, 1);
		session.Do("wait 5");
		return session;
	}

	// Taps the menu's panel of that event (E1, the centred one, through BtnPlay), then the details' BtnPlay; returns the first clue.
	static string Play(GameSession i_Session, string i_EventID = "E1")
	{
		// Looks up the menu's panel for that event ID among the EventPanels; First throws if no
		// panel has the ID.
		EventPanel panel = WindowManager.Instance.GetWindow(WindowID.ID.MainMenuWindow).GetComponentsInChildren<EventPanel>().First(p => p.m_Event.m_ID == i_EventID);
		panel.OnClickEvent();
		// Returns the screen after the question screen has had 3 s to appear.
		return i_Session.Do("wait 1", "click BtnPlay", "wait 3");
	}

	static string Right(GameSession i_Session, int i_Count = 1)
	{
		string screen = null;
		for (int i = 0; i < i_Count; ++i)
		{
			// AnswerButton(true) names the button holding the right answer, and the 3 s wait lets
			// the next clue load before the next click.
			screen = i_Session.Do("click " + GameSession.AnswerButton(true), "wait 3");
		}
		return screen;
	}

	// Four right answers, the daily double, its checkpoint counted up (on the clock: its counter runs on real time), resume shown.
	static string Checkpoint(GameSession i_Session)
	{
		// Right's last 3 s wait plus this 2 s wait gives 5 s, which covers the 1.5 + 3.5 s that J6
		// shows the daily double overlay keeps the answer buttons hidden.
		Right(i_Session, 4);
		i_Session.Do("wait 2");
		Assert.Contains("[DDCheckpointPopup]", i_Session.Do("click " + GameSession.AnswerButton(true), "wait 5"));
		// Simulated waits do not move the checkpoint counter, so real time has to pass before the
		// resume button is shown.
		Thread.Sleep(1200);
		return i_Session.Do("wait 1");
	}

	// A wrong answer ends the streak, on to the result popup.
	static void EndToResult(GameSession i_Session)
	{
		// After the wrong answer, 2 s bring up the continue popup; End leads to the challenge
		// popup, and Next leads to the result popup.
		i_Session.Do("click " + GameSession.AnswerButton(false), "wait 2", "click BtnEnd", "wait 1", "click BtnNext", "wait 2");
	}

	// No lives, and none due before the test is over.
	static void NoLives()
	{
		// Lives drop to 0, and the next life is due one full life timer from now, so no life comes
		// back during the test.
		Me.m_LifeAmount = 0;
		Me.m_LifeTime = Gameplay.GetCurrentTime().AddSeconds(LifeManager.Instance.m_LifeTimerSec);
		// Marking the out-of-lives tutorial as seen lets the out-of-lives popup show directly.
		PlayerPrefs.SetInt("SeenTut_" + TutorialType.OUTOFLIVES, 1);
	}

	static string SaveFile(GameSession i_Session)
	{
		// The checkpoint save lives under the session's own folder, so each session's save stays
		// separate from the others'.
		return Path.Combine(i_Session.SaveFolder, "SavedGame", "SavedGame.txt");
	}

	[Fact]
	public void J4_PlayingASoloGamePaysItsLivesAndOpensTheQuestionScreen()
	{
		using (GameSession session = Menu())
		{
			int lives = Me.m_LifeAmount;
			string screen = Play(session);
			// Starting a solo game costs exactly one life.
			Assert.Equal(lives - 1, Me.m_LifeAmount);
			Assert.Contains("[ShowQuestionWindow]", screen);
			Assert.Contains(GameDataManager.Instance.m_CurrentQuestion.m_Category, screen);
			Assert.Contains("$" + GameDataManager.Instance.m_CurrentQuestion.m_Value, screen);
			Assert.All(GameDataManager.Instance.m_CurrentQuestion.m_AnswersChoice, a => Assert.Contains(a.m_AnswerChoice, screen));
			Assert.Contains("buttons: BtnAnswer0, BtnAnswer1, BtnAnswer2, BtnAnswer3", screen);
		}
		using (GameSession session = Menu())
		{
			NoLives();
			string screen = Play(session);
			Assert.Contains("[OutOfLivesPopup]", screen);
			Assert.DoesNotContain("[ShowQuestionWindow]", screen);
			Assert.Equal(0, Me.m_LifeAmount);
			// Going back from the out-of-lives popup returns to the menu without starting a game.
			Assert.Contains("[MainMenuWindow]", session.Do("back", "wait 2"));
		}
	}

	[Fact]
	public void J5_RightAnswersRaiseTheStreakAndTheDollarsAndAWrongOneOpensTheContinuePopup()
	{
		using (GameSession session = Menu())
		{
			Play(session);
			int value = GameDataManager.Instance.m_CurrentQuestion.m_Value;
			string clue = GameDataManager.Instance.m_CurrentQuestion.m_Clue;
			// The "Good!" feedback is checked within 0.2 s, before the 3 s wait replaces it with
			// the next clue.
			Assert.Contains("Good!", session.Do("click " + GameSession.AnswerButton(true), "wait 0.2"));
			string screen = session.Do("wait 3");
			Assert.Equal(1, Gameplay.m_Streak);
			// Dollars gained equal the value of the one clue answered, and the clue count is 1.
			Assert.Equal(value, EventManager.Instance.m_CurrentEvent.DollarGained);
			Assert.Equal(1, EventManager.Instance.m_CurrentEvent.m_ClueAmount);
			Assert.Contains("$" + value, screen);
			Assert.NotEqual(clue, GameDataManager.Instance.m_CurrentQuestion.m_Clue);
			Assert.Contains(GameDataManager.Instance.m_CurrentQuestion.m_Category, screen);

			// The right answer is read before the wrong click because the feedback screen shows
			// it.
			string good = GameDataManager.Instance.GetGoodChoice().m_AnswerChoice;
			screen = session.Do("click " + GameSession.AnswerButton(false), "wait 0.5");
			Assert.Contains("Wrong!", screen);
			Assert.Contains(good, screen);
			screen = session.Do("wait 2");
			Assert.Contains("[EventContinuePopup]", screen);
			Assert.Contains("buttons: BtnRevive, BtnRelay, BtnEnd", screen);
			// A wrong answer leaves the streak at 1 while the continue popup is open.
			Assert.Equal(1, Gameplay.m_Streak);
			Assert.Equal(1, EventManager.Instance.m_CurrentEvent.m_WrongAnswerAmount);
		}
	}

	[Fact]
	public void J6_TheFifthClueIsADailyDoubleAndItsCheckpointSavesTheGame()
	{
		using (GameSession session = Menu())
		{
			Play(session);
			// Play then three right answers leaves the streak at 3, and the fourth clue is not yet
			// a daily double.
			Right(session, 3);
			Assert.False(Gameplay.IsDailyDouble());
			// The fourth right answer makes the fifth clue the daily double, and 1.5 s later its
			// overlay is up.
			string screen = session.Do("click " + GameSession.AnswerButton(true), "wait 1.5");
			Assert.True(Gameplay.IsDailyDouble());
			int swaps = Me.m_SkipAmount;
			Assert.Contains("[DailyDoubleOverlay]", screen);
			Assert.DoesNotContain("BtnAnswer0", screen);
			// After 3.5 s more, the overlay has gone and the answer buttons are back.
			Assert.Contains("BtnAnswer0", session.Do("wait 3.5"));

			screen = session.Do("click " + GameSession.AnswerButton(true), "wait 5");
			Assert.Contains("[DDCheckpointPopup]", screen);
			// The checkpoint popup shows the reward, and the swap count rises by exactly one.
			Assert.Contains("+1 Swap", screen);
			Assert.Equal(swaps + 1, Me.m_SkipAmount);
			// The save file is JSON, and the test expects it to hold the fields gamedata, gameid
			// and gameover.
			JSONObject save = JSONObject.Create(File.ReadAllText(SaveFile(session)));
			Assert.True(save.HasField("gamedata") && save.HasField("gameid") && save.HasField("gameover"));
			Assert.Equal(5, Gameplay.m_LastCheckpointStreak);

			// Resuming deletes the save file, keeps the streak at 5 and ends the daily double.
			Thread.Sleep(1200);
			screen = session.Do("wait 1", "click BtnResume", "wait 3");
			Assert.DoesNotContain("[DDCheckpointPopup]", screen);
			Assert.Contains("BtnAnswer0", screen);
			Assert.False(File.Exists(SaveFile(session)));
			Assert.Equal(5, Gameplay.m_Streak);
			Assert.False(Gameplay.IsDailyDouble());
		}
	}

	[Fact]
	public void J7_ASwapChangesTheClueAndSpendsASwapAndWithoutSwapsThePopupPausesTheGame()
	{
		using (GameSession session = Menu())
		{
			Play(session);
			Right(session);
			int swaps = Me.m_SkipAmount;
			string clue = GameDataManager.Instance.m_CurrentQuestion.m_Clue;
			// A swap costs one swap and loads a new clue, and the streak stays at 1.
			string screen = session.Do("click BtnSwap", "wait 3");
			Assert.Equal(swaps - 1, Me.m_SkipAmount);
			Assert.NotEqual(clue, GameDataManager.Instance.m_CurrentQuestion.m_Clue);
			Assert.Contains(GameDataManager.Instance.m_CurrentQuestion.m_Category, screen);
			Assert.Equal(1, Gameplay.m_Streak);

			// With no swaps left, the swap button opens a popup that sets timeScale to 0; closing
			// it sets timeScale back to 1.
			Me.m_SkipAmount = 0;
			Assert.Contains("[OutOfSwapsPopup]", session.Do("click BtnSwap", "wait 1"));
			Assert.Equal(0f, Time.timeScale);
			Assert.DoesNotContain("[OutOfSwapsPopup]", session.Do("click BtnBack", "wait 1"));
			Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void J8_J18_AReviveSpendsLivesAndGoesOnAndWithoutLivesTheVideoGivesTheLife()
	{
		using (GameSession session = Menu())
		{
			Play(session);
			Right(session);
			int lives = Me.m_LifeAmount;
			// Waiting 20.5 s without answering runs the clue's timer out.
			Assert.Contains("Time's up!", session.Do("wait 20.5"));
			// A revive costs one life, counts one save used and returns to the clue with the
			// streak kept at 1.
			string screen = session.Do("wait 2", "click BtnRevive", "wait 3");
			Assert.Equal(lives - 1, Me.m_LifeAmount);
			Assert.Equal(1, EventManager.Instance.m_CurrentEvent.m_SaveUsed);
			Assert.DoesNotContain("[EventContinuePopup]", screen);
			Assert.Contains("BtnAnswer0", screen);
			Assert.Equal(1, Gameplay.m_Streak);

			// With no lives, a revive opens the out-of-lives popup instead, and watching the video
			// continues the game with lives still at 0 and a second save counted.
			NoLives();
			screen = session.Do("click " + GameSession.AnswerButton(false), "wait 2", "click BtnRevive", "wait 1");
			Assert.Contains("[OutOfLivesPopup]", screen);
			screen = session.Do("click BtnWatchVideo", "wait 3");
			Assert.DoesNotContain("[OutOfLivesPopup]", screen);
			Assert.Equal(0, Me.m_LifeAmount);
			Assert.Equal(2, EventManager.Instance.m_CurrentEvent.m_SaveUsed);
			Assert.Contains("BtnAnswer0", screen);
		}
	}

	[Fact]
	public void J9_TheEndLeadsToTheChallengeAndResultPopupsWithTheBestScoreAndMedal()
	{
		using (GameSession session = Menu())
		{
			// The sum of streaks is preset to 8 and the completed count to 1, so the run of 2 must
			// give 8 + 2 = 10 and a count of 2.
			PlayerDataManager.Instance.GetPlayerInfoForEvent("E1").m_SumOfStreak = 8;
			Me.m_EventCompleted = 1; // the tutorial event's
			Play(session);
			Right(session, 2);
			string screen = session.Do("click " + GameSession.AnswerButton(false), "wait 2", "click BtnEnd", "wait 1");
			Assert.Contains("[EventChallengePopup]", screen);
			Assert.Contains("New best!", screen);
			PlayerDataManager.PlayerInfos.PlayerEventInfos infos = PlayerDataManager.Instance.GetPlayerInfoForEvent("E1");
			Assert.Equal(2, infos.m_EventScore);
			Assert.Equal(2, infos.m_BestStreak);
			Assert.Equal(10, infos.m_SumOfStreak);
			// A streak of 2 earns a medal value of 1 here.
			Assert.Equal(1, infos.m_Medal);
			Assert.Equal(2, Me.m_EventCompleted);

			screen = session.Do("click BtnNext", "wait 2");
			// Opening the result popup logs an engagement for the leaderboards tutorial.
			Assert.Contains(DeltaDNA.Singleton<DeltaDNA.DDNA>.Instance.m_Engagements, e => e.DecisionPoint == "Tutorials" && (string)e.Parameters["tutorialType"] == "LEADERBOARDS");
			Assert.Contains("[EventResultPopup]", screen);
			Assert.Contains("Streak Classic", screen);
			Assert.Contains("buttons: BtnGlobal, BtnFriends, BtnRelay, BtnReplay, BtnMainMenu", screen);
		}
	}

	[Fact]
	public void J10_TheResultPopupReplaysForItsLivesOrGoesBackToTheMenu()
	{
		using (GameSession session = Menu())
		{
			Play(session);
			Right(session);
			int lives = Me.m_LifeAmount;
			EndToResult(session);
			string screen = session.Do("click BtnReplay", "wait 4");
			Assert.Equal(lives - 1, Me.m_LifeAmount);
			Assert.DoesNotContain("[EventResultPopup]", screen);
			Assert.Contains("BtnAnswer0", screen);
			Assert.Equal(0, Gameplay.m_Streak);
			Assert.Equal(0, EventManager.Instance.m_CurrentEvent.DollarGained);

			EndToResult(session);
			screen = session.Do("click BtnMainMenu", "wait 3");
			Assert.Contains("[MainMenuWindow]", screen);
			Assert.DoesNotContain("[ShowQuestionWindow]", screen);
			Assert.DoesNotContain("[EventTimerWindow]", screen);
			Assert.DoesNotContain("BtnSwap", screen);
		}
	}

	/// <summary>
	/// Each case gives an event ID, the goal names that event's timer elements must hold in order,
	/// and a piece of text the first screen must contain.
	/// </summary>
	[Theory]
	[InlineData("E1", "Wrongs", "[EventTimerWindow]")]
	[InlineData("E2", "Dollars Wrongs", "$0")]
	[InlineData("E3", "Timer Wrongs", "01:2")]
	public void J11_TheGoalsHudShowsTheGoalsOfTheEventsRules(string i_EventID, string i_Goals, string i_Shown)
	{
		using (GameSession session = Menu())
		{
			string screen = Play(session, i_EventID);
			// m_Goal is private, so it is read by reflection; the values are joined with spaces,
			// for example "Dollars Wrongs".
			System.Reflection.FieldInfo goal = typeof(EventTimerElement).GetField("m_Goal", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			EventTimerElement[] shown = WindowManager.Instance.GetWindow(WindowID.ID.EventTimerWindow).GetComponentsInChildren<EventTimerElement>();
			Assert.Equal(i_Goals, string.Join(" ", shown.Select(e => goal.GetValue(e))));
			Assert.Contains(i_Shown, screen);
		}
	}

	[Fact]
	public void J12_PauseStopsTheClockAndLeavingAfterACheckpointSavesTheGame()
	{
		using (GameSession session = Menu())
		{
			Play(session);
			// Pause sets timeScale to 0, so 30 s of waiting while paused does not run the clue's
			// timer out, and the answer buttons are still there after resuming.
			string screen = session.Do("click BtnPause", "wait 1");
			Assert.Contains("[PausePopup]", screen);
			Assert.Contains("buttons: BtnHome, BtnShop", screen);
			Assert.Equal(0f, Time.timeScale);
			screen = session.Do("wait 30", "click BtnResume", "wait 1");
			Assert.Equal(1f, Time.timeScale);
			Assert.DoesNotContain("[PausePopup]", screen);
			Assert.Contains("BtnAnswer0", screen);

			Checkpoint(session);
			// Leaving through Home and Confirm after a checkpoint writes the save and shows the
			// saved popup; its Confirm then returns to the menu.
			session.Do("click BtnResume", "wait 3", "click BtnPause", "wait 1", "click BtnHome", "wait 1");
			screen = session.Do("click BtnConfirm", "wait 1");
			Assert.Contains("[GameSavedPopup]", screen);
			Assert.Contains("Game Saved", screen);
			Assert.True(File.Exists(SaveFile(session)));
			screen = session.Do("click BtnConfirm", "wait 3");
			Assert.Contains("[MainMenuWindow]", screen);
			Assert.DoesNotContain("[ShowQuestionWindow]", screen);
		}
	}

	// An ad-free player leaves once when the quit's ad is due: the game is saved, the menu waits for the saved popup
	[Fact]
	public void J12_LeavingAnAdFreeGameWhenTheAdIsDueLeavesOnce()
	{
		using (GameSession session = Menu())
		{
			Play(session);
			Checkpoint(session);
			// The ad-free flag is set with the ad counter at its frequency, so an ad is due on
			// leaving.
			Me.m_SkipAds = true;
			Me.m_CluesSinceLastAd = GameConstants.ints["ADS_DISPLAY_FREQUENCY"];
			// After the confirm, the saved popup is up and the menu has not opened yet.
			string screen = session.Do("click BtnResume", "wait 3", "click BtnPause", "wait 1", "click BtnHome", "wait 1", "click BtnConfirm", "wait 1");
			Assert.Contains("[GameSavedPopup]", screen);
			Assert.DoesNotContain("[MainMenuWindow]", screen);
		}
	}

	[Fact]
	public void J13_TheMenuOffersTheSavedGameAfterARestartAndResumingRestoresTheStreak()
	{
		string folder;
		int dollars;
		using (GameSession session = Menu())
		{
			// The folder is kept so the second session, started after the first is disposed, reads
			// the same save.
			folder = session.SaveFolder;
			Play(session);
			Checkpoint(session);
			dollars = EventManager.Instance.m_CurrentEvent.DollarGained;
			// Home straight from the checkpoint popup also saves the game.
			Assert.Contains("[GameSavedPopup]", session.Do("click BtnHome", "wait 1"));
		}
		using (GameSession session = Menu(folder))
		{
			// On the new session, BtnPlay offers the saved game with a streak of 5 and one revive
			// left.
			string screen = session.Do("click BtnPlay", "wait 1");
			Assert.Contains("[ResumeSavePopup]", screen);
			Assert.Contains("Current streak: 5", screen);
			Assert.Contains("Revives remaining: 1", screen);
			screen = session.Do("click BtnResume", "wait 3");
			Assert.Contains("[ShowQuestionWindow]", screen);
			Assert.Equal(5, Gameplay.m_Streak);
			Assert.Equal("E1", EventManager.Instance.m_CurrentEvent.m_ID);
			Assert.Equal(dollars, EventManager.Instance.m_CurrentEvent.DollarGained);
			// Resuming deletes the save, and the next right answer continues the streak from 5 to
			// 6.
			Assert.False(File.Exists(Path.Combine(folder, "SavedGame", "SavedGame.txt")));
			Right(session);
			Assert.Equal(6, Gameplay.m_Streak);
		}
	}

	// On a device whose decimal separator is a comma, too
	[Fact]
	public void J15_ARelayStartsWithItsStreakAndTimerThoughATeammateHasNoStreakYet()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// de-DE uses a comma as its decimal separator; the original culture is restored in
		// finally.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			using (GameSession session = Menu())
			{
				session.Do("click BtnSocial", "wait 0.5", "click BtnConnect", "wait 3");
				// The second user's streak entry is removed from game 101, so one teammate has no
				// streak yet.
				GameDataManager.Instance.m_GamesInfos.Find(g => g.m_GameID == 101).m_UsersInfos[1].m_Infos.Remove("streak");
				string screen = session.Do("click BtnGame 2", "wait 0.5", "click BtnPlay", "wait 2");
				// The relay still shows a streak of 4, and the timer reads as 41.5 under the comma
				// culture.
				Assert.Contains("[ShowQuestionWindow]\n  Streak\n  4", screen);
				Assert.Equal(41.5f, GameDataManager.Instance.m_CurrentGameInfos.m_GameTimer);
			}
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	// The coming clues of an incoming challenge whose list holds whole clues are the challenger's, in his order
	[Fact]
	public void J16_AChallengeComesWithTheChallengersClues()
	{
		using (GameSession session = Menu())
		{
			session.Do("click BtnSocial", "wait 0.5", "click BtnConnect", "wait 3");
			GameDataManager.GameInfos challenge = GameDataManager.Instance.m_GamesInfos.Find(g => g.m_GameID == 102);
			// Six whole clues of E2 are set, in this order, as the challenge's asked list.
			challenge.m_QuestionAsked = new[] { 1, 11, 21, 30, 3, 13 }.Select(id => ClueManager.Instance.getClueForEvent("E2", id)).ToList();
			session.Do("click BtnGame", "wait 0.5", "click BtnPlay", "wait 3");
			// Only the first five are expected to be coming, in the challenger's order; the sixth
			// is left out.
			Assert.Equal(new[] { 1, 11, 21, 30, 3 }, GameDataManager.Instance.m_ComingQuestions.Select(q => q.m_ID));
		}
	}

	// Two friends challenged before the first one's panel has moved out: both leave the list, the others stay
	[Fact]
	public void J16_ChallengingTwoFriendsAtOnceTakesBothOffTheList()
	{
		using (GameSession session = Menu())
		{
			session.Do("click BtnSocial", "wait 0.5", "click BtnConnect", "wait 3", "click BtnBack", "wait 1");
			Play(session);
			string friends = session.Do("click " + GameSession.AnswerButton(false), "wait 3", "click BtnEnd", "wait 2", "click BtnChallenge", "wait 1");
			Assert.Contains("Challenge a Friend\n  Luis Ortega\n  22\n  Challenge\n  Maya Chen", friends);
			// The two clicks have no wait between them, so the second lands while the first panel
			// is still moving out.
			string screen = session.Do("click BtnChallengeFriend 1", "click BtnChallengeFriend 2", "wait 1");
			Assert.Contains("Challenge a Friend\n  Priya Nair\n  16\n  Challenge\n  Tom Becker\n  0\n  Challenge\n  Friends", screen);
			// No errors are logged while the two panels leave the list.
			Assert.Empty(Player.Errors);
		}
	}

	[Fact]
	public void J20_AnInterstitialShowsWhenTheStreakEndsAfterTheCluesOfItsFrequency()
	{
		using (GameSession session = Menu())
		{
			Play(session);
			// The counter starts 2 below the frequency; one right and one wrong answer bring it up
			// to the frequency.
			Me.m_CluesSinceLastAd = GameConstants.ints["ADS_DISPLAY_FREQUENCY"] - 2;
			Right(session);
			session.Do("click " + GameSession.AnswerButton(false), "wait 2");
			Assert.Equal(GameConstants.ints["ADS_DISPLAY_FREQUENCY"], Me.m_CluesSinceLastAd);
			Assert.Contains("[EventChallengePopup]", session.Do("click BtnEnd", "wait 1"));
			// Ending the streak shows the interstitial and resets the counter to 0.
			Assert.Equal(0, Me.m_CluesSinceLastAd);
		}
	}

	[Fact]
	public void TheRunGoesOnWhileTheEventAllowsWrongsAndEndsWhenItsTimeIsUp()
	{
		using (GameSession session = Menu())
		{
			Play(session, "E2");
			int value = GameDataManager.Instance.m_CurrentQuestion.m_Value;
			// E2 allows wrong answers: the first one subtracts the clue's value and moves on to
			// the next clue with no continue popup.
			string screen = session.Do("click " + GameSession.AnswerButton(false), "wait 5");
			Assert.DoesNotContain("[EventContinuePopup]", screen);
			Assert.Contains("BtnAnswer0", screen);
			Assert.Equal(-value, EventManager.Instance.m_CurrentEvent.DollarGained);
			session.Do("click " + GameSession.AnswerButton(false), "wait 5");
			// The third wrong answer opens the continue popup.
			Assert.Contains("[EventContinuePopup]", session.Do("click " + GameSession.AnswerButton(false), "wait 2"));
			Assert.Equal(3, EventManager.Instance.m_CurrentEvent.m_WrongAnswerAmount);
		}
		using (GameSession session = Menu())
		{
			Play(session, "E3");
			Right(session);
			// Cutting the event's time limit to 0.5 s makes the 1 s wait end the run on the
			// challenge popup, with the clock at 00:00 and no continue popup.
			EventManager.Instance.m_TimeLimitTimer = 0.5f;
			string screen = session.Do("wait 1");
			Assert.Contains("[EventChallengePopup]", screen);
			Assert.DoesNotContain("[EventContinuePopup]", screen);
			Assert.Contains("00:00", screen);
		}
	}
}
