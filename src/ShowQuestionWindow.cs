/*
 * Runs the play loop one clue at a time. ShowQuestion clears the screen and starts the category
 * intro, after the daily double transition when the clue is one. CategoryIntroFinished lays out
 * the answers and starts the countdown. An answer, a timeout or a swap then ends the clue through
 * EndClue. Right and wrong answers update the event's counters and dollars and set result animator
 * triggers, and the public callback methods (OverlayOutEnd, OnCorrectDDWinEnd, LoseStreak)
 * continue into NextQuestion, which draws the next clue or, when IsRunOver, opens the event
 * challenge popup.
 */
using System;
using System.Collections.Generic;
using DaltaZo;
using RenneVan;
using TMPro;
using UnityEngine;

// The question screen: the clue, its answer choices, the streak, and the popups of the play loop.
public class ShowQuestionWindow : Window
{
	[Header("Clue")]
	[SerializeField] private Animator m_CategoryAnimator;
	[SerializeField] private TextMeshProUGUI m_CategoryText;
	[SerializeField] private TextMeshProUGUI m_ValueText;
	[SerializeField] private QuestionCenterWriter m_ClueWriter;
	[SerializeField] private GameObject m_AnswersGO;
	/// <summary>
	/// Parallel to m_AnswerTexts, where index i is answer position i; CategoryIntroFinished indexes
	/// m_AnswerTexts by this array's length, so that array needs at least as many entries.
	/// </summary>
	[SerializeField] private GameObject[] m_AnswerButtons;
	[SerializeField] private TextMeshProUGUI[] m_AnswerTexts;
	[SerializeField] private TextMeshProUGUI m_TimerText;

	[Header("Result")]
	[SerializeField] private Animator m_ResultAnimator;
	[SerializeField] private TextMeshProUGUI m_ResultText;
	[SerializeField] private Animator m_IncorrectAnimator;
	[SerializeField] private TextMeshProUGUI m_IncorrectText;
	[SerializeField] private TextMeshProUGUI m_GoodAnswerText;
	[SerializeField] private GameObject m_ShatterFX;

	[Header("Streak")]
	[SerializeField] private Animator m_StreakViewAnimator;
	[SerializeField] private TextMeshProUGUI m_StreakText;
	[SerializeField] private TextMeshProUGUI m_DollarText;

	/// <summary>
	/// Seconds left on the live clue. Above zero a clue is waiting for an answer and Update counts
	/// it down; EndClue sets it to zero, so no later frame can also time the clue out.
	/// </summary>
	private float m_ClueTimeLeft;
	private bool m_IsSwapping;

	private void Start()
	{
		// The game music starts only if it is not already playing, so a track already running is
		// not restarted.
		if (!AudioManager.Instance.IsPlaying(AudioID_Global.Music_Game))
		{
			AudioManager.Instance.Play(AudioID_Global.Music_Game);
		}

		EventManager.Event.EventRules rules = EventManager.Instance.m_CurrentEvent.m_EventRules;
		// The timer window is added at most once, and only when the current event sets at least
		// one of the four limits; an event with every limit at zero plays without it.
		if (WindowManager.Instance.GetWindow(WindowID.ID.EventTimerWindow) == null && (rules.m_TimeLimit > 0 || rules.m_StreakLimit > 0 || rules.m_DollarLimit > 0 || rules.m_WrongLimit > 0))
		{
			WindowManager.Instance.AddWindow(WindowID.ID.EventTimerWindow);
			(WindowManager.Instance.GetWindow(WindowID.ID.EventTimerWindow) as EventTimerWindow).UpdateGoals();
		}

		BackGroundWindow.Instance.StartColorLerp();
		ShowQuestion();
	}

	protected override void Update()
	{
		base.Update();

		if (m_ClueTimeLeft > 0f)
		{
			m_ClueTimeLeft -= Time.deltaTime;
			// Shows whole seconds rounded up, so 4.2 seconds left reads "5" and the last fraction
			// reads "1"; the clamp keeps a negative remainder from the final frame from showing.
			m_TimerText.text = Mathf.Ceil(Mathf.Max(m_ClueTimeLeft, 0f)).ToString();

			// The fail check comes before the timeout check, so when both hold in the same frame
			// the clue ends through the challenge popup and no TIMEOUT response is sent.
			if (EventManager.Instance.CheckEventFailCondition())
			{
				EndClue();
				OpenEventChallengePopup();
			}
			else if (m_ClueTimeLeft <= 0f)
			{
				EndClue();
				// A timeout counts as a wrong answer: it is reported as TIMEOUT, which the clue
				// stats store as "incorrect", and goes through OnWrongAnswer with the time-up
				// text.
				SendClueResponse(GameDataManager.RESPONSE_TYPE.TIMEOUT);
				OnWrongAnswer(LocID.id_Gameplay_TimeUp);
			}
		}
	}

