/*
 * Shows a title and a message in a window. A caller queues a callback with LoadPopup, and the next
 * instance to wake hands itself to that callback so the caller can fill in the text. The resume
 * button runs the outro, and destroying the popup fires the end callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DaltaZo;

public class MessagePopup : Window
{
    public Text                         m_TitleLabel;
    public Text                         m_MessageLabel;

    // Implement here callbacks for ending popup
    public delegate void                EndCallback();
    public EndCallback                  callbackEnd;

    #region Load Callback

    public delegate void                LoadedCallback(MessagePopup ao_Popup);

    static LoadedCallback               m_LoadedCallback;

    #endregion

    public MessagePopup() { }
    
    #region Window

    protected override void Awake()
    {
        base.Awake();

        // Loaded callback
        if (m_LoadedCallback != null)
        {
            m_LoadedCallback(this);
            // Cleared after one use, so a later popup does not call the same handler again.
            m_LoadedCallback = null;
        }
    }

    #endregion

    void OnDestroy()
    {
        if (callbackEnd != null)
        {
            callbackEnd();
        }
    }

    public void OnClick_Resume()
    {
        m_WindowSM.SetState((int)State.OUTRO);
    }

    public void SetInfoPopup(string _Title, string _message)
    {
        m_TitleLabel.text = _Title;
        m_MessageLabel.text = _message;
    }

    public static bool LoadPopup(LoadedCallback ao_Callback)
    {
        // Only one request may be pending. A second call before a popup wakes returns false and
        // keeps the first callback.
        if (m_LoadedCallback == null &&
            WindowManager.Exists())
        {
            m_LoadedCallback = ao_Callback;

            return true;
        }

        return false;
    }


}
