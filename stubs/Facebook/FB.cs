// Stand-in for the Facebook SDK for Unity (7.x): signs in the test player of Facebook/TestPlayer.json and answers the
// Graph API (the player, the friends, their locations and pictures) from that file; dialogs report sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface IGraphResult : IResult { }
	public interface ILoginResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IAppInviteResult : IResult { }

	public delegate void InitDelegate();

	public static class FacebookSettings
	{
		public static string AppId { get { return (string)FB.Settings["appId"]; } }
	}

	// What a call hands back: the raw JSON answer, or an error with Graph's error body.
	internal class FBResult : IGraphResult, ILoginResult, IShareResult, IAppInviteResult, IAppRequestResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		/// <summary>
		/// Always false here, unlike the Facebook SDK, where the player can cancel a dialog.
		/// </summary>
		public bool Cancelled { get { return false; } }
		public string RequestID { get; set; }
		public IEnumerable<string> To { get; set; }
	}

	// The SDK's object in the scene, made by FB.Init: the session lives on it and ends with it.
	internal class FacebookGameObject : MonoBehaviour
	{
		public string m_UserId;
		public int m_Calls;
	}

	public static class FB
	{
		private static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		private static JsonObject s_Settings;
		private static FacebookGameObject s_Sdk;

		internal static JsonObject Settings
		{
			get
			{
				if (s_Settings == null)
				{
					s_Settings = (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(Folder, "TestPlayer.json")));
				}
				return s_Settings;
			}
		}

		private static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Facebook"); } }
		private static JsonObject Me { get { return (JsonObject)Settings["player"]; } }
		private static IEnumerable<JsonObject> People { get { return new[] { Me }.Concat(((JsonArray)Settings["friends"]).Cast<JsonObject>()); } }

		public static bool IsLoggedIn { get { return s_Sdk != null && s_Sdk.m_UserId != null; } }

		/// <summary>
		/// Every argument but onInitComplete is ignored here, unlike the Facebook SDK, which uses
		/// the app id and settings. The callback runs before Init returns.
		/// </summary>
		public static void Init(string appId, bool cookie, bool logging, bool status, bool xfbml, bool frictionlessRequests, string authResponse, HideUnityDelegate onHideUnity, InitDelegate onInitComplete)
		{
			if (s_Sdk == null)
			{
				s_Sdk = new GameObject("UnityFacebookSDKPlugin").AddComponent<FacebookGameObject>();
				UnityEngine.Object.DontDestroyOnLoad(s_Sdk.gameObject);
			}
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		/// <summary>
		/// Does nothing here, whereas the Facebook SDK logs an app activation event.
		/// </summary>
		public static void ActivateApp()
		{
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			FBResult result;
			if (!IsLoggedIn)
			{
				result = Failure(102, "An active access token must be used to query information about the current user.");
			}
			else if (method != HttpMethod.GET)
			{
				// Only GET is answered here; the Facebook SDK also sends POST and DELETE requests
				// to the Graph API.
				result = Failure(100, "Unsupported " + method + " request.");
			}
			else
			{
				result = Graph(query);
			}
			Reply(callback, result);
		}

		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			string[] recipients = to == null ? new string[0] : to.ToArray();
			FBResult result = Dialog(n => new JsonObject { ["request"] = n.ToString(), ["to"] = string.Join(",", recipients) });
			// The request id is this stub's dialog counter, so the third dialog since Init gives
			// 3, not an id issued by Facebook.
			result.RequestID = s_Sdk != null ? s_Sdk.m_Calls.ToString() : null;
			result.To = recipients;
			Reply(callback, result);
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			// The link, picture, texts and toId are ignored. The answer is a made-up post id: the
			// player's id, an underscore and the call counter.
			Reply(callback, Dialog(n => new JsonObject { ["postId"] = (string)Me["id"] + "_" + n }));
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LogIn(permissions, callback);
		}

		public static void LogOut()
		{
			if (s_Sdk != null)
			{
				s_Sdk.m_UserId = null;
			}
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
			{
				Reply(callback, Dialog(n => new JsonObject { ["didComplete"] = true }));
			}
		}

		private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			// Succeeds with no dialog whenever Init was called. It grants every asked permission
			// (public_profile when none are asked) and declines none, unlike the Facebook SDK,
			// whose login dialog lets the player cancel or decline permissions.
			FBResult result = Dialog(n => new JsonObject
			{
				["user_id"] = (string)Me["id"],
				["granted_permissions"] = permissions != null && permissions.Any() ? string.Join(",", permissions) : "public_profile",
				["declined_permissions"] = string.Empty,
				["callback_id"] = n.ToString()
			});
			if (result.Error == null)
			{
				s_Sdk.m_UserId = (string)Me["id"];
			}
			Reply(callback, result);
		}

		// A dialog the player goes through and confirms; it needs FB.Init first.
		private static FBResult Dialog(Func<int, JsonObject> i_Answer)
		{
			if (s_Sdk == null)
			{
				return Failure(0, "FB.Init() has not been called.");
			}
			return new FBResult { RawResult = i_Answer(++s_Sdk.m_Calls).ToJsonString(s_Json) };
		}

		private static void Reply<T>(FacebookDelegate<T> i_Callback, FBResult i_Result) where T : IResult
		{
			if (i_Callback != null)
			{
				i_Callback((T)(object)i_Result);
			}
		}

		private static FBResult Failure(int i_Code, string i_Message)
		{
			JsonObject error = new JsonObject { ["message"] = i_Message, ["type"] = "OAuthException", ["code"] = i_Code };
			return new FBResult { Error = i_Message, RawResult = new JsonObject { ["error"] = error }.ToJsonString(s_Json) };
		}

		// "<node>[/<edge>][?fields=a,b.mod(x)&...]": the player ("me" or an id), a friend, or a place (a location id).
		private static FBResult Graph(string i_Query)
		{
			string[] pathAndArgs = i_Query.Split(new[] { '?' }, 2);
			Dictionary<string, string> args = new Dictionary<string, string>();
			if (pathAndArgs.Length > 1)
			{
				foreach (string pair in pathAndArgs[1].Split('&'))
				{
					string[] keyValue = pair.Split(new[] { '=' }, 2);
					args[Uri.UnescapeDataString(keyValue[0])] = keyValue.Length > 1 ? Uri.UnescapeDataString(keyValue[1]) : string.Empty;
				}
			}
			string fields;
			args.TryGetValue("fields", out fields);
			string[] path = pathAndArgs[0].Trim('/').Split('/');
			JsonObject node = path[0] == "me" ? Me : Find(path[0]);
			if (node == null)
			{
				return Failure(100, "Unsupported get request. Object with ID '" + path[0] + "' does not exist.");
			}
			bool person = People.Contains(node);
			JsonNode answer;
			string unknown = null;
			if (path.Length == 1)
			{
				answer = Fields(node, person, fields, out unknown);
			}
			else if (path.Length == 2 && path[1] == "friends" && node == Me)
			{
				JsonArray data = new JsonArray();
				foreach (JsonObject friend in People.Skip(1))
				{
					data.Add(Fields(friend, true, fields, out unknown));
				}
				answer = unknown != null ? null : new JsonObject { ["data"] = data, ["summary"] = new JsonObject { ["total_count"] = data.Count } };
			}
			else if (path.Length == 2 && path[1] == "picture" && person)
			{
				answer = new JsonObject { ["data"] = Picture(node, args) };
			}
			else
			{
				return Failure(100, "Unsupported get request: " + pathAndArgs[0]);
			}
			if (unknown != null)
			{
				return Failure(100, "(#100) Tried accessing nonexisting field (" + unknown + ") on node type (" + (person ? "User" : "Page") + ")");
			}
			return new FBResult { RawResult = answer.ToJsonString(s_Json) };
		}

		private static JsonObject Find(string i_Id)
		{
			foreach (JsonObject person in People)
			{
				if ((string)person["id"] == i_Id)
				{
					return person;
				}
				JsonObject place = person["location"] as JsonObject;
				if (place != null && (string)place["id"] == i_Id)
				{
					return place;
				}
			}
			return null;
		}

		// The asked fields of a node (id and name when none are asked), and its id; fields with no value are left out, as Graph does.
		private static JsonObject Fields(JsonObject i_Node, bool i_Person, string i_Fields, out string o_Unknown)
		{
			o_Unknown = null;
			JsonObject answer = new JsonObject();
			foreach (string spec in SplitFields(string.IsNullOrEmpty(i_Fields) ? "id,name" : i_Fields))
			{
				string name = Regex.Match(spec, "^[a-z_]*").Value;
				JsonObject place = i_Node["location"] as JsonObject;
				if (name == "picture" && i_Person)
				{
					Dictionary<string, string> modifiers = Regex.Matches(spec, @"\.(\w+)\(([^)]*)\)").ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
					answer["picture"] = new JsonObject { ["data"] = Picture(i_Node, modifiers) };
				}
				else if (name == "location" && i_Person)
				{
					if (place != null)
					{
						answer["location"] = new JsonObject { ["id"] = (string)place["id"], ["name"] = (string)place["name"] };
					}
				}
				else if (name == "location")
				{
					answer["location"] = new JsonObject(i_Node.Where(p => p.Key != "id" && p.Key != "name").Select(p => KeyValuePair.Create(p.Key, p.Value.DeepClone())));
				}
				else if (name == "id" || name == "name" || i_Person && (name == "first_name" || name == "last_name" || name == "email"))
				{
					if (i_Node[name] != null)
					{
						answer[name] = i_Node[name].DeepClone();
					}
				}
				else
				{
					o_Unknown = name;
					return null;
				}
			}
			if (!answer.ContainsKey("id"))
			{
				answer["id"] = (string)i_Node["id"];
			}
			return answer;
		}

		private static IEnumerable<string> SplitFields(string i_Fields)
		{
			int depth = 0;
			int start = 0;
			for (int i = 0; i <= i_Fields.Length; ++i)
			{
				char c = i < i_Fields.Length ? i_Fields[i] : ',';
				depth += c == '(' || c == '{' ? 1 : c == ')' || c == '}' ? -1 : 0;
				if (c == ',' && depth == 0)
				{
					yield return i_Fields.Substring(start, i - start).Trim();
					start = i + 1;
				}
			}
		}

		// The person's picture at the asked size (width/height, or type small/normal/large/square).
		private static JsonObject Picture(JsonObject i_Person, Dictionary<string, string> i_Size)
		{
			string type;
			i_Size.TryGetValue("type", out type);
			int side = type == "large" ? 200 : type == "normal" ? 100 : 50;
			string width;
			string height;
			i_Size.TryGetValue("width", out width);
			i_Size.TryGetValue("height", out height);
			// The url is a local file URI under the Facebook folder, not an address served by
			// Facebook.
			return new JsonObject
			{
				["height"] = height != null ? int.Parse(height) : side,
				["is_silhouette"] = false,
				["url"] = new Uri(Path.Combine(Folder, (string)i_Person["picture"])).AbsoluteUri,
				["width"] = width != null ? int.Parse(width) : side
			};
		}
	}
}
