/*
 * End-of-event result screen that shows the event title and final score, decides between a Result
 * state and an Incorrect state, and lets the player save the streak, open a relay panel to
 * challenge friends, or go back to the main menu. Start builds the relay panel and pauses event
 * time, which OnDestroy resumes. Setup then switches music, picks the state and the single visible
 * button, fills the labels and starts the intro animation. Leaving checks tutorial triggers first;
 * otherwise the game ends once and the menu returns after a short delay.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Text;
using System;
using System.Collections;

public class TutorialEventResultPopup : DaltaZo.Window
{
	[SerializeField] private TextMeshProUGUI m_ValueToShow;
	[SerializeField] private TextMeshProUGUI m_ValueTitle;

	[SerializeField] private Animator m_ResultAnimator;

	[Header("Event")]
	[SerializeField] private TextMeshProUGUI m_EventTitle;
	[SerializeField] private TextMeshProUGUI m_EventCost;


	[Header("Custom Scroll List Elements")]
	[SerializeField] private GameObject m_StatsGO;
	[SerializeField] private Transform m_Parent;
	/// <summary>
	/// Created in Start from a Resources prefab, so null until Start has run.
	/// </summary>
	RelayPanel m_RelayPanel;

	[Header("Buttons")]
	[SerializeField] private GameObject m_QuitButton;
	[SerializeField] private GameObject m_ContinueButton;
	[SerializeField] private GameObject m_RelayButton;


	[Header("Text")]
	[SerializeField] private Text m_ContinueText;
	[SerializeField] private Text m_QuitText;
	[SerializeField] private Text m_RelayText;
	[SerializeField] private TextMeshProUGUI m_TitleText;

	[Header("Animators")]
	[SerializeField] private Animator m_LoseButtonAnimator;

	int m_Streak = 0;

	ShowQuestionWindow m_ShowQuestionWindow;
	BackGroundWindow m_BackgroundWindow;

	/// <summary>
	/// Mute states saved before the social login mutes audio and restored when it completes.
	/// </summary>
	bool m_MusicWasMuted = false;
	bool m_SFXWasMuted = false;
	bool m_PassingToFriend = false;
	/// <summary>
	/// Set once EndGame has run here, so BackToMainMenu does not call it again.
	/// </summary>
	bool m_GameIsEnded = false;

	State m_State = State.Result;

	GameDataManager.GAME_TYPE m_GameTypeToSend;

	/// <summary>
	/// Fresh copies of the friend list, rebuilt on each challenge and given to the relay panel.
	/// </summary>
	List<PlayerDataManager.PlayerInfos> m_Friends = new List<PlayerDataManager.PlayerInfos>();

	/// <summary>
	/// True while the relay panel is slid in; the back button then returns to the summary instead
	/// of asking to quit.
	/// </summary>
	bool m_ShowingRelay = false;

	public enum ButtonType
	{
		Relay,
		Continue,
		Quit
	}

	private class StateButtonInfo
	{ 
		private string m_KeepItAliveText;
		private string m_SendGameText;
		private string m_NewStreakText;
	}

	private enum State
	{
		Result,
		Incorrect,

		Count,
	}

	#region Unity Functions

	protected override void Awake()
	{
		base.Awake();
		// All buttons start hidden; Setup shows only the one its argument selects.
		m_QuitButton.SetActive(false);
		m_ContinueButton.SetActive(false);
		m_RelayButton.SetActive(false);
	}

	private void Start()
	{
		// The prefab is loaded by path, instantiated and its callbacks hooked; OnDestroy unhooks
		// the same two handlers.
		GameObject relayPanel = Resources.Load<GameObject>("Panel/RelayPanel");
		m_RelayPanel = GameObject.Instantiate(relayPanel).GetComponent<RelayPanel>();
		m_RelayPanel.m_BackCallback += OnBackFromRelay;
		m_RelayPanel.m_ContinueCallback += OnClickBackToMainMenu;

		if (m_RelayPanel != null)
		{
			m_RelayPanel.Refresh();
		}
		RectTransform rect = m_RelayPanel.GetComponent<RectTransform>();

		// Zero anchored position, zero size delta and unit scale place the panel by its anchors
		// inside m_Parent, whatever its instantiated transform was.
		rect.SetParent(m_Parent);
		rect.anchoredPosition = Vector2.zero;
		rect.sizeDelta = Vector2.zero;
		rect.localScale = Vector3.one;

		Singleton<EventManager>.Instance.PauseGame(EventManager.TimeStoppedPosition.EventResultPopup);
	}

	private void OnDestroy()
	{
		if (Singleton<EventManager>.Exists())
		{
			Singleton<EventManager>.Instance.ResumeGame(EventManager.TimeStoppedPosition.EventResultPopup);
		}
		
		// Handlers are removed only if the panel was created.
		if (m_RelayPanel != null)
		{
			m_RelayPanel.m_BackCallback -= OnBackFromRelay;
			m_RelayPanel.m_ContinueCallback -= OnClickBackToMainMenu;
		}
	}
	
	/// <summary>
	/// Labels are refreshed only when a friend was invited; the summary slides back in either way.
	/// </summary>
	private void OnBackFromRelay(bool friendInvited)
	{
		if (friendInvited)
		{
			RefreshButtonText();
		}
		SummaryIn();
	}

	public void OnRelayOver()
	{
		// The || chain stops at the first trigger that reports true, so later ones are not
		// checked. When one fires, the timer and question windows close in place; otherwise a
		// transition runs from the question window to the main menu. This popup closes in both
		// cases.
		if (Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompleted) ||
			Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCount) ||
			Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCountWithLoggingToFacebook) ||
			Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCountWithoutLoggingToFacebook))
		{
			EventTimerWindow timerWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.EventTimerWindow) as EventTimerWindow;
			if (timerWindow != null)
			{
				timerWindow.Close(false);
			}
			m_ShowQuestionWindow.Close(false);
		}
		else
		{
			Singleton<TransitionManager>.Instance.TransitionFromTo(DaltaZo.WindowID.ID.ShowQuestionWindow, DaltaZo.WindowID.ID.MainMenuWindow);
		}
		Close(false);

	}

	#endregion

	#region Public Methods

	public void Setup(ButtonType type)
	{
		Singleton<EventManager>.Instance.m_UpdateTimeLimitTimer = false;
		m_EventTitle.text = Singleton<EventManager>.Instance.m_CurrentEvent.m_EventTitle;


		m_ShowQuestionWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
		m_BackgroundWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.BackGroundWindow) as BackGroundWindow;

		Singleton<RenneVan.AudioManager>.Instance.Stop(RenneVan.AudioID_Global.Music_Game);
		Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.Music_Result);

		// SetState must run first: RefreshButtonText reads the m_State it sets.
		SetState();
		SetupEventButtons(type);
		RefreshButtonText();

		// The panel exists only after Start, so this is skipped if Setup runs first.
		if (m_RelayPanel != null)
		{
			m_RelayPanel.Refresh();
		}

		m_ResultAnimator.SetTrigger("IN");
		Init();
		SetValueToShow();
	}

	void SetState()
	{
		// A completed event or a met fail condition gives the Result state and ends the game,
		// recording that in m_GameIsEnded; any other case gives Incorrect.
		if(Singleton<EventManager>.Instance.m_EventCompleted || Singleton<EventManager>.Instance.CheckEventFailCondition())
		{
			m_State = State.Result;
			Singleton<GameplayManager>.Instance.EndGame();
			m_GameIsEnded = true;
		}
		else
		{
			EnterSpendLife();
			m_State = State.Incorrect;
		}
	}

	private void SetupEventButtons(ButtonType type)
	{
		switch (type)
		{
			case ButtonType.Relay:
				m_RelayButton.SetActive(true);
				break;
			case ButtonType.Continue:
				m_ContinueButton.SetActive(true);
				break;
			case ButtonType.Quit:
				m_QuitButton.SetActive(true);
				break;
		}
	}

	private void RefreshButtonText()
	{
		// The game type is reset to team before every refresh. Result fills the relay, quit and
		// title labels; Incorrect fills the continue label, the cost (blank when zero) and the
		// title; Count has no case.
		m_GameTypeToSend = GameDataManager.GAME_TYPE.TEAM;

		switch (m_State)
		{

			case State.Result:
				m_RelayText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Result_RelayStreak);
				m_QuitText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Tutorial_Continue);
				m_TitleText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Result_EventResults);
				break;

			case State.Incorrect:
				m_ContinueText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Result_Continue);
				if (Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToSave == 0)
				{
					m_EventCost.text = string.Empty;
				}
				else
				{
					m_EventCost.text = Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToSave.ToString();
				}
				m_TitleText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Result_Incorrect);
				break;
		}
	}


	/// <summary>
	/// EndStreak stores the callback and clears adHasFinished; OnAdFinished sets it again and
	/// starts the delay, so each EndStreak starts at most one delayed callback.
	/// </summary>
	Action onAdFinished = null;
	bool adHasFinished = true;
	public void EndStreak(Action onAdClosed)
	{
		adHasFinished = false;
		onAdFinished = onAdClosed;

		OnAdFinished();
	}

	void OnAdFinished()
	{
		if (!adHasFinished)
		{
			adHasFinished = true;
			StartCoroutine(OnAdFinishedCR());
		}
	}

	private IEnumerator OnAdFinishedCR()
	{
		// WaitForSeconds counts scaled time, so a lower Time.timeScale lengthens this delay.
		yield return new WaitForSeconds(0.5f);

		onAdFinished();
	}

	private void EnterSpendLife()
	{

	}
	#endregion

	//-----------------------------------//
	// Button Event Functions (Event Handlers) 
	//-----------------------------------//
	#region OnClick Handlers
	public void OnClickYes()
	{
		// With a life system (max life above zero) the save costs m_CostToSave lives and goes
		// ahead only when the player has that many, after analytics are sent; otherwise the shop
		// opens for one life and nothing else changes. Without a life system the save is free.
		if (Singleton<LifeManager>.Instance.m_MaxLife > 0)
		{
			if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LifeAmount >= Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToSave)
			{
				Singleton<SonyGames>.Instance.SwrveNamedEvent("GamePlay_Save_consumed");
				Sony.Analytics.DDNA_UI_Event("gameplay_save_consumed");
				SonyGames.SendClueResponseEvent(Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_CurrentStreak + 1, GameDataManager.RESPONSE_TYPE.SPENDLIFE, Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType);
				Sony.Analytics.DDNA_ClueResponse_Event(Singleton<GameplayManager>.Instance.m_Streak + 1, GameDataManager.RESPONSE_TYPE.SPENDLIFE, Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType, Singleton<GameDataManager>.Instance.m_CurrentQuestion);
				Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.ConsumeLife(Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_CostToSave);
				PositiveResponse();
			}
			else
			{
				Singleton<ShopManager>.Instance.OnBuyItem(ShopManager.ItemID.buyonelife.ToString(), null);
			}
		}
		else
		{
			PositiveResponse();
		}
	}
	#endregion

	/// <summary>
	/// Counts one more save on the event and fires the Continue trigger; lives are charged by the
	/// caller, not here.
	/// </summary>
	void PositiveResponse()
	{
		++Singleton<EventManager>.Instance.m_CurrentEvent.m_SaveUsed;
		m_ResultAnimator.SetTrigger("Continue");
	}

	/// <summary>
	/// Slides the relay panel 25 units right of its current x and returns the stats panel to x 0,
	/// the reverse of ChallengeIn; for example a relay panel at x 0 moves to x 25.
	/// </summary>
	void SummaryIn()
	{
		m_ShowingRelay = false;
		m_RelayPanel.m_GameTypeToSend = m_GameTypeToSend;
		if (m_RelayPanel != null)
		{
			m_RelayPanel.Refresh();
		}
		PlayWindowFlipSound();
		m_RelayPanel.GetComponent<MoveToTarget>().SetTarget(new Vector2(m_RelayPanel.transform.position.x + 25, m_RelayPanel.transform.position.y));
		m_StatsGO.GetComponent<MoveToTarget>().SetTarget(new Vector2(0, m_StatsGO.transform.position.y));
	}

	/// <summary>
	/// Brings the relay panel to x 0 and pushes the stats panel 25 units left.
	/// </summary>
	public void ChallengeIn()
	{
		m_ShowingRelay = true;
		m_RelayPanel.m_GameTypeToSend = m_GameTypeToSend;
		PlayWindowFlipSound();
		m_RelayPanel.GetComponent<MoveToTarget>().SetTarget(new Vector2(0, m_RelayPanel.transform.position.y));
		m_StatsGO.GetComponent<MoveToTarget>().SetTarget(new Vector2(m_StatsGO.transform.position.x - 25, m_StatsGO.transform.position.y));
	}


	private void OnClickKeepItAlive()
	{
		OnClickYes();
	}

	private void OnClickSendGame()
	{
		m_GameTypeToSend = GameDataManager.GAME_TYPE.TEAM;
		OnClickGoToChallenge();
	}

	private void OnClickBackToMainMenu()
	{
		// Same trigger chain as OnRelayOver; when one fires, the timer and question windows close,
		// the player's completed-event count rises by one and this popup closes, otherwise
		// BackToMainMenu runs.
		if (Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompleted) ||
			Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCount) ||
			Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCountWithLoggingToFacebook) ||
			Singleton<TutorialManager>.Instance.CheckForTrigger(TutorialManager.TutorialTrigger.EventCompletedCountWithoutLoggingToFacebook))
		{
			EventTimerWindow timerWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.EventTimerWindow) as EventTimerWindow;
			if (timerWindow != null)
			{
				timerWindow.Close(false);
			}
			m_ShowQuestionWindow.Close(false);
			++Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_EventCompleted;
			Close(false);
		}
		else
		{
			BackToMainMenu();
		}
	}

	private void BackToMainMenu()
	{
		if (!m_GameIsEnded)
		{
			Singleton<GameplayManager>.Instance.EndGame();
			m_GameIsEnded = true;
		}
		// The Home trigger, game-over send, menu return and close all run in the callback, about
		// half a second after this call.
		EndStreak(() =>
			{
				m_ResultAnimator.SetTrigger("Home");
				m_ShowQuestionWindow.SendGameOver();
				m_ShowQuestionWindow.BackToMainMenu();
				Close(false);
			}
		);
	}

	private void OnClickGoToChallenge()
	{
		Singleton<SonyGames>.Instance.SwrveNamedEvent("ChallengeFriend_button");
		Sony.Analytics.DDNA_UI_Event("challengeFriend_button");
		// Logged in: friends are copied, given to the relay panel and the panel slides in.
		// Otherwise the social SDK is initialised if needed, music and sound are muted with their
		// old states saved, and the flow continues in OnLoginSequenceCompleted.
		if (Singleton<FacebookManager>.Instance.IsUserLoggedIn())
		{
			m_Friends.Clear();
			// Clearing first stops repeated opens from appending duplicates.
			for (int i = 0; i < Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count; i++)
			{
				m_Friends.Add(new PlayerDataManager.PlayerInfos(Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i]));
			}

			if (m_RelayPanel != null)
			{
				m_RelayPanel.SetFriends(m_Friends);
			}
			ChallengeIn();
		}
		else
		{
			if (!Singleton<FacebookManager>.Instance.IsFacebookInitiated())
			{
				Singleton<FacebookManager>.Instance.InitFacebook();
			}
			m_MusicWasMuted = Singleton<GameplayManager>.Instance.MusicMuted;
			m_SFXWasMuted = Singleton<GameplayManager>.Instance.SfxMuted;
			Singleton<GameplayManager>.Instance.MusicMuted = true;
			Singleton<GameplayManager>.Instance.SfxMuted = true;
			Singleton<FacebookManager>.Instance.LoginSequence("fbLogin_challenge", OnLoginSequenceCompleted, FacebookManager.ComingFrom.Relays);
		}
	}

	public void OnClickPassToFriend()
	{
		Singleton<SonyGames>.Instance.SwrveNamedEvent("PassFriend_button");
		Sony.Analytics.DDNA_UI_Event("passFriend_button");

	}

	private void PassToFriend()
	{
		m_BackgroundWindow.EndColorLerp();
	}

	private void OnLoginSequenceCompleted(bool connected)
	{
		// Mute states come back whatever the login result; a failed login changes nothing else.
		Singleton<GameplayManager>.Instance.MusicMuted = m_MusicWasMuted;
		Singleton<GameplayManager>.Instance.SfxMuted = m_SFXWasMuted;
		if (connected)
		{
			Singleton<ServerManager>.Instance.EndLoad();
			// When m_PassingToFriend is set the background colour lerp ends; otherwise the friend
			// list loads as in OnClickGoToChallenge, but only if the user now reads as logged in.
			if (m_PassingToFriend)
			{
				m_PassingToFriend = false;
				PassToFriend();
			}
			else
			{
				if (Singleton<FacebookManager>.Instance.IsUserLoggedIn())
				{
					m_Friends.Clear();
					for (int i = 0; i < Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count; i++)
					{
						m_Friends.Add(new PlayerDataManager.PlayerInfos(Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i]));
					}

					if (m_RelayPanel != null)
					{
						m_RelayPanel.SetFriends(m_Friends);
					}
					ChallengeIn();
				}
			}
		}
	}

	public void SaveLives()
	{
		m_ShowQuestionWindow.SaveLife();
	}

	public void ShowQuestionBottomOut()
	{
		Singleton<HudManager>.Instance.RemoveButtons();
	}

	public void CloseWindow()
	{
		Close(true);
	}

	public void PlayAgainStreakViewIn()
	{
		m_ShowQuestionWindow.StreakViewPlayAgainIN();
	}

	public void PlayAgainBottomButtonIn()
	{
		Singleton<HudManager>.Instance.RestoreButtons();
	}

	//Called by Animator.
	public void IncrementCount()
	{
		// Forwards to CountFinishedIncrementing, so both animator hooks end in the GoToIdle
		// trigger.
		CountFinishedIncrementing();
	}

	private void SetValueToShow()
	{
		switch (Singleton<EventManager>.Instance.m_CurrentEvent.GetScoringField())
		{
			case EventManager.ScoreOrTieBreaker.streak:
				m_ValueToShow.text = Singleton<GameplayManager>.Instance.m_Streak.ToString();
				m_ValueTitle.text = "Streak";
				break;

			case EventManager.ScoreOrTieBreaker.dollar:
				m_ValueToShow.text = Singleton<EventManager>.Instance.m_CurrentEvent.DollarGained.ToString();
				m_ValueTitle.text = "Score";
				break;

			case EventManager.ScoreOrTieBreaker.time:
				m_ValueToShow.text = GetTimeLimitInStringFormat(Singleton<EventManager>.Instance.m_GameTimer);
				m_ValueTitle.text = "Time";
				break;

			default:
				m_ValueToShow.text = Singleton<GameplayManager>.Instance.m_Streak.ToString();
				break;
		}
	}

	/// <summary>
	/// Formats seconds for display. Zero or less gives an empty string; up to 60 seconds gives
	/// seconds.hundredths, under ten minutes gives minutes:seconds.tenths, and longer gives
	/// minutes:seconds. Example: 9.25 gives 09.25, and 75.5 gives Minutes 1, Seconds 15, hundredths
	/// 50 and tenths 5, so 1:15.5.
	/// </summary>
	private string GetTimeLimitInStringFormat(float i_Timer)
	{
		TimeSpan timeSpan = TimeSpan.FromSeconds(i_Timer);
		if (timeSpan.TotalSeconds <= 0)
		{
			return string.Empty;
		}
		string displayMinutes = timeSpan.Minutes.ToString();

		string displaySeconds;
		// Padding is done by hand because the values reach string.Format as strings, on which
		// {0:00} specifiers have no effect.
		if (timeSpan.Seconds >= 10)
		{
			displaySeconds = timeSpan.Seconds.ToString();
		}
		else
		{
			displaySeconds = "0" + timeSpan.Seconds.ToString();
		}

		// Hundredths come from integer division of the millisecond part: 250 ms gives 25, and its
		// tenths digit is 2.
		int milliSecondTens = timeSpan.Milliseconds / 10;
		int milliSecondFirstDigit = milliSecondTens / 10;

		string displayMilliSeconds;
		if (milliSecondTens >= 10)
		{
			displayMilliSeconds = milliSecondTens.ToString();
		}
		else
		{
			displayMilliSeconds = "0" + milliSecondTens.ToString();
		}
		string displayString = string.Empty;
		if (timeSpan.TotalSeconds <= 60)
		{
			displayString = string.Format("{0:00}.{1:00}", displaySeconds, displayMilliSeconds);
		}
		else if (timeSpan.TotalSeconds < 10 * 60)
		{
			displayString = string.Format("{0:0}:{1:00}.{2:0}", displayMinutes, displaySeconds, milliSecondFirstDigit.ToString());
		}
		else
		{
			displayString = string.Format("{0:00}:{1:00}", displayMinutes, displaySeconds);
		}

		return displayString;
	}

	//Called By animator, by event
	public void CountFinishedIncrementing()
	{
		m_ResultAnimator.SetTrigger("GoToIdle");
	}

	public void PlayNumberInSound()
	{
		Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sj_sfx_numbers_in);
	}

	public void PlayNumberFastInSound()
	{
		Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sj_sfx_numbers_fast);
	}

	public void PlayWindowFlipSound()
	{
		Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.ui_window_flip);
	}

	/// <summary>
	/// Labels are refreshed while the button is out, then the opposite-side IN trigger brings it
	/// back; the right-side handler mirrors this.
	/// </summary>
	public void OnLoseLeftButtonOutFinished()
	{
		RefreshButtonText();
		m_LoseButtonAnimator.SetTrigger("IN_Right");
	}

	public void OnLoseRightButtonOutFinished()
	{
		RefreshButtonText();
		m_LoseButtonAnimator.SetTrigger("IN_Left");
	}

	//-----------------------------------//
	// IBackButtonHandler implementations.
	// All popups must override IBackButtonHandler
	//-----------------------------------//
	#region IBackButtonHandler Callback
	public override bool OnBackButton()
	{
		// Handle Popup Closing
		if (m_ShowingRelay)
		{
			// With the relay panel in view, back only slides to the summary.
			SummaryIn();
		}
		else
		{
			// Otherwise a quit confirmation opens; its confirm callback ConfirmQuit takes the same
			// path as the back-to-menu button.
			Singleton<DaltaZo.WindowManager>.Instance.AddWindow(DaltaZo.WindowID.ID.ConfirmationPopup, null);

			ConfirmationPopup confirm =
				Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ConfirmationPopup) as ConfirmationPopup;

			confirm.Setup(
				Singleton<LocalizationManager>.Instance.GetString(LocID.id_ConfirmationPopup_QuitTitle),
				Singleton<LocalizationManager>.Instance.GetString(LocID.id_ConfirmationPopup_QuitMessage),
				Singleton<LocalizationManager>.Instance.GetString(LocID.id_ConfirmationPopup_QuitConfirm),
				string.Empty,
				false, true, ConfirmQuit);
		}
		return true;
	}

	void ConfirmQuit()
	{
		OnClickBackToMainMenu();
	}

	#endregion
}
