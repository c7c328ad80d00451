/*
 * Shows one friend entry in a challenge list: picture, full name and best solo score. It toggles
 * between a challenge look and a relay look, and reports a click to its owner through a callback.
 * The owner sets m_SelectCallback and calls SetPlayerInfos to fill the entry. The SetActive and
 * SetInactive methods only flip m_IsSelected and change no visuals.
 */
using UnityEngine;
using System;
using TMPro;
using UnityEngine.UI;

public class ChallengePanel : MonoBehaviour
{
    public GameObject m_ChallengeObj;
    public GameObject m_RelayObj;
    public RawImage m_ProfilePic;
    public TextMeshProUGUI m_PlayerFirstName;

    public TextMeshProUGUI    m_PlayerSoloRecord;
    public MoveToTarget m_MoveToTarget;

    [HideInInspector]
    public bool m_IsSelected;
    public Action<ChallengePanel>     m_SelectCallback;

    public  PlayerDataManager.PlayerInfos m_FriendInfos;

    /// <summary>
    /// Exactly one of the two look objects stays active: true shows the challenge object, false
    /// shows the relay object.
    /// </summary>
    public void SetupPanel(bool i_IsAChallenge)
    {
        if (i_IsAChallenge)
        {
            m_ChallengeObj.SetActive(true);
            m_RelayObj.SetActive(false);
        }
        else
        {
            m_ChallengeObj.SetActive(false);
            m_RelayObj.SetActive(true);
        }
    }

    /// <summary>
    /// Passes this panel to the owner's callback. If no callback was assigned, a click does
    /// nothing.
    /// </summary>
    public void OnSelect()
    {
        if (m_SelectCallback != null)
        {
            m_SelectCallback.Invoke(this);
        }
    }

    public void SetActive()
    {
        m_IsSelected = true;
    }

    public void SetInactive()
    {
        m_IsSelected = false;
    }

    /// <summary>
    /// The picture is only replaced when one is given, and is then tinted white so the texture
    /// shows unaltered. An empty first name shows "GUEST". The solo record is clamped to zero or
    /// more, so -1 shows as "0".
    /// </summary>
    public void SetPlayerInfos(PlayerDataManager.PlayerInfos i_PlayerInfos, int i)
    {
        m_FriendInfos = i_PlayerInfos;

        if (i_PlayerInfos.m_ProfilePic != null)
        {
            m_ProfilePic.texture = i_PlayerInfos.m_ProfilePic;
            m_ProfilePic.color = Color.white;
        }

        if (!string.IsNullOrEmpty(i_PlayerInfos.m_FirstName))
        {
            m_PlayerFirstName.text = i_PlayerInfos.m_FirstName + " " + i_PlayerInfos.m_LastName;
        }
        else
            m_PlayerFirstName.text = "GUEST";
            
        m_PlayerSoloRecord.text = Mathf.Clamp(i_PlayerInfos.m_BestSoloGame, 0, int.MaxValue).ToString();
    }
}
