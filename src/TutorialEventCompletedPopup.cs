/*
 * Mid-event popup after a wrong answer that lets the player revive the streak or end the event.
 * Awake blanks every label, Start fills the localized button texts and pauses event time under the
 * EventCompletedPopup key, and OnDestroy resumes under the same key, so the pause spans the
 * popup's lifetime. Setup fills the score, title and revive cost, ending the game first when the
 * event is already over.
 */
using UnityEngine;


public class TutorialEventCompletedPopup : DaltaZo.Window
{
	//------ Serialized private variables ------//
	[Header("Text")]
	[SerializeField] private TMPro.TextMeshProUGUI m_TitleFrameTxt;
	[SerializeField] private TMPro.TextMeshProUGUI m_TitleTxt;
	[SerializeField] private TMPro.TextMeshProUGUI m_TargetGoalTxt;
	[SerializeField] private TMPro.TextMeshProUGUI m_PlayerScoreTxt;
	[Header("Buttons")]
	[SerializeField] private EventButton m_ReviveBtn;            // the button that keeps the streak going
	[SerializeField] private EventButton m_EndEventBtn;             // the button that ends the event
	[SerializeField] private TMPro.TextMeshProUGUI m_ReviveText;
	[SerializeField] private TMPro.TextMeshProUGUI m_ReviveCostText;
	[SerializeField] private TMPro.TextMeshProUGUI m_EndEventText;
	//----- Private/Protected non-serialized variables -----//
	private bool m_ClosingScreen = false;
	private ShowQuestionWindow m_ShowQuestionWindow;
	//-----------------------------------//
	// Unity Functions (Awake, Start...)
	//-----------------------------------//
	#region Unity Functions
	protected override void Awake()
	{
		base.Awake();
		m_TitleFrameTxt.text = string.Empty;
		m_TitleTxt.text = string.Empty;
		m_TargetGoalTxt.text = string.Empty;
		m_PlayerScoreTxt.text = string.Empty;
		m_ReviveText.text = string.Empty;
		m_EndEventText.text = string.Empty;
		m_ReviveCostText.text = string.Empty;
	}

