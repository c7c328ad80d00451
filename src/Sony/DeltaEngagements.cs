/*
 * Sends engagement requests to DeltaDNA with the player's current state, shows any returned image
 * message while game input is locked, and hands a tapped action to Deeplinks.Process. Any
 * "parameters" block in a response has its "gp_" prefixes stripped and is passed to
 * GameConstants.UpdateFromRemoteValues. The two hold flags drive IsHoldingForIAM and are cleared
 * in ReleaseHold. ReleaseHold also runs the one stored tutorial callback, so a second
 * RequestTutorial made before the first is released replaces the callback and the tutorial type. A
 * request made while the player ID is empty waits in a coroutine until an ID exists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DeltaDNA;
using Facebook.Unity;
using DaltaZo;

namespace Sony
{
	public class DeltaEngagements : MonoBehaviour
	{
		/// <summary>
		/// Compared against m_TutorialGroup in RequestTutorial; players in group 2 never send a
		/// tutorial request.
		/// </summary>
		public enum TutorialVersion { StandardButSkippable = 2 } // the tutorial group that skips the deltaDNA tutorials

		/// <summary>
		/// Gates most of the verbose logging. The tutorial request log and the store sale response
		/// log print regardless.
		/// </summary>
		static bool DEBUG = true;

		/// <summary>
		/// Set by every RequestEngagement call, but ReleaseHold clears it only for the "IAM: Main
		/// Menu" decision point.
		/// </summary>
		static bool holdForEngagement;
		static bool holdForTutorial;
		/// <summary>
		/// Holds a single pending tutorial callback; ReleaseHold invokes it and then nulls it.
		/// </summary>
		static Action onCompleteCallback;
		/// <summary>
		/// Builds the "SeenTut_" PlayerPrefs key when the tutorial is released, and is then reset
		/// to NONE.
		/// </summary>
		static TutorialType currentTutorialType;

		/// <summary>
		/// Check this anywhere there might be leftover UI displays, else the engagement responses
		/// can occur while other popups are displayed above the main menu.
		/// </summary>
		public static bool IsHoldingForIAM { get { return holdForEngagement || holdForTutorial; } }

		/// <summary>
		/// This method handles all IAM requests and ALWAYS hands back an ImageMessageResponse
		/// </summary>
		public static void RequestEngagement( string decisionPoint, string paramKey = "", object paramValue = null )
		{
			// Set before the player ID check, so IsHoldingForIAM already reports true while a
			// delayed request is waiting.
			holdForEngagement = true;

			Engagement engage = new Engagement( decisionPoint );

			engage.AddParam("eventsCompleted", Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_EventCompleted);
			engage.AddParam("isLoggedIn", FB.IsLoggedIn);
			engage.AddParam("lifetimeCluesCorrect", Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LifetimeCluesCorrect);
			engage.AddParam("userLives", Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LifeAmount);
			engage.AddParam("userSwaps", Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_SkipAmount);
			engage.AddParam("sessionTime", Time.time);

			// The empty-string default means no extra parameter; only a caller-supplied key adds
			// one.
			if( paramKey != string.Empty )
			{
				engage.AddParam(paramKey, paramValue);
			}

			// Without a player ID the request is deferred to DelayEngagementRequest, and the log
			// below is not written for it.
			if(string.IsNullOrEmpty(Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_PlayerID))
			{
				// We need a player ID before we can request
				DeltaDNA.Singleton<DDNA>.Instance.StartCoroutine(DelayEngagementRequest(engage));
				return;
			}

			string log = "<color=#00b300><b><DDNA></b></color> Sending Engagement request: \"" + decisionPoint + "\"";
			log += "\n > eventsCompleted: " + Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_EventCompleted;
			log += "\n > isLoggedIn: " + FB.IsLoggedIn;
			log += "\n > lifetimeCluesCorrect: " + Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LifetimeCluesCorrect;
			log += "\n > userLives: " + Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LifeAmount;
			log += "\n > userSwaps: " + Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_SkipAmount;
			if(DEBUG) {Debug.Log(log);}

			// On error the hold is released so input is not left locked. On success,
			// DisplayEngageResponse releases the hold through its own handlers.
			DeltaDNA.Singleton<DDNA>.Instance.RequestEngagement( engage, DisplayEngageResponse, delegate(Exception exc) { ProcessEngageError(exc); ReleaseHold(engage); } );
		}

		public static void RequestTutorial(TutorialType type, Action onComplete = null)
		{
			// This group skips the request entirely. The callback runs at once, no hold is set and
			// no SeenTut_ flag is written.
			if(Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_TutorialGroup == (int)TutorialVersion.StandardButSkippable)
			{
				if(onComplete != null)
				{
					onComplete();
				}
				return;
			}

			// The state is stored before the request so that ReleaseHold, whichever response or
			// error path reaches it, knows which callback to run and which key to write.
			holdForTutorial = true;
			onCompleteCallback = onComplete;
			currentTutorialType = type;

			Engagement engage = new Engagement("Tutorials");
			engage.AddParam("tutorialType", type.ToString());
			engage.AddParam("gp_TUTORIAL_GROUP", Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_TutorialGroup);

			Debug.Log("<color=#00b300><b><DDNA></b></color> Sending Tutorial request: \"" + type.ToString() + "\"");

			// This always goes through the coroutine. If an ID already exists, the loop is skipped
			// and the request is sent during StartCoroutine itself.
			DeltaDNA.Singleton<DDNA>.Instance.StartCoroutine( DelayEngagementRequest(engage) );
		}

		static IEnumerator DelayEngagementRequest(Engagement engage)
		{
			// Checks once a second and has no upper limit on how long it waits.
			while(string.IsNullOrEmpty(Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_PlayerID))
			{
				yield return new WaitForSeconds(1f);
			}

			DeltaDNA.Singleton<DDNA>.Instance.RequestEngagement( engage, DisplayEngageResponse, delegate(Exception exc) { ProcessEngageError(exc); ReleaseHold(engage); } );
		}

		static void DisplayEngageResponse(Engagement engage)
		{
			// A null result is handled below by releasing the hold straight away.
			ImageMessage im = ImageMessage.Create(engage);

			if(DEBUG) {Debug.Log("<color=#00b300><b><DDNA></b></color> Engagement returned raw JSON:\n"+engage.StatusCode+" : "+engage.DecisionPoint+" > "+engage.Raw);}

			if(im != null)
			{
				// Input is locked only once the resources have arrived and the message is shown. A
				// fetch failure just releases the hold.
				im.OnDidReceiveResources += delegate()
				{
					im.Show ();
					EnableGameInput(false);
				};

				im.OnDidFailToReceiveResources += delegate( string error )
				{
					if(DEBUG) {Debug.Log("* Image Message failed to load resources:\n"+error);}
					ReleaseHold(engage);
				};

				// Dismissing and actioning both release the hold and report "deeplinkEngaged". A
				// dismissal sends "dismissed" as the deeplink value.
				im.OnDismiss += delegate(ImageMessage.EventArgs obj) {
					if(DEBUG) {Debug.Log("* Image Message dismissed by "+obj.ID);}
					ReleaseHold(engage);

					string eventName = "deeplinkEngaged";
					Dictionary<string, object> parameters = new Dictionary<string, object>();
					parameters.Add("deeplink", "dismissed");
					parameters.Add("isLoggedIn", FB.IsLoggedIn);
					Analytics.DDNA_Custom_Event(eventName, parameters);

					// Lets unload some of this resource after a cool down period
					// If we unload the assets right away, wireframes can can drop between closing and the main menu opening
					SonyUtility.Delay(2f, delegate() { Resources.UnloadUnusedAssets(); });
				};

				im.OnAction += delegate(ImageMessage.EventArgs obj) {
					if(DEBUG) {Debug.Log("* Image Message actioned by "+obj.ID+" with command "+obj.ActionValue);}
					ReleaseHold(engage);

					string eventName = "deeplinkEngaged";
					Dictionary<string, object> parameters = new Dictionary<string, object>();
					parameters.Add("deeplink", obj.ActionValue);
					parameters.Add("isLoggedIn", FB.IsLoggedIn);
					Analytics.DDNA_Custom_Event(eventName, parameters);

					// Lets unload some of this resource after a cool down period
					// If we unload the assets right away, wireframes can can drop between closing and the main menu opening
					SonyUtility.Delay(2f, delegate() { Resources.UnloadUnusedAssets(); });

					// Processed after ReleaseHold has restored input and the HUD buttons, so the
					// target screen opens unlocked.
					Deeplinks.Process( obj.ActionValue );
				};

				// All handlers are attached before the fetch starts, so no resource callback is
				// missed.
				im.FetchResources();
			}
			else
			{
				ReleaseHold(engage);
			}

			// GAME CONSTANTS
			if(engage.JSON != null && engage.JSON.ContainsKey("parameters"))
			{
				// Constants are applied whether or not an image message came back.
				Dictionary<string, object> remotePackage = engage.JSON["parameters"] as Dictionary<string, object>;
				CheckForGameConstantUpdates(remotePackage);
			}
		}

		/// <summary>
		/// Only logs the message; no UI or state is touched here.
		/// </summary>
		static void ProcessEngageError( Exception exc )
		{
			if(DEBUG) {Debug.Log(exc.Message);}
		}

		/// <summary>
		/// Clears the hold flag that matches the decision point and always unlocks input. Only
		/// "Tutorials" goes on to run the callback and mark the tutorial as seen.
		/// </summary>
		static void ReleaseHold(Engagement engage)
		{
			if(engage.DecisionPoint == "IAM: Main Menu")
			{
				holdForEngagement = false;
			}
			else if(engage.DecisionPoint == "Tutorials")
			{
				holdForTutorial = false;
			}

			EnableGameInput(true);

			if(engage.DecisionPoint != "Tutorials")
			{
				return;
			}

			if(onCompleteCallback != null)
			{
				onCompleteCallback();
				onCompleteCallback = null;
			}

			// we have seen a tutorial, set it so it won't show up again
			PlayerPrefs.SetInt( "SeenTut_" + currentTutorialType.ToString(), 1 );
			// Reset so a later release cannot reuse a stale tutorial type for the seen flag.
			currentTutorialType = TutorialType.NONE;
		}

		static void EnableGameInput(bool enable)
		{
			if(!enable)
			{
				// The existence check keeps repeated lock calls from stacking several lock
				// windows.
				if(Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.InputLockWindow) == null)
				{
					Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.InputLockWindow);
				}
				Singleton<HudManager>.Instance.DDNARemoveButtons();
			}
			else
			{
				// Unlocking closes the lock window if one is open and restores the HUD buttons
				// even if none was.
				Window inputLockWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.InputLockWindow);
				if(inputLockWindow != null)
				{
					inputLockWindow.Close ();
				}
				Singleton<HudManager>.Instance.DDNARestoreButtons();
			}
		}
			
		/// <summary>
		/// Unlike the Images requests, this one directly hands back JSON for the game to use
		/// </summary>
		public static void RequestStoreSale()
		{
			// Any outcome that reaches the callback ends in HudManager.OnRequestStoreSaleReceived,
			// with a null object when there is no response.
			Engagement engage = new Engagement("Request Store Sale");
			engage.AddParam("userLives", Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_LifeAmount);
			engage.AddParam("userSwaps", Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_SkipAmount);

			if(DEBUG) {Debug.Log("<color=#00b300><b><DDNA></b></color> Sending Store Sale request to DDNA");}

			Action<Engagement> ReceiveResponse = delegate(Engagement response)
			{
				if(response != null)
				{
					Debug.Log("<color=#00b300><b><DDNA></b></color> Engagement returned raw JSON:\n"+engage.StatusCode+" : "+engage.Raw);

					JSONObject jsonObj = null;
					if(!string.IsNullOrEmpty(engage.Raw))
					{
						try
						{
							// A parse exception leaves jsonObj null, and the HUD treats that the
							// same as an empty response.
							jsonObj = JSONObject.Create(engage.Raw);
						}
						catch (Exception)
						{
						}
					}
					Singleton<HudManager>.Instance.OnRequestStoreSaleReceived(jsonObj);
				}
				else
				{
					Singleton<HudManager>.Instance.OnRequestStoreSaleReceived(null);
				}
			};

			// Errors go only to ProcessEngageError, so the HUD is not called on that path.
			DeltaDNA.Singleton<DDNA>.Instance.RequestEngagement( engage, ReceiveResponse, ProcessEngageError );
		}

		/// <summary>
		/// MANUALLY call to continue a game constant update regardless of the constants having been updated already
		/// </summary>
		public static void RequestGameConstants()
		{
			// Sends no parameters; the callback receives the response as a plain dictionary
			// instead of an Engagement.
			Engagement engage = new Engagement("Request Game Constants");

			if(DEBUG) {Debug.Log("<color=#00b300><b><DDNA></b></color> Sending Game Constants request to DDNA");}

			DeltaDNA.Singleton<DDNA>.Instance.RequestEngagement( engage, delegate(Dictionary<string, object> response) {

				if(response != null && response.ContainsKey("parameters"))
				{
					Dictionary<string, object> remoteDict = response["parameters"] as Dictionary<string, object>;
					CheckForGameConstantUpdates(remoteDict);
				}
				else
				{
					if(DEBUG) {Debug.LogWarning("<color=#00b300><b><DDNA></b></color> DeltaDNA returned no Parameters for Game Constants request.");}
				}
			});
		}

		static void CheckForGameConstantUpdates(Dictionary<string, object> dict)
		{
			Dictionary<string, object> cleanKeys = new Dictionary<string, object>();
			foreach(KeyValuePair<string, object> pair in dict)
			{
				// For example, "gp_LIVES_LIMIT" becomes "LIVES_LIMIT" to match a GameConstants
				// key. Two keys that collapse to the same name make Dictionary.Add throw.
				cleanKeys.Add(pair.Key.ToString().Replace("gp_", string.Empty), pair.Value);
			}

			// Keys that GameConstants does not already define are ignored there, since it only
			// walks its own keys.
			GameConstants.UpdateFromRemoteValues(cleanKeys);
		}

	}
}
