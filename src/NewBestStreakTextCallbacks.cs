/*
 * Holds a ShowQuestionWindow reference; CheckMoveForBestStreak's body is empty.
 */
using UnityEngine;

public class NewBestStreakTextCallbacks : MonoBehaviour
{
    public ShowQuestionWindow m_ShowQuestionWindow;

    public void CheckMoveForBestStreak()
    {
    }
}
