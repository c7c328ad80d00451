/*
 * Enums that name the ad rewards, the ad placements and the kinds of ad event that are tracked.
 */
using UnityEngine;

public enum AdReward
{
	LIVES = 0,
	SWAPS, 
}

public enum AdLocation
{
	QUIT = 0,
	MOREEVENTS,
	PLAY,
	REPLAY,
}

public enum AdEventType
{
	REQUESTED = 0,
	SHOWN,
	FAILED,
	COMPLETED,
	ENGAGED,
}
