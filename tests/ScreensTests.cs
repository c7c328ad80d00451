/*
 * Walks the social, leaderboard, achievement, shop and sign-in screens through GameSession,
 * asserting on the returned screen text and on manager state. In that text a bracketed window name
 * is followed by its texts, each on a new line indented by two spaces. Most tests sign in first,
 * through SignIn, which opens the social screen and connects; PlayAfterSignIn builds on it to
 * reach a first clue. Some tests call the game-services component held by ServerData directly to
 * record results, update games or read another player's games, so the screens then show that
 * server state.
 */
using System.Linq;
using DaltaZo;
using UnityEngine;
using Xunit;
using static GameSession;

// The social, leaderboard, achievement, shop and login screens, walked from the start.
public class ScreensTests
{
	// Signs the test player in from the HUD's social button; the friend games window opens.
	static string SignIn(GameSession i_Session)
	{
		// The first 4 s let the start finish before the HUD's social button is clicked.
		i_Session.Do("wait 4", "click BtnSocial", "wait 0.5");
		return i_Session.Do("click BtnConnect", "wait 3");
	}

	// Signs in, goes back to the menu and starts the centred event (E1); returns the first clue.
	static string PlayAfterSignIn(GameSession i_Session)
	{
		PlayerPrefs.SetInt("SeenTut_" + TutorialType.GAMETYPES, 1);
		SignIn(i_Session);
		// BtnPlay is clicked twice, once on the menu's centred event and once on its details.
		return i_Session.Do("click BtnBack", "wait 1", "click BtnPlay", "wait 1", "click BtnPlay", "wait 3");
	}

	static string Answer(GameSession i_Session, bool i_Right)
	{
		return i_Session.Do("click " + GameSession.AnswerButton(i_Right), "wait 3");
	}

	/// <summary>
	/// Returns null if the window with that ID is not of type T.
	/// </summary>
	static T Window<T>(WindowID.ID i_ID) where T : Window
	{
		return WindowManager.Instance.GetWindow(i_ID) as T;
	}

	[Fact]
	public void J10_EventLeaderboardShowsGlobalFriendsAndRelayRanks()
	{
		using (GameSession session = new GameSession())
		{
			// Not signed in, the player's rank shows as "-", and each row reads rank, name, score.
			string global = session.Do("wait 4", "click BtnPlay", "wait 1", "click BtnLeaderboard", "wait 1");
			Assert.Contains("[LeaderboardWindow]", global);
			Assert.Contains("My rank: -", global);
			Assert.Contains("3\n  GUEST P4F1\n  14", global);
			Assert.Contains("Ana Silva", global);

			// The friends tab asks the player to sign in before it shows anything.
			Assert.Contains("[LoginConfirmationLivesPopup]", session.Do("click BtnFriends", "wait 0.5"));
			string friends = session.Do("click BtnConnect", "wait 3");
			Assert.Contains("1\n  Luis Ortega\n  22", friends);
			Assert.DoesNotContain("Ana Silva", friends);

			string relay = session.Do("click BtnRelay", "wait 0.5");
			Assert.Contains("1\n  Priya Nair\n  18", relay);
			// The relay ranks come from two entries.
			Assert.Equal(2, PlayerDataManager.Instance.m_LeaderboardRelayInfos.Count);

			Assert.DoesNotContain("[LeaderboardWindow]", session.Do("click BtnBack", "wait 1"));
		}
	}

	// A time-scored event's rows show seconds (the server keeps 1/100 s); the event is the player's completed one.
	[Fact]
	public void TimeScoresShowInSeconds()
	{
		using (GameSession session = new GameSession())
		{
			session.Do("wait 4");
			JeopardyDashGameServices server = ServerData.Instance.GetComponent<JeopardyDashGameServices>();
			// Scores are given in hundredths of a second, so 1234 and 4567 must show as 12.34s and
			// 45.67s.
			server.RecordGameResult(ok => { }, "P4F19E8B2", "E6", 1234, 0, "ASC", "ASC");
			server.RecordGameResult(ok => { }, "P5B27D944", "E6", 4567, 0, "ASC", "ASC");
			// The event must count as completed to be listed.
			PlayerDataManager.Instance.GetPlayerInfoForEvent("E6").m_Completed = true;

			string leaderboard = session.Do("click BtnLeaderboard", "wait 1", "click BtnOpenEvent", "wait 1");
			Assert.Contains("Speed Round\n  My best: 0s", leaderboard);
			Assert.Contains("TIME", leaderboard);
			Assert.Contains("1\n  GUEST P4F1\n  12.34s\n  2\n  Luis Ortega\n  45.67s", leaderboard);
		}
	}

