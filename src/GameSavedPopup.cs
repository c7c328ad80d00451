/*
 * Shows a localized saved title. Confirm closes the popup first and then runs the optional
 * callback stored by Setup.
 */
using System;
using DaltaZo;
using TMPro;
using UnityEngine;

public class GameSavedPopup : Window
{
    public TextMeshProUGUI m_TitleTxt;
    
    private Action m_Callback = null;
    
    protected override void Awake( )
	{
		base.Awake( );
        
		m_TitleTxt.text = Singleton<LocalizationManager>.Instance.GetString( LocID.id_Saved_Title );
    }

    public void Setup(Action i_Callback)
    {
        m_Callback = i_Callback;
    }

    /// <summary>
    /// Only forwards to the base window update.
    /// </summary>
    protected override void Update( )
    {
        base.Update( );
    }

    public void OnClickConfirm()
    {
        Close(false);

        if (m_Callback != null)
        {
            m_Callback();
        }
    }
}
