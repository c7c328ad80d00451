/*
 * Relays title, question and result animation completion to DashModeWindow, and turns the quit
 * animation's end into CloseDashMode.
 */
using UnityEngine;

public class DashModeCallbacks : MonoBehaviour
{
    public DashModeWindow m_DashModeWindow;

    public void TitleAnimInDone()
    {
        m_DashModeWindow.TitleAnimInDone();
    }

    public void QuestionAnimInDone()
    {
        m_DashModeWindow.QuestionAnimInDone();
    }

    public void ResultAnimInDone()
    {
        m_DashModeWindow.ResultAnimInDone();
    }

    public void QuitAnimDone()
    {
        m_DashModeWindow.CloseDashMode();
    }
}
