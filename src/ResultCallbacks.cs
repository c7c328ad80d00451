/*
 * Maps moments in result animations to ShowQuestionWindow calls; OnCorrectWinEnd's body is empty.
 */
using UnityEngine;

public class ResultCallbacks : MonoBehaviour
{
    public ShowQuestionWindow m_ShowQuestionWindow;

    public void OnCorrectWinEnd()
    {
    }

    public void OnIncorrect2InEnd()
    {
        // The end of the incorrect animation triggers game over, passing null.
        m_ShowQuestionWindow.SendGameOver(null);
    }

    public void OnCorrectDDWin()
    {
        m_ShowQuestionWindow.OnCorrectDDWin();
    }

    public void OnCorrectDDWinEnd()
    {
        m_ShowQuestionWindow.OnCorrectDDWinEnd();
    }

    public void OnOverlayLoseOutEnd()
    {
        m_ShowQuestionWindow.OverlayOutEnd();
    }

    public void OnStreakViewLoseOut()
    {
        m_ShowQuestionWindow.StreakViewLoseOut();
    }

    public void OnNewBestStreakAnimDone()
    {
        // Calls DDTransitionDone, the same call BackGroundWindow.DDTransitionCallback makes.
        m_ShowQuestionWindow.DDTransitionDone();
    }

    public void OnDashModeReturnAnimCallback()
    {
        m_ShowQuestionWindow.DashModeReturnAnimCallback();
    }
}
