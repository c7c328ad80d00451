/*
 * Confirmation popup holding two optional callbacks from Setup. Connect closes the popup and then
 * runs the confirm callback; Close, which the back button also reaches, runs the close callback
 * and then closes.
 */
using System;
using DaltaZo;
using TMPro;
using UnityEngine;

public class FacebookLoginPopup : Window
{
    [SerializeField] private TextMeshProUGUI m_Title = null;
    [SerializeField] private TextMeshProUGUI m_Description = null;
    [SerializeField] private TextMeshProUGUI m_ButtonText = null;

    private Action m_ConfirmCallback = null;
    private Action m_CloseCallback = null;

    public void Setup(Action i_ConfirmCallback = null, Action i_CloseCallback = null)
    {
        m_ConfirmCallback = i_ConfirmCallback;
        m_CloseCallback = i_CloseCallback;
    }
	
	/// <summary>
	/// A null callback is skipped, so Connect still closes.
	/// </summary>
	void OnClickConnect()
	{
        Close(false);

        if (m_ConfirmCallback != null)
        {
            m_ConfirmCallback();
        }
    }

    void OnClickClose()
    {
        if (m_CloseCallback != null)
        {
            m_CloseCallback();
        }

        Close(false);
    }

    public override bool OnBackButton()
    {
        OnClickClose();
        return true;
    }
}
