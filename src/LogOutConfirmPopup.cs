/*
 * Logout confirmation: Confirm calls LogOff on the open settings window, if one is found, then
 * closes. Cancel only closes.
 */
using UnityEngine;
using TMPro;

public class LogOutConfirmPopup : DaltaZo.Window
{		
	public TextMeshProUGUI m_Title;
	public TextMeshProUGUI m_Message;

    protected override void Awake()
    {
        base.Awake();
		
        m_Title.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Settings_LogOut);
    }
		
    public void OnClickConfirm()
    {
        // The lookup guards the cast; with no settings window open, Confirm just closes.
        if (Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.SettingsWindow) != null)
        {
            (Singleton<DaltaZo.WindowManager>.Instance.GetWindow(DaltaZo.WindowID.ID.SettingsWindow) as SettingsWindow).LogOff();
        }
		
        Close(false);
    }

    public void OnClickCancel()
    {
        Close(false);
	}
}
