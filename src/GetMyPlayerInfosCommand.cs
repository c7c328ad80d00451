/*
 * Requests the local player's saved data from the server and applies it to the player's local
 * infos. Run builds an endless_player get request carrying whichever of the player ID and Facebook
 * ID are non-empty, and does not show the wait display. HandleResult parses the reply and, when
 * HasError finds nothing and there is no transport error, hands the JSON to SetSavedInfos. Errors
 * are logged together with a localized player-info message.
 */
using UnityEngine;

public class GetMyPlayerInfosCommand : BaseCommand
{	

	public GetMyPlayerInfosCommand( CommandCallback i_SuccessCallback, params string[] i_Params ) : 
	base(i_SuccessCallback, new string[]{}) 
	{

	}
	
	public override void Run(bool i_ShowServerWait)
	{
		// Base command no wait server display
		base.Run(false);
		
		//---------------------------------------------------
		// Handle Json
		//---------------------------------------------------
		//Populate our request object
		
		JSONObject l_JsonParam = JSONObject.Create(JSONObject.Type.OBJECT);
		
		// is Mandatory
		l_JsonParam.AddField(TokenCommand,		TokenEndlessPlayer);
		l_JsonParam.AddField(TokenOperation,	TokenGet);
		

		// Can be empty
		string playerId = PlayerDataManager.Instance.m_MyPlayerInfos.m_PlayerID;
		if(string.IsNullOrEmpty(playerId) == false)
		{
			l_JsonParam.AddField(TokenPlayerID,	playerId);
		}

		string facebookId = PlayerDataManager.Instance.m_MyPlayerInfos.m_FacebookID;
		if(string.IsNullOrEmpty(facebookId) == false)
		{
			l_JsonParam.AddField(TokenFacebookID,	facebookId);
		}
		
		
		//---------------------------------------------------
		// Send Request
		//---------------------------------------------------
		ServerManager.Instance.SendRequest(l_JsonParam);
	}
	
	/// <summary>
	/// HasError runs first, so the success callback fires before SetSavedInfos applies the data.
	/// </summary>
	public override void HandleResult(WWW www)
	{
		JSONObject response = JSONObject.Create(www.text);
		// If there is a no error
		if(!HasError(ref response) && string.IsNullOrEmpty(www.error))
		{
			PlayerDataManager.Instance.m_MyPlayerInfos.SetSavedInfos(response);
		}
		else if(string.IsNullOrEmpty(www.error) == false)
		{
			WWWError(www.error);
		}
	}
	
	#region ERORR HANDLER

	/// <summary>
	/// Logs the error code, such as Code 500, paired with the localized player-info error text.
	/// </summary>
	protected override void HandleErrorForPlayer(string i_ErrorCode)
	{
 		base.HandleErrorForPlayer(i_ErrorCode);

		ServerManager.Instance.LogError(i_ErrorCode, LocalizationManager.Instance.GetString(LocID.id_Error_PlayerInfo));
	}

	protected override void ErrnoCall(int i_Errno)
	{
		if(i_Errno == 404 && string.IsNullOrEmpty(PlayerDataManager.Instance.m_MyPlayerInfos.m_PlayerID) == false)
		{
		}
	}
	

	#endregion

	private void UpdatePlayerDataSuccess()
	{
	}
}
