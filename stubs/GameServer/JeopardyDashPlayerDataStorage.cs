// Stand-in for the game server's player store: keeps player records in the same in-memory store.
using System;
using UnityEngine;

public class JeopardyDashPlayerDataStorage : MonoBehaviour
{
	public void LoadPlayerByFacebookId(Action<bool, string> cb, string facebookId) { }
	public void LoadPlayerByPlayerId(Action<bool, string> cb) { }
	public void SavePlayer(Action<bool> cb) { }
}
