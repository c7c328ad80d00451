using UnityEngine;
using System;
using System.Collections.Generic;

public class GameConstants : MonoBehaviour
{
	public static bool ConstantsLoaded;

	/// <summary>
	/// Maps a store product id to how many swaps or lives it grants. A null or unrecognised id
	/// grants 0.
	/// </summary>
	public static int GetRewardAmountForProduct(string id)
	{
		if(id == null) return 0;
			
		// string.Replace is case-sensitive, so both capitalisations of the bundle prefix are
		// stripped, leaving e.g. "lifepack2".
		id = id.Replace("com.sonypicturestelevision.JeopardyRunner.",string.Empty);
		id = id.Replace("com.sonypicturestelevision.jeopardyrunner.",string.Empty);
		id = id.Replace("com.galdavo.jeopardy.",string.Empty);

		switch(id)
		{
			// Amounts are read from ints at call time, so a remote update changes what later
			// purchases grant.
			case "skippowerup1":	return ints["IAP_SWAPS_PACK1_AMOUNT"];
			case "skippowerup2":	return ints["IAP_SWAPS_PACK2_AMOUNT"];
			case "skippowerup3":	return ints["IAP_SWAPS_PACK3_AMOUNT"];

			case "lifepack1":		return ints["IAP_LIVES_PACK1_AMOUNT"];
			case "lifepack2":		return ints["IAP_LIVES_PACK2_AMOUNT"];
			case "lifepack3":		return ints["IAP_LIVES_PACK3_AMOUNT"];

			default:				return 0;
		}
	}

	/// <summary>
	/// Default values until the game constants are loaded
	/// NO key names can be changed, or at least not without updating ALL business rules that use them, both
	/// on DeltaDNA and in this Unity Client
	/// </summary>
	public static Dictionary<string, int> ints = new Dictionary<string, int>()
	{
		{"FB_CONNECT_REWARD_LIVES", 5},
		{"FB_CONNECT_REWARD_SWAPS", 3},

		{"LIVES_LIMIT",   			5},
		{"LIVES_REGEN_AMOUNT",      1},
		{"LIVES_REGEN_TIME",        300},

		{"NEW_USER_LIVES",		    4},
		{"NEW_USER_SWAPS",		    3},

		{"RELAY_SWAPS",		        1},
		{"REWARDEDVIDEO_SWAPS",	    1},

		{"IAP_SWAPS_PACK1_AMOUNT",  1},
		{"IAP_SWAPS_PACK2_AMOUNT",  4},
		{"IAP_SWAPS_PACK3_AMOUNT",  10},
		{"IAP_LIVES_PACK1_AMOUNT",  5},
		{"IAP_LIVES_PACK2_AMOUNT",  50},
		{"IAP_LIVES_PACK3_AMOUNT",  100},

		{"ADS_DISPLAY_AFTER_CLUES",    25},
		{"ADS_DISPLAY_FREQUENCY",    10},
		{"ADS_DISPLAY_TYPE",         0},
		{"ADS_DISPLAY_PLACEMENT",    0},

		{"ADS_ALLOW_REWARDED_LIVES", 1},
		{"ADS_ALLOW_REWARDED_SWAPS", 1},

		// more dash mode values for A / B testing
		{"CLUE_TIMER_NORMAL", 20},
		{"CLUE_TIMER_DASH", 8},

		// probability of dash clues
		{"DASH_MODE_PROBABILITY", 20},

		// The number of clues correct before an IAM displays - configurable in DeltaDNA
		{"IAM_THRESHOLD_PUSHOPTIN", 1},
		{"IAM_THRESHOLD_FBLOGIN", 3},
		{"IAM_THRESHOLD_RATEUS", 6},

		{"COUNTDOWN_GROUP", 0},
	};

	public static Dictionary<string, string> strings = new Dictionary<string, string>()
	{
		// Assign difficulty groups - for A / B testing
		// SET ON DDNA WITH A DIFFERENT DEFAULT FIELD
		{"CLUE_DIFFICULTY", "BASE"},


		{"CHECKPOINT_RESUME_BUTTON_TEXT", "RESUME"},
		{"MAINMENU_PLAY_BUTTON_TEXT", "NEW STREAK"},
		{"BUYMORE_BUTTON_TEXT", "BUY A SAVE"},
		{"USESAVE_BUTTON_TEXT", "CONTINUE"},

		// Defaults for Swrve until a user is assigned
		{"ADS_REWARDED_FREQUENCY_LIVES", "50-10"},
		{"ADS_REWARDED_FREQUENCY_SWAPS", "50-10"},

		// config to use probability to assign users to 1 of 3 different tutorial groups
		{"TUTORIAL_GROUP_CHANCES", "33-66"},



		// Defaults for when a scored changes:
		// {challenger} {score} {currentScore} {currentClue} {name} {name2}
		{"PUSH_CHALLENGE_START", "{name} sent you a new challenge. Can you beat {score} {clue}?"},
		{"PUSH_CHALLENGE_WON", "You won a challenge! {name} couldn't beat your streak."},
		{"PUSH_CHALLENGE_LOST", "You lost a challenge! {name} beat your streak."},

		{"PUSH_RELAY_START", "{name} wants you on their team! Join their relay to keep the streak alive."},
		{"PUSH_RELAY_CONTINUED", "{name} handed off the streak to {name2} at clue {score}."},
		{"PUSH_RELAY_COMPLETE", "{name} has ended the team streak at {score} clues."},
	};
	
	/// <summary>
	/// Only keys already defined in ints or strings are updated; remote keys unknown here are
	/// ignored. A value Convert.ToInt32 cannot parse throws before ConstantsLoaded is set.
	/// </summary>
	public static void UpdateFromRemoteValues(Dictionary<string, object> remoteValues)
	{
		string log = "<color=#00b300><b><DDNA></b></color>  GameConstants received "+remoteValues.Count+" keys to update";

		// Keys are copied first because assigning into a dictionary while enumerating its own Keys
		// throws.
		List<string> keys = new List<string>(ints.Keys);
		foreach(string key in keys)
		{
			if(remoteValues.ContainsKey(key))
			{
				log += "\n> "+key+"\n      Was: "+ints[key]+"   Now: "+remoteValues[key].ToString()+string.Empty;
				ints[key] = Convert.ToInt32(remoteValues[key]);
			}
		}

		keys = new List<string>(strings.Keys);
		foreach(string key in keys)
		{
			if(remoteValues.ContainsKey(key))
			{
				log += "\n> "+key+"\n      Was: "+strings[key]+"   Now: "+remoteValues[key].ToString()+string.Empty;
				strings[key] = remoteValues[key].ToString();
			}
		}

		// Set even when no key matched; it marks that a remote response arrived, not that any
		// value changed.
		ConstantsLoaded = true;
	}

}
