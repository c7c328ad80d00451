/*
 * Posts an operation to a URL as JSON in the "request" form field and hands the parsed reply to a
 * callback with a result code. The code is SUCCESS, the reply's error_id, or a local code when
 * nothing was sent or no JSON object came back; in the local cases the callback gets a dictionary
 * built by Error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DRAVATRO.MiniJSON;
using UnityEngine;

// Requests to the purchase validation server: the operation and its data posted as JSON, the JSON reply handed back.
public class ServerRequestManager : Singleton<ServerRequestManager>
{
	public const int SUCCESS = 0;
	public const string KEY_ERROR_ID = "error_id";
	public const string KEY_ERROR_INFO = "error_info";

	/// <summary>
	/// Local failure codes, reported through the callback in the same way as server error ids.
	/// </summary>
	private const int REQUEST_NOT_COMPLETED = 65536;
	private const int REQUEST_NOT_STARTED = 131072;

	public static string GetSafeDeviceID()
	{
		return SystemInfo.deviceModel.Replace("-", string.Empty);
	}

	public void SendRequest(string i_Operation, Dictionary<string, object> i_Data, string i_Url, Action<int, Dictionary<string, object>, object> i_Callback, object i_UserData)
	{
		// Copies the caller's data, so their dictionary is left unchanged; "operation" and
		// "device_id" overwrite any keys of the same name.
		Dictionary<string, object> request = i_Data != null ? new Dictionary<string, object>(i_Data) : new Dictionary<string, object>();
		request["operation"] = i_Operation;
		request["device_id"] = GetSafeDeviceID();
		if (string.IsNullOrEmpty(i_Url))
		{
			// With no URL the callback runs synchronously, before SendRequest returns.
			i_Callback(REQUEST_NOT_STARTED, Error(REQUEST_NOT_STARTED, "No server"), i_UserData);
			return;
		}
		StartCoroutine(Send(request, i_Url, i_Callback, i_UserData));
	}

	private IEnumerator Send(Dictionary<string, object> i_Request, string i_Url, Action<int, Dictionary<string, object>, object> i_Callback, object i_UserData)
	{
		WWWForm form = new WWWForm();
		form.AddField("request", Json.Serialize(i_Request));
		WWW www = new WWW(i_Url, form);
		yield return www;

		// Null after a transport error or when the body is not a JSON object.
		Dictionary<string, object> reply = string.IsNullOrEmpty(www.error) ? Json.Deserialize(www.text) as Dictionary<string, object> : null;
		if (reply == null)
		{
			i_Callback(REQUEST_NOT_COMPLETED, Error(REQUEST_NOT_COMPLETED, www.error), i_UserData);
		}
		else if (reply.ContainsKey(KEY_ERROR_ID))
		{
			i_Callback(reply[KEY_ERROR_ID].ResultToInt(), reply, i_UserData);
		}
		else
		{
			i_Callback(SUCCESS, reply, i_UserData);
		}
	}

	private static Dictionary<string, object> Error(int i_Code, string i_Info)
	{
		Dictionary<string, object> error = new Dictionary<string, object>();
		error[KEY_ERROR_ID] = (long)i_Code;
		error[KEY_ERROR_INFO] = i_Info;
		return error;
	}
}