	[Fact]
	public void J15_FriendGamesListsTheServersGamesAndADeclinedOneStaysHidden()
	{
		using (GameSession session = new GameSession())
		{
			string inbox = SignIn(session);
			Assert.Contains("[FriendGameWindow]", inbox);
			Assert.Contains("Tom Becker\n  Challenge sent\n  12\n  Result", inbox);
			Assert.Contains("Maya Chen\n  Relay for you\n  4", inbox);
			Assert.Contains("Luis Ortega\n  Challenge for you\n  $4200", inbox);

			string details = session.Do("click BtnGame", "wait 0.5");
			Assert.Contains("Dollar Dash", details);
			Assert.Contains("VS", details);
			// Declining and then confirming removes the challenge from the list and adds its
			// streak ID to the ignore list.
			session.Do("click BtnDecline", "wait 0.2");
			string list = session.Do("click BtnConfirm", "wait 1");
			Assert.DoesNotContain("Luis Ortega", list);
			Assert.Contains("b2e7a9d4-58c1-4f0e-8d36-7a1e4c9b2f55", GameplayManager.Instance.m_StreakIdToIgnore);

			string relay = session.Do("click BtnGame", "wait 0.5");
			// The relay details show each teammate's share of the streak.
			Assert.Contains("Maya Chen\n  +4\n  Robin Hale\n  +0", relay);
			int lives = Me.m_LifeAmount;
			string game = session.Do("click BtnPlay", "wait 2");
			// Playing the relay costs one life, starts from a streak of 4 and sets the game type
			// to TEAM.
			Assert.Contains("[ShowQuestionWindow]\n  Streak\n  4\n  $1600", game);
			Assert.Equal(lives - 1, Me.m_LifeAmount);
			Assert.Equal(GameDataManager.GAME_TYPE.TEAM, GameDataManager.Instance.m_CurrentGameInfos.m_GameType);
		}
	}

	// A finished challenge whose challenger's entry carries no facebook id still shows the player's own score.
	[Fact]
	public void J15_AFinishedChallengeWithAnEntryWithoutFacebookId_ShowsMyScore()
	{
		using (GameSession session = new GameSession())
		{
			session.Do("wait 4");
			// The first user entry has no facebookID, so the player's own score of $800 is
			// expected from the entry that has one.
			ServerData.Instance.GetComponent<JeopardyDashGameServices>().UpdateGame(null, 102, "{\"gameType\":2,\"fromfacebookid\":\"10154321000000033\",\"tofacebookid\":\"10154321000000017\",\"isgameover\":1,\"users\":[{\"streak\":\"7\",\"dollarGained\":\"4200\"},{\"facebookID\":\"10154321000000017\",\"streak\":\"2\",\"dollarGained\":\"800\"}],\"event\":{\"eventID\":\"E2\"}}");
			Assert.Contains("Luis Ortega\n  Challenge for you\n  $800\n  Result", SignIn(session));
		}
	}

	[Fact]
	public void J14_RelayPassesTheStreakToAFriend()
	{
		using (GameSession session = new GameSession())
		{
			PlayAfterSignIn(session);
			// One right answer and then a wrong one, so the friend continues from clue 2.
			Answer(session, true);
			Answer(session, false);
			int swaps = Me.m_SkipAmount;
			string friends = session.Do("click BtnRelay", "wait 1");
			Assert.Contains("Pass to a Friend", friends);
			Assert.Contains("Tom Becker\n  0\n  Send", friends);

			string sent = session.Do("click BtnPassToFriend", "wait 1");
			Assert.Contains("[ConfirmationPassToFriendPopup]\n  Relay\n  Tom Becker / will continue the streak from clue 2", sent);
			// Passing the streak grants RELAY_SWAPS swaps.
			Assert.Equal(swaps + GameConstants.ints["RELAY_SWAPS"], Me.m_SkipAmount);
			Assert.Equal(new[] { Me.m_FacebookID, "10154321000000058" }, GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos.Select(u => u.m_Infos["facebookID"]));
			string tomsGames = null;
			// Reads the games of the player the streak was passed to, to check that the relay
			// (gameType 1) reached the server with this player's streak of 1.
			ServerData.Instance.GetComponent<JeopardyDashGameServices>().GetMyGames((ok, json) => tomsGames = json, "P9D62B3F5", false);
			Assert.Contains("\"gameType\":1,\"fromfacebookid\":\"10154321000000017\",\"tofacebookid\":\"10154321000000058\"", tomsGames);
			Assert.Matches("\\{\"playerid\":\"" + Me.m_PlayerID + "\",\"facebookID\":\"10154321000000017\"[^}]*\"streak\":\"1\"", tomsGames);
			Assert.Contains("[EventChallengePopup]", session.Do("click BtnOk", "wait 2"));

			// A transfer the server refuses sends no push.
			GameDataManager.Instance.m_CurrentGameInfos.m_GameID = 999;
			ServerData.Instance.TransferGame("P9D62B3F5", "10154321000000058", new System.Collections.ArrayList { "web:1" }, true, null);
			Assert.Null(Object.FindObjectOfType<SwrveTransactionalPush>());
		}
	}