	private void OnDestroy()
	{
		// The HUD buttons are hidden only when a HudManager instance exists.
		if (HudManager.Exists())
		{
			HudManager.Instance.ShowButton(HudManager.ButtonId.Swap, false);
			HudManager.Instance.ShowButton(HudManager.ButtonId.Pause, false);
		}
	}

	public override bool OnBackButton()
	{
		// This window never consumes the back key; every press returns false.
		return false;
	}

	#region CLUE
	// The next clue: the daily double transition first when it is one.
	private void ShowQuestion()
	{
		// Every text and the answer panel are cleared first, so nothing of the previous clue shows
		// during the intro or the daily double transition.
		m_ClueWriter.Reset();
		m_AnswersGO.SetActive(false);
		m_CategoryText.text = string.Empty;
		m_ValueText.text = string.Empty;
		m_ResultText.text = string.Empty;
		m_IncorrectText.text = string.Empty;
		m_GoodAnswerText.text = string.Empty;
		UpdateStreakView();

		if (GameplayManager.Instance.IsDailyDouble())
		{
			// The daily double path reaches PlayCategoryIntro later: DDTransitionDone opens the
			// daily double overlay, and CloseDailyDoublePopup then plays the intro.
			BackGroundWindow.Instance.m_BGAnimator.SetTrigger("DDTransition");
		}
		else
		{
			PlayCategoryIntro();
		}
	}

	private void PlayCategoryIntro()
	{
		m_CategoryText.text = GameDataManager.Instance.m_CurrentQuestion.m_Category;
		m_ValueText.text = "$" + GameDataManager.Instance.m_CurrentQuestion.m_Value;
		m_CategoryAnimator.SetTrigger("IN");
	}

	/// <summary>
	/// Follows PlayCategoryIntro's IN trigger. It rebuilds the answer order and fills the buttons,
	/// then opens the clue by starting the timer and enabling swap and pause.
	/// </summary>
	public void CategoryIntroFinished()
	{
		GameDataManager.Question question = GameDataManager.Instance.m_CurrentQuestion;

		List<GameDataManager.AnswerChoice> choices = new List<GameDataManager.AnswerChoice>();
		// Moves the choices into a new list in the order GetRandomChoice returns them. The loop
		// ends only once those calls have left m_AnswersChoice empty, and the new list then
		// replaces it, so button i shows choices[i].
		while (question.m_AnswersChoice.Count > 0)
		{
			choices.Add(GameDataManager.Instance.GetRandomChoice());
		}
		question.m_AnswersChoice = choices;

		m_ClueWriter.SetText(question.m_Clue);
		for (int i = 0; i < m_AnswerButtons.Length; ++i)
		{
			// Buttons past the number of choices are hidden and their text is cleared; for
			// example, three choices on four buttons hides the fourth.
			m_AnswerButtons[i].SetActive(i < choices.Count);
			m_AnswerTexts[i].text = i < choices.Count ? choices[i].m_AnswerChoice : string.Empty;
		}
		m_AnswersGO.SetActive(true);

		// The countdown starts only here, after the answers are visible, so the intro and
		// transition do not use up the clue's time.
		m_ClueTimeLeft = GameConstants.ints["CLUE_TIMER_NORMAL"];
		SetupButtons();
		HudManager.Instance.DisableSwapBtn(false);
		HudManager.Instance.DisablePauseBtn(false);
	}

