/*
 * A checkpoint popup for a daily double win. Setup pauses the event timer under the
 * DailyDoubleCheckpointPopup position, fills the target text from the event's scoring field, and
 * after three seconds DDAnimatorIN shows the panel and saves the game. The other public methods
 * move the sequence on: IncrementCount counts the score up, CountFinishedIncrementing ends the
 * streak and fires "AdFinished", and OnResumeBtnFlip enables resuming. Resume hands control back
 * to the question window and deletes the save, while CloseWindow ends the win sequence instead.
 * OnDestroy lifts the pause that Setup set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DDCheckpointPopup : DaltaZo.Window
{
    public Animator m_DDAnimator;
    public TextUpdater m_TextSecondPanel;
    public Text m_BonusValue;
    public TextMeshProUGUI m_ResumeButtonText;
    public TextMeshProUGUI m_TargetText;
    
    private ShowQuestionWindow m_ShowQuestionWindow;
    private Animator m_StreakViewAnimator;

    /// <summary>
    /// Stays false until OnResumeBtnFlip, so resume and back presses do nothing before that.
    /// </summary>
    private bool m_ResumeBtnShown;
    
    /// <summary>
    /// Matches the PauseGame in Setup by using the same stop position, and skips the call when the
    /// EventManager singleton no longer exists.
    /// </summary>
    private void OnDestroy()
    {
        if (Singleton<EventManager>.Exists())
            Singleton<EventManager>.Instance.ResumeGame(EventManager.TimeStoppedPosition.DailyDoubleCheckpointPopup);
    }

    /// <summary>
    /// The Home button follows show, and the other HUD buttons are restored or removed together.
    /// </summary>
    public void ShowButtons(bool show)
    {
        Singleton<HudManager>.Instance.ShowButton(HudManager.ButtonId.Home, show);
        
        if(show)
            Singleton<HudManager>.Instance.RestoreButtons();
        else
            Singleton<HudManager>.Instance.RemoveButtons();
    }
    
    public void OnResumeBtnFlip()
    {
        m_ResumeBtnShown = true;
        
        ShowButtons(true);
    }
    
    public void Setup(ShowQuestionWindow i_ShowQuestionWindow, Animator i_StreakViewAnimator)
    {
        Singleton<EventManager>.Instance.PauseGame(EventManager.TimeStoppedPosition.DailyDoubleCheckpointPopup);
        
        m_ShowQuestionWindow = i_ShowQuestionWindow;
        m_StreakViewAnimator = i_StreakViewAnimator;

        // The localized bonus string is formatted with a fixed value of 1.
        m_BonusValue.text = string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Bonus_swap), 1);


        m_ResumeButtonText.text = GameConstants.strings["CHECKPOINT_RESUME_BUTTON_TEXT"];
            
        // Sets "layer03" to 0 for the win music; CloseWindow later fades it from 0 to -80 over 1.
        Singleton<RenneVan.AudioManager>.Instance.SetFloat("layer03", 0);
        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.Daily_Double_Win);
        
        // Three-second delay before the panel animates in and the game is saved.
        Invoke(nameof(DDAnimatorIN), 3);

        SetInfos();
    }

    void SetInfos()
    {
        int streak = 0;
        for (int i = 0; i < Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos.Count; i++)
        {
            if (Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[i].m_Infos.ContainsKey("streak"))
                streak += int.Parse(Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos[i].m_Infos["streak"]);
        }
        
        var currentBestScore = Singleton<EventManager>.Instance.GetPlayerBestScoreForEvent(Singleton<EventManager>.Instance.m_CurrentEvent);

        // Time scoring shows the elapsed timer, and it shows the best time as the target only for
        // challenges or events with a dollar limit. Streak scoring targets the event's streak
        // limit when it is above 0. Dollar scoring targets the best score with a "$" prefix under
        // the same condition as time. Otherwise the target text is cleared.
        switch (Singleton<EventManager>.Instance.m_CurrentEvent.GetScoringField())
        {
            case EventManager.ScoreOrTieBreaker.time:
                m_TextSecondPanel.InitValues(Singleton<EventManager>.Instance.GetTimeLimitInStringFormat(Singleton<EventManager>.Instance.m_GameTimer, EventManager.TimeLimit.Second));
                
                if (Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType == GameDataManager.GAME_TYPE.CHALLENGE || Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_DollarLimit > 0)
                    m_TargetText.text = string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Result_Target), Singleton<EventManager>.Instance.GetTimeFromSeconds(Singleton<EventManager>.Instance.GetPlayerBestScoreForEvent(Singleton<EventManager>.Instance.m_CurrentEvent)));
                else
                    m_TargetText.text = "";

                break;
                
            case EventManager.ScoreOrTieBreaker.streak:
                if (Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_StreakLimit > 0)
                    m_TargetText.text = string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Result_Target), Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_StreakLimit);
                else
                    m_TargetText.text = "";

                break;
                
            case EventManager.ScoreOrTieBreaker.dollar:
                if (Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_GameType == GameDataManager.GAME_TYPE.CHALLENGE || Singleton<EventManager>.Instance.m_CurrentEvent.m_EventRules.m_DollarLimit > 0)
                    m_TargetText.text = string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Result_Target), "$" + currentBestScore);
                else
                    m_TargetText.text = "";
                    
                break;
        }
    }

    public void DDAnimatorIN()
    {
        // The current streak reaches the animator before "IN" fires. Saving here keeps a record of
        // the checkpoint until OnResumeButton deletes it.
        m_DDAnimator.SetInteger("Streak", Singleton<GameplayManager>.Instance.m_Streak);
        m_DDAnimator.SetTrigger("IN");

        m_StreakViewAnimator.SetTrigger("OUT");
            
        Singleton<GameDataManager>.Instance.SaveCurrentGame();
        Singleton<GameDataManager>.Instance.SaveGameState();
    }

    public void IncrementCount()
    {
        // Counting runs at speed 1 below a streak of 10 and at 1.5 from 10 upward.
        if (Singleton<GameplayManager>.Instance.m_Streak < 10)
            m_TextSecondPanel.SetupSpeed(1f, 1f, 64);
        else
            m_TextSecondPanel.SetupSpeed(1.5f, 1.5f, 64);
        
        // Time scoring skips the count-up and ends the streak at once. Streak and dollar scoring
        // count up from 0 to the current streak or the dollars gained, with
        // CountFinishedIncrementing passed as the callback.
        switch (Singleton<EventManager>.Instance.m_CurrentEvent.GetScoringField())
        {
            case EventManager.ScoreOrTieBreaker.time:
                CountFinishedIncrementing();
                break;
                
            case EventManager.ScoreOrTieBreaker.streak:
                m_TextSecondPanel.InitValues(CountFinishedIncrementing, 0, "");
                m_TextSecondPanel.RefreshValue(Singleton<GameplayManager>.Instance.m_Streak);
                break;
                
            case EventManager.ScoreOrTieBreaker.dollar:
                m_TextSecondPanel.InitValues(CountFinishedIncrementing, 0, "$");
                m_TextSecondPanel.RefreshValue(Singleton<EventManager>.Instance.m_CurrentEvent.DollarGained);
                    
                break;
        }
    }

    public void CountFinishedIncrementing()
    {
        // The callback given to EndStreak fires the same "AdFinished" trigger as
        // AdFinishedCallback.
        Singleton<ApplicationManager>.Instance.EndStreak(() =>
        {
            m_DDAnimator.SetTrigger("AdFinished");
        });
    }

    public void AdFinishedCallback()
    {
        m_DDAnimator.SetTrigger("AdFinished");
    }
    
    public void LoopCallback()
    {
        m_DDAnimator.SetTrigger("OUT");
    }
    
    public void PlaySwapInSound()
    {
        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.ui_swap_in);
    }

    public void PlayWindowFlipSound()
    {
        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.ui_window_flip);
    }
    
    public void PlayNumberInSound()
    {
        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sj_sfx_numbers_in);
    }
    
    public void PlayNumberFastInSound()
    {
        Singleton<RenneVan.AudioManager>.Instance.Play(RenneVan.AudioID_Global.sj_sfx_numbers_fast);
    }

    public void OnResumeButton()
    {
        if (!m_ResumeBtnShown)
            return;
        
        ShowButtons(false);

        // Analytics are sent before the animation and hand-off so each resume is logged; the saved
        // checkpoint is deleted last.
        Singleton<SonyGames>.Instance.SwrveNamedEvent("CheckpointResume_button");
        Sony.Analytics.DDNA_UI_Event("checkpointResume_button");
        m_DDAnimator.SetTrigger("Resume");
        m_ShowQuestionWindow.OnResumeFromDDCheckpoint();
        Singleton<GameDataManager>.Instance.DeleteSavedGame();
    }

    /// <summary>
    /// A second way out: it hides Home, fades "layer03" out, tells the question window the win
    /// sequence ended and closes with animation.
    /// </summary>
    public void CloseWindow()
    {
        Singleton<HudManager>.Instance.ShowButton(HudManager.ButtonId.Home, false);
        Singleton<RenneVan.AudioManager>.Instance.AddFloatFade("layer03", 0, -80, 1);
            
        m_ShowQuestionWindow.OnCorrectDDWinEnd();
        
        Close(false);
    }

    /// <summary>
    /// Every close also removes the HUD buttons after the base close, including the close from
    /// CloseWindow.
    /// </summary>
    public override void Close(bool i_Instant = false)
    {
        base.Close(i_Instant);

        ShowButtons(false);
    }

    /// <summary>
    /// Back acts as resume and always reports the press as handled, even while resume is still
    /// ignored.
    /// </summary>
    public override bool OnBackButton()
    {
        OnResumeButton();
        return true;
    }
}
