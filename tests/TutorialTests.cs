/*
 * Drives a GameSession through the tutorials by sending it text commands ("click", "wait",
 * "screen") and checking the screen text it returns, often against localized strings. Some tests
 * skip the session: after Player.Reset they set fields on the PlayerDataManager, EventManager and
 * TutorialManager singletons and call the tutorial logic directly. These cover trigger matching,
 * index order and delayed tips. The last test signs in through the social window and checks the
 * map pins placed for the player and each friend.
 */
using System.Collections.Generic;
using DaltaZo;
using EngineRuntime;
using Xunit;

// J23 Tutorials: a new player of the AllTutorials group through the start, and the rules the tutorials rest on.
public class TutorialTests
{
	static string Text(LocID i_ID)
	{
		// Assertions compare against the localization table, so they follow whatever text it
		// currently holds for each id.
		return LocalizationManager.Instance.GetString(i_ID);
	}

	// Taps an answer of the clue shown: a wrong one, as a new player would.
	static string AnswerWrong(GameSession i_Session)
	{
		// GameSession.AnswerButton(false) names a wrong answer's button. The four-second wait lets
		// the answer resolve and any tip appear before the screen is returned.
		return i_Session.Do("click " + GameSession.AnswerButton(false), "wait 4");
	}

	[Fact]
	public void NewPlayerOfAllTutorialsIsLedThroughTheFirstEventThenTheNextTutorialEvent()
	{
		using (GameSession session = new GameSession())
		{
			PlayerDataManager.PlayerInfos me = PlayerDataManager.Instance.m_MyPlayerInfos;
			// Set before the first wait, so the menu starts with the player already in the
			// AllTutorials group.
			me.m_TutorialGroup = (int)TutorialManager.TutorialABTestingType.AllTutorials;

			string screen = session.Do("wait 5");
			Assert.Contains(Text(LocID.id_Tutorial_IntroMainMenu), screen);

			screen = session.Do("click BtnTutorial", "wait 1");
			Assert.Contains("[EventDetailsWindow]", screen);
			Assert.Contains("Welcome to Dash", screen);
			// The first tutorial event has no back button, so the player cannot leave it.
			Assert.DoesNotContain("BtnBack", screen);

			session.Do("click BtnPlay", "wait 3");
			// Each wrong answer brings the next tip in order: swap clue, then revive, then the
			// first result tip.
			screen = AnswerWrong(session);
			Assert.Contains(Text(LocID.id_Tutorial_SwapClue), screen);
			session.Do("click BtnTutorial", "wait 3");

			screen = AnswerWrong(session);
			Assert.Contains(Text(LocID.id_Tutorial_Revive), screen);
			session.Do("click BtnTutorial", "wait 3");
			Assert.Contains("[ShowQuestionWindow]", session.Do("screen"));

			screen = AnswerWrong(session);
			Assert.Contains(Text(LocID.id_Tutorial_ResultTuto1), screen);
			screen = session.Do("click BtnTutorial", "wait 3");
			Assert.Contains("[TutorialEventResultPopup]", screen);

			screen = session.Do("click BtnQuit", "wait 2");
			Assert.Contains(Text(LocID.id_Tutorial_Relay), screen);
			// The index is still 0 here; only tapping the relay tip moves it. It goes to 1 here,
			// then to 2 after the notify tip.
			Assert.Equal(0, me.m_LastTutorialIndex);

			screen = session.Do("click BtnTutorial", "wait 4");
			Assert.Equal(1, me.m_LastTutorialIndex);
			Assert.Contains("Stay in the Loop", screen);
			// The next tutorial event is shown in place of the regular event list until its notify
			// tip is done.
			Assert.DoesNotContain("Streak Classic", screen);

			screen = session.Do("click BtnPlay", "wait 1.5");
			Assert.Contains(Text(LocID.id_Tutorial_Notify), screen);
			screen = session.Do("click BtnTutorial2", "wait 3");
			Assert.Equal(2, me.m_LastTutorialIndex);
			Assert.Contains("Streak Classic", screen);
			// By the end of the tutorials a life timer has been set, so m_LifeTime is no longer
			// DateTime.MaxValue.
			Assert.NotEqual(System.DateTime.MaxValue, me.m_LifeTime);
			Assert.Empty(Player.Errors);
		}
	}

