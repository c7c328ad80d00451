/*
 * A reusable confirmation popup. Awake fills in localized default texts and hides the second
 * button and the back button. Setup then replaces every text and stores a confirm callback and a
 * close callback. Confirm closes the popup before running its callback, while back runs its
 * callback before closing; the device back button takes the back path.
 */
using System;
using UnityEngine;

public class ConfirmationPopup : DaltaZo.Window
{

    [SerializeField] private TMPro.TextMeshProUGUI m_Title;
    [SerializeField] private TMPro.TextMeshProUGUI m_Message;
    [SerializeField] private TMPro.TextMeshProUGUI m_ButtonText;
    [SerializeField] private TMPro.TextMeshProUGUI m_Button2Text;
    [SerializeField] private GameObject m_BackButton;
    [SerializeField] private GameObject m_Button2GO;
    [SerializeField] private GameObject m_FxRelay;

    private Action m_ConfirmCallback;
    private Action m_CloseCallback;

    protected override void Awake()
    {
        base.Awake();

        // Setup only ever turns the second button on, so these Awake defaults are what keep it
        // hidden when no label is given.
        m_Button2Text.text = string.Empty;
        m_Button2GO.SetActive(false);

        m_Title.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_ConfirmationPopup_Title);
        m_Message.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_ConfirmationPopup_Message);
        m_ButtonText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_ConfirmationPopup_Button);
        m_BackButton.SetActive(false);
    }

    public void Setup(string title, string message, string buttonText, string button2Text = "", bool hasWonRelay = false, bool hasBackButton = false, Action i_ConfirmCallback = null, Action i_CloseCallback = null)
    {
        m_Title.text = title;
        m_Message.text = message;
        m_ButtonText.text = buttonText;
        m_ConfirmCallback = i_ConfirmCallback;
        m_CloseCallback = i_CloseCallback;
        m_BackButton.SetActive(hasBackButton);
        m_Button2Text.text = button2Text;

        // Any non-empty label shows the second button; the default "" leaves it as Awake set it.
        if (button2Text != string.Empty)
        {
            m_Button2GO.SetActive(true);
        }

        // The relay-win effect is parented to the window manager's root instead of this popup. It
        // gets unit scale and is placed at the popup's world position.
        if (hasWonRelay)
        {
            GameObject fx = Instantiate(m_FxRelay);
            fx.transform.SetParent(Singleton<DaltaZo.WindowManager>.Instance.m_WindowRoot);
            fx.transform.localScale = Vector3.one;
            fx.transform.position = transform.position;
        }
    }

    public void OnClickConfirm()
    {
        // Because Close runs first, a callback that opens another window does so while this one is
        // already closing.
        Close();
        
        if (m_ConfirmCallback != null)
        {
            m_ConfirmCallback();
        }
    }

    public void OnClickBack()
    {
        if (m_CloseCallback != null)
        {
            m_CloseCallback();
        }
        
        Close();
    }

    /// <summary>
    /// Runs the close callback path and returns true to report the back press as handled.
    /// </summary>
    public override bool OnBackButton()
    {
        OnClickBack();
        return true;
    }
}
