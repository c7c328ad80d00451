/*
 * Runs Facebook SDK work (login, logout, profile and friend fetches, feed shares, invites) as
 * operation objects queued in m_OperationList, plus a login flow that chains a confirmation popup,
 * login, data fetch and a server player load. Public methods only append to the queue. Update
 * starts the head entry with Execute, polls IsFinished each frame and pops the entry once it is
 * done, so an operation that never calls Finish holds back everything behind it. Operations reach
 * shared state through the singleton: the SDK wrapper in m_FacebookImpl, m_ReadPermissionList, and
 * the player and friend records in PlayerDataManager, which they fill from Graph responses and
 * downloaded pictures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using DRAVATRO;
using DRAVATRO.MiniJSON;
using DaltaZo;
using UnityEngine;

public class FacebookManager : Singleton<FacebookManager>
{
	/// <summary>
	/// Outcome passed to FBCallback; OnLoginComplete and FetchComplete treat both CB_FAILED and
	/// CB_CANCELLED as failure.
	/// </summary>
	public enum CBRESULT
	{
		CB_SUCCESS,
		CB_FAILED,
		CB_CANCELLED
	}

	/// <summary>
	/// Chooses which confirmation popup LoginSequence shows; Leaderboard and Profile have no case
	/// of their own and fall to the default lives popup.
	/// </summary>
	public enum ComingFrom
	{
		Relays,
		Challenge,
		OutOfLives,
		Inbox,
		Leaderboard,
		Profile,
		Other
	}

	/// <summary>
	/// Completion callback for queued operations; i_Error carries the SDK error text, an empty
	/// string, or a fixed message such as "Null response".
	/// </summary>
	public delegate void FBCallback(FacebookManager.CBRESULT i_Result, string i_Error);

	public delegate void FBRegularCallback();

	public delegate void FBJSONCallback(string i_JSON);

	[HideInInspector]
	public string m_FacebookAppID = string.Empty;

	/// <summary>
	/// FIFO queue: only index 0 ever runs, and m_OperationStarted records whether that entry has
	/// been started.
	/// </summary>
	private List<FacebookManager.FBAsyncOperation> m_OperationList = new List<FacebookManager.FBAsyncOperation>();

	/// <summary>
	/// Set as soon as FetchAllFBInfos queues its work, before any data arrives; nothing here clears
	/// it.
	/// </summary>
	public bool m_AllFBInfosFetched;

	/// <summary>
	/// Required by Login; Facebook_InitCB sets it when no session exists, otherwise LoadSuccess
	/// sets it after the fetch.
	/// </summary>
	public bool m_FacebookInitiated;

	/// <summary>
	/// True while the head of m_OperationList has been executed but has not yet reported finished.
	/// </summary>
	private bool m_OperationStarted;

	private BaseFacebookImpl m_FacebookImpl;

	/// <summary>
	/// Permissions requested at login; HasPermision reads it directly, so it must be set before
	/// that call.
	/// </summary>
	public string[] m_ReadPermissionList;

	public FacebookDelegate<IGraphResult> m_ApiCallback;

	public FacebookDelegate<IAppRequestResult> m_AppRequestCallback;

	public FacebookDelegate<IShareResult> m_FeedShareCallback;

	public FacebookDelegate<ILoginResult> m_LoginCallback;

	/// <summary>
	/// Analytics event name stored by LoginSequence and sent from OnLoginComplete only on the first
	/// successful login.
	/// </summary>
	private string m_DDNAUIEvent = string.Empty;

	/// <summary>
	/// Result callback of the current LoginSequence: false when the popup is closed or login fails,
	/// true after the server player load. Each LoginSequence call replaces it, and FetchComplete's
	/// failure path does not call it.
	/// </summary>
	private Action<bool> m_Callback;

	/// <summary>
	/// Runs as a coroutine on this component, so the manager's GameObject must be active for the
	/// download to proceed.
	/// </summary>
	public void DownloadPic(string i_Link, FBRegularCallback callback, int i_Index)
	{
		base.StartCoroutine(DownloadPicCoroutine(i_Link, callback, i_Index));
	}

	/// <summary>
	/// An i_Index of -1 targets the local player; any other value indexes m_FriendsInfos and must
	/// still be in range when the download ends. No error check is made, so the texture is assigned
	/// and the callback fires on every completion.
	/// </summary>
	public IEnumerator DownloadPicCoroutine(string i_Link, FBRegularCallback callback, int i_Index)
	{
		WWW www = new WWW(i_Link);
		yield return www;
		if (i_Index == -1)
		{
			Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_ProfilePic = www.texture;
		}
		else
		{
			Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i_Index].m_ProfilePic = www.texture;
		}
		callback();
		yield break;
	}

	public bool IsFacebookInitiated()
	{
		return this.m_FacebookInitiated;
	}

	public bool IsUserLoggedIn()
	{
		return FB.IsLoggedIn;
	}

	/// <summary>
	/// Returns false without queuing when the SDK is not initiated or a user is already logged in;
	/// StartLoginSequence treats that false as a cue to go straight to fetching data.
	/// </summary>
	public bool Login(FBCallback i_EndCallback)
	{
		if (!this.m_FacebookInitiated)
		{
			return false;
		}
		if (this.IsUserLoggedIn())
		{
			return false;
		}
		this.m_OperationList.Add(new FB_LoginOP(i_EndCallback));
		return true;
	}

	/// <summary>
	/// Queued like any other operation, so it waits behind earlier work; when it runs, it empties
	/// the whole queue.
	/// </summary>
	public void Logout(FBRegularCallback i_Callback)
	{
		this.m_OperationList.Add(new FB_LogoutOP(i_Callback));
	}

	/// <summary>
	/// A player with a positive m_FacebookLogCount skips confirmation. Otherwise a popup is shown
	/// whose confirm button starts login and whose close button reports false. For example, a count
	/// of 0 with Relays or Challenge shows the challenge popup, and with Inbox it shows the lives
	/// popup.
	/// </summary>
	public void LoginSequence(string ddnaUIEvent = "", Action<bool> callback = null, ComingFrom comingFrom = ComingFrom.Other)
	{
		this.m_DDNAUIEvent = ddnaUIEvent;
		this.m_Callback = callback;
		if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookLogCount > 0)
		{
			this.StartLoginSequence();
			return;
		}
		switch (comingFrom)
		{
		case ComingFrom.Other:
		default:
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoginConfirmationLivesPopup, null);
			(Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.LoginConfirmationLivesPopup) as LoginConfirmationLivesPopup).Setup(new Action(this.OnConfirmCallback), new Action(this.OnCloseCallback));
			break;
		case ComingFrom.Relays:
		case ComingFrom.Challenge:
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoginConfirmationChallengePopup, null);
			(Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.LoginConfirmationChallengePopup) as LoginConfirmationChallengePopup).Setup(new Action(this.OnConfirmCallback), new Action(this.OnCloseCallback));
			break;
		case ComingFrom.OutOfLives:
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoginConfirmationLivesPopup, null);
			(Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.LoginConfirmationLivesPopup) as LoginConfirmationLivesPopup).Setup(new Action(this.OnConfirmCallback), new Action(this.OnCloseCallback));
			break;
		case ComingFrom.Inbox:
			Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoginConfirmationLivesPopup, null);
			(Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.LoginConfirmationLivesPopup) as LoginConfirmationLivesPopup).Setup(new Action(this.OnConfirmCallback), new Action(this.OnCloseCallback));
			break;
		}
	}

	private void OnConfirmCallback()
	{
		this.StartLoginSequence();
	}

	private void OnCloseCallback()
	{
		if (this.m_Callback != null)
		{
			this.m_Callback(false);
		}
	}

	/// <summary>
	/// If Login refuses, the data fetch is queued directly. When the SDK is not initiated, that
	/// fetch finds no session, and the friend step reports CB_SUCCESS, which leads FetchComplete to
	/// load the server player. StartLoad runs on both paths; OnLoginComplete, FetchComplete and
	/// GetPlayerInfosSuccess end it.
	/// </summary>
	private void StartLoginSequence()
	{
		if (!Singleton<FacebookManager>.Instance.Login(new FBCallback(this.OnLoginComplete)))
		{
			Singleton<FacebookManager>.Instance.FetchAllFBInfos(new FBCallback(this.FetchComplete));
		}
		Singleton<ServerManager>.Instance.StartLoad();
	}

	/// <summary>
	/// On failure or cancellation, this ends the loading state and reports false; FB_LoginOP then
	/// clears the queue. On success it queues the fetch, and the count check is true only for the
	/// first login, because FB_LoginOP has already incremented the count to 1.
	/// </summary>
	private void OnLoginComplete(CBRESULT ao_Result, string ao_Error)
	{
		if (ao_Result == CBRESULT.CB_FAILED || ao_Result == CBRESULT.CB_CANCELLED)
		{
			Singleton<ServerManager>.Instance.LogError("Facebook", Singleton<LocalizationManager>.Instance.GetString(LocID.id_Error_Login));
			Singleton<ServerManager>.Instance.EndLoad();
			if (this.m_Callback != null)
			{
				this.m_Callback(false);
			}
			return;
		}
		Singleton<FacebookManager>.Instance.FetchAllFBInfos(new FBCallback(this.FetchComplete));
		if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookLogCount <= 1 && !string.IsNullOrEmpty(this.m_DDNAUIEvent))
		{
			Sony.Analytics.DDNA_UI_Event(this.m_DDNAUIEvent);
		}
	}

	/// <summary>
	/// Called when FB_GetFriendList finishes; the status is CB_FAILED only when the friends Graph
	/// call returned an error.
	/// </summary>
	private void FetchComplete(CBRESULT i_Result, string i_Error)
	{
		if (i_Result == CBRESULT.CB_FAILED || i_Result == CBRESULT.CB_CANCELLED)
		{
			Singleton<ServerManager>.Instance.LogError("Facebook", Singleton<LocalizationManager>.Instance.GetString(LocID.id_Error_FbInfo));
			Singleton<ServerManager>.Instance.EndLoad();
			return;
		}
		Singleton<ServerData>.Instance.GetMyPlayerInfos(new Action<bool>(this.GetPlayerInfosSuccess));
	}

	/// <summary>
	/// The bool from ServerData is ignored: the loading state ends and true is reported in every
	/// case.
	/// </summary>
	private void GetPlayerInfosSuccess(bool success = true)
	{
		Singleton<ServerManager>.Instance.EndLoad();
		if (this.m_Callback != null)
		{
			this.m_Callback(true);
		}
		Singleton<HudManager>.Instance.GetMyPlayerSuccess(true);
	}

	/// <summary>
	/// Returns an empty array rather than null when the player is logged out or no list is set.
	/// </summary>
	public string[] GetPermissionList()
	{
		if (this.IsUserLoggedIn() && this.m_ReadPermissionList != null)
		{
			return this.m_ReadPermissionList;
		}
		return new string[0];
	}

	/// <summary>
	/// Uses exact, case-sensitive string equality and, unlike GetPermissionList, applies no
	/// logged-in check.
	/// </summary>
	public bool HasPermision(string i_Permission)
	{
		for (int i = 0; i < this.m_ReadPermissionList.Length; i++)
		{
			if (this.m_ReadPermissionList[i] == i_Permission)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Packs the arguments into the ten-slot array that FB_FeedOp requires. The last four slots
	/// stay empty, because FB_FeedOp checks for Length == 10 but passes only the first six to
	/// FeedShare. Passing "me" as ao_Recipients is replaced by the player's Facebook ID when the
	/// operation executes.
	/// </summary>
	public void OpenFeedDialog(string ao_Recipients, string ao_Link, string ao_Title, string ao_Caption, string ao_Description, string ao_ImageLink, FBCallback ao_Callback)
	{
		this.m_OperationList.Add(new FB_FeedOp(new string[]
		{
			ao_Recipients,
			ao_Link,
			ao_Title,
			ao_Caption,
			ao_Description,
			ao_ImageLink,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty
		}, ao_Callback));
	}

	public void ShowInviteFriends(FBCallback ao_Callback)
	{
		this.m_OperationList.Add(new FB_AddFriendsOP(ao_Callback));
	}

	/// <summary>
	/// Creates the wrapper that every operation and InitFacebook use, so Start must run before
	/// InitFacebook.
	/// </summary>
	private void Start()
	{
		this.m_FacebookAppID = FacebookSettings.AppId;
		this.m_FacebookImpl = new DefaultFacebookImpl();
		this.m_OperationStarted = false;
	}

	public void InitFacebook()
	{
		this.m_FacebookImpl.Init();
	}

	/// <summary>
	/// With an existing session, the manager is marked initiated only after the queued profile and
	/// friend fetch reports to AllInfosFetched; without one, it is marked at once.
	/// </summary>
	public void Facebook_InitCB()
	{
		if (this.IsUserLoggedIn())
		{
			this.FetchAllFBInfos(new FBCallback(this.AllInfosFetched));
			return;
		}
		this.m_FacebookInitiated = true;
		this.m_FacebookImpl.ActivateApp();
	}

	/// <summary>
	/// Starts a server load of the player by Facebook ID, then calls LoadSuccess immediately
	/// without waiting for that load.
	/// </summary>
	public void AllInfosFetched(CBRESULT i_Result, string i_Error)
	{
		// Applies the saved server record only when the load succeeded with non-null data;
		// LoadSuccess is called in both cases.
		Action<bool, string> callback = delegate(bool success, string fetchedPlayerData)
		{
			if (success && fetchedPlayerData != null)
			{
				Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.SetSavedInfos(JSONObject.Create(fetchedPlayerData));
			}
			this.LoadSuccess();
		};
		Singleton<ServerData>.Instance.Dynamo.LoadPlayerByFacebookId(callback, Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookID);
		this.LoadSuccess();
	}

	/// <summary>
	/// Ends the loading state, enables Login by setting m_FacebookInitiated, and calls ActivateApp
	/// on the wrapper.
	/// </summary>
	private void LoadSuccess()
	{
		Singleton<ServerManager>.Instance.EndLoad();
		this.m_FacebookInitiated = true;
		this.m_FacebookImpl.ActivateApp();
	}

	/// <summary>
	/// Drops every queued entry, including one in progress, so Update no longer waits on it; this
	/// also resets m_OperationStarted so the next queued item starts fresh, and ends the loading
	/// state.
	/// </summary>
	public void ClearAllOperations()
	{
		for (int i = 0; i < this.m_OperationList.Count; i++)
		{
			this.m_OperationList[i] = null;
		}
		this.m_OperationList.Clear();
		this.m_OperationStarted = false;
		Singleton<ServerManager>.Instance.EndLoad();
	}

	/// <summary>
	/// Takes one step per frame. For example, with [FetchUserInfos, GetFriendList] queued, frame 1
	/// executes the first. The frame after it finishes pops it, and the next frame executes the
	/// second. An operation that finishes inside Execute is still popped only on a later frame.
	/// </summary>
	private void Update()
	{
		if (this.m_OperationList.Count > 0)
		{
			if (this.m_OperationStarted)
			{
				if (this.m_OperationList[0].IsFinished())
				{
					this.m_OperationList[0] = null;
					this.m_OperationList.RemoveAt(0);
					this.m_OperationStarted = false;
				}
			}
			else
			{
				this.m_OperationStarted = true;
				this.m_OperationList[0].Execute();
			}
		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	/// <summary>
	/// Always queues a pair: the profile fetch, which has no callback, then the friend list, which
	/// reports to i_InfosCallback after both have run in FIFO order. If the profile call errors, it
	/// logs out, so the friend step finds no session and reports CB_SUCCESS.
	/// </summary>
	public void FetchAllFBInfos(FBCallback i_InfosCallback)
	{
		this.m_AllFBInfosFetched = true;
		this.m_OperationList.Add(new FB_FetchUserInfos(null));
		this.m_OperationList.Add(new FB_GetFriendList(i_InfosCallback));
	}

	/// <summary>
	/// An i_Content of "all" reads m_LeaderBoardInfos[i_Index]; any other value reads
	/// m_LeaderboardRelayInfos[i_Index].
	/// </summary>
	public void FetchUnknownUserInfos(FBCallback i_InfosCallback, int i_Index, string i_Content)
	{
		this.m_OperationList.Add(new FB_GetUserInfo(i_InfosCallback, i_Index, i_Content));
	}

	/// <summary>
	/// Base for queued work: Execute starts it, and it must eventually call Finish so that Update
	/// can pop it. m_EndCallback is optional, and each subclass decides whether and when to call
	/// it.
	/// </summary>
	private abstract class FBAsyncOperation
	{
		private bool m_Finished;

		public string m_FBName = string.Empty;

		public FBCallback m_EndCallback;

		public FBAsyncOperation()
		{
			this.m_Finished = false;
		}

		/// <summary>
		/// Virtual so that FB_GetFriendList and FB_GetUserInfo can report their result at the
		/// moment of completion.
		/// </summary>
		protected virtual void Finish()
		{
			this.m_Finished = true;
		}

		public bool IsFinished()
		{
			return this.m_Finished;
		}

		public abstract void Execute();
	}

	private class FB_LoginOP : FacebookManager.FBAsyncOperation
	{
		public FB_LoginOP(FacebookManager.FBCallback i_EndCallback)
		{
			base.m_FBName = "FB_LoginOP";
			base.m_EndCallback = i_EndCallback;
		}

		/// <summary>
		/// When a session already exists, this finishes without calling m_EndCallback.
		/// </summary>
		public override void Execute()
		{
			if (Singleton<FacebookManager>.Instance.IsUserLoggedIn())
			{
				base.Finish();
			}
			else
			{
				Singleton<FacebookManager>.Instance.m_FacebookImpl.LoginWithReadPermissions(Singleton<FacebookManager>.Instance.m_ReadPermissionList, new FacebookDelegate<ILoginResult>(this.LoginCallback));
			}
		}

		/// <summary>
		/// Checks run in the order null, error, cancelled, empty raw result; only the final branch
		/// sets loggedIn. With no m_EndCallback, none of the checks run and loggedIn stays false.
		/// </summary>
		private void LoginCallback(ILoginResult i_Result)
		{
			bool loggedIn = false;
			if (this.m_EndCallback != null)
			{
				if (i_Result == null)
				{
					this.m_EndCallback(CBRESULT.CB_FAILED, "Null response");
				}
				else if (i_Result.Error != null)
				{
					this.m_EndCallback(CBRESULT.CB_FAILED, i_Result.Error);
				}
				else if (i_Result.Cancelled)
				{
					this.m_EndCallback(CBRESULT.CB_CANCELLED, string.Empty);
				}
				else if (string.IsNullOrEmpty(i_Result.RawResult))
				{
					this.m_EndCallback(CBRESULT.CB_FAILED, "Empty response");
				}
				else
				{
					loggedIn = true;
					// The count is incremented before the check, so a first login yields 1: the
					// event fires and one life is granted. Later logins skip both.
					Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookLogCount++;
					if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookLogCount <= 1)
					{
						Sony.Analytics.DDNA_UI_Event("fb_login_successful");
						Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.AddLife(1);
					}
					this.m_EndCallback(CBRESULT.CB_SUCCESS, string.Empty);
				}
			}
			// Finish is called before clearing so the entry is marked done; when loggedIn is
			// false, ClearAllOperations then discards pending work and ends the loading state.
			base.Finish();
			if (!loggedIn)
			{
				Singleton<FacebookManager>.Instance.ClearAllOperations();
			}
		}
	}

	/// <summary>
	/// Uses the same result mapping as FB_LoginOP, but it always calls the SDK, leaves the login
	/// count unchanged and never clears the queue.
	/// </summary>
	private class FB_AddReadPermissions : FacebookManager.FBAsyncOperation
	{
		public FB_AddReadPermissions(FacebookManager.FBCallback i_EndCallback)
		{
			base.m_FBName = "FB_AddReadPermissions";
			base.m_EndCallback = i_EndCallback;
		}

		public override void Execute()
		{
			Singleton<FacebookManager>.Instance.m_FacebookImpl.LoginWithReadPermissions(Singleton<FacebookManager>.Instance.m_ReadPermissionList, new FacebookDelegate<ILoginResult>(this.LoginCallback));
		}

		private void LoginCallback(ILoginResult i_Result)
		{
			if (this.m_EndCallback != null)
			{
				if (i_Result == null)
				{
					this.m_EndCallback(CBRESULT.CB_FAILED, "Null response");
				}
				else if (i_Result.Error != null)
				{
					this.m_EndCallback(CBRESULT.CB_FAILED, i_Result.Error);
				}
				else if (i_Result.Cancelled)
				{
					this.m_EndCallback(CBRESULT.CB_CANCELLED, string.Empty);
				}
				else if (string.IsNullOrEmpty(i_Result.RawResult))
				{
					this.m_EndCallback(CBRESULT.CB_FAILED, "Empty response");
				}
				else
				{
					this.m_EndCallback(CBRESULT.CB_SUCCESS, string.Empty);
				}
			}
			base.Finish();
		}
	}

	private class FB_LogoutOP : FacebookManager.FBAsyncOperation
	{
		private FacebookManager.FBRegularCallback m_LogoutDone;

		public FB_LogoutOP(FacebookManager.FBRegularCallback i_EndCallback)
		{
			this.m_LogoutDone = i_EndCallback;
		}

		/// <summary>
		/// Clears the queue, including this entry, before calling Finish and the callback, so
		/// Update next sees an empty list.
		/// </summary>
		public override void Execute()
		{
			Singleton<FacebookManager>.Instance.m_FacebookImpl.LogOut();
			Singleton<FacebookManager>.Instance.ClearAllOperations();
			base.Finish();
			if (this.m_LogoutDone != null)
			{
				this.m_LogoutDone();
			}
		}
	}

	private class FB_FetchUserInfos : FacebookManager.FBAsyncOperation
	{
		private int m_Fetch;

		public FB_FetchUserInfos(FacebookManager.FBCallback i_EndCallback)
		{
			base.m_FBName = "FB_FetchUserInfos";
			base.m_EndCallback = i_EndCallback;
			this.m_Fetch = 0;
		}

		/// <summary>
		/// Requests the player's profile with a 200 by 200 picture; without a session it finishes
		/// without calling back.
		/// </summary>
		public override void Execute()
		{
			if (Singleton<FacebookManager>.Instance.IsUserLoggedIn())
			{
				Singleton<FacebookManager>.Instance.m_FacebookImpl.Api("me?fields=id,name,email,location,first_name,last_name,picture.width(200).height(200)", HttpMethod.GET, new FacebookDelegate<IGraphResult>(this.FetchMeCallback));
			}
			else
			{
				base.Finish();
			}
		}

		/// <summary>
		/// Parses the body first, even when the call errored, because FetchMyFBInfos skips only an
		/// empty body. On error it logs out and finishes at once; on success it finishes only when
		/// DownloadPic's callback fires for the profile picture at index -1.
		/// </summary>
		private void FetchMeCallback(IGraphResult i_Result)
		{
			this.FetchMyFBInfos(i_Result);
			this.m_Fetch++;
			if (i_Result.Error != null)
			{
				if (this.m_EndCallback != null)
				{
					this.m_EndCallback(CBRESULT.CB_FAILED, i_Result.Error);
				}
				Singleton<FacebookManager>.Instance.m_FacebookImpl.LogOut();
				base.Finish();
			}
			else
			{
				if (this.m_EndCallback != null)
				{
					this.m_EndCallback(CBRESULT.CB_SUCCESS, string.Empty);
				}
				Singleton<FacebookManager>.Instance.DownloadPic(Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_PicLink, new FacebookManager.FBRegularCallback(this.Finish), -1);
			}
		}

		/// <summary>
		/// The body must deserialize to a JSON object; it is stored through SetFBInfos, and
		/// MergeFacebookPlayer is then called with no callback.
		/// </summary>
		private void FetchMyFBInfos(IGraphResult i_Result)
		{
			string rawResult = i_Result.RawResult;
			if (!string.IsNullOrEmpty(rawResult))
			{
				Dictionary<string, object> info = (Dictionary<string, object>)Json.Deserialize(rawResult);
				Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.SetFBInfos(info);
				Singleton<ServerData>.Instance.MergeFacebookPlayer(null);
			}
		}
	}

	private class FB_GetFriendList : FacebookManager.FBAsyncOperation
	{
		private int m_FriendPicLoaded;

		private int m_FriendInfosLoaded;

		private IGraphResult m_Result;

		public FB_GetFriendList(FacebookManager.FBCallback i_EndCallback)
		{
			base.m_FBName = "FB_GetFriendList";
			base.m_EndCallback = i_EndCallback;
		}

		/// <summary>
		/// Calls back after marking done. The status is CB_SUCCESS when no response was recorded
		/// (the no-session path) or the response had no error; the error text is passed only when a
		/// response exists.
		/// </summary>
		protected override void Finish()
		{
			base.Finish();
			if (base.m_EndCallback != null)
			{
				base.m_EndCallback((this.m_Result == null || this.m_Result.Error == null) ? FacebookManager.CBRESULT.CB_SUCCESS : FacebookManager.CBRESULT.CB_FAILED, (this.m_Result != null) ? this.m_Result.Error : string.Empty);
			}
		}

		public override void Execute()
		{
			if (Singleton<FacebookManager>.Instance.IsUserLoggedIn())
			{
				Singleton<FacebookManager>.Instance.m_FacebookImpl.Api("me/friends?fields=id,name,first_name,last_name,picture.width(200).height(200)", HttpMethod.GET, new FacebookDelegate<IGraphResult>(this.FriendListCallback));
			}
			else
			{
				this.Finish();
			}
		}

		/// <summary>
		/// Friends from the "data" array are appended unless their Facebook ID is already in
		/// m_FriendsInfos, so repeated fetches do not duplicate entries. The result is stored for
		/// Finish even when the body is empty.
		/// </summary>
		private void FriendListCallback(IGraphResult i_Result)
		{
			string rawResult = i_Result.RawResult;
			if (!string.IsNullOrEmpty(rawResult))
			{
				Dictionary<string, object> dictionary = (Dictionary<string, object>)Json.Deserialize(rawResult);
				if (dictionary.ContainsKey("data"))
				{
					List<object> list = (List<object>)dictionary["data"];
					for (int i = 0; i < list.Count; i++)
					{
						PlayerDataManager.PlayerInfos playerInfos = new PlayerDataManager.PlayerInfos();
						Dictionary<string, object> info = (Dictionary<string, object>)list[i];
						playerInfos.SetFBInfos(info);
						bool alreadyListed = false;
						for (int j = 0; j < Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count; j++)
						{
							if (Singleton<PlayerDataManager>.Instance.m_FriendsInfos[j].m_FacebookID == playerInfos.m_FacebookID)
							{
								alreadyListed = true;
								break;
							}
						}
						if (!alreadyListed)
						{
							Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Add(playerInfos);
						}
					}
				}
			}
			this.m_Result = i_Result;
			this.LoadFriendPic();
		}

		/// <summary>
		/// Starts one download per friend that has a picture link and counts friends without a link
		/// immediately. For example, with three friends and one missing a link, the loop counts 1,
		/// and two downloads raise the count to 3, which triggers LoadFriendsInfos. An empty list
		/// finishes here.
		/// </summary>
		private void LoadFriendPic()
		{
			this.m_FriendPicLoaded = 0;
			for (int i = 0; i < Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count; i++)
			{
				if (!string.IsNullOrEmpty(Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i].m_PicLink))
				{
					Singleton<FacebookManager>.Instance.DownloadPic(Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i].m_PicLink, new FacebookManager.FBRegularCallback(this.OnFriendPicLoaded), i);
				}
				else
				{
					this.OnFriendPicLoaded();
				}
			}
			if (Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count == 0)
			{
				this.Finish();
			}
		}

		/// <summary>
		/// The threshold is the whole m_FriendsInfos list, including friends kept from earlier
		/// fetches, not only this response.
		/// </summary>
		private void OnFriendPicLoaded()
		{
			this.m_FriendPicLoaded++;
			if (this.m_FriendPicLoaded >= Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count)
			{
				this.LoadFriendsInfos();
			}
		}

		/// <summary>
		/// Asks the server, by Facebook ID, for each friend that has a player ID or a Facebook ID;
		/// each reply raises a shared counter, and the operation finishes when the counter reaches
		/// the list size.
		/// </summary>
		private void LoadFriendsInfos()
		{
			this.m_FriendInfosLoaded = 0;
			for (int i = 0; i < Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count; i++)
			{
				if (this.m_FriendInfosLoaded >= Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count)
				{
					this.Finish();
				}
				else if (!string.IsNullOrEmpty(Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i].m_PlayerID) || !string.IsNullOrEmpty(Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i].m_FacebookID))
				{
					int index = i;
					// Matches the returned record to a friend by searching the JSON text for each
					// Facebook ID. Exceptions are caught so that the counter below still advances
					// and the operation can finish.
					Action<bool, string> callback = delegate(bool success, string fetchedPlayerData)
					{
						try
						{
							if (success)
							{
								for (int k = 0; k < Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count; k++)
								{
									if (fetchedPlayerData != null && fetchedPlayerData.Contains(Singleton<PlayerDataManager>.Instance.m_FriendsInfos[k].m_FacebookID))
									{
										Singleton<PlayerDataManager>.Instance.m_FriendsInfos[k].m_PlayerExist = true;
										Singleton<PlayerDataManager>.Instance.m_FriendsInfos[k].SetSavedInfos(JSONObject.Create(fetchedPlayerData));
										break;
									}
									Singleton<PlayerDataManager>.Instance.m_FriendsInfos[index].m_PlayerExist = false;
								}
							}
							else if (fetchedPlayerData != null)
							{
								for (int l = 0; l < Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count; l++)
								{
									Singleton<PlayerDataManager>.Instance.m_FriendsInfos[l].m_PlayerExist = true;
									Singleton<PlayerDataManager>.Instance.m_FriendsInfos[l].SetSavedInfos(JSONObject.Create(fetchedPlayerData));
								}
							}
						}
						catch (Exception)
						{
						}
						this.m_FriendInfosLoaded++;
						if (this.m_FriendInfosLoaded >= Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count)
						{
							this.Finish();
						}
					};
					Singleton<ServerData>.Instance.Dynamo.LoadPlayerByFacebookId(callback, Singleton<PlayerDataManager>.Instance.m_FriendsInfos[i].m_FacebookID);
				}
			}
			// An empty friend list starts no server load, so the operation must finish here.
			if (Singleton<PlayerDataManager>.Instance.m_FriendsInfos.Count == 0)
			{
				this.Finish();
			}
		}
	}

	/// <summary>
	/// Looks up the Graph object named by a leaderboard entry's Facebook ID and copies its name
	/// into that entry's m_FirstName.
	/// </summary>
	private class FB_GetUserInfo : FacebookManager.FBAsyncOperation
	{
		private int m_FriendPicLoaded;

		private int m_FriendInfosLoaded;

		private int m_Index;

		private string m_Content;

		private IGraphResult m_Result;

		public FB_GetUserInfo(FacebookManager.FBCallback i_EndCallback, int i_Index, string i_Content)
		{
			base.m_FBName = "FB_GetUserInfo";
			base.m_EndCallback = i_EndCallback;
			this.m_Index = i_Index;
			this.m_Content = i_Content;
		}

		protected override void Finish()
		{
			base.Finish();
			if (base.m_EndCallback != null)
			{
				base.m_EndCallback((this.m_Result == null || this.m_Result.Error == null) ? FacebookManager.CBRESULT.CB_SUCCESS : FacebookManager.CBRESULT.CB_FAILED, (this.m_Result != null) ? this.m_Result.Error : string.Empty);
			}
		}

		/// <summary>
		/// m_Content selects the leaderboard list; without a session this finishes, reporting
		/// CB_SUCCESS.
		/// </summary>
		public override void Execute()
		{
			if (Singleton<FacebookManager>.Instance.IsUserLoggedIn())
			{
				if (this.m_Content == "all")
				{
					Singleton<FacebookManager>.Instance.m_FacebookImpl.Api(Singleton<PlayerDataManager>.Instance.m_LeaderBoardInfos[this.m_Index].m_FacebookID, HttpMethod.GET, new FacebookDelegate<IGraphResult>(this.FriendListCallback));
				}
				else
				{
					Singleton<FacebookManager>.Instance.m_FacebookImpl.Api(Singleton<PlayerDataManager>.Instance.m_LeaderboardRelayInfos[this.m_Index].m_FacebookID, HttpMethod.GET, new FacebookDelegate<IGraphResult>(this.FriendListCallback));
				}
			}
			else
			{
				this.Finish();
			}
		}

		/// <summary>
		/// A null parse or a missing "name" leaves the entry unchanged; the result is still stored
		/// so that Finish reports any Graph error.
		/// </summary>
		private void FriendListCallback(IGraphResult i_Result)
		{
			string rawResult = i_Result.RawResult;
			Dictionary<string, object> dictionary = (Dictionary<string, object>)Json.Deserialize(rawResult);
			if (this.m_Content == "all")
			{
				if (dictionary != null && dictionary.ContainsKey("name"))
				{
					Singleton<PlayerDataManager>.Instance.m_LeaderBoardInfos[this.m_Index].m_FirstName = dictionary["name"].ToString();
				}
			}
			else if (dictionary != null && dictionary.ContainsKey("name"))
			{
				Singleton<PlayerDataManager>.Instance.m_LeaderboardRelayInfos[this.m_Index].m_FirstName = dictionary["name"].ToString();
			}
			this.m_Result = i_Result;
			this.Finish();
		}
	}

	private class FB_FeedOp : FacebookManager.FBAsyncOperation
	{
		private string[] m_Arguments;

		public FB_FeedOp(string[] i_Arguments, FacebookManager.FBCallback i_EndCallback)
		{
			base.m_FBName = "FB_FeedOp";
			this.m_Arguments = i_Arguments;
			base.m_EndCallback = i_EndCallback;
		}

		/// <summary>
		/// Requires a session and exactly ten arguments, otherwise it finishes without calling
		/// back. Replacing "me" writes into the stored array itself.
		/// </summary>
		public override void Execute()
		{
			if (Singleton<FacebookManager>.Instance.IsUserLoggedIn() && this.m_Arguments != null && this.m_Arguments.Length == 10)
			{
				if (this.m_Arguments[0] == "me")
				{
					this.m_Arguments[0] = Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookID;
				}
				Singleton<FacebookManager>.Instance.m_FacebookImpl.FeedShare(this.m_Arguments[0], this.m_Arguments[1], this.m_Arguments[2], this.m_Arguments[3], this.m_Arguments[4], this.m_Arguments[5], string.Empty, new FacebookDelegate<IShareResult>(this.FeedCallback));
			}
			else
			{
				base.Finish();
			}
		}

		/// <summary>
		/// Reports CB_FAILED when Error is set, and passes Error as the message on both outcomes.
		/// </summary>
		private void FeedCallback(IShareResult ao_Result)
		{
			if (base.m_EndCallback != null)
			{
				base.m_EndCallback((ao_Result.Error != null) ? FacebookManager.CBRESULT.CB_FAILED : FacebookManager.CBRESULT.CB_SUCCESS, ao_Result.Error);
			}
			base.Finish();
		}
	}

	private class FB_AddFriendsOP : FacebookManager.FBAsyncOperation
	{
		public FB_AddFriendsOP(FacebookManager.FBCallback i_EndCallback)
		{
			base.m_FBName = "FB_AddFriendsOP";
			base.m_EndCallback = i_EndCallback;
		}

		/// <summary>
		/// Calls the invite dialog with no session check; the result alone decides the reported
		/// status.
		/// </summary>
		public override void Execute()
		{
			Singleton<FacebookManager>.Instance.m_FacebookImpl.AppInvite(new FacebookDelegate<IAppInviteResult>(this.AppInviteCallback));
		}

		private void AppInviteCallback(IAppInviteResult ao_Result)
		{
			if (base.m_EndCallback != null)
			{
				base.m_EndCallback((ao_Result.Error != null) ? FacebookManager.CBRESULT.CB_FAILED : FacebookManager.CBRESULT.CB_SUCCESS, ao_Result.Error);
			}
			base.Finish();
		}
	}

	private class FB_CheckMyLocation : FacebookManager.FBAsyncOperation
	{
		public FB_CheckMyLocation(FacebookManager.FBCallback i_EndCallback)
		{
			base.m_FBName = "FB_CheckMyLocation";
			base.m_EndCallback = i_EndCallback;
		}

		/// <summary>
		/// A value of -1 means there is no location ID; that path reports CB_SUCCESS with the
		/// message "No Location ID" and finishes.
		/// </summary>
		public override void Execute()
		{
			if (Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LocationID != -1L)
			{
				Singleton<FacebookManager>.Instance.m_FacebookImpl.Api(Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LocationID + "?fields=location", HttpMethod.GET, new FacebookDelegate<IGraphResult>(this.LocationCallback));
			}
			else
			{
				if (base.m_EndCallback != null)
				{
					base.m_EndCallback(FacebookManager.CBRESULT.CB_SUCCESS, "No Location ID");
				}
				base.Finish();
			}
		}

		/// <summary>
		/// Stores the parsed location when the body is non-empty, then derives the status from
		/// Error alone.
		/// </summary>
		private void LocationCallback(IGraphResult ao_Result)
		{
			string rawResult = ao_Result.RawResult;
			if (!string.IsNullOrEmpty(rawResult))
			{
				Dictionary<string, object> info = (Dictionary<string, object>)Json.Deserialize(rawResult);
				Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.SetLocationInfos(info);
			}
			if (base.m_EndCallback != null)
			{
				base.m_EndCallback((ao_Result.Error != null) ? FacebookManager.CBRESULT.CB_FAILED : FacebookManager.CBRESULT.CB_SUCCESS, ao_Result.Error);
			}
			base.Finish();
		}
	}
}
