using DaltaZo;
using TMPro;
using UnityEngine;

/// <summary>
/// Pop up that asks the player to confirm quitting a challenge or a relay
/// </summary>
public class ConfirmPassToFriend : Window
{
    [SerializeField] private TextMeshProUGUI m_TitleText;       //Title
    [SerializeField] private TextMeshProUGUI m_Message1Text;    //First Text under Title
    [SerializeField] private TextMeshProUGUI m_Message2Text;    //Second Text under Title

    [SerializeField] private TextMeshProUGUI m_AcceptButtonText;    //Text on the accept Button

    private EventContinuePopup m_EventContinuePopup;
    
    private System.Action m_ConfirmCallback;
    private System.Action m_CloseCallback;

    /// <summary>
    /// Both callbacks are optional. Null means nothing is called.
    /// </summary>
    public void Setup(GameDataManager.GAME_TYPE i_GameType, System.Action i_ConfirmCallback = null, System.Action i_CloseCallback = null)
    {
        // Looked up on every Setup and may be null, which OnConfirmButton checks.
        m_EventContinuePopup = WindowManager.Instance.GetWindow(WindowID.ID.EventContinuePopup) as EventContinuePopup;
        //set up messages
        m_ConfirmCallback = i_ConfirmCallback;
        m_CloseCallback = i_CloseCallback;

        // Game types other than CHALLENGE and TEAM leave the title and messages as they were.
        if (i_GameType == GameDataManager.GAME_TYPE.CHALLENGE)
        { 
            //end challenge ?                                              
            m_TitleText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Quitconf_end);

            //when you quit the challenge the current streak and your score  
            string message = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Quitconf_msg3);
            // The localized strings carry a literal "/n", which is turned into a real line break.
            m_Message1Text.text = message.Replace("/n", "\n");

            //will be saved and your team will finish the round.	
            message = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Quitconf_msg4);
            m_Message2Text.text = message.Replace("/n", "\n");
        }
        else if(i_GameType == GameDataManager.GAME_TYPE.TEAM)
        {
            //end relay ?
            m_TitleText.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Quitconf_EndRelay);

            //when you quit the relay      
            string message = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Quitconf_Msg1);
            m_Message1Text.text = message.Replace("/n", "\n");

            //your team will finish the round.
            message = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Quitconf_msg2);
            m_Message2Text.text = message.Replace("/n", "\n");
        }
          
        m_AcceptButtonText.text  = Singleton<LocalizationManager>.Instance.GetString(LocID.id_ConfirmationPopup_QuitConfirm);
    }


    public void OnCancelButton()
    {
        // The close callback runs before the window starts closing.
        if(m_CloseCallback != null)
        {
            m_CloseCallback();
        }
        Close(false);
    }

    public void OnConfirmButton()
    {
        // Order: the continue popup is told first, then this window closes, then the caller's
        // callback runs.
        if (m_EventContinuePopup != null)
        {
            m_EventContinuePopup.ConfirmQuitOrRetry();
        }
        Close(false);

        if(m_ConfirmCallback != null)
        {
            m_ConfirmCallback();
        }
    }
}
