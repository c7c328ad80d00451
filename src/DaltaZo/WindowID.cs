/*
 * Numeric identifiers for windows, used with WindowManager to add and look up windows, as
 * TutorialManager and AchievementPanel do. Every value is explicit and the sequence has gaps, so
 * reordering names keeps their numbers.
 */
namespace DaltaZo
{
	public class WindowID
	{
		public enum ID
		{
			None = 0,   // Not a real window
			/// <summary>
			/// Invalid and UNDEFINED share the value 0, so comparisons against any of the three
			/// names are interchangeable.
			/// </summary>
			Invalid = None,
			UNDEFINED = None,

			MainMenuWindow = 10,
			SplashWindow = 11,
			LoadingWindow = 29,
			ShowQuestionWindow = 32,
			FriendGameWindow = 34,
			BackGroundWindow = 35,
			TransitionPopup = 36,
			CheatWindow = 38,
			ShopWindow = 39,
			SettingsWindow = 41,
			ProfileWindow = 42,
			LeaderboardWindow = 43,
			ServerWaitOverlay = 45,
			DailyDoubleOverlay = 48,
			ServerErrorOverlay = 49,
			MapWindow = 51,
			DailyDoublePopup = 53,
			DDCheckpointPopup = 54,
			EventResultPopup = 55,
			ConfirmPassToFriend = 56,
			TutorialPopup = 58,
			ConfirmationPassToFriendPopup = 59,
			ResumeSavePopup = 60,
			DDBackGroundWindow = 61,
			PausePopup = 63,
			GameSavedPopup = 64,
			LogoutConfirmPopup = 65,
			EventTimerWindow = 66,
			EventDetailsWindow = 67,
			AchievementWindow = 68,
			ConfirmationPopup = 69,
			TutorialEventResultPopup = 70,
			OutOfLivesPopup = 71,
			FriendEventDetailsWindow = 72,
            TutorialEventCompletedPopup = 74,
            HudWindow = 75,
            InputLockWindow = 76,
            EventChallengePopup = 77,
            EventContinuePopup = 78,
			OutOfSwapsPopup = 79,
			FacebookLoginPopup = 80,
			LoginConfirmationChallengePopup = 81,
    		LoginConfirmationLivesPopup = 82,
		}
	}
}