	// Answer button i_Position, as laid out by CategoryIntroFinished.
	private void OnClickAnswer(int i_Position)
	{
		// EndClue runs before the answer is checked, so the timer and answer panel stop at once
		// and no timeout can follow this answer.
		EndClue();

		GameDataManager.Question question = GameDataManager.Instance.m_CurrentQuestion;
		// The position maps to the choice's m_Index, which is what CheckAnswer receives, so the
		// reordering in CategoryIntroFinished does not change which answer is right.
		if (GameDataManager.Instance.CheckAnswer(question.m_AnswersChoice[i_Position].m_Index))
		{
			SendClueResponse(GameDataManager.RESPONSE_TYPE.CORRECT);
			OnRightAnswer();
		}
		else
		{
			SendClueResponse(GameDataManager.RESPONSE_TYPE.WRONG);
			OnWrongAnswer(LocID.id_Gameplay_Wrong);
		}
	}

	private void EndClue()
	{
		m_ClueTimeLeft = 0f;
		m_TimerText.text = string.Empty;
		m_AnswersGO.SetActive(false);
		// Swap and pause stay disabled until the next CategoryIntroFinished enables them again.
		HudManager.Instance.DisableSwapBtn(true);
		HudManager.Instance.DisablePauseBtn(true);
	}

	private void SendClueResponse(GameDataManager.RESPONSE_TYPE i_Response)
	{
		GameDataManager.GameInfos gameInfos = GameDataManager.Instance.m_CurrentGameInfos;
		// Every caller sends this before the outcome is applied, so streak + 1 is this clue's
		// place in the streak; a streak of 4 reports clue 5.
		SonyGames.SendClueResponseEvent(gameInfos.m_CurrentStreak + 1, i_Response, gameInfos.m_GameType);
		Sony.Analytics.DDNA_ClueResponse_Event(GameplayManager.Instance.m_Streak + 1, i_Response, gameInfos.m_GameType, GameDataManager.Instance.m_CurrentQuestion);

		// A SKIP, sent by Swap, reaches both analytics calls but not the server clue stats;
		// TIMEOUT and WRONG both count as "incorrect".
		if (i_Response != GameDataManager.RESPONSE_TYPE.SKIP)
		{
			ServerData.Instance.UpdateClueStats(i_Response == GameDataManager.RESPONSE_TYPE.CORRECT ? "correct" : "incorrect");
		}
	}

	/// <summary>
	/// Both result paths call this, so every answered or timed-out clue is counted; Swap does not
	/// reach it.
	/// </summary>
	private void CountClue()
	{
		EventManager.Instance.m_TotalAnswerAmount++;
		EventManager.Instance.m_CurrentEvent.m_ClueAmount++;
		if (EventManager.Instance.m_NewClueCallback != null)
		{
			EventManager.Instance.m_NewClueCallback();
		}
		PlayerDataManager.Instance.m_MyPlayerInfos.m_CluesSinceLastAd++;
	}

	private void OnRightAnswer()
	{
		// Read before WinGame and the counter updates, so the branch below follows the clue that
		// was just answered.
		bool dailyDouble = GameplayManager.Instance.IsDailyDouble();

		GameplayManager.Instance.WinGame();
		EventManager.Instance.m_RightAnswerAmount++;
		// DollarGained rises by the clue's value, and OnWrongAnswer lowers it by the same value,
		// so a $400 clue moves the total by +400 or -400.
		EventManager.Instance.m_CurrentEvent.DollarGained += GameDataManager.Instance.m_CurrentQuestion.m_Value;
		CountClue();

		UpdateStreakView();
		m_ResultText.text = LocalizationManager.Instance.GetString(LocID.id_Gameplay_Good);

		if (dailyDouble)
		{
			// On a daily double the streak after this win becomes the checkpoint. The CorrectDD
			// animation then leads to OnCorrectDDWin instead of the usual overlay and background
			// transition.
			GameplayManager.Instance.m_LastCheckpointStreak = GameplayManager.Instance.m_Streak;
			m_ResultAnimator.SetTrigger("CorrectDD");
		}
		else
		{
			// PlayOverlayOut closes the Correct overlay, and OverlayOutEnd then moves on with
			// NextQuestion(true).
			m_ResultAnimator.SetTrigger("Correct");
			BackGroundWindow.Instance.m_BGAnimator.SetTrigger("Transition");
		}
	}

