/*
 * A popup that confirms a friend selection for either a relay or a challenge, or that offers to
 * challenge more friends after one challenge was sent. SetupConfirm hides the more-challenge panel
 * and SetupMoreChallenge hides the confirm panel, so one of the two should run before the popup is
 * shown. Confirming tells whichever of three relay-aware windows are open that the relay is over,
 * then closes the popup.
 */
using System.Collections.Generic;
using DaltaZo;
using UnityEngine;

public class ConfirmPassToFriendPopup : Window
{
	public TMPro.TextMeshProUGUI m_Title;
	public TMPro.TextMeshProUGUI m_Message;
	public TMPro.TextMeshProUGUI m_MessageConfirm;

	public GameObject m_ConfirmObj;
	public GameObject m_MoreChallengeObj;
	
	public void SetupConfirm(GameDataManager.GAME_TYPE i_GameType, List<PlayerDataManager.PlayerInfos> i_SelectedFriends)
	{
		m_MoreChallengeObj.SetActive(false);

		switch (i_GameType)
		{
			case GameDataManager.GAME_TYPE.TEAM:
				m_Title.text = "Relay";
				// Only the first selected friend is named, so the list needs at least one entry.
				// The clue shown is the next one: a streak of 5 displays clue 6.
				m_MessageConfirm.text = i_SelectedFriends[0].m_FirstName + " " + i_SelectedFriends[0].m_LastName + "\nwill continue the streak from clue " + (Singleton<GameplayManager>.Instance.m_Streak + 1);
				break;
			case GameDataManager.GAME_TYPE.CHALLENGE:
				m_Title.text = "Challenge";
				m_MessageConfirm.text = "You sent the challenge to "; 

				// At most four friends are named. Each name except the last one in the list gets
				// ", " and that last one gets "."; with three friends this writes "A B, C D, E F."
				// and skips i = 3.
				for (int i = 0; i < 4; i++)
				{
					if (i < i_SelectedFriends.Count)
					{
						m_MessageConfirm.text += i_SelectedFriends[i].m_FirstName + " " + i_SelectedFriends[i].m_LastName;

						if (i < i_SelectedFriends.Count-1)
						{
							m_MessageConfirm.text += ", ";
						}
						else
						{
							m_MessageConfirm.text += ".";
						}
					}
				}
				
				// Friends beyond the first four are given only as a count: six friends adds " and
				// 2 more friends!", and five uses the singular "friend".
				if (i_SelectedFriends.Count > 4)
				{
					int memberPlus = i_SelectedFriends.Count - 4;

					if (memberPlus > 1)
					{
						m_MessageConfirm.text += " and " + memberPlus + " more friends!";
					}
					else
					{
						m_MessageConfirm.text += " and " + memberPlus + " more friend!";
					}
				}
				break;
		}
	}

	public void SetupMoreChallenge(PlayerDataManager.PlayerInfos i_SelectedFriend)
	{
		m_ConfirmObj.SetActive(false);
		
		m_Title.text = "Challenge";
		m_Message.text = "Challenge sent to " + i_SelectedFriend.m_FirstName + "\n\nDo you want to challenge other friends?";

	}
	
	public void OnClickConfirm()
	{
		// Each of these three windows is checked on its own, so more than one can get OnRelayOver
		// before this popup closes.
		if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.EventContinuePopup) != null)
		{
			(Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.EventContinuePopup) as EventContinuePopup).OnRelayOver();
		}
		
		if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.TutorialEventResultPopup) != null)
		{
			(Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.TutorialEventResultPopup) as TutorialEventResultPopup).OnRelayOver();
		}
		
		if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.PausePopup) != null)
		{
			(Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.PausePopup) as PausePopup).OnRelayOver();
		}
		
		Close();
	}

	public void OnClickMoreChallenge()
	{
		Close();
	}

	public void OnClickHome()
	{
		if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.EventResultPopup) != null)
		{
		}
		
		Close();
	}
}
