/*
 * Checks the game's data managers by starting a full GameSession that reaches the main menu with
 * downloaded content, then calling the managers directly and reading their fields and callbacks.
 * Time moves either through the session's "wait" command or by shifting GameplayManager's server
 * time span. Runs are started by hand through StartRun, and EventChallengePopup's private
 * end-of-game rule is reached by reflection. One test closes a session and opens another on the
 * same save folder to check what persists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DaltaZo;
using EngineRuntime;
using UnityEngine;
using Xunit;
using static GameSession;

// The game's data layer as the start joins it: events, clues, the player's lives and results, leaderboards, the shop.
public class DataTests
{
	// A session on the main menu, the content in from the game server stand-in.
	static GameSession Menu(bool i_Offline = false)
	{
		GameSession session = new GameSession(i_Offline);
		// J1 asserts that after these four seconds the event content and clue table flags are set,
		// so later reads find the lists filled.
		session.Do("wait 4");
		return session;
	}

	static EventManager Events { get { return EventManager.Instance; } }

	// Moves the game's clock (its offset from the server time) forward.
	static void PassTime(GameSession i_Session, double i_Seconds)
	{
		GameplayManager.Instance.m_ServerTimeSpan += TimeSpan.FromSeconds(i_Seconds);
		// The short wait lets frames run, so anything that reacts to the clock, such as life
		// refills, has done so before the caller asserts.
		i_Session.Do("wait 0.1");
	}

	// A solo run of that event, as the game starts one.
	static void StartRun(string i_EventID)
	{
		GameDataManager.Instance.m_CurrentGameInfos = new GameDataManager.GameInfos();
		Events.m_CurrentEvent = Events.GetEventFromID(i_EventID);
		Events.StartEvent(false);
	}

	// EventChallengePopup's own rule for the end of a game (it reads only the managers).
	static bool UpdateEventBestScore()
	{
		// GetUninitializedObject builds the popup without running any constructor or field
		// initializer, and without a GameObject. The private method is found by name, so renaming
		// it makes GetMethod return null and the Invoke throw.
		object popup = RuntimeHelpers.GetUninitializedObject(typeof(EventChallengePopup));
		return (bool)typeof(EventChallengePopup).GetMethod("UpdateEventBestScore", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(popup, null);
	}

	[Fact]
	public void J1_TheMenuShowsTheServersEventsSortedIntoTheirLists()
	{
		using (GameSession session = Menu())
		{
			string menu = session.Launcher.Screen();
			Assert.True(Events.m_ContentDownloaded);
			Assert.True(ClueManager.Instance.m_TOCLoaded);
			Assert.Contains("Streak Classic", menu);
			Assert.Contains("Speed Round", menu);
			Assert.Contains("Preview", menu);
			Assert.Matches(@"Unlocks in \d+d \d\dh", menu);
			Assert.Matches(@"Expires in \d+d \d\dh", menu);
			Assert.DoesNotContain("Practice Round", menu);
			Assert.DoesNotContain("Summer Championship", menu);

			// Each kind of event sits in its own list: running events in this order, one offline
			// event, the tutorials, the current tutorial and one completed event. E6 is listed but
			// not unlocked.
			Assert.Equal(new[] { "E1", "E2", "E3", "E6" }, Events.m_Events.ConvertAll(e => e.m_ID));
			Assert.Equal("E4", Assert.Single(Events.m_OfflineEvents).m_ID);
			Assert.Equal(new[] { "T1", "T2" }, Events.m_TutorialEvents.ConvertAll(e => e.m_ID));
			Assert.Equal("E5", Events.m_TutorialCurrentEvent.m_ID);
			Assert.Equal("E7", Assert.Single(Events.m_CompletedEvents).m_ID);
			Assert.False(Events.GetEventFromID("E6").IsEventUnlocked());
			Assert.Null(Events.GetEventFromID("nope"));
			Assert.NotNull(Events.GetEventFromID("E1").m_EventIcon);
			Assert.Equal(90f, Events.GetEventFromID("E3").m_EventRules.m_TimeLimit);

			// A completed event's details come again from the server; an icon without an address loads nothing and still answers
			EventManager.Event over = Events.GetEventFromID("E7");
			// Clearing the loaded flag and title makes the download visible, since both must be
			// restored after the wait.
			over.m_HasBeenLoaded = false;
			over.m_EventTitle = string.Empty;
			int downloaded = 0, answered = 0;
			Events.StartCoroutine(Events.DownloadEventInfo("E7", () => downloaded++));
			over.m_IconUrl = string.Empty;
			// answered grows only for a reply naming E7 with no icon. Both counters must be
			// exactly 1, so each coroutine answered once.
			Events.StartCoroutine(Events.LoadSingleEventGraphic("E7", null, (id, loader, icon) => answered += icon == null && id == "E7" ? 1 : 0));
			session.Do("wait 0.1");
			Assert.Equal(new[] { 1, 1 }, new[] { downloaded, answered });
			Assert.True(over.m_HasBeenLoaded);
			Assert.Equal("Summer Championship", over.m_EventTitle);

			// The tutorial event's own clues, and the pool with one answered flag per clue
			Assert.NotEmpty(Events.GetEventFromID("E5").m_EventQuestionList);
			GameDataManager data = GameDataManager.Instance;
			// The available and answered lists together are as long as the flag table, and
			// m_LastTOCIndex is its last index, e.g. 9 for 10 flags.
			Assert.Equal(data.m_AvailableQuestions.Count + data.m_AnsweredQuestions.Count, data.m_QuestionIsAnswered.Count);
			Assert.Equal(data.m_QuestionIsAnswered.Count - 1, data.m_LastTOCIndex);
		}
	}

	[Fact]
	public void J18_OfflineLivesDoNotComeBack()
	{
		using (GameSession session = Menu(true))
		{
			Me.m_LifeAmount = 0;
			Me.m_LifeTime = GameplayManager.Instance.GetCurrentTime();
			PassTime(session, 1000);
			Assert.Equal(0, Me.m_LifeAmount);
		}
	}

	// The menu's hearts (the maximum and the extra one) stay one set, each life change heard once, across connection losses
	// and gains, also while a tutorial hides them, and when the connection goes as the menu opens
	[Fact]
	public void J18_TheHeartsStayOneSetAcrossConnectionLossAndGain()
	{
		using (GameSession session = new GameSession())
		{
			// This polls in 0.01 s steps rather than using a fixed wait, so the first network
			// change lands as soon as the menu window exists.
			while (WindowManager.Instance.GetWindow(WindowID.ID.MainMenuWindow) == null)
			{
				session.Do("wait 0.01");
			}
			MainMenuWindow menu = WindowManager.Instance.GetWindow(WindowID.ID.MainMenuWindow) as MainMenuWindow;
			session.Do("network off", "wait 1", "network on", "wait 1", "network off", "wait 1");
			menu.RemoveButtons();
			session.Do("network on", "wait 1", "network off", "wait 1", "network on", "wait 1");
			menu.RestoreButtons();
			Assert.Empty(Player.Errors);
			// The icon count must equal m_MaxLife + 1 after all the changes, so no heart set was
			// built twice or lost. LifeVisual must be among the callback's targets exactly once.
			Assert.Equal(LifeManager.Instance.m_MaxLife + 1, menu.GetComponentsInChildren<LifeIcon>().Length);
			Assert.Single(PlayerDataManager.Instance.m_LifeAddedCallback.GetInvocationList(), d => d.Target is LifeVisual);
		}
	}

	[Theory]
	[InlineData(-10, -5, 5, EventManager.Event.EventState.None, EventManager.Event.EventState.Completed)]
	[InlineData(-10, 5, 20, EventManager.Event.EventState.Preview, EventManager.Event.EventState.Preview)]
	[InlineData(-10, -8, -1, EventManager.Event.EventState.Over, EventManager.Event.EventState.Over)]
	[InlineData(5, 10, 20, EventManager.Event.EventState.Inactive, EventManager.Event.EventState.Inactive)]
	[InlineData(5, -1, 20, EventManager.Event.EventState.None, EventManager.Event.EventState.None)]
	public void J3_AnEventsStateFollowsItsDates(int i_PreviewDays, int i_StartDays, int i_EndDays, EventManager.Event.EventState i_State, EventManager.Event.EventState i_StateWhenDone)
	{
		using (GameSession session = Menu())
		{
			DateTime now = GameplayManager.Instance.GetCurrentTime();
			EventManager.Event quiz = new EventManager.Event
			{
				m_ID = "Q", m_EventType = "timed", m_GoldTarget = 30,
				m_PreviewStartTime = now.AddDays(i_PreviewDays), m_StartTime = now.AddDays(i_StartDays), m_EndTime = now.AddDays(i_EndDays),
			};
			Assert.Equal(i_State, quiz.GetEventState());
			// IsEventUnlocked is false only in Preview. In (-10, -5, 5) preview and start have
			// passed with the end ahead, giving None, and reaching the gold target of 30 turns it
			// Completed. (5, -1, 20) started before its preview date and stays None even after the
			// gold target of 30 is reached.
			Assert.Equal(i_State != EventManager.Event.EventState.Preview, quiz.IsEventUnlocked());

			// An event in its dates whose gold target is reached is done (one not yet in preview stays open, as EventPanel reads it)
			Me.GetOrAddPlayerEventInfos("Q").m_SumOfStreak = 30;
			Assert.Equal(i_StateWhenDone, quiz.GetEventState());
		}
	}

	[Fact]
	public void J18_LivesComeBackOneAPeriodUpToTheMaximumUnlessFrozen()
	{
		using (GameSession session = Menu())
		{
			Assert.Equal(GameConstants.ints["NEW_USER_LIVES"], Me.m_LifeAmount);
			Assert.Equal(GameConstants.ints["NEW_USER_SWAPS"], Me.m_SkipAmount);
			Assert.StartsWith("P", Me.m_PlayerID);
			int max = LifeManager.Instance.m_MaxLife;
			double period = LifeManager.Instance.m_LifeTimerSec;
			// The counts below rely on a maximum of 4.
			Assert.Equal(4, max);

			List<string> calls = new List<string>();
			PlayerDataManager.Instance.m_LifeAddedCallback += n => calls.Add("added " + n);
			PlayerDataManager.Instance.m_LifeFullCallback += n => calls.Add("full " + n);
			PlayerDataManager.Instance.m_LifeConsumedCallback += n => calls.Add("consumed " + n);

			// Spending from full starts the wait for the next life
			Me.ConsumeLife(3);
			// Spending 3 from 4 leaves 1 and starts the refill clock at m_LifeTime. Half a second
			// later the formatted wait reads 05:00.
			Assert.Equal(1, Me.m_LifeAmount);
			Assert.Equal("05:00", LifeManager.Instance.GetTimerInStringFormat(Me.m_LifeTime.AddSeconds(0.5)));

			PassTime(session, period - 10);
			Assert.Equal(1, Me.m_LifeAmount);
			// Ten seconds short of a period, no life comes. The last 10 s complete the period, so
			// 1 becomes 2.
			PassTime(session, 10);
			Assert.Equal(2, Me.m_LifeAmount);
			PassTime(session, 10 * period);
			Assert.Equal(max, Me.m_LifeAmount);
			// Ten more periods would make 12, but the amount stops at 4. The expected list shows
			// that jump heard once, as "full 2", with no "added" call.
			Assert.Equal(new[] { "consumed 3", "added 1", "full 2" }, calls);

			// Frozen at DateTime.MaxValue (the tutorial keeps the hearts it gave)
			Me.ConsumeLife(2);
			Me.m_LifeTime = DateTime.MaxValue;
			PassTime(session, 10 * period);
			// 4 − 2 leaves 2. With m_LifeTime at DateTime.MaxValue no period ever ends, so ten
			// periods add nothing.
			Assert.Equal(max - 2, Me.m_LifeAmount);

			// Gifts and packs go over the maximum
			Me.AddLife(5);
			// 2 + 5 = 7, three over the maximum, and the last call heard is "full 5".
			Assert.Equal(max + 3, Me.m_LifeAmount);
			Assert.Equal("full 5", calls[calls.Count - 1]);
		}
	}

	[Theory]
	// Streak event (DESC), gold 50 / silver 25 / bronze 10: sum of streaks gives the medal, the best streak is kept
	[InlineData("E1", 6, 0f, 5, 20, true, 6, 2)]
	[InlineData("E1", 6, 0f, 8, 44, false, 8, 3)]
	[InlineData("E1", 0, 0f, 0, 0, false, 0, 0)]
	// Time event (ASC, reach a streak of 10), in 1/100 s: a lower time replaces, a streak short of the goal records nothing
	[InlineData("E6", 10, 12.34f, 1500, 0, true, 1234, 2)]
	[InlineData("E6", 10, 12.34f, 1000, 0, false, 1000, 2)]
	[InlineData("E6", 9, 12.34f, 1500, 0, false, 1500, 0)]
	public void J9_TheEndOfAGameKeepsTheBestScoreByDirectionAndTheMedalByTheSumOfStreaks(string i_EventID, int i_Streak, float i_Time, int i_PreviousBest, int i_PreviousSum, bool i_NewBest, int i_Best, int i_Medal)
	{
		using (GameSession session = Menu())
		{
			StartRun(i_EventID);
			GameplayManager.Instance.m_Streak = i_Streak;
			Events.m_GameTimer = i_Time;
			PlayerDataManager.PlayerInfos.PlayerEventInfos infos = Me.GetOrAddPlayerEventInfos(i_EventID);
			infos.m_EventScore = i_PreviousBest;
			infos.m_SumOfStreak = i_PreviousSum;

			// E1: best 5 and sum 20 with streak 6 give a new best of 6 and a sum of 26, past 25,
			// so medal 2. Streak 8 against a best of 8 is no new best, and 44 + 8 = 52 gives medal
			// 3. E6: 12.34 s is 1234 hundredths, which beats 1500 but not 1000. Streak 9 misses
			// the goal of 10 and records nothing.
			Assert.Equal(i_NewBest, UpdateEventBestScore());
			Assert.Equal(i_Best, Events.GetPlayerBestScoreForEvent(Events.m_CurrentEvent));
			Assert.Equal((EventManager.Medal)i_Medal, Events.GetEventMedal(i_EventID));
			// Completion here is a medal won or the streak limit reached.
			Assert.Equal(i_Medal > 0 || i_Streak >= Events.m_CurrentEvent.m_EventRules.m_StreakLimit, Me.HasUserCompletedEvent(i_EventID));
		}
	}

	[Fact]
	public void J9_GoalsAndFailuresFollowTheRules()
	{
		using (GameSession session = Menu())
		{
			StartRun("E6");
			GameplayManager.Instance.m_Streak = 9;
			// 9 is one short of E6's goal of 10. Reaching 10 both returns true and sets
			// m_EventCompleted.
			Assert.False(Events.CheckIfEventCompleted());
			Assert.False(Events.m_EventCompleted);
			GameplayManager.Instance.m_Streak = 10;
			Assert.True(Events.CheckIfEventCompleted());
			Assert.True(Events.m_EventCompleted);
			Assert.False(Events.CheckEventFailCondition());
			Events.m_CurrentEvent.m_WrongAnswerAmount = 1;
			Assert.True(Events.CheckEventFailCondition());
			Events.m_GameTimer = 65.5f;
			Assert.Equal(6550, Events.GetEventScoreOrTieBreaker("time"));
			Assert.Equal("My best: 0s", Events.GetMyBestText(Events.m_CurrentEvent));

			// A streak event without a goal is done by any run, without reaching a goal mid-run
			StartRun("E1");
			GameplayManager.Instance.m_Streak = 0;
			Events.m_CurrentEvent.DollarGained = -200;
			// Even streak 0 with −200 dollars counts as done while the mid-run flag stays false.
			// The leaderboard refuses streak 0 and takes streak 3.
			Assert.True(Events.CheckIfEventCompleted());
			Assert.False(Events.m_EventCompleted);
			Assert.False(Events.ShouldRecordToLeaderboard());
			GameplayManager.Instance.m_Streak = 3;
			Assert.True(Events.ShouldRecordToLeaderboard());

			// A tutorial run is never recorded
			Events.m_CurrentEvent = Events.GetEventFromID("E5");
			GameplayManager.Instance.m_Streak = 5;
			Assert.False(Events.ShouldRecordToLeaderboard());
		}
	}

	[Fact]
	public void J11_TheTimersRunDuringARunAndStopForEachPausingPopup()
	{
		using (GameSession session = Menu())
		{
			StartRun("E3");
			// E3's limit is 90 s, so after 2 s the limit timer is about 88 and the game timer
			// about 2.
			Assert.True(Events.m_TimeLimitInFunction);
			session.Do("wait 2");
			Assert.InRange(Events.m_TimeLimitTimer, 87.9f, 88.1f);
			Assert.InRange(Events.m_GameTimer, 1.9f, 2.1f);

			Events.PauseGame(EventManager.TimeStoppedPosition.DailyDoublePopup);
			Events.PauseGame(EventManager.TimeStoppedPosition.EventResultPopup);
			// Two pause reasons are held, and releasing one keeps the game paused. The timer stays
			// about 2 for a second and moves to about 3 only once both are released.
			Events.ResumeGame(EventManager.TimeStoppedPosition.DailyDoublePopup);
			session.Do("wait 1");
			Assert.InRange(Events.m_GameTimer, 1.9f, 2.1f);
			Events.ResumeGame(EventManager.TimeStoppedPosition.EventResultPopup);
			session.Do("wait 1");
			Assert.InRange(Events.m_GameTimer, 2.9f, 3.1f);

			Events.m_TimeLimitTimer = 0.5f;
			session.Do("wait 1");
			// With 0.5 s left, a full second clamps the limit timer at 0, not −0.5, and the fail
			// check then turns true.
			Assert.Equal(0f, Events.m_TimeLimitTimer);
			Assert.True(Events.CheckEventFailCondition());
			Events.EndEvent();
			session.Do("wait 1");
			// The game timer kept running through the time-out second, from about 3 to 4, and
			// stays at 4 for the second after EndEvent.
			Assert.InRange(Events.m_GameTimer, 3.9f, 4.1f);

			Assert.Equal("1:05.5", Events.GetTimeLimitInStringFormat(65.5f, EventManager.TimeLimit.MilliSecond));
			Assert.Equal("12.34", Events.GetTimeLimitInStringFormat(12.345f, EventManager.TimeLimit.MilliSecond));
			Assert.Equal("02:05", Events.GetTimeLimitInStringFormat(125.7f, EventManager.TimeLimit.Second));
			Assert.Equal(string.Empty, Events.GetTimeLimitInStringFormat(0f, EventManager.TimeLimit.Second));
		}
	}

	[Fact]
	public void J10_ALeaderboardRequestFillsTheRowsBestFirstWithTheirRanks()
	{
		using (GameSession session = Menu())
		{
			StartRun("E1");
			EventManager.Event classic = Events.m_CurrentEvent;
			GameplayManager.Instance.m_Streak = 20;
			UpdateEventBestScore();
			ServerData.Instance.RecordToLeaderboard(null);

			int loaded = 0;
			Events.DemandLeaderboards(classic, () => loaded++);
			Assert.Contains("[ServerWaitOverlay]", session.Launcher.Screen());
			// The wait overlay shows right after the request and is gone a second later, once the
			// callback has run once.
			Assert.DoesNotContain("[ServerWaitOverlay]", session.Do("wait 1"));
			Assert.Equal(1, loaded);

			List<PlayerDataManager.PlayerInfos> rows = PlayerDataManager.Instance.m_LeaderBoardInfos;
			Assert.True(rows.Count >= 2);
			for (int i = 1; i < rows.Count; ++i)
			{
				Assert.True(rows[i - 1].m_BestSoloGame >= rows[i].m_BestSoloGame);
			}
			int myRow = rows.FindIndex(row => row.m_PlayerID == Me.m_PlayerID);
			Assert.Equal(20, rows[myRow].m_BestSoloGame);
			// m_PlayerRank holds the zero-based row index as text, while GetEventPlayerRank counts
			// from 1. Row 0 gives "0" and rank 1.
			Assert.Equal(myRow.ToString(), rows[myRow].m_PlayerRank);
			Assert.Equal(myRow + 1, Events.GetEventPlayerRank("E1"));

			// Not signed in to Facebook: no friends' board, and the request still ends
			Assert.Empty(PlayerDataManager.Instance.m_LeaderBoardFriendsInfos);

			// The error overlay shows its code and message; ending a load that is over does nothing
			ServerManager.Instance.EndLoad();
			ServerManager.Instance.LogError("E42", "Lost");
			string error = session.Do("wait 0.1");
			Assert.Contains("[ServerErrorOverlay]", error);
			Assert.Contains("E42", error);
			Assert.Contains("Lost", error);
		}
	}

	[Theory]
	[InlineData("streak", 6, 0, 0f, true)]
	[InlineData("streak", 5, 0, 0f, false)]
	[InlineData("dollar", 0, 400, 0f, true)]
	[InlineData("dollar", 9, 300, 0f, false)]
	[InlineData("time", 0, 0, 15f, true)]
	[InlineData("time", 9, 900, 20.5f, false)]
	public void J16_AChallengeIsWonByMoreStreakMoreDollarsOrLessTime(string i_Scoring, int i_Streak, int i_Dollars, float i_Time, bool i_Won)
	{
		using (GameSession session = Menu())
		{
			GameDataManager.GameInfos challenge = new GameDataManager.GameInfos { m_GameType = GameDataManager.GAME_TYPE.CHALLENGE, m_FromPlayerID = "F1" };
			GameDataManager.GameInfos.UsersInfos challenger = new GameDataManager.GameInfos.UsersInfos();
			challenger.m_Infos["facebookID"] = "F1";
			challenger.m_Infos["streak"] = "5";
			challenger.m_Infos["dollarGained"] = "300";
			challenger.m_Infos["gameTimer"] = "20.5";
			challenge.m_UsersInfos.Add(challenger);
			// The challenger, under the id F1 the challenge comes from, scored streak 5, 300
			// dollars and 20.5 s.
			GameDataManager.Instance.m_CurrentGameInfos = challenge;

			EventManager.Event e = new EventManager.Event();
			e.m_EventRules.m_ScoringField = i_Scoring;
			Events.m_CurrentEvent = e;
			Events.StartEvent(true);
			GameplayManager.Instance.m_Streak = i_Streak;
			e.DollarGained = i_Dollars;
			Events.m_GameTimer = i_Time;
			// A tie loses: 5, 300 or 20.5 s equal the challenger and give false, while 6, 400 or
			// 15 s win. Only the m_ScoringField value counts, so streak 9 in the dollar case does
			// not help.
			Assert.Equal(i_Won, GameDataManager.Instance.CheckChallengeResult(e));
		}
	}

	[Fact]
	public void J5_CluesComeByDifficultyAndTheAnsweredFlagsOutliveARestart()
	{
		// These are declared outside the first session so the second can reopen the same save
		// folder and look up the same clue.
		string folder;
		int answeredID;
		using (GameSession session = Menu())
		{
			folder = session.SaveFolder;
			GameDataManager data = GameDataManager.Instance;
			DifficultyManager.Instance.CheckForInvalidDifficulty();
			Assert.Equal(new[] { 0, 0, 1, 2, 4 }, new[] { 1, 5, 6, 11, 100 }.Select(n => DifficultyManager.Instance.GetDifficulty(n)));

			GameDataManager.Question clue = ClueManager.Instance.GetAClueForAnEvent("E1", 2);
			Assert.Equal(2, clue.m_Difficulty);
			// Taking a clue removes it from the available pool, yet getClueForEvent still finds it
			// by id. Difficulty 9 has no clue and gives null. E5 draws from its own question list.
			Assert.DoesNotContain(clue, data.m_AvailableQuestions);
			Assert.Equal(clue.m_Clue, ClueManager.Instance.getClueForEvent("E1", clue.m_ID).m_Clue);
			Assert.Null(ClueManager.Instance.GetAClueForAnEvent("E1", 9));
			Assert.Contains(ClueManager.Instance.GetAClueForAnEvent("E5", 0).m_ID, Events.GetEventFromID("E5").m_EventQuestionList.ConvertAll(q => q.m_ID));

			// A game answers a clue: it leaves the pool and its flag is saved when the application leaves
			Events.m_CurrentEvent = Events.GetEventFromID("E1");
			GameplayManager.Instance.StartNewGame(false);
			answeredID = data.m_CurrentQuestion.m_ID;
			data.RemoveQuestionFromList();
			Assert.True(data.m_QuestionIsAnswered[answeredID]);
			// quit makes Do return null. The second session reads the flags back from the same
			// folder.
			Assert.Null(session.Do("quit"));
		}
		using (GameSession session = new GameSession(false, folder))
		{
			session.Do("wait 4");
			GameDataManager data = GameDataManager.Instance;
			Assert.True(data.m_QuestionIsAnswered[answeredID]);
			Assert.Contains(data.m_AnsweredQuestions, q => q.m_ID == answeredID);
			Assert.DoesNotContain(data.m_AvailableQuestions, q => q.m_ID == answeredID);

			// With no clue of a difficulty left in the pool, one answered before comes again
			data.m_AnsweredQuestions.AddRange(data.m_AvailableQuestions.FindAll(q => q.m_Difficulty == 0));
			data.m_AvailableQuestions.RemoveAll(q => q.m_Difficulty == 0);
			// Every difficulty 0 clue is moved to the answered list, yet a difficulty 0 clue is
			// still handed out.
			Assert.Equal(0, ClueManager.Instance.GetAClueForAnEvent("E1", 0).m_Difficulty);
		}
	}
}
