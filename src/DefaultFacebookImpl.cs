/*
 * Forwards each Facebook operation defined by BaseFacebookImpl directly to the Facebook Unity SDK,
 * adding only fixed arguments and type conversions. Init reads its option flags from
 * PluginPlatformData and hands completion to FacebookManager's init callback, which the SDK
 * expects before the other calls are used.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DefaultFacebookImpl : BaseFacebookImpl
{
    public override void ActivateApp()
    {
        Facebook.Unity.FB.ActivateApp();
    }

    public override void Api(string command, HttpMethod httpMethod, FacebookDelegate<IGraphResult> resultCallback)
    {
        Facebook.Unity.FB.API(command, httpMethod, resultCallback);
    }

    public override void AppInvite(FacebookDelegate<IAppInviteResult> callback)
    {
        // The invite link is BaseFacebookImpl.AppLink appended to a short-link host, and the
        // preview image is a fixed address.
        Facebook.Unity.FB.Mobile.AppInvite(new Uri("https://fb.me/" + BaseFacebookImpl.AppLink), new Uri("http://cdn.gamestudio.example/games/endless/en-us/content/Dash_Title_crop_16x9.jpg"), callback);
    }

    public override void AppRequest(string message, FacebookDelegate<IAppRequestResult> callback = null)
    {
        // The "app_non_users" filter offers only people who don't use the app yet as recipients;
        // the other optional arguments stay null.
        Facebook.Unity.FB.AppRequest(message, null, new List<object> { "app_non_users" }, null, null, null, null, callback);
    }

    public override void FeedShare(string toId, string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
    {
        // Null or empty link and picture strings become null Uris, because new Uri throws on an
        // empty string.
        Facebook.Unity.FB.FeedShare(toId, !string.IsNullOrEmpty(link) ? new Uri(link) : null, linkName, linkCaption, linkDescription, !string.IsNullOrEmpty(picture) ? new Uri(picture) : null, mediaSource, callback);
    }

    public override void Init()
    {
        bool cookie = false;
        // TryParse leaves false when the stored value is missing or isn't a boolean, so "yes"
        // yields false.
        bool.TryParse(PluginPlatformData.Instance.GetData("Facebook", "Cookie"), out cookie);
        bool status = false;
        bool.TryParse(PluginPlatformData.Instance.GetData("Facebook", "Status"), out status);
        bool frictionLess = false;
        bool.TryParse(PluginPlatformData.Instance.GetData("Facebook", "FrictionLess"), out frictionLess);
        // Logging is always on and the xfbml flag always off; only cookie, status and frictionless
        // requests come from the stored data.
        Facebook.Unity.FB.Init(FacebookManager.Instance.m_FacebookAppID, cookie, true, status, false, frictionLess, null, null, new InitDelegate(FacebookManager.Instance.Facebook_InitCB));
    }

    public override void LoginWithReadPermissions(IEnumerable<string> scope, FacebookDelegate<ILoginResult> callback)
    {
        Facebook.Unity.FB.LogInWithReadPermissions(scope, callback);
    }

    public override void LogInWithPublishPermissions(IEnumerable<string> scope, FacebookDelegate<ILoginResult> callback)
    {
        Facebook.Unity.FB.LogInWithPublishPermissions(scope, callback);
    }

    public override void LogOut()
    {
        Facebook.Unity.FB.LogOut();
    }
}
