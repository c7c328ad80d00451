using System.Linq;
using DeltaDNA;
using EngineRuntime;
using UnityEngine;
using Xunit;

// The jobs that go through the outside services (Facebook login and friends, analytics and engagements, deeplinks and
// push), walked from the start.
public class ServicesTests
{
	// A new player on the main menu.
	static GameSession AtTheMenu()
	{
		GameSession session = new GameSession();
		// Five seconds lets the start run through to the main menu.
		session.Do("wait 5");
		return session;
	}

	static string LogIn(GameSession i_Session)
	{
		// Settings' Facebook button first asks through the lives login popup; BtnConnect then
		// signs in.
		Assert.Contains("[LoginConfirmationLivesPopup]", i_Session.Do("click BtnSettings", "click BtnFacebook", "wait 1"));
		return i_Session.Do("click BtnConnect", "wait 3");
	}

	[Fact]
	public void J22_FacebookLoginFromSettings_SignsInTheTestPlayerAndLoadsHisFriends()
	{
		using (GameSession session = AtTheMenu())
		{
			string settings = LogIn(session);
			Assert.Contains("Log out", settings);
			Assert.DoesNotContain("[ServerWaitOverlay]", settings);

			PlayerDataManager players = PlayerDataManager.Instance;
			Assert.True(FacebookManager.Instance.IsUserLoggedIn());
			Assert.Equal("10154321000000017", players.m_MyPlayerInfos.m_FacebookID);
			Assert.Equal("Robin", players.m_MyPlayerInfos.m_FirstName);
			Assert.Equal("P7E57A11C", players.m_MyPlayerInfos.m_PlayerID);
			Assert.True(players.m_MyPlayerInfos.HasUserCompletedEvent("E7"));
			Assert.Equal(new[] { "Maya", "Luis", "Priya", "Tom" }, players.m_FriendsInfos.Select(f => f.m_FirstName));
			Assert.Equal(18, players.GetFriendFromFacebookID("10154321000000025").m_BestSoloGame);
			Assert.All(players.m_FriendsInfos, f => Assert.NotEmpty(f.m_PlayerID));
			Assert.All(players.m_FriendsInfos, f => Assert.True(f.m_PlayerExist));
			// The player's own record must get a picture as well as each friend's.
			Assert.All(players.m_FriendsInfos.Concat(new[] { players.m_MyPlayerInfos }), p => Assert.NotNull(p.m_ProfilePic));
			bool merged = false;
			// The callback must run before the call returns, or merged stays false at the assert.
			ServerData.Instance.MergeFacebookPlayer(ok => merged = ok);
			Assert.True(merged);

			// Back on the menu, the social button counts the relay and the challenge waiting for him.
			Assert.Contains("[HudWindow]\n  2\n", session.Do("back", "wait 1"));
		}
	}

	// A friend with no picture link: the other friends' records still load and the sign-in ends.
	[Fact]
	public void J22_AFriendWithoutAPicture_DoesNotStopTheSignIn()
	{
		using (GameSession session = AtTheMenu())
		{
			PlayerDataManager.PlayerInfos friend = new PlayerDataManager.PlayerInfos();
			friend.m_FacebookID = "10154321000000099";
			// A friend with only a facebook id, added before the login, stands for one with no
			// picture link.
			PlayerDataManager.Instance.m_FriendsInfos.Add(friend);
			Assert.DoesNotContain("[ServerWaitOverlay]", LogIn(session));
			Assert.True(PlayerDataManager.Instance.GetFriendFromFacebookID("10154321000000025").m_PlayerExist);
		}
	}

	[Fact]
	public void J24_TheMenuRecordsItsEventsAndItsEngagementCompletes()
	{
		using (GameSession session = AtTheMenu())
		{
			session.Do("click BtnSettings");
			DDNA ddna = DeltaDNA.Singleton<DDNA>.Instance;
			Assert.True(DeltaDNA.Singleton<Sony.Analytics>.Instance.IsInitiated);
			Assert.Contains(ddna.m_Engagements, e => e.DecisionPoint == "Tutorials" && (string)e.Parameters["tutorialType"] == "FIRSTLAUNCH");
			Assert.False(Sony.DeltaEngagements.IsHoldingForIAM);
			Assert.True(PlayerPrefs.HasKey("SeenTut_FIRSTLAUNCH"));
			// Only uiInteraction events are compared, in order: the menu opening, then the
			// settings click.
			Assert.Equal(new[] { "mainmenu_open", "settings_button" }, ddna.m_Events.Where(e => e.Key == "uiInteraction").Select(e => (string)e.Value["UIName"]));
			Assert.Contains(SonyGames.Instance.m_NamedEvents, e => e.Key == "Settings_button");
		}
	}

	// The menu's engagement ends while a tutorial's request is still out: the tutorial's callback waits for its own answer.
	[Fact]
	public void J24_ATutorialsCallbackWaitsForItsOwnAnswer()
	{
		using (GameSession session = AtTheMenu())
		{
			// Starts true, so the assert also fails if the callback never runs.
			bool heldWhenCalled = true;
			// The menu's engagement is requested before the tutorial's, so it is out while the
			// tutorial waits.
			Sony.DeltaEngagements.RequestEngagement("IAM: Main Menu");
			Sony.DeltaEngagements.RequestTutorial(TutorialType.NOTIFY, () => heldWhenCalled = Sony.DeltaEngagements.IsHoldingForIAM);
			session.Do("wait 1");
			Assert.False(heldWhenCalled);
			Assert.False(PlayerPrefs.HasKey("SeenTut_" + TutorialType.NONE));
		}
	}

	[Theory]
	[InlineData("launchEvent_E2", "[EventDetailsWindow]", "Dollar Dash")]
	[InlineData("no such link", "[MainMenuWindow]", "Streak Classic")]
	public void J25_ADeeplinkOpensWhatItNames(string i_Link, string i_Window, string i_Text)
	{
		using (GameSession session = AtTheMenu())
		{
			// An unknown link must leave the player on the menu and log no error.
			Sony.Deeplinks.Process(i_Link);
			string screen = session.Do("wait 2");
			Assert.Contains(i_Window, screen);
			Assert.Contains(i_Text, screen);
			Assert.Empty(Player.Errors);
		}
	}

	[Fact]
	public void J25_TheGameIdDeeplinkOpensThatFriendGame()
	{
		using (GameSession session = AtTheMenu())
		{
			LogIn(session);
			session.Do("back", "wait 1");
			// Game 101 is the relay waiting for the signed-in test player.
			Sony.Deeplinks.Process("gameid:101");
			string screen = session.Do("wait 2");
			Assert.Contains("[FriendGameWindow]", screen);
			Assert.Contains("Relay for you", screen);
			Assert.Contains("Maya Chen", screen);
		}
	}

	// The phone was opened from a push: the Swrve SDK hands it to the game's push listener, the menu opens its link.
	[Fact]
	public void J25_APushOpenedBeforeTheMenu_OpensItsLinkWhenTheMenuStarts()
	{
		// Set before the session starts, so the push is already there when the menu opens.
		Player.Push = "launchEvent_E2";
		using (GameSession session = AtTheMenu())
		{
			string screen = session.Do("screen");
			Assert.Contains("[EventDetailsWindow]", screen);
			Assert.Contains("Dollar Dash", screen);
			Assert.DoesNotContain("[MainMenuWindow]", screen);
		}
	}
}
