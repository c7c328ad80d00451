/*
 * Fills one leaderboard row from a PlayerInfos. The picture and names come from the local player's
 * record or from the matching friend. A display name is chosen through a chain of fallbacks, and
 * the solo record and rank are formatted. SetSelection and SetInactive switch the background
 * between the active sprite at full opacity and no sprite at zero opacity.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPanel : MonoBehaviour
{
    /// <summary>
    /// Combined with the first LengthOfIdToShow characters of an ID; for example an ID "a1b2c3"
    /// becomes "GUEST a1b2".
    /// </summary>
    const string GuestLabel = "GUEST {0}";
    const int LengthOfIdToShow = 4;

	public Image m_BG;
	public Sprite m_ActiveSprite;
	public RawImage m_ProfilePic;
	public TextMeshProUGUI m_PlayerFirstName;
	public TextMeshProUGUI m_PlayerSoloRecord;
	public TextMeshProUGUI m_PlayerRank;

	public PlayerDataManager.PlayerInfos m_FriendInfos;

	public void OnSelect()
	{

	}

	/// <summary>
	/// Uses whether the background sprite is null as the selection state and toggles it. Only alpha
	/// changes, so the RGB tint is kept.
	/// </summary>
	public void SetSelection()
	{
		if (m_BG.sprite == null)
		{
			m_BG.sprite = m_ActiveSprite;
			m_BG.color = new Color(m_BG.color.r, m_BG.color.g, m_BG.color.b, 1);
		}
		else
		{
			m_BG.sprite = null;
			m_BG.color = new Color(m_BG.color.r, m_BG.color.g, m_BG.color.b, 0);
		}
	}

    /// <summary>
    /// Forces the unselected state, so the next SetSelection call selects the row.
    /// </summary>
    public void SetInactive()
    {
        m_BG.sprite = null;
        m_BG.color = new Color(m_BG.color.r, m_BG.color.g, m_BG.color.b, 0);
    }

    /// <summary>
    /// The row counts as the local player if the PlayerID matches, or if the FacebookID is
    /// non-empty and matches; the empty check keeps two blank IDs from matching. In that case all
    /// five identity fields are copied from m_MyPlayerInfos.
    /// </summary>
    public void SetAllPlayerInfos(EventManager.Event i_Event, PlayerDataManager.PlayerInfos i_PlayerInfos, int i_Rank)
    {
        m_FriendInfos = i_PlayerInfos;
        //------set player profile pic
        if (m_FriendInfos.m_PlayerID == Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_PlayerID || (!string.IsNullOrEmpty(m_FriendInfos.m_FacebookID) && m_FriendInfos.m_FacebookID == Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookID))
        {
            m_FriendInfos.m_ProfilePic = Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_ProfilePic;
            m_FriendInfos.m_FirstName = Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FirstName;
            m_FriendInfos.m_LastName = Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LastName;
            m_FriendInfos.m_PlayerID = Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_PlayerID;
            m_FriendInfos.m_FacebookID = Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookID;
        }
        else
        {

            // Otherwise the first friend matching by PlayerID or non-empty FacebookID provides
            // only the picture and names.
            for (int i = 0; i < Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count; i++)
            {
                if (m_FriendInfos.m_PlayerID == Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i].m_PlayerID || (!string.IsNullOrEmpty(m_FriendInfos.m_FacebookID) && m_FriendInfos.m_FacebookID == Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i].m_FacebookID))
                {
                    m_FriendInfos.m_ProfilePic = Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i].m_ProfilePic;
                    m_FriendInfos.m_FirstName = Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i].m_FirstName;
                    m_FriendInfos.m_LastName = Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i].m_LastName;
                    break;
                }
            }
        }

        // With no picture, the existing texture and colour are left as they are.
        if (m_FriendInfos.m_ProfilePic != null)
        {
            m_ProfilePic.texture = m_FriendInfos.m_ProfilePic;
            m_ProfilePic.color = Color.white;
        }

        //------set player name
        if (m_FriendInfos.m_PlayerID == Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_PlayerID)
        {
            // Name priority is "ME" for the local player's PlayerID, then full name, then handle,
            // then a guest label from the PlayerID, and last from the FacebookID. A player matched
            // only by FacebookID has already had their PlayerID set to their own above, so they
            // also show "ME".
            m_PlayerFirstName.text = "ME";
        }
        else if (!string.IsNullOrEmpty(m_FriendInfos.m_FirstName))
        {
            m_PlayerFirstName.text = m_FriendInfos.m_FirstName + " " + m_FriendInfos.m_LastName;
        }
        else if (!string.IsNullOrEmpty(m_FriendInfos.m_PlayerHandle))
        {
            m_PlayerFirstName.text = m_FriendInfos.m_PlayerHandle;
        }
        else if(!string.IsNullOrEmpty(m_FriendInfos.m_PlayerID))
        {
            m_PlayerFirstName.text = string.Format(GuestLabel, m_FriendInfos.m_PlayerID.Substring(0, LengthOfIdToShow));
        }
        else if (!string.IsNullOrEmpty(m_FriendInfos.m_FacebookID))
        {
            m_PlayerFirstName.text = string.Format(GuestLabel, m_FriendInfos.m_FacebookID.Substring(0, LengthOfIdToShow));
        }

        //------set player solo record up until last game and change label text accordingly

        string scoreModifier = string.Empty;
        // Negative records show as 0. For time scoring the value is divided by 100 and given an
        // "s" suffix, so 1234 shows as "12.34s".
        float bestsolo = Mathf.Clamp(m_FriendInfos.m_BestSoloGame, 0, int.MaxValue);
        if (i_Event.GetScoringField() == EventManager.ScoreOrTieBreaker.time)
        {
            bestsolo = bestsolo / 100;
            scoreModifier = "s";
        }
        
        // The rank below is shown the same way, with negative values clamped to 0.
        m_PlayerSoloRecord.text = bestsolo.ToString() + scoreModifier;


        //------set player rank
        m_PlayerRank.text = Mathf.Clamp(i_Rank, 0, int.MaxValue).ToString();
    }
}
