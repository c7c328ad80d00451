using System;
using DaltaZo;

// The question screen: the clue, its answer choices, the streak, and the popups of the play loop.
public class ShowQuestionWindow : Window
{
	public void BackToMainMenu() { }
	public void CategoryIntroFinished() { }
	public void CheckChallengeResults() { }
	public void CloseDailyDoublePopup() { }
	public void DashModeReturnAnimCallback() { }
	public void DDTransitionDone() { }
	public bool IsSwapping() { return false; }
	public void LoseStreak() { }
	public void OnCorrectDDWin() { }
	public void OnCorrectDDWinEnd() { }
	public void OnResumeFromDDCheckpoint() { }
	public void OnTutoSwapCompletedCallback() { }
	public void OverlayOutEnd() { }
	public void PlayOverlayOut() { }
	public void Retry() { }
	public void SaveLife() { }
	public void SendGameOver(Action i_OnComplete = null) { }
	public void SetupButtons() { }
	public void StartSwapTutorial() { }
	public void StopShatterFX() { }
	public void StreakViewLoseOut() { }
	public void StreakViewPlayAgainIN() { }
	public void Swap() { }
}