	[Fact]
	public void J16_ChallengeAFriendFromTheResult()
	{
		using (GameSession session = new GameSession())
		{
			PlayAfterSignIn(session);
			Answer(session, false);
			int swaps = Me.m_SkipAmount;
			string friends = session.Do("click BtnEnd", "wait 2", "click BtnChallenge", "wait 1");
			Assert.Contains("Challenge a Friend\n  Luis Ortega", friends);
			// The challenged friend leaves the list, and the challenge grants RELAY_SWAPS swaps.
			Assert.DoesNotContain("Tom Becker", session.Do("click BtnChallengeFriend", "wait 1"));
			Assert.Equal(swaps + GameConstants.ints["RELAY_SWAPS"], Me.m_SkipAmount);
			Assert.Equal(new[] { Me.m_FacebookID, "10154321000000058" }, GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos.Select(u => u.m_Infos["facebookID"]));
			Assert.Contains("[EventResultPopup]", session.Do("click BtnRelayBack", "wait 1", "click BtnNext", "wait 2"));
			bool over = false;
			// The GameOver callback is expected to run before the call returns.
			ServerData.Instance.GameOver(() => over = true);
			Assert.True(over);
		}
	}

	// The incoming dollar challenge lost ($200 against $4200), then the inbox, read again after signing in anew, gives each
	// completed challenge's result: the one sent to Tom (12 against 8) won, Luis's lost.
	[Fact]
	public void CompletedChallengesShowWhoWon()
	{
		using (GameSession session = new GameSession())
		{
			PlayerPrefs.SetInt("SeenTut_" + TutorialType.GAMETYPES, 1);
			SignIn(session);
			// Opens the incoming dollar challenge from the inbox.
			session.Do("click BtnGame", "wait 0.5", "click BtnPlay", "wait 3");
			for (int i = 0; i < 4; ++i)
			{
				Answer(session, true);
			}
			// Four right answers make the fifth clue a daily double, and the 4 s wait lets its
			// overlay pass.
			session.Do("wait 4");
			// The event allows wrong answers, and the third one ends the run.
			for (int i = 0; i < 3; ++i)
			{
				Answer(session, false);
				session.Do("wait 3");
			}
			Assert.Contains("You lost!\n  Score\n  $200\n  Luis scored $4200", session.Do("click BtnEnd", "wait 2"));
			// The player signs out through the settings and signs in again, so the inbox is loaded
			// afresh from the server.
			session.Do("click BtnNext", "wait 2", "click BtnMainMenu", "wait 3", "click BtnSettings", "wait 1", "click BtnFacebook", "wait 1", "click BtnConfirm", "wait 2");
			string inbox = session.Do("click BtnFacebook", "wait 3", "back", "wait 1", "click BtnSocial", "wait 3");
			Assert.Contains("Luis Ortega\n  Challenge for you\n  $200\n  Result", inbox);

			// After the first game is declined, the next one shows a win; confirming removes it,
			// and the one after that shows a loss.
			session.Do("click BtnGame", "wait 0.5", "click BtnDecline", "wait 0.2", "click BtnConfirm", "wait 1");
			Assert.Contains("Final result\n  Won", session.Do("click BtnGame", "wait 0.5"));
			Assert.DoesNotContain("Tom Becker", session.Do("click BtnConfirm", "wait 1"));
			Assert.Contains("Final result\n  Lost", session.Do("click BtnGame", "wait 0.5"));
		}
	}

