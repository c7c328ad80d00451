/*
 * Builds localized push texts for challenge and relay events and posts them to the Swrve push
 * service for one user. Each public Send method picks the iOS or Android key by checking the user
 * id for "ios" first and then "android", and it drops the call when neither is found. It then
 * fills the template's {name}, {name2}, {score} and {clue} tokens from the player, game and
 * gameplay singletons and starts the SendTransactionalPush coroutine. That coroutine posts the
 * form, waits for the request to finish, and then destroys this component's GameObject.
 */
using UnityEngine;
using System.Collections;

public class SwrveTransactionalPush : MonoBehaviour
{
    /// <summary>
    /// Push keys for iOS, one for each kind of message; a Send method uses one of these when the
    /// user id contains "ios".
    /// </summary>
    string iosKey_sendChallenge = "YOUR_SWRVE_IOS_CHALLENGE_PUSH_KEY";
    string iosKey_sendChallengeComplete = "YOUR_SWRVE_IOS_CHALLENGE_COMPLETE_PUSH_KEY";
    string iosKey_sendRelay = "YOUR_SWRVE_IOS_RELAY_PUSH_KEY";
    string iosKey_sendRelayContinued = "YOUR_SWRVE_IOS_RELAY_CONTINUED_PUSH_KEY";
    string iosKey_sendRelayComplete = "YOUR_SWRVE_IOS_RELAY_COMPLETE_PUSH_KEY";

    /// <summary>
    /// The Android keys, used when the id does not contain "ios" but does contain "android".
    /// </summary>
    string androidKey_sendChallenge = "YOUR_SWRVE_ANDROID_CHALLENGE_PUSH_KEY";
    string androidKey_sendChallengeComplete = "YOUR_SWRVE_ANDROID_CHALLENGE_COMPLETE_PUSH_KEY";
    string androidKey_sendRelay = "YOUR_SWRVE_ANDROID_RELAY_PUSH_KEY";
    string androidKey_sendRelayContinued = "YOUR_SWRVE_ANDROID_RELAY_CONTINUED_PUSH_KEY";
    string androidKey_sendRelayComplete = "YOUR_SWRVE_ANDROID_RELAY_COMPLETE_PUSH_KEY";

    /// <summary>
    /// gameId defaults to -1, which SendTransactionalPush reads as no deep link; any other value is
    /// sent as a game deep link.
    /// </summary>
    public void SendChallenge( string swrveId, int gameId = -1 )
    {
        string myKey = string.Empty;
        if( swrveId.Contains("ios") )
        {
            myKey = iosKey_sendChallenge;
        }
        else if( swrveId.Contains("android") )
        {
            myKey = androidKey_sendChallenge;
        }
        // An id with neither platform tag leaves the key empty, so nothing is sent.
        if( myKey == string.Empty )
            return;

        string myMessage = GameConstants.strings[ "PUSH_CHALLENGE_START" ];
        myMessage = myMessage.Replace( "{name}", Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FirstName );

        GameDataManager.GameInfos myInfos = Singleton<GameDataManager>.Instance.m_CurrentGameInfos;
        System.Collections.Generic.List<GameDataManager.GameInfos.UsersInfos> usersInfos = Singleton<GameDataManager>.Instance.m_CurrentGameInfos.m_UsersInfos;
        string score = string.Empty;
        // Scans the current game's users for the local player's Facebook id and reads the score
        // from the field the game scores by (streak, dollars or time); if a later user also
        // matches, it overwrites the earlier one.
        for( int i = 0; i < usersInfos.Count; i++ )
        {
            if( usersInfos[i].m_Infos[ "facebookID" ] == Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FacebookID )
            {
                if( usersInfos[i].m_Infos.ContainsKey( "streak" ) && myInfos.m_ScoringField == EventManager.ScoreOrTieBreaker.streak )
                {
                    score = usersInfos[i].m_Infos[ "streak" ].ToString();
                    // Only a streak of exactly "1" gets the singular wording; "0" or "5" get
                    // "clues".
                    if( score == "1" )
                        myMessage = myMessage.Replace( "{clue}", "clue" );
                    else
                        myMessage = myMessage.Replace( "{clue}", "clues" );
                }
                else if( usersInfos[i].m_Infos.ContainsKey( "dollarGained" ) && myInfos.m_ScoringField == EventManager.ScoreOrTieBreaker.dollar )
                {
                    score = usersInfos[i].m_Infos[ "dollarGained" ].ToString();
                    // A dollar score goes straight into {clue}, so 50 gives "$50", and {score} is
                    // blanked so that the later replace finds nothing.
                    myMessage = myMessage.Replace( "{clue}", "$" + score );
                    myMessage = myMessage.Replace( "{score}", string.Empty );
                }
                else if( usersInfos[i].m_Infos.ContainsKey( "gameTimer" ) && myInfos.m_ScoringField == EventManager.ScoreOrTieBreaker.time )
                {
                    score = usersInfos[i].m_Infos[ "gameTimer" ];
                    // Keeps one digit after the dot: "12.345" has its dot at index 2, so
                    // Substring(0, min(6, 4)) gives "12.3"; a value with no dot stays whole.
                    int dotIndex = score.IndexOf( "." );
                    if( dotIndex >= 0 )
                        score = score.Substring( 0, Mathf.Min( score.Length, dotIndex + 2 ) );
                    myMessage = myMessage.Replace( "{clue}", "seconds" );
                }
            }
        }

        // If no user or field matched, score is still empty, so the message shows "0".
        score = score != string.Empty ? score : "0";
        myMessage = myMessage.Replace( "{score}", score );
        StartCoroutine( SendTransactionalPush( swrveId, myKey, myMessage, gameId ) );
    }