	private void OnWrongAnswer(LocID i_Text)
	{
		// The wrong count is raised before the callback, so listeners see the new count;
		// LoseStreak later compares this count with the event's wrong limit.
		EventManager.Instance.m_CurrentEvent.m_WrongAnswerAmount++;
		if (EventManager.Instance.m_WrongAnswerCallback != null)
		{
			EventManager.Instance.m_WrongAnswerCallback();
		}
		EventManager.Instance.m_CurrentEvent.DollarGained -= GameDataManager.Instance.m_CurrentQuestion.m_Value;
		CountClue();

		UpdateStreakView();
		m_IncorrectText.text = LocalizationManager.Instance.GetString(i_Text);
		m_GoodAnswerText.text = GameDataManager.Instance.GetGoodChoice().m_AnswerChoice;
		m_ShatterFX.SetActive(true);
		m_IncorrectAnimator.SetTrigger("IN");
	}

	// The run is over: time is up, or the goal of an event with a streak or dollar limit is reached.
	private bool IsRunOver()
	{
		EventManager.Event.EventRules rules = EventManager.Instance.m_CurrentEvent.m_EventRules;
		// Completion ends the run here only for events with a streak or dollar limit; an event
		// with only a time or wrong limit goes on until its fail condition.
		return EventManager.Instance.CheckEventFailCondition() || ((rules.m_StreakLimit > 0 || rules.m_DollarLimit > 0) && EventManager.Instance.CheckIfEventCompleted());
	}

	private void NextQuestion(bool i_LastQuestionAnsweredCorrectly)
	{
		// Only a correctly answered clue is removed from the question list; after a wrong answer
		// it stays available.
		if (i_LastQuestionAnsweredCorrectly)
		{
			GameDataManager.Instance.RemoveQuestionFromList();
		}

		// The run-over check comes after removal and before drawing, so the last answer counts
		// toward the goal and no new clue is drawn once the goal is met.
		if (IsRunOver())
		{
			OpenEventChallengePopup();
			return;
		}

		GameDataManager.Instance.GetNewQuestion(i_LastQuestionAnsweredCorrectly);
		ShowQuestion();
	}

	private void OpenEventChallengePopup()
	{
		WindowManager.Instance.AddWindow(WindowID.ID.EventChallengePopup);
		(WindowManager.Instance.GetWindow(WindowID.ID.EventChallengePopup) as EventChallengePopup).Setup(false, false);
	}

	private void UpdateStreakView()
	{
		m_StreakText.text = GameplayManager.Instance.m_Streak.ToString();
		m_DollarText.text = "$" + EventManager.Instance.m_CurrentEvent.DollarGained;
	}
	#endregion

	#region ANIMATION CALLBACKS
	public void PlayOverlayOut()
	{
		m_ResultAnimator.SetTrigger("OUT");
	}

	public void OverlayOutEnd()
	{
		NextQuestion(true);
	}

	public void DDTransitionDone()
	{
		WindowManager.Instance.AddWindow(WindowID.ID.DailyDoubleOverlay);
	}

	public void CloseDailyDoublePopup()
	{
		PlayCategoryIntro();
	}

	// The checkpoint's bonus swap (DDCheckpointPopup shows it), then the checkpoint.
	public void OnCorrectDDWin()
	{
		GameplayManager.Instance.WinSkip(Sony.Analytics.SwapEarnedLocationType.CHECKPOINT);
		WindowManager.Instance.AddWindow(WindowID.ID.DDCheckpointPopup);
		(WindowManager.Instance.GetWindow(WindowID.ID.DDCheckpointPopup) as DDCheckpointPopup).Setup(this, m_StreakViewAnimator);
	}

	public void OnResumeFromDDCheckpoint()
	{
		m_StreakViewAnimator.SetTrigger("IN");
	}

	public void OnCorrectDDWinEnd()
	{
		NextQuestion(true);
	}

	// The wrong answer has been shown: a wrong the event allows goes on, else the streak ends.
	public void LoseStreak()
	{
		// The shatter effect that OnWrongAnswer turned on is switched off first, whichever branch
		// follows.
		StopShatterFX();

		// When a Wrongs tutorial is triggered, it takes over and nothing else happens here.
		if (TutorialManager.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.Wrongs))
		{
			return;
		}

