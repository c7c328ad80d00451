/*
 * Names the tutorials the game can show, with NONE first as value 0.
 */
using UnityEngine;

public enum TutorialType
{
    NONE,
    FIRSTLAUNCH,
    FIRSTEVENTDONE,
    NOTIFY,
    LIMITEDEVENTS,
    GAMETYPES,
    LEADERBOARDS,
    CHALLENGE,
    REVIVE,
    RELAY,
    OUTOFLIVES,
    SWAPS,
    RATEUS
}