	[Fact]
	public void J17_CompletedEventsShowTheirMedalsAndOpenTheirLeaderboard()
	{
		using (GameSession session = new GameSession())
		{
			SignIn(session);
			PlayerDataManager.PlayerInfos.PlayerEventInfos streakClassic = PlayerDataManager.Instance.GetPlayerInfoForEvent("E1");
			// E1 is marked as completed with rank 4 so it is listed among the events.
			streakClassic.m_Completed = true;
			streakClassic.m_Rank = 4;
			string events = session.Do("click BtnBack", "wait 1", "click BtnLeaderboard", "wait 1");
			Assert.Contains("[AchievementWindow]\n  Events\n  Sort by: Rank\n  Summer Championship\n  09/01/2026\n  Streak Classic\n  Active", events);
			// Only event E7 has its three medals active; every other panel shows none.
			foreach (AchievementPanel panel in Window<AchievementWindow>(WindowID.ID.AchievementWindow).m_EventPanel)
			{
				Transform medals = panel.transform.Cast<Transform>().Single(t => t.name == "Medals");
				Assert.Equal(panel.m_Event.m_ID == "E7" ? 3 : 0, medals.Cast<Transform>().Count(m => m.gameObject.activeSelf));
			}

			// Opening the filter and clicking sort-by switches the order from rank to
			// alphabetical.
			string sorted = session.Do("click BtnFilter", "click BtnSortBy");
			Assert.Contains("Sort by: Alphabetical\n  Streak Classic\n  Active\n  Summer Championship", sorted);

			string leaderboard = session.Do("click BtnOpenEvent", "wait 1");
			Assert.Contains("Summer Championship\n  My best: 32", leaderboard);
			Assert.Contains("1\n  ME\n  32", leaderboard);
		}
	}

	// The store stand-in lists the products with its prices; it answers unpaid and, with no validation key, no purchase is made.
	[Fact]
	public void J19_ShopShowsTheStoresPricesAndSellsNothing()
	{
		using (GameSession session = new GameSession())
		{
			// The shop shows the store's price for each product.
			string shop = session.Do("wait 4", "click BtnShop", "wait 1");
			Assert.Contains("[ShopWindow]", shop);
			Assert.Contains("1 Swap\n  $0.99\n  4 Swaps\n  $2.99", shop);
			Assert.Contains("Remove ads\n  $2.99\n  Refill lives\n  Full", shop);
			int swaps = Me.m_SkipAmount;

			// Buying and restoring change nothing: swaps and the ad-free flag are unchanged, no
			// wait overlay stays up, and the purchase list is empty.
			shop = session.Do("click BtnBuy1", "wait 0.5", "click BtnBuy4", "wait 0.5", "click BtnRestore", "wait 0.5");
			Assert.Contains("Remove ads\n  $2.99", shop);
			Assert.DoesNotContain("[ServerWaitOverlay]", shop);
			Assert.Equal(swaps, Me.m_SkipAmount);
			Assert.False(Me.m_SkipAds);
			Assert.True(PurchaseManager.Instance.IsConnected());
			Assert.Empty(PurchaseManager.Instance.GetPurchases());

			Assert.DoesNotContain("[ShopWindow]", session.Do("click BtnBack", "wait 1"));
		}
	}

	[Fact]
	public void J22_FacebookLoginFromARelayGoesThroughTheChallengeConfirmation()
	{
		using (GameSession session = new GameSession())
		{
			PlayerPrefs.SetInt("SeenTut_" + TutorialType.GAMETYPES, 1);
			// No sign-in has happened yet, so relaying must ask for a login.
			session.Do("wait 4", "click BtnPlay", "wait 1", "click BtnPlay", "wait 3");
			Answer(session, false);
			// The relay opens a login confirmation, and closing it returns without signing in or
			// listing friends.
			string popup = session.Do("click BtnRelay", "wait 1");
			Assert.Contains("[LoginConfirmationChallengePopup]\n  Play with Friends", popup);
			string closed = session.Do("click BtnClose", "wait 1");
			Assert.DoesNotContain("[LoginConfirmationChallengePopup]", closed);
			Assert.DoesNotContain("Pass to a Friend", closed);
			Assert.False(FacebookManager.Instance.IsUserLoggedIn());

			// Connecting from the relay signs in and goes straight to the pass list, and the
			// maximum number of lives is then 5.
			string friends = session.Do("click BtnRelay", "wait 1", "click BtnConnect", "wait 3");
			Assert.Contains("Pass to a Friend\n  Maya Chen", friends);
			Assert.True(FacebookManager.Instance.IsUserLoggedIn());
			Assert.Equal("10154321000000017", Me.m_FacebookID);
			Assert.Equal(5, LifeManager.Instance.m_MaxLife);
		}
	}
}
