/*
 * Forwards the streak-loss moment to the assigned ShowQuestionWindow.
 */
using UnityEngine;

public class IncorrectTextCallbacks : MonoBehaviour
{
    public ShowQuestionWindow m_ShowQuestionWindow;

    public void LoseStreak()
    {
        m_ShowQuestionWindow.LoseStreak();
    }
}
