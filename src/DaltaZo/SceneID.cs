/*
 * Numeric identifiers for scenes, with None as zero; every value is set explicitly and the
 * sequence has gaps.
 */
namespace DaltaZo
{
	public class SceneID
	{
		public enum ID
		{
			None = 0,
	
			ApplicationLauncher	= 1,			
			Gameplay			= 2,
			Navigation			= 3,
			TestAchievementManager = 4,
			TestLocalizationManager = 6,
			TestPoolManager = 7,
			TestSaveGameManager = 8,
			TestWindowManager = 9,
			UIWindows = 10,
			WindowTest = 11,
			TestMecanim = 12,
			TestDevice = 13,
			TestSpriteRenderer = 15,
			TestPurchaseManager = 16,
			GooglePlayDownloader = 18,
			TestUnityBundle = 19,
			testaudio = 20,
			ShakeCamera = 21,
			TestUnityBundleLoader = 22,
			test_Scene = 23,
			TestTypeWriters = 24,
			MapNav = 25,
		};
	}
}
