using System.Collections.Generic;
using EngineRuntime;
using Xunit;

// J23 Tutorials: a new player of the AllTutorials group through the start, and the rules the tutorials rest on.
public class TutorialTests
{
	static string Text(LocID i_ID)
	{
		return LocalizationManager.Instance.GetString(i_ID);
	}

	// Taps an answer of the clue shown: a wrong one, as a new player would.
	static string AnswerWrong(GameSession i_Session)
	{
		int wrong = GameDataManager.Instance.m_CurrentQuestion.m_AnswersChoice.FindIndex(a => !a.m_IsCorrect);
		return i_Session.Do("click BtnAnswer" + wrong, "wait 4");
	}

	[Fact]
	public void NewPlayerOfAllTutorialsIsLedThroughTheFirstEventThenTheNextTutorialEvent()
	{
		using (GameSession session = new GameSession())
		{
			PlayerDataManager.PlayerInfos me = PlayerDataManager.Instance.m_MyPlayerInfos;
			me.m_TutorialGroup = (int)TutorialManager.TutorialABTestingType.AllTutorials;

			string screen = session.Do("wait 5");
			Assert.Contains(Text(LocID.id_Tutorial_IntroMainMenu), screen);

			screen = session.Do("click BtnTutorial", "wait 1");
			Assert.Contains("[EventDetailsWindow]", screen);
			Assert.Contains("Welcome to Dash", screen);
			Assert.DoesNotContain("BtnBack", screen);

			session.Do("click BtnPlay", "wait 3");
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
			Assert.Equal(0, me.m_LastTutorialIndex);

			screen = session.Do("click BtnTutorial", "wait 4");
			Assert.Equal(1, me.m_LastTutorialIndex);
			Assert.Contains("Stay in the Loop", screen);
			Assert.DoesNotContain("Streak Classic", screen);

			screen = session.Do("click BtnPlay", "wait 1.5");
			Assert.Contains(Text(LocID.id_Tutorial_Notify), screen);
			screen = session.Do("click BtnTutorial2", "wait 3");
			Assert.Equal(2, me.m_LastTutorialIndex);
			Assert.Contains("Streak Classic", screen);
			Assert.Empty(Player.Errors);
		}
	}
}
