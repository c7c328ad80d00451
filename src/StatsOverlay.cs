/*
 * Fills three result bubbles, each made of a value, a title, a subtitle and an optional overlay,
 * from the current game and player data. The content depends on whether the user is logged in to
 * Facebook and, if so, on the game type: solo, challenge or team. Helpers search the friends list
 * and the game's per-user info entries keyed "facebookID" and "streak". Two helpers also write
 * fields: CheckRankClosestFriend raises m_PlayerRank and CheckTeamGameTopContributor sets
 * m_MVPName, so each must run before its field is read. Overlays and the faint colour are only
 * ever switched on here, never reset.
 */
using UnityEngine;
using TMPro;

public class StatsOverlay : MonoBehaviour
{
	/// <summary>
	/// Starts at 1 and is only ever increased, so the rank is right for one SetupStats call per
	/// instance.
	/// </summary>
	private int									m_PlayerRank = 1;
	private string								m_MVPName = string.Empty;

	[Header("Stat 1")]
	public TextMeshProUGUI 						m_StatOne;
	public TextMeshProUGUI 						m_StatOneTitle;
	public TextMeshProUGUI						m_StatOneText;
	public TextMeshProUGUI						m_StatOneOverlay;

	[Header("Stat 2")]
	public TextMeshProUGUI 						m_StatTwo;
	public TextMeshProUGUI 						m_StatTwoTitle;
	public TextMeshProUGUI						m_StatTwoText;
	public TextMeshProUGUI						m_StatTwoOverlay;

	[Header("Stat 3")]
	public TextMeshProUGUI 						m_StatThree;
	public TextMeshProUGUI 						m_StatThreeTitle;
	public TextMeshProUGUI						m_StatThreeText;
	public TextMeshProUGUI						m_StatThreeOverlay;

