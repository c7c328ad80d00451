// Stand-in for the game server's player store: player records in the store of the JeopardyDashGameServices beside it.
// A record maps the player's public fields of simple types by name (and its list of per-event objects likewise), as an
// object-persistence mapper would. The local player is the one last saved here.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public class JeopardyDashPlayerDataStorage : MonoBehaviour
{
	private string m_LocalPlayerID;

	private System.Collections.Generic.Dictionary<string, JsonObject> Players { get { return GetComponent<JeopardyDashGameServices>().Players; } }

	public void LoadPlayerByFacebookId(Action<bool, string> cb, string facebookId)
	{
		JsonObject record = string.IsNullOrEmpty(facebookId) ? null : Players.Values.FirstOrDefault(p => (string)p["m_FacebookID"] == facebookId);
		Answer(cb, record);
	}

	public void LoadPlayerByPlayerId(Action<bool, string> cb)
	{
		JsonObject record;
		Players.TryGetValue(m_LocalPlayerID ?? string.Empty, out record);
		Answer(cb, record);
	}

	// Stores the local player; a player without an id gets a new one first.
	public void SavePlayer(Action<bool> cb)
	{
		PlayerDataManager.PlayerInfos me = PlayerDataManager.Instance.m_MyPlayerInfos;
		if (string.IsNullOrEmpty(me.m_PlayerID))
		{
			do
			{
				me.m_PlayerID = "P" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
			}
			while (Players.ContainsKey(me.m_PlayerID));
		}
		Players[me.m_PlayerID] = Record(me);
		m_LocalPlayerID = me.m_PlayerID;
		if (cb != null)
		{
			cb(true);
		}
	}

	private static void Answer(Action<bool, string> i_Callback, JsonObject i_Record)
	{
		i_Callback(i_Record != null, i_Record != null ? i_Record.ToJsonString(JeopardyDashGameServices.s_Json) : null);
	}

	private static JsonObject Record(object i_Object)
	{
		JsonObject record = new JsonObject();
		foreach (FieldInfo field in i_Object.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			object value = field.GetValue(i_Object);
			Type type = field.FieldType;
			if (type == typeof(string) || type == typeof(bool) || type == typeof(int) || type == typeof(long) || type == typeof(float) || type == typeof(double) || type == typeof(DateTime))
			{
				record[field.Name] = JsonSerializer.SerializeToNode(value, type);
			}
			else if (type.IsGenericType && value is IList && type.GetGenericArguments()[0].IsClass && type.GetGenericArguments()[0] != typeof(string))
			{
				record[field.Name] = new JsonArray(((IList)value).Cast<object>().Select(item => (JsonNode)Record(item)).ToArray());
			}
		}
		return record;
	}
}
