// The version and build time of this bundle, shown in the settings screen.
public static class CurrentBundleVersion
{
	public static readonly string version = "1.0.0";
	public static readonly string buildTime = "2026-12-11";
}
