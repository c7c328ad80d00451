/*
 * Copies the cheat toggle into GameplayManager's m_CheatActivated, at Start and on each
 * ToggleChanged call.
 */
using DaltaZo;
using UnityEngine.UI;

public class CheatWindow : Window
{
    public Toggle m_IsCheatActive; // toggle for store cheat mode or not
    public Toggle m_OnlyTwoAnswer;

    private void Start()
    {
        Singleton<GameplayManager>.Instance.m_CheatActivated = m_IsCheatActive.isOn;
    }

    public void ToggleChanged()
    {
        Singleton<GameplayManager>.Instance.m_CheatActivated = m_IsCheatActive.isOn;
    }

    public void OnClickClose()
    {
        Close(true);
    }

    /// <summary>
    /// After the outro state exits, the main menu window is added, so closing returns there.
    /// </summary>
    protected override void StateOutro_Exit()
    {
        base.StateOutro_Exit();
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MainMenuWindow);
    }
}
