/*
 * Defines the shared lifecycle of a server request command: the key and value strings used to
 * build request JSON, a 30-second timeout, and validation of JSON replies. A subclass's Run calls
 * base.Run to reset the timeout and optionally start the loading display, then sends its request,
 * and its HandleResult usually calls HasError. HasError routes each kind of failure to a virtual
 * handler that ends in HandleErrorForPlayer. Only a clean reply reaches the success callback given
 * to the constructor.
 */
using UnityEngine;

public abstract class BaseCommand
{
	#region Game result string 
	/// <summary>
	/// Single-letter result codes for a finished game: win, tie and lose.
	/// </summary>
	public const string WIN             = "w";
	public const string TIE             = "t";
	public const string LOSE            = "l";
	#endregion
	
	#region Server park 
	/// <summary>
	/// Keys and values written verbatim into request JSON, e.g. command set to endless_player and
	/// operation set to get; mixed case such as getTOC is part of the value.
	/// </summary>
	public const string TokenCommand            = "command";
	public const string TokenEndlessPlayer      = "endless_player";
	public const string TokenEndlessGame        = "endless_game";
	public const string TokenEndlessContent     = "endless_content";
	public const string TokenEndlessLeaderboards= "endless_leaderboards";
	public const string TokenEvent              = "event";
	public const string TokenOperation          = "operation";
	public const string TokenCreate             = "create";
	public const string TokenGet                = "get";
	public const string TokenUpdate             = "update";
	public const string TokenTransferGame       = "transfergame";
	public const string TokenGetMyGames         = "getmygames";
	public const string TokenGameOver           = "gameover";
	public const string TokenGetTOC             = "getTOC";
    public const string TokenChallengeResult    = "challengeresult";
    public const string TokenUpdateClueStats    = "updatecluestats";
    public const string TokenGetClueStats       = "getcluestats";
		public const string TokenGetPrivateLeaderboard = "getprivateleaderboard";
	public const string TokenRecord                = "record";
	public const string TokenGetRank               = "getrank";

	public const string TokenPlayerData         = "playerdata";
	public const string TokenPlayerID           = "playerid";
	public const string TokenExpiredOnly        = "expiredOnly";
	public const string TokenFacebookID         = "facebookid";
	public const string TokenFromPlayerID         = "fromplayerid";
	public const string TokenFromFacebookID		= "fromfacebookid";
	public const string TokenCurrentEventID		= "currentEventID";
	public const string TokenToFacebookID       = "tofacebookid";
	public const string TokenToPlayerID         = "toplayerid";
	public const string TokenGameID             = "gameid";
	public const string TokenGameData           = "gamedata";
	public const string TokenLastTOCIndex       = "lastTOCIndex";
	public const string TokenLastModified       = "lastModifiedOn";
	public const string TokenNumberOfClues      = "numberOfClues";
	public const string TokenDashStartingPoints = "dashStartingPoints";
	public const string TokenTimeToAnswerClues  = "timeToAnswerClues";
	public const string TokenTOC                = "TOC"; 
	public const string TokenSize               = "size";
	public const string TokenFriendsPlayerIds   = "friendsfacebookids";

	public const string TokenSoloAllTime        = "lifetimesolo";  
	public const string TokenSoloCurrent        = "solo"; 
	public const string TokenBestSoloGame 		= "bestSoloGame"; 

	public const string TokenAllPlayer          = "allPlayer"; 
	public const string TokenShowFriends 		= "showFriends"; 

	public const string TokenMyGames            = "mygames";
	public const string TokenTotalTimeToAnswer  = "totalTimeToAnswer"; 
	public const string TokenResult             = "result";
	public const string TokenCorrect            = "correct";
	public const string TokenInCorrect          = "incorrect";
	public const string TokenSecondsRemaining   = "secondsremaining";
	public const string TokenIdEvent   			= "idEvent"; 
	public const string TokenScore              = "score";
	public const string TokenTieBreaker         = "tieBreaker"; 
	public const string TokenScoreDirection     = "scoreDirection"; 
	public const string TokenTieBreakerDirection= "tieBreakerDirection"; 
	
	//--------------------------------------
	// Public Methods
	//--------------------------------------
	
	public delegate void CommandCallback();
	
	//--------------------------------------
	// Private Members
	//--------------------------------------
	
