/*
 * Login confirmation popup with two description lines. Awake blanks all four texts, and Start
 * fills them with localized strings. Setup stores optional confirm and close callbacks. Connect
 * closes the popup before running the confirm callback. Close and the back button run the close
 * callback before closing.
 */
using System;
using DaltaZo;
using TMPro;
using UnityEngine;

public class LoginConfirmationLivesPopup : Window
{
    [SerializeField] private TextMeshProUGUI m_Title = null;
    [SerializeField] private TextMeshProUGUI m_Description1 = null;
    [SerializeField] private TextMeshProUGUI m_Description2 = null;
    [SerializeField] private TextMeshProUGUI m_ButtonLabel = null;

    private Action m_ConfirmCallback = null;
    private Action m_CloseCallback = null;

    protected override void Awake()
    {
        base.Awake();

        // Cleared so nothing shows in these labels until Start fills them.
        m_Title.text = string.Empty;
        m_Description1.text = string.Empty;
        m_Description2.text = string.Empty;
        m_ButtonLabel.text = string.Empty;
    }

    void Start()
    {
        m_Title.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_LoginConfirmationLivesPopup_Title);
        m_Description1.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_LoginConfirmationLivesPopup_Message1);
        m_Description2.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_LoginConfirmationLivesPopup_Message2);
        m_ButtonLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_LoginConfirmationLivesPopup_ButtonLabel);
    }

    /// <summary>
    /// Either callback may be null and is then skipped. Calling Setup again replaces both.
    /// </summary>
    public void Setup(Action i_ConfirmCallback = null, Action i_CloseCallback = null)
    {
        m_ConfirmCallback = i_ConfirmCallback;
        m_CloseCallback = i_CloseCallback;
    }
	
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

    /// <summary>
    /// Always returns true after running the close path.
    /// </summary>
    public override bool OnBackButton()
    {
        OnClickClose();
        return true;
    }
}