	private void Start()
	{
		m_TitleFrameTxt.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Result_Incorrect);
		m_ReviveText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Result_Revive);
		m_EndEventText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_EventContinuePopup_EndButton);

		Singleton<EventManager>.Instance.PauseGame(EventManager.TimeStoppedPosition.EventCompletedPopup);
	}

	private void OnDestroy()
	{
		// Resume runs only while the manager still exists, as it may already be gone when the
		// popup is destroyed.
		if (Singleton<EventManager>.Exists())
		{
			Singleton<EventManager>.Instance.ResumeGame(EventManager.TimeStoppedPosition.EventCompletedPopup);
		}
	}

	#endregion

	#region Public Methods

	public void Setup(bool beatBestStreak, ShowQuestionWindow i_ShowQuestonWindow)
	{
		UpdateScoreText();
		
		m_TitleTxt.text = Singleton<EventManager>.Instance.m_CurrentEvent.m_EventTitle;
		m_ShowQuestionWindow = i_ShowQuestonWindow;
		// A completed event or a met fail condition ends the game here, but the popup is not
		// closed by this.
		if (Singleton<EventManager>.Instance.m_EventCompleted || Singleton<EventManager>.Instance.CheckEventFailCondition())
		{
			Singleton<GameplayManager>.Instance.EndGame();
		}
		// Revive is offered only when the event's rules allow saves.
		m_ReviveBtn.gameObject.SetActive(Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_AllowSaves);
		RefreshButtonText();
	}

	private void UpdateScoreText()
	{
		// The default case sets only the value, leaving the label blank from Awake.
		switch (Singleton<EventManager>.Instance.m_CurrentEvent.GetScoringField())
		{
			case EventManager.ScoreOrTieBreaker.streak:
				m_PlayerScoreTxt.text = Singleton<GameplayManager>.Instance.m_Streak.ToString();
				m_TargetGoalTxt.text = "Streak";
				break;

			case EventManager.ScoreOrTieBreaker.dollar:
				// A total of exactly zero uses the normal gradient; only negative totals use the
				// other one.
				if (Singleton<EventManager>.Instance.m_CurrentEvent.DollarGained >= 0)
				{
					m_PlayerScoreTxt.colorGradient = Singleton<GameplayManager>.Instance.m_NormalDollarColor;
				}
				else
				{
					m_PlayerScoreTxt.colorGradient = Singleton<GameplayManager>.Instance.m_NegativeDollarColor;
				}
				m_PlayerScoreTxt.text = "$" + Singleton<EventManager>.Instance.m_CurrentEvent.DollarGained.ToString();
				m_TargetGoalTxt.text = "Score";
				break;

			case EventManager.ScoreOrTieBreaker.time:
				m_PlayerScoreTxt.text = Singleton<EventManager>.Instance.GetTimeLimitInStringFormat(Singleton<EventManager>.Instance.m_GameTimer, EventManager.TimeLimit.MilliSecond);
				m_TargetGoalTxt.text = "Time";
				break;

			default:
				m_PlayerScoreTxt.text = Singleton<GameplayManager>.Instance.m_Streak.ToString();
				break;
		}
	}

	private void RefreshButtonText()
	{
		// A zero cost shows a blank label rather than 0.
		if (Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToSave == 0)
		{
			m_ReviveCostText.text = string.Empty;
		}
		else
		{
			m_ReviveCostText.text = Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToSave.ToString();
		}
	}

	/// <summary>
	/// Counts the save, disables the revive button, zeroes the event's wrong-answer count, resumes
	/// the question window and HUD, resets the event timer window if one is open, then closes;
	/// m_ClosingScreen is set so a later end-event tap or back press cannot close again.
	/// </summary>
	private void ReviveStreak()
	{
		++Singleton<EventManager>.Instance.m_CurrentEvent.m_SaveUsed;
		m_ReviveBtn.m_Disabled = true;
		Singleton<EventManager>.Instance.m_CurrentEvent.m_WrongAnswerAmount = 0;
		m_ShowQuestionWindow.StreakViewPlayAgainIN();
		m_ShowQuestionWindow.SaveLife();
		Singleton<HudManager>.Instance.RestoreButtons();
		EventTimerWindow eventTimerWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.EventTimerWindow) as EventTimerWindow;
		if (eventTimerWindow != null)
		{
			eventTimerWindow.Reset();
		}
		m_ClosingScreen = true;
		Close(false);
	}

	#endregion

	//-----------------------------------//
	// Button Event Functions (Event Handlers) 
	//-----------------------------------//
	#region OnClick Handlers
	private void OnReviveClicked()
	{
		// With a life system (max life above zero) the revive costs m_CostToSave lives: enough
		// lives sends analytics, consumes them and revives; too few opens the shop for one life
		// and leaves the popup open. Without a life system the revive is free.
		if (Singleton<LifeManager>.Instance.m_MaxLife > 0)
		{
			if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LifeAmount >= Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToSave)
			{
				Singleton<SonyGames>.Instance.SwrveNamedEvent("GamePlay_Save_consumed");
				Sony.Analytics.DDNA_UI_Event("gameplay_save_consumed");
				// The reported clue number is the streak plus one, for example 4 on a streak of 3.
				SonyGames.SendClueResponseEvent(Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_CurrentStreak + 1, GameDataManager.RESPONSE_TYPE.SPENDLIFE, Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType);
				Sony.Analytics.DDNA_ClueResponse_Event(Singleton<GameplayManager>.Instance.m_Streak + 1, GameDataManager.RESPONSE_TYPE.SPENDLIFE, Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType, Singleton<GameDataManager>.Instance.m_CurrentQuestion);
				Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.ConsumeLife(Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToSave);
				ReviveStreak();
			}
			else
			{
				Singleton<ShopManager>.Instance.OnBuyItem(ShopManager.ItemID.buyonelife.ToString(), null);
			}
		}
		else
		{
			ReviveStreak();
		}
	}

	private void OnEndEventClicked()
	{
		// The flag stops repeated taps or back presses from closing twice.
		if (m_ClosingScreen == false)
		{
			m_ClosingScreen = true;
			Close(false);
			Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.Wrongs);
		}
	}

	#endregion
	//-----------------------------------//
	// IBackButtonHandler implementations.
	// All popups must override IBackButtonHandler
	//-----------------------------------//
	#region IBackButtonHandler Callback
	public override bool OnBackButton()
	{
		// Back takes the end-event path and always reports true.
		OnEndEventClicked();
		return true;
	}
	#endregion
}