	protected CommandCallback m_SuccessCallback = null;
	
	/// <summary>
	/// Seconds allowed per request; Run copies it into m_TimeoutCounter.
	/// </summary>
	private const float TIMEOUT = 30.0f;
	private float m_TimeoutCounter;

	#endregion
	
	/// <summary>
	/// Keeps only the success callback, which may be null, in which case success is silent.
	/// </summary>
	public BaseCommand( CommandCallback i_SuccessCallback, params string[] i_Params ) 
	{
		m_SuccessCallback = i_SuccessCallback;
	}

	#region COMMAND FUNCTIONS

	/// <summary>
	/// Subtracts Time.deltaTime on each call and reports a timeout once 30 seconds have
	/// accumulated, e.g. after about 1800 calls at 60 fps. After that, every call returns true and
	/// reports again until Run resets the counter.
	/// </summary>
	public bool CheckTimeout()
	{
		m_TimeoutCounter -= Time.deltaTime;
		if(m_TimeoutCounter <= 0.0f)
		{
			TimeoutError();
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Must run before each send because it resets the timeout; passing true starts the loading
	/// display that EndLoad later closes.
	/// </summary>
	public virtual void Run(bool i_ShowServerWait)
	{
		m_TimeoutCounter = TIMEOUT;
		
		if(i_ShowServerWait == true)
		{
			ServerManager.Instance.StartLoad();
		}
	}
	
	public virtual void HandleResult(WWW www)
	{

		ServerManager.Instance.EndLoad();
	}
	
	/// <summary>
	/// Checks the reply in a fixed order and stops at the first failure: NULL JSON, an error field,
	/// an errno field, then resultCode, which must parse as an integer equal to 200. A missing or
	/// unparsable resultCode is reported as Code 0. On failure it calls the matching handler and
	/// returns true; otherwise it calls the success callback when i_DoCallback is true and returns
	/// false.
	/// </summary>
	public bool HasError(ref JSONObject j, bool i_DoCallback = true)
	{
		if(j.type == JSONObject.Type.NULL)
		{
			ErrorCall("Empty response");
			
			return true;
		}	
				
		JSONObject l_ErrorField = j.GetField("error");
		if(l_ErrorField != null)
		{
			ErrorCall(l_ErrorField.ToString());
			return true;
		}

		JSONObject l_ErrnoField = j.GetField("errno");
		if(l_ErrnoField != null)
		{
			// The numeric errno is converted through its text, e.g. 404 reaches ErrnoCall as 404.
			ErrnoCall(int.Parse(l_ErrnoField.n.ToString()));
			return true;
		}
		
		int resultCode = 0;
		JSONObject l_ResultCodeField = j.GetField("resultCode");
		bool success = l_ResultCodeField != null && int.TryParse(l_ResultCodeField.ToString(), out resultCode);
		
		// If ther's no result code or the result is not 200
		if (!success || (resultCode != 200))
		{
			ErrorResultCode(resultCode);
			return true;
		}
		
		
		if( i_DoCallback == true)
		{
			if(m_SuccessCallback != null)
			{
				m_SuccessCallback();
			}
		}
		
		return false;
	}
	#endregion

	#region ERORR HANDLER
	/// <summary>
	/// Every error path funnels here with a short code string; overrides add reporting and call
	/// this base to end the loading display.
	/// </summary>
	protected virtual void HandleErrorForPlayer(string i_ErrorCode)
	{
		ServerManager.Instance.EndLoad();
    }

    protected virtual void WWWError(string i_Error)
    {
		HandleErrorForPlayer("WWW / Http");
    }

    protected virtual void ErrorCall(string i_Error)
    {
		HandleErrorForPlayer( "Server / Error");
    }

    protected virtual void ErrnoCall(int i_Errno)
    {
		HandleErrorForPlayer( "Errno "+i_Errno.ToString());
    }

    protected virtual void ErrorResultCode(int i_ResultCode)
    {
		HandleErrorForPlayer("Code "+i_ResultCode.ToString());
    }

	/// <summary>
	/// Not virtual; reached from CheckTimeout and reports the code TIMEOUT.
	/// </summary>
	protected void TimeoutError()
	{
		ServerManager.Instance.EndLoad();
		HandleErrorForPlayer("TIMEOUT");
	}
	#endregion
}
