// Stand-in for the publisher's analytics wrapper (over deltaDNA): records the events it is given.
using System.Collections.Generic;

namespace Sony
{
	public class Analytics : DeltaDNA.Singleton<Analytics>
	{
		public enum LifeSpendType { PLAY, REPLAY, REVIVE }
		public enum MedalType { BRONZE, SILVER, GOLD }
		public enum SwapEarnedLocationType { REWARDEDVIDEO, RELAY, CHALLENGE }

		public bool IsInitiated = true;

		public static void DDNA_UI_Event(string name) { }
		public static void DDNA_LifeSpent_Event(LifeSpendType type) { }
		public static void DDNA_EventProgress_Event(MedalType medal) { }
		public static void DDNA_ClueResponse_Event(int clueNumber, GameDataManager.RESPONSE_TYPE response, GameDataManager.GAME_TYPE gameType, GameDataManager.Question question) { }
		public static void DDNA_Custom_Event(string name, Dictionary<string, object> parameters) { }
	}
}