		// OnWrongAnswer has already counted this wrong. With a limit of 3, the first and second
		// wrongs (counts 1 and 2) go on with a new clue and the third (count 3) opens the continue
		// popup; a limit of 0 opens it on the first wrong.
		if (EventManager.Instance.m_CurrentEvent.m_EventRules.m_WrongLimit > EventManager.Instance.m_CurrentEvent.m_WrongAnswerAmount)
		{
			NextQuestion(false);
		}
		else
		{
			WindowManager.Instance.AddWindow(WindowID.ID.EventContinuePopup);
		}
	}

	public void StreakViewLoseOut()
	{
		m_StreakViewAnimator.SetTrigger("LoseOut");
	}

	public void StreakViewPlayAgainIN()
	{
		// Refreshes the numbers before the streak view animates back in.
		UpdateStreakView();
		m_StreakViewAnimator.SetTrigger("PlayAgainIN");
	}

	public void StopShatterFX()
	{
		m_ShatterFX.SetActive(false);
	}

	public void DashModeReturnAnimCallback()
	{
	}
	#endregion

	#region HUD AND FLOW
	public void SetupButtons()
	{
		HudManager.Instance.ShowButton(HudManager.ButtonId.Swap, true);
		HudManager.Instance.ShowButton(HudManager.ButtonId.Pause, true);
		HudManager.Instance.SetupEventSpecificality();
		HudManager.Instance.EnableButtons();
		HudManager.Instance.RestoreButtons();
	}

	public bool IsSwapping()
	{
		return m_IsSwapping;
	}

	public void Swap()
	{
		// Ends the clue like an answer but reports SKIP and never reaches OnRightAnswer or
		// OnWrongAnswer, so the event counters and dollars do not change.
		m_IsSwapping = true;
		EndClue();
		SendClueResponse(GameDataManager.RESPONSE_TYPE.SKIP);
		GameplayManager.Instance.Skip();
	}

	public void StartSwapTutorial()
	{
		HudManager.Instance.StartSwapTutorial();
	}

	public void OnTutoSwapCompletedCallback()
	{
		// The swap tutorial ends by performing the swap itself.
		Swap();
	}

	// A life spent on the lost clue: the streak goes on with new clues.
	public void SaveLife()
	{
		GameplayManager.Instance.SpendLife();
	}

	public void Retry()
	{
		// Resets the game state, restarts the music and the timer display, then re-enters the loop
		// through ShowQuestion, as Start does.
		GameplayManager.Instance.Retry();
		ServerManager.Instance.EndLoad();

		AudioManager.Instance.Stop(AudioID_Global.Music_Result);
		AudioManager.Instance.Play(AudioID_Global.Music_Game);
		EventTimerWindow timerWindow = WindowManager.Instance.GetWindow(WindowID.ID.EventTimerWindow) as EventTimerWindow;
		if (timerWindow != null)
		{
			timerWindow.ShowEventTimer(true);
		}
		BackGroundWindow.Instance.StartColorLerp();
		ShowQuestion();
	}

	public void SendGameOver(Action i_OnComplete = null)
	{
		ServerData.Instance.GameOver(i_OnComplete);
	}

	// The players of the challenge learn whether it was beaten.
	public void CheckChallengeResults()
	{
		// The negated CheckChallengeResult is sent as originalPlayerWon. One push object is
		// created for each id in m_swrveids, and none when the list is empty.
		bool originalPlayerWon = !GameDataManager.Instance.CheckChallengeResult(EventManager.Instance.m_CurrentEvent);
		foreach (string swrveId in GameDataManager.Instance.m_CurrentGameInfos.m_swrveids)
		{
			new GameObject("Swrve Transactional Push").AddComponent<SwrveTransactionalPush>().SendChallengeComplete(swrveId, originalPlayerWon);
		}
	}

	public void BackToMainMenu()
	{
		// EndClue comes first, so no clue timer keeps running while the windows close and the
		// transition plays.
		EndClue();

		Window window = WindowManager.Instance.GetWindow(WindowID.ID.EventTimerWindow);
		if (window != null)
		{
			window.Close(false);
		}
		window = WindowManager.Instance.GetWindow(WindowID.ID.DDCheckpointPopup);
		if (window != null)
		{
			window.Close(true);
		}

		AudioManager.Instance.Stop(AudioID_Global.Music_Game);
		BackGroundWindow.Instance.EndColorLerp();
		TransitionManager.Instance.TransitionFromTo(WindowID.ID.ShowQuestionWindow, WindowID.ID.MainMenuWindow);
	}
	#endregion
}
