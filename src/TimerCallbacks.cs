/*
 * Only holds a ShowQuestionWindow reference and defines no callback methods.
 */
using UnityEngine;

public class TimerCallbacks : MonoBehaviour
{
    public ShowQuestionWindow m_ShowQuestionWindow;
}