    public void SendChallengeComplete( string swrveId, bool originalPlayerWon )
    {
        string myKey = string.Empty;
        if( swrveId.Contains("ios") )
        {
            myKey = iosKey_sendChallengeComplete;
        }
        else if( swrveId.Contains("android") )
        {
            myKey = androidKey_sendChallengeComplete;
        }
        if( myKey == string.Empty )
            return;

        // The template is chosen by outcome, and the score is the current gameplay streak rather
        // than the per-user value that SendChallenge reads.
        string myMessage = !originalPlayerWon ? GameConstants.strings["PUSH_CHALLENGE_LOST"] : GameConstants.strings["PUSH_CHALLENGE_WON"];
        myMessage = myMessage.Replace( "{name}", Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FirstName );
        myMessage = myMessage.Replace( "{score}", Singleton<GameplayManager>.Instance.m_Streak.ToString() );

        if( originalPlayerWon )
        {
            StartCoroutine( SendTransactionalPush( swrveId, myKey, myMessage ) );
        }
        else
        {
            StartCoroutine( SendTransactionalPush( swrveId, myKey, myMessage ) );
        }
    }

    public void SendRelay( string swrveId, int gameId = -1 )
    {
        string myKey = string.Empty;
        if( swrveId.Contains("ios") )
        {
            myKey = iosKey_sendRelay;
        }
        else if( swrveId.Contains("android") )
        {
            myKey = androidKey_sendRelay;
        }
        if( myKey == string.Empty )
            return;

        string myMessage = GameConstants.strings["PUSH_RELAY_START"];
        myMessage = myMessage.Replace( "{name}", Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FirstName );
        myMessage = myMessage.Replace( "{score}", Singleton<GameplayManager>.Instance.m_Streak.ToString() );

        StartCoroutine( SendTransactionalPush( swrveId, myKey, myMessage, gameId ) );
    }

    public void SendRelayContinued( string swrveId, string nameOfPassedToFriend )
    {
        string myKey = string.Empty;
        if( swrveId.Contains("ios") )
        {
            myKey = iosKey_sendRelayContinued;
        }
        else if( swrveId.Contains("android") )
        {
            myKey = androidKey_sendRelayContinued;
        }
        if( myKey == string.Empty )
            return;

        string myMessage = GameConstants.strings["PUSH_RELAY_CONTINUED"];
        myMessage = myMessage.Replace( "{name}", Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FirstName );
        // {name2} takes the name of the friend the relay was passed to, while {name} is still the
        // local player.
        myMessage = myMessage.Replace( "{name2}", nameOfPassedToFriend );
        myMessage = myMessage.Replace( "{score}", Singleton<GameplayManager>.Instance.m_Streak.ToString() );

        StartCoroutine( SendTransactionalPush( swrveId, myKey, myMessage ) );
    }

    public void SendRelayComplete( string swrveId )
    {
        string myKey = string.Empty;
        if( swrveId.Contains("ios") )
        {
            myKey = iosKey_sendRelayComplete;
        }
        else if( swrveId.Contains("android") )
        {
            myKey = androidKey_sendRelayComplete;
        }
        if( myKey == string.Empty )
            return;

        string myMessage = GameConstants.strings["PUSH_RELAY_COMPLETE"];
        myMessage = myMessage.Replace( "{name}", Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.m_FirstName );
        myMessage = myMessage.Replace( "{score}", Singleton<GameplayManager>.Instance.m_Streak.ToString() );

        StartCoroutine( SendTransactionalPush( swrveId, myKey, myMessage ) );
    }

    /// <summary>
    /// Runs as a coroutine started by the Send methods, so pushMessage arrives with its tokens
    /// already substituted.
    /// </summary>
    private IEnumerator SendTransactionalPush( string swrveId, string pushKey, string pushMessage, int gameId = -1 )
    {
        // Keeps this object alive through scene loads so the request can complete before the
        // Destroy at the end.
        DontDestroyOnLoad( this );
        // Replaces any {name} or {name2} tokens still left in the text with generic wording.
        pushMessage = pushMessage.Replace( "{name}", "Your friend" );
        pushMessage = pushMessage.Replace( "{name2}", "another player" );

        WWWForm form = new WWWForm();
        form.AddField( "push_key", pushKey );
        // Sends only what follows the first colon, so "ios:123" becomes "123"; with no colon,
        // IndexOf gives -1 and the whole id is sent.
        form.AddField( "user", swrveId.Substring( swrveId.IndexOf( ":" ) + 1) );
        form.AddField( "message", pushMessage );
        if( gameId != -1 )
        {
            // For example, gameId 42 sends "deeplink=gameid:42"; only SendChallenge and SendRelay
            // pass a game id.
            form.AddField( "custom", "deeplink=gameid:" + gameId );
        }

        WWW request = new WWW( "https://service.swrve.com/push" , form );
        // Suspends until the WWW request finishes; the response is not read before the GameObject
        // is destroyed.
        yield return request;

        Destroy( gameObject );
    }

}
