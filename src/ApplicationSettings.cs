// The platform this build is made for: Android, Google Play.
public static class ApplicationSettings
{
	public enum Platform
	{
		Platform_Android,
	}

	public enum PlatformType
	{
		Type_Android_Google,
	}

	public static Platform GetPlatform()
	{
		return Platform.Platform_Android;
	}

	public static PlatformType GetPlatformType()
	{
		return PlatformType.Type_Android_Google;
	}

	public static string GetMarketID()
	{
		return "google";
	}

	public static string GetGenericPlatformName()
	{
		return "Android";
	}
}