	// After games, a delayed tutorial comes when its trigger and count match, whatever the player's tutorial index.
	[Fact]
	public void DelayedTutorialComesAtItsEventCount()
	{
		using (GameSession session = new GameSession())
		{
			session.Do("wait 5");
			PlayerDataManager.PlayerInfos me = PlayerDataManager.Instance.m_MyPlayerInfos;
			// With one completed event the trigger does not match; with two it does.
			me.m_EventCompleted = 1;
			Assert.False(TutorialManager.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCountWithoutLoggingToFacebook));
			me.m_EventCompleted = 2;
			Assert.True(TutorialManager.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCountWithoutLoggingToFacebook));

			// After the match, the next wait shows the challenge tip.
			string screen = session.Do("wait 1");
			Assert.Contains(Text(LocID.id_Tutorial_Challenge), screen);
			screen = session.Do("click BtnTutorial2", "wait 1");
			Assert.DoesNotContain(Text(LocID.id_Tutorial_Challenge), screen);
			Assert.False(TutorialManager.Instance.m_TutorialPopup.IsInTutorial());
			// Dismissing the delayed tip leaves the tutorial index at 0.
			Assert.Equal(0, me.m_LastTutorialIndex);
		}
	}

	// The end-of-event page's popup (as TutorialManager opens it): a revive without enough lives opens the store and leaves it open; its End still closes it
	[Fact]
	public void EventCompletedPopupStillEndsAfterAReviveWithoutLives()
	{
		using (GameSession session = new GameSession())
		{
			// Marking the GAMETYPES tip as seen keeps it from opening, so the two plays reach the
			// question window.
			UnityEngine.PlayerPrefs.SetInt("SeenTut_" + TutorialType.GAMETYPES, 1);
			session.Do("wait 5", "click BtnPlay", "wait 1", "click BtnPlay", "wait 3");
			// With no lives and the timer running, a revive cannot be paid for and opens the store
			// instead.
			PlayerDataManager.Instance.m_MyPlayerInfos.m_LifeAmount = 0;
			PlayerDataManager.Instance.m_MyPlayerInfos.m_LifeTime = GameplayManager.Instance.GetCurrentTime().AddSeconds(LifeManager.Instance.m_LifeTimerSec);
			WindowManager.Instance.AddWindow(WindowID.ID.TutorialEventCompletedPopup);
			(WindowManager.Instance.GetWindow(WindowID.ID.TutorialEventCompletedPopup) as TutorialEventCompletedPopup).Setup(false, WindowManager.Instance.GetWindow(WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow);
			// The popup stays under the store after the revive, and BtnEndEvent still closes it.
			Assert.Contains("[TutorialEventCompletedPopup]", session.Do("wait 1", "click BtnRevive", "wait 1"));
			Assert.DoesNotContain("[TutorialEventCompletedPopup]", session.Do("click BtnEndEvent", "wait 1"));
		}
	}

	/// <summary>
	/// Rows, by trigger name: Wrongs with amount 2 matches 2 wrongs but not 1; amount -1 matches 5;
	/// a Wrongs page never answers EventCompleted. The WithLoggingToFacebook page needs at least
	/// one Facebook log (0 gives false, 1 gives true), and the Without page fails with one.
	/// </summary>
	[Theory]
	[InlineData("Wrongs", 2, TutorialManager.TutorialTrigger.Wrongs, 2, 0, 0, true)]
	[InlineData("Wrongs", 2, TutorialManager.TutorialTrigger.Wrongs, 1, 0, 0, false)]
	[InlineData("Wrongs", -1, TutorialManager.TutorialTrigger.Wrongs, 5, 0, 0, true)]
	[InlineData("Wrongs", 2, TutorialManager.TutorialTrigger.EventCompleted, 2, 0, 0, false)]
	[InlineData("EventCompletedCount", 3, TutorialManager.TutorialTrigger.EventCompletedCount, 0, 3, 0, true)]
	[InlineData("EventCompletedCountWithLoggingToFacebook", 3, TutorialManager.TutorialTrigger.EventCompletedCountWithLoggingToFacebook, 0, 3, 0, false)]
	[InlineData("EventCompletedCountWithLoggingToFacebook", 3, TutorialManager.TutorialTrigger.EventCompletedCountWithLoggingToFacebook, 0, 3, 1, true)]
	[InlineData("EventCompletedCountWithoutLoggingToFacebook", 3, TutorialManager.TutorialTrigger.EventCompletedCountWithoutLoggingToFacebook, 0, 3, 1, false)]
	public void PageTriggerMatchesItsTriggerAndAmount(string i_PageTrigger, int i_Amount, TutorialManager.TutorialTrigger i_Trigger, int i_Wrongs, int i_Completed, int i_FacebookLogs, bool i_Expected)
	{
		// Needs no session; fresh singletons are enough for TestTrigger.
		Player.Reset();
		EventManager.Instance.m_CurrentEvent.m_WrongAnswerAmount = i_Wrongs;
		PlayerDataManager.Instance.m_MyPlayerInfos.m_EventCompleted = i_Completed;
		PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookLogCount = i_FacebookLogs;
		TutorialPrefabInfo page = new TutorialPrefabInfo { m_TutorialTrigger = i_PageTrigger, m_TriggerAmount = i_Amount };
		Assert.Equal(i_Expected, page.TestTrigger(i_Trigger));
	}

	// AllTutorials: the tutorials go by index from 1; done up to m_LastTutorialIndex, which only rises; ignored ones and
	// ones that need Facebook (not signed in) are skipped.
	[Fact]
	public void AllTutorialsGoByIndexSkippingIgnoredAndFacebookOnes()
	{
		Player.Reset();
		PlayerDataManager.PlayerInfos me = PlayerDataManager.Instance.m_MyPlayerInfos;
		me.m_TutorialGroup = (int)TutorialManager.TutorialABTestingType.AllTutorials;
		TutorialManager manager = TutorialManager.Instance;
		// Advances 0.1 seconds before the manager is queried.
		Player.Step(0.1f);
		AllTutorials tutorials = new AllTutorials();

		Assert.False(manager.IsTutorialDone(1));
		Assert.Equal(1, manager.GetNextTutorialIndex());
		Assert.Equal("FirstEvent", manager.HasIntroTutorial().m_TutorialName);
		Assert.True(manager.IsThereTutorialEventRemaining());

		// Ignoring tutorial 1 moves the next index to 2. Marking tutorial 2 as needing Facebook
		// (not signed in) leaves none, reported as int.MaxValue.
		manager.m_TutorialsInfo[0].m_Ignore = true;
		Assert.Null(manager.HasIntroTutorial());
		Assert.Equal(2, manager.GetNextTutorialIndex());
		manager.m_TutorialsInfo[1].m_NeedToBeConnectedToFacebook = true;
		Assert.Equal(int.MaxValue, manager.GetNextTutorialIndex());
		Assert.False(manager.IsThereTutorialEventRemaining());
		manager.m_TutorialsInfo[0].m_Ignore = false;

		// Finishing 2, then 1, then -1 leaves the index at 2, because a lower value never lowers
		// it.
		tutorials.OnTutorialFinish(2);
		tutorials.OnTutorialFinish(1);
		tutorials.OnTutorialFinish(-1);
		Assert.Equal(2, me.m_LastTutorialIndex);
		Assert.True(manager.IsTutorialDone(1));
		Assert.Null(manager.HasIntroTutorial());
		// The ignore and Facebook flags changed on m_TutorialsInfo would otherwise remain for
		// later tests.
		Player.Reset();
	}

	// J15 map: from the friend games, the map pins the player (the active pin) and each friend at their city; back returns.
	[Fact]
	public void MapFromTheFriendGamesPinsThePlayerAndTheFriendsAtTheirPlaces()
	{
		using (GameSession session = new GameSession())
		{
			// Connecting from the social window signs in, so the friend records exist before the
			// map opens.
			session.Do("wait 5", "click BtnSocial", "click BtnConnect", "wait 3");
			string screen = session.Do("click BtnMap", "wait 1");
			Assert.Contains("[MapWindow]", screen);
			Assert.Contains(Text(LocID.id_Map_Title), screen);

			MapIcon[] pins = WindowManager.Instance.GetWindow(WindowID.ID.MapWindow).GetComponentsInChildren<MapIcon>();
			List<PlayerDataManager.PlayerInfos> friends = PlayerDataManager.Instance.m_FriendsInfos;
			// One pin for the player plus one per friend. The player's pin comes first and is the
			// only active one.
			Assert.Equal(1 + friends.Count, pins.Length);
			Assert.Equal(SpriteManager.Instance.m_MapActive_Sprite, pins[0].m_Visual.sprite);
			Assert.Equal(SpriteManager.Instance.m_MapInactive_Sprite, pins[1].m_Visual.sprite);
			Assert.Equal("Seattle", friends[0].m_City);
			// The first friend's city, Seattle, puts its pin at (-339.8, 132.2), within 0.1.
			Assert.Equal(-339.8f, pins[1].GetPosition().x, 0.1f);
			Assert.Equal(132.2f, pins[1].GetPosition().y, 0.1f);

			// Back closes the map and returns to the friend games window.
			screen = session.Do("click BtnBack", "wait 1");
			Assert.DoesNotContain("[MapWindow]", screen);
			Assert.Contains("[FriendGameWindow]", screen);
		}
	}
}
