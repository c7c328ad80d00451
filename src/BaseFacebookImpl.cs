/*
 * Declares, as abstract members, the Facebook SDK calls the game relies on, so callers work
 * against one type while each platform's subclass supplies them. Results come back through the
 * SDK's FacebookDelegate callbacks, which default to null where the signature makes them optional.
 */
using System.Collections.Generic;
using Facebook.Unity;

// The Facebook calls the game makes, behind one implementation per platform.
public abstract class BaseFacebookImpl
{
	/// <summary>
	/// A single static value shared by every implementation; it stays empty until something assigns
	/// it.
	/// </summary>
	public static string AppLink = string.Empty;

	public abstract void ActivateApp();
	public abstract void Api(string command, HttpMethod httpMethod, FacebookDelegate<IGraphResult> resultCallback);
	public abstract void AppInvite(FacebookDelegate<IAppInviteResult> callback);
	public abstract void AppRequest(string message, FacebookDelegate<IAppRequestResult> callback = null);
	public abstract void FeedShare(string toId, string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", FacebookDelegate<IShareResult> callback = null);
	public abstract void Init();
	public abstract void LoginWithReadPermissions(IEnumerable<string> scope, FacebookDelegate<ILoginResult> callback);
	public abstract void LogInWithPublishPermissions(IEnumerable<string> scope, FacebookDelegate<ILoginResult> callback);
	public abstract void LogOut();
}
