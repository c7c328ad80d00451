/*
 * Runs a loading screen driven by static fields set before it opens. Awake resets the timer and
 * forces the opened state. The timer only advances once the current async operation is done. If a
 * next scene is queued, it starts loading on the first done frame while the timer is still at most
 * 1.05 seconds, and the queue is cleared. Once the timer passes 2 seconds, the window removes
 * itself and opens any queued window.
 */
using UnityEngine;
using DaltaZo;

public class LoadingWindow : Window {

    public static WindowID.ID m_NextWindow = WindowID.ID.None;
    public static SceneID.ID m_NextScene = SceneID.ID.None;

    /// <summary>
    /// Must be assigned before this window's first Update, because Update reads isDone without a
    /// null check.
    /// </summary>
    public static AsyncOperation m_AsyncOperation = null;

    private float m_Timer = 0.0f;

    private float m_DisplayTime = 2.0f;

    protected override void Awake()
    {
        base.Awake();

        m_Timer = 0.0f;
        m_WindowSM.SetState((int)StateBase.eStateID.ID_OPENED);
    }

    protected override void Update()
    {
        base.Update();

        if(m_AsyncOperation.isDone)
        {
            m_Timer += Time.deltaTime;
        }

        if (m_Timer > m_DisplayTime)
        {
            WindowManager.Instance.RemoveWindow(WindowID.ID.LoadingWindow);
            if (m_NextWindow != WindowID.ID.None)
            {
                WindowManager.Instance.AddWindow(m_NextWindow);
                m_NextWindow = WindowID.ID.None;
            }
        }

        // With a display time of 2, the condition holds while the timer is at most 1.05. The timer
        // then waits for the new operation to finish before it reaches 2.
        if (m_AsyncOperation.isDone && m_NextScene != SceneID.ID.None && m_Timer - m_DisplayTime / 2.0f <= 0.05f)
        {
            m_AsyncOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(m_NextScene.ToString());
            m_NextScene = SceneID.ID.None;
        }
    }
}
