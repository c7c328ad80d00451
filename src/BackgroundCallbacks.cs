using UnityEngine;

/// <summary>
/// Callback used in background animation.
/// </summary>
public class BackgroundCallbacks : MonoBehaviour
{
    public BackGroundWindow m_BackgroundWindow; //Background window, used to call callback function

    //Callback function

    public void PlayTransitionOut()
    {
        //Load next question
        m_BackgroundWindow.TransitionCallback();
    }
    /// <summary>
    /// Forwards animation callbacks to the background window. Method names must match the callers.
    /// </summary>
    public void PlayDDTransitionOut()
    {
        m_BackgroundWindow.DDTransitionCallback();
    }
}
