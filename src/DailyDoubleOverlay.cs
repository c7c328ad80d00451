/*
 * An overlay that pauses the event timer under the DailyDoublePopup position from Start until
 * OnDestroy. It aims its mover at m_Target, and on close it tells the question window to close the
 * daily double popup, then closes at once.
 */
using UnityEngine;
using UnityEngine.UI;
using RenneVan;

public class DailyDoubleOverlay : DaltaZo.Window
{
    public MoveToTarget m_MoveToTarget;
    
    public Transform m_Target;
    
    private ShowQuestionWindow m_ShowQuestionWindow;

    private void Start()
    {
        Singleton<EventManager>.Instance.PauseGame(EventManager.TimeStoppedPosition.DailyDoublePopup);

        m_MoveToTarget.SetTarget(m_Target);
    }
    
    private void OnDestroy()
    {
        if (Singleton<EventManager>.Exists())
            Singleton<EventManager>.Instance.ResumeGame(EventManager.TimeStoppedPosition.DailyDoublePopup);
    }
    
    public void CloseWindow()
    {
        // The field is not assigned anywhere here, so the first close fetches the question window
        // from the window manager.
        if (m_ShowQuestionWindow == null)
            m_ShowQuestionWindow = Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
            
        m_ShowQuestionWindow.CloseDailyDoublePopup();
        
        Close(true);
    }
}
