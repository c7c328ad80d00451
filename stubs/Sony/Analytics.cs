// Stand-in for the publisher's analytics wrapper over deltaDNA: initiated once started; each event goes to DDNA, which records it.
using System.Collections.Generic;
using DeltaDNA;

namespace Sony
{
	public class Analytics : DeltaDNA.Singleton<Analytics>
	{
		public enum LifeSpendType { PLAY, REPLAY, REVIVE }
		public enum MedalType { BRONZE, SILVER, GOLD }
		public enum SwapEarnedLocationType { REWARDEDVIDEO, RELAY, CHALLENGE, CHECKPOINT }

		public bool IsInitiated;

		private void Start()
		{
			IsInitiated = true;
		}

		public static void DDNA_UI_Event(string name)
		{
			Record("uiInteraction", new Dictionary<string, object> { { "UIName", name } });
		}

		public static void DDNA_LifeSpent_Event(LifeSpendType type)
		{
			Record("lifeSpent", new Dictionary<string, object> { { "lifeSpendType", type.ToString() } });
		}

		public static void DDNA_EventProgress_Event(MedalType medal)
		{
			Record("eventProgress", new Dictionary<string, object> { { "medal", medal.ToString() } });
		}

		public static void DDNA_ClueResponse_Event(int clueNumber, GameDataManager.RESPONSE_TYPE response, GameDataManager.GAME_TYPE gameType, GameDataManager.Question question)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> { { "clueNumber", clueNumber }, { "responseType", response.ToString() }, { "gameType", gameType.ToString() } };
			if (question != null)
			{
				parameters["clueID"] = question.m_ID;
				parameters["clueCategory"] = question.m_Category;
				parameters["clueValue"] = question.m_Value;
				parameters["clueDifficulty"] = question.m_Difficulty;
			}
			Record("clueResponse", parameters);
		}

		public static void DDNA_Custom_Event(string name, Dictionary<string, object> parameters)
		{
			Record(name, parameters);
		}

		private static void Record(string i_Name, Dictionary<string, object> i_Parameters)
		{
			DeltaDNA.Singleton<DDNA>.Instance.RecordEvent(i_Name, i_Parameters);
		}
	}
}