	/**
	 * Function used to setup the stats bubbles.
	 */
	public void SetupStats()
	{
		if (FacebookManager.Instance.IsUserLoggedIn() == true) {
			if (GameDataManager.Instance.m_CurrentGameInfos.m_GameType == GameDataManager.GAME_TYPE.SOLO) {
				// A strictly lower streak shows "your best". An equal or higher streak shows
				// "previous best" with a new-record overlay, and either way the stored best score
				// is the number shown.
				if (GameplayManager.Instance.m_Streak < PlayerDataManager.Instance.m_MyPlayerInfos.GetCurrentEventBestScore ()) {
					m_StatOneTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_YourBest);
					m_StatOneText.text = string.Empty;
				} else {
					m_StatOneTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_PreviousBest);
					m_StatOneText.text = string.Empty;
					m_StatOneOverlay.text = LocalizationManager.Instance.GetString(LocID.id_Stats_NewRecord);
					m_StatOneOverlay.gameObject.SetActive (true);
				}
				m_StatOne.text = PlayerDataManager.Instance.m_MyPlayerInfos.GetCurrentEventBestScore ().ToString ();
						
				// Must come before the m_PlayerRank test, because this call is what raises the
				// rank.
				int iRankIndex = CheckRankClosestFriend ();
				// Rank 1 means no friend is ahead, so the streak is compared with the player's
				// average. A streak of 12 against an average of 9 gives "+3", and 7 gives "-2".
				// Zero shows "0" with no sign.
				if (m_PlayerRank == 1) {
					int iDifferenceScore = GameplayManager.Instance.m_Streak - PlayerDataManager.Instance.m_MyPlayerInfos.GetAverageStreak ();
					if (iDifferenceScore > 0) {
						m_StatTwo.text = "+" + iDifferenceScore.ToString ();
					} else {
						m_StatTwo.text = iDifferenceScore.ToString ();
					}
					m_StatTwoTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_ThisStreak);
					m_StatTwoText.text = LocalizationManager.Instance.GetString(LocID.id_Stats_VsYourAvg);
				} else {
					// iRankIndex is the friend whose best solo game is the smallest amount above
					// the player's target score.
					m_StatTwo.text = PlayerDataManager.Instance.m_FriendsInfos [iRankIndex].m_BestSoloGame.ToString ();
					m_StatTwoTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_FriendToBeat);
					m_StatTwoText.text = PlayerDataManager.Instance.m_FriendsInfos [iRankIndex].m_FirstName + " " + PlayerDataManager.Instance.m_FriendsInfos [iRankIndex].m_LastName;
				}
						
				// Shows, for example, "#4" when three friends are ahead.
				m_StatThree.text = "#" + m_PlayerRank;
				m_StatThreeTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_SocialRank);
				m_StatThreeText.text = LocalizationManager.Instance.GetString(LocID.id_Stats_AmongFriends);
			} else if(GameDataManager.Instance.m_CurrentGameInfos.m_GameType == GameDataManager.GAME_TYPE.CHALLENGE) {
				// Example with a challenge streak of 10. A streak of 12 takes the "face" branch
				// with the target overlay, 8 takes the plain target branch, and 16 (above 10 + 5)
				// skips to the best-score and friend stats.
				if (GameplayManager.Instance.m_Streak <= GameDataManager.Instance.m_CurrentGameInfos.m_CurrentStreak + 5) {
					if (GameDataManager.Instance.m_CurrentGameInfos.m_CurrentStreak < GameplayManager.Instance.m_Streak && GameplayManager.Instance.m_Streak <= GameDataManager.Instance.m_CurrentGameInfos.m_CurrentStreak + 5) {
						// The target is the challenger's streak read from the game's user infos.
						// It is 0 when it is missing or unparsable.
						m_StatOne.text = CheckStreakTarget ().ToString ();
						m_StatOne.color = new Color (1.0f, 1.0f, 1.0f, 0.196078f);
						m_StatOneTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_Target);
						m_StatOneText.text = GetChallengerName (GameDataManager.Instance.m_CurrentGameInfos.m_FromPlayerID);
						m_StatOneOverlay.text = LocalizationManager.Instance.GetString(LocID.id_Stats_Face);
						m_StatOneOverlay.gameObject.SetActive (true);
					} else {
						m_StatOne.text = CheckStreakTarget ().ToString ();
						m_StatOneTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_Target);
						m_StatOneText.text = GetChallengerName (GameDataManager.Instance.m_CurrentGameInfos.m_FromPlayerID);
					}

					// Here an equal streak counts as "your best", unlike the solo branch's strict
					// comparison.
					if (GameplayManager.Instance.m_Streak <= PlayerDataManager.Instance.m_MyPlayerInfos.GetCurrentEventBestScore ()) {
						m_StatTwo.text = PlayerDataManager.Instance.m_MyPlayerInfos.GetCurrentEventBestScore ().ToString ();
						m_StatTwoTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_YourBest);
						m_StatTwoText.text = string.Empty;
					} else {
						m_StatTwo.text = PlayerDataManager.Instance.m_MyPlayerInfos.GetCurrentEventBestScore ().ToString ();
						m_StatTwo.color = new Color (1.0f, 1.0f, 1.0f, 0.196078f);
						m_StatTwoTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_PreviousBest);
						m_StatTwoText.text = string.Empty;
						m_StatTwoOverlay.text = LocalizationManager.Instance.GetString(LocID.id_Stats_NewRecord);
						m_StatTwoOverlay.gameObject.SetActive (true);
					}
				} else {
					if (GameplayManager.Instance.m_Streak <= PlayerDataManager.Instance.m_MyPlayerInfos.GetCurrentEventBestScore ()) {
						m_StatOne.text = PlayerDataManager.Instance.m_MyPlayerInfos.GetCurrentEventBestScore ().ToString ();
						m_StatOneTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_YourBest);
						m_StatOneText.text = string.Empty;
					} else {
						m_StatOne.text = PlayerDataManager.Instance.m_MyPlayerInfos.GetCurrentEventBestScore ().ToString ();
						m_StatOne.color = new Color (1.0f, 1.0f, 1.0f, 0.196078f);
						m_StatOneTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_PreviousBest);
						m_StatOneText.text = string.Empty;
						m_StatOneOverlay.text = LocalizationManager.Instance.GetString(LocID.id_Stats_NewRecord);
						m_StatOneOverlay.gameObject.SetActive (true);
					}

					// Same rank and friend logic as the solo branch. It also relies on the call
					// coming before m_PlayerRank is read.
					int iRankIndex = CheckRankClosestFriend ();
					if (m_PlayerRank == 1) {
						int iDifferenceScore = GameplayManager.Instance.m_Streak - PlayerDataManager.Instance.m_MyPlayerInfos.GetAverageStreak ();
						if (iDifferenceScore > 0) {
							m_StatTwo.text = "+" + iDifferenceScore.ToString ();
						} else {
							m_StatTwo.text = iDifferenceScore.ToString ();
						}
						m_StatTwoTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_ThisStreak);
						m_StatTwoText.text = LocalizationManager.Instance.GetString(LocID.id_Stats_VsYourAvg);
					} else {
						m_StatTwo.text = PlayerDataManager.Instance.m_FriendsInfos [iRankIndex].m_BestSoloGame.ToString ();
						m_StatTwoTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_FriendToBeat);
						m_StatTwoText.text = PlayerDataManager.Instance.m_FriendsInfos [iRankIndex].m_FirstName + " " + PlayerDataManager.Instance.m_FriendsInfos [iRankIndex].m_LastName;
					}
				}

				// Shown as "won:lost", e.g. "4:2".
				m_StatThree.text = PlayerDataManager.Instance.m_MyPlayerInfos.m_ChallengesWon + ":" + PlayerDataManager.Instance.m_MyPlayerInfos.m_ChallengesLost;
				m_StatThreeTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_Challenges);
				m_StatThreeText.text = LocalizationManager.Instance.GetString(LocID.id_Stats_WinLoss);
			} else if (GameDataManager.Instance.m_CurrentGameInfos.m_GameType == GameDataManager.GAME_TYPE.TEAM) {
				// Returns -1 if the player's Facebook ID is not among the game's users.
				int iMyContribution = GetMyTeamContribution ();
				// Also sets m_MVPName, which the branch below reads.
				int iTopContribution = CheckTeamGameTopContributor ();

				// Below the top streak, the team MVP is shown. Otherwise the player counts as MVP
				// and the second bubble shows the clue statistic.
				if (iMyContribution < iTopContribution) {
					m_StatOne.text = iMyContribution.ToString ();
					m_StatOneTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_Contribution);
					m_StatOneText.text = LocalizationManager.Instance.GetString(LocID.id_Stats_ForTeam);
					m_StatTwo.text = iTopContribution.ToString ();
					m_StatTwoTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_TeamMVP);
					m_StatTwoText.text = m_MVPName;
				} else {
					m_StatOne.text = iMyContribution.ToString ();
					m_StatOneTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_Contribution);
					m_StatOneText.text = LocalizationManager.Instance.GetString(LocID.id_Stats_MVP);

					string szCorrectPercent = string.Empty;
					// If either answer count holds the INCORRECT_STATS_VALUE marker, no percentage
					// can be shown.
					if (GameDataManager.Instance.m_CurrentQuestion.m_NumCorrectAnswer == GameDataManager.Question.INCORRECT_STATS_VALUE || GameDataManager.Instance.m_CurrentQuestion.m_NumIncorrectAnswer == GameDataManager.Question.INCORRECT_STATS_VALUE) {
						szCorrectPercent = "N/A";
					} else {
						// Shows 100 minus GetQuestionCorrectPercent: 35 gives "65%". Float
						// ToString does no rounding, so 33.33333 prints as "33.33333%".
						float fCorrectPercent = 100.0f - GameDataManager.Instance.m_CurrentQuestion.GetQuestionCorrectPercent();
						szCorrectPercent = fCorrectPercent.ToString() + "%";
					}
					m_StatTwo.text = szCorrectPercent;
					m_StatTwoTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_ThisClue);
					// The subtitle depends only on whether a DDCheckpointPopup window currently
					// exists.
					if (DaltaZo.WindowManager.Instance.GetWindow(DaltaZo.WindowID.ID.DDCheckpointPopup) != null) {
						m_StatTwoText.text = LocalizationManager.Instance.GetString(LocID.id_Stats_Wrong);
					} else {
						m_StatTwoText.text = LocalizationManager.Instance.GetString(LocID.id_Stats_GotItWrong);
					}
				}

				// Below the stored team best, that best is shown. An equal or higher streak is
				// shown as a new record.
				if(GameplayManager.Instance.m_Streak < PlayerDataManager.Instance.m_MyPlayerInfos.m_BestTeamGame) {
					m_StatThree.text = PlayerDataManager.Instance.m_MyPlayerInfos.m_BestTeamGame.ToString();
					m_StatThreeTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_BestTeam);
					m_StatThreeText.text = string.Empty;
				} else {
					m_StatThree.text = GameplayManager.Instance.m_Streak.ToString();
					m_StatThree.color = new Color(1.0f, 1.0f, 1.0f, 0.196078f);
					m_StatThreeTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_BestTeam);
					m_StatThreeText.text = string.Empty;
					m_StatThreeOverlay.text = LocalizationManager.Instance.GetString(LocID.id_Stats_NewRecord);
					m_StatThreeOverlay.gameObject.SetActive (true);
				}
			}
		} else {
			// The logged-out path needs no friend or game-type data, and an equal streak shows
			// "your best".
			if (GameplayManager.Instance.m_Streak <= PlayerDataManager.Instance.m_MyPlayerInfos.GetCurrentEventBestScore()) {
				m_StatOneTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_YourBest);
				m_StatOneText.text = string.Empty;
			} else {
				m_StatOneTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_PreviousBest);
				m_StatOneText.text = string.Empty;
				m_StatOneOverlay.text = LocalizationManager.Instance.GetString(LocID.id_Stats_NewRecord);
				m_StatOneOverlay.gameObject.SetActive(true);
				m_StatOne.color = new Color(1.0f, 1.0f, 1.0f, 0.196078f);
			}
			m_StatOne.text = PlayerDataManager.Instance.m_MyPlayerInfos.GetCurrentEventBestScore().ToString();
			
			// The same signed difference against the average as in the logged-in paths.
			int iDifferenceScore = GameplayManager.Instance.m_Streak - PlayerDataManager.Instance.m_MyPlayerInfos.GetAverageStreak();
			if(iDifferenceScore > 0) {
				m_StatTwo.text = "+" + iDifferenceScore.ToString();
			} else {
				m_StatTwo.text = iDifferenceScore.ToString();
			}
			m_StatTwoTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_ThisStreak);
			m_StatTwoText.text = LocalizationManager.Instance.GetString(LocID.id_Stats_VsYourAvg);

			string szCorrectPercent = string.Empty;
			if (GameDataManager.Instance.m_CurrentQuestion.m_NumCorrectAnswer == GameDataManager.Question.INCORRECT_STATS_VALUE || GameDataManager.Instance.m_CurrentQuestion.m_NumIncorrectAnswer == GameDataManager.Question.INCORRECT_STATS_VALUE) {
				szCorrectPercent = "N/A";
			} else {
				float fCorrectPercent = 100.0f - GameDataManager.Instance.m_CurrentQuestion.GetQuestionCorrectPercent();
				szCorrectPercent = fCorrectPercent.ToString() + "%";
			}
			// The "N/A" text doubles as the signal to show the connection overlay and fade the
			// value.
			if (szCorrectPercent == "N/A") {
				m_StatThreeOverlay.text = LocalizationManager.Instance.GetString(LocID.id_Stats_Connection);
				m_StatThreeOverlay.gameObject.SetActive(true);
				m_StatThree.color = new Color(1.0f, 1.0f, 1.0f, 0.196078f);
			}
			m_StatThree.text = szCorrectPercent;
			m_StatThreeTitle.text = LocalizationManager.Instance.GetString(LocID.id_Stats_ThisClue);
			if (DaltaZo.WindowManager.Instance.GetWindow(DaltaZo.WindowID.ID.DDCheckpointPopup) != null) {
				m_StatThreeText.text = LocalizationManager.Instance.GetString(LocID.id_Stats_Wrong);
			} else {
				m_StatThreeText.text = LocalizationManager.Instance.GetString(LocID.id_Stats_GotItWrong);
			}
		}
	}

	/**
	 * Function used to check the rank of the player compared to his friends.
	 * @returns the closest friend to beat at the moment.
	 */
	private int CheckRankClosestFriend()
	{
		// Stays 0 when no friend is ahead; callers only use it when m_PlayerRank is above 1.
		int iFoundIndex = 0;
		int iCurrentDistance = -1;
		int iStreak = -1;
		
		//Check for the user who has the score to target
		if (GameplayManager.Instance.m_Streak > PlayerDataManager.Instance.m_MyPlayerInfos.m_BestSoloGame) {
			iStreak = GameplayManager.Instance.m_Streak;
		} else {
			iStreak = PlayerDataManager.Instance.m_MyPlayerInfos.m_BestSoloGame;
		}
		
		for(int i = 0; i < PlayerDataManager.Instance.m_FriendsInfos.Count; i++) {
			// Ties with the player do not count as being ahead.
			if (PlayerDataManager.Instance.m_FriendsInfos [i].m_BestSoloGame > iStreak) {
				// Keeps the smallest positive gap, and the first friend wins a tie. With a target
				// of 20 and friends at 25, 22 and 30, the gaps are 5, 2 and 10, so index 1 is
				// chosen.
				if(iCurrentDistance == -1 || PlayerDataManager.Instance.m_FriendsInfos [i].m_BestSoloGame - iStreak < iCurrentDistance) {
					iCurrentDistance = PlayerDataManager.Instance.m_FriendsInfos [i].m_BestSoloGame - iStreak;
					iFoundIndex = i;
				}
				// Counts every friend ahead, not just the closest. In the example above the rank
				// goes from 1 to 4.
				m_PlayerRank++;
			}
		}

		return iFoundIndex;
	}

	private int CheckStreakTarget()
	{
		// Stays 0 outside challenge games, when no user matches, or when parsing fails, because
		// TryParse writes 0 on failure.
		int iStreakTarget = 0;
		GameDataManager.GameInfos tGameInfos = GameDataManager.Instance.m_CurrentGameInfos;
		if(tGameInfos.m_GameType == GameDataManager.GAME_TYPE.CHALLENGE) {
			for(int i = 0; i < tGameInfos.m_UsersInfos.Count; i++) {
				// The loop does not stop at a match, so the last user with the challenger's ID and
				// a streak decides the result.
				if(tGameInfos.m_UsersInfos[i].m_Infos.ContainsKey("facebookID") == true && tGameInfos.m_UsersInfos[i].m_Infos["facebookID"] == tGameInfos.m_FromPlayerID && tGameInfos.m_UsersInfos[i].m_Infos.ContainsKey("streak") == true) {
					int.TryParse(tGameInfos.m_UsersInfos[i].m_Infos["streak"], out iStreakTarget);
				}
			}
		}

		return iStreakTarget;
	}

	private int CheckTeamGameTopContributor()
	{
		int iGoodIndex = -1;
		// Stays -1 when no user has a "streak" entry.
		int iHighestScore = -1;
		
		for(int i = 0; i < GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos.Count; i++) {
			if(GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos[i].m_Infos.ContainsKey("streak") == true) {
				// int.Parse throws a FormatException on a non-numeric streak. The strict >
				// comparison keeps the first user among equal highest streaks.
				if(int.Parse(GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos[i].m_Infos["streak"]) > iHighestScore) {
					iGoodIndex = i;
					int.TryParse(GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos[i].m_Infos["streak"], out iHighestScore);
				}
			}
		}
		
		// If the top user is not a friend, m_MVPName keeps its previous value, which is empty at
		// first.
		for(int i = 0; i < PlayerDataManager.Instance.m_FriendsInfos.Count; i++) {
			if(PlayerDataManager.Instance.m_FriendsInfos[i].m_FacebookID == GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos[iGoodIndex].m_Infos["facebookID"]) {
				m_MVPName = PlayerDataManager.Instance.m_FriendsInfos[i].m_FirstName + " " + PlayerDataManager.Instance.m_FriendsInfos[i].m_LastName;
				break;
			}
		}
		
		return iHighestScore;
	}
	
	private int GetMyTeamContribution()
	{
		for(int i = 0; i < GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos.Count; i++) {
			if(GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos[i].m_Infos["facebookID"] == PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookID) {
				// The stored streak plus the questions answered here plus one. A streak of "4"
				// with 3 answered questions gives 8.
				return int.Parse(GameDataManager.Instance.m_CurrentGameInfos.m_UsersInfos[i].m_Infos["streak"]) + GameDataManager.Instance.m_QuestionsAnswered.Count + 1; 
			}
		}

		// -1 tells the caller that the player was not found among the game's users.
		return -1;
	}

	private string GetChallengerName(string i_FacebookID)
	{
		for(int i = 0; i < PlayerDataManager.Instance.m_FriendsInfos.Count; i++) {
			if(PlayerDataManager.Instance.m_FriendsInfos[i].m_FacebookID == i_FacebookID) {
				return PlayerDataManager.Instance.m_FriendsInfos[i].m_FirstName + " " + PlayerDataManager.Instance.m_FriendsInfos[i].m_LastName;
			}
		}

		// Returns the first friend with a matching ID, or empty text when the challenger is not a
		// friend.
		return string.Empty;
	}
}
