using System;
using EngineRuntime;
using Xunit;

// The maker's glue around the outside services: the settings file, the delayed call, and receipt validation with no key.
public class ServicesTests
{
	[Fact]
	public void SonyUtilityDelay_FiresOnThePlayerLoopAfterItsDelay()
	{
		Player.Reset();
		int fired = 0;
		Sony.SonyUtility.Delay(2f, () => fired++);
		Assert.Equal(0, fired);
		Player.Run(1.9f);
		Assert.Equal(0, fired);
		Player.Run(0.2f);
		Assert.Equal(1, fired);
		Player.Run(3f);
		Assert.Equal(1, fired);
		Player.Reset();
	}

	[Theory]
	[InlineData("Facebook", "Cookie", "true")]
	[InlineData("Facebook", "FrictionLess", "true")]
	[InlineData("Galdavo_Swrve", "APIKey", "")]
	[InlineData("Purchases", "ValidationServer", "")]
	[InlineData("Purchases", "NoSuchKey", "")]
	[InlineData("NoSuchSection", "Cookie", "")]
	public void PluginPlatformData_ReadsTheShippedSettings(string i_Section, string i_Key, string i_Expected)
	{
		Assert.Equal(i_Expected, PluginPlatformData.Instance.GetData(i_Section, i_Key));
	}

	[Fact]
	public void Purchases_AreRefused_NoStoreAndNoValidationKey()
	{
		Player.Reset();
		PurchaseManager store = PurchaseManager.Instance;
		Player.Step(1f / 30f);
		Assert.False(store.IsConnected());
		Assert.False(store.Purchase("skippowerup1", 1, null));
		Assert.Empty(store.GetPurchases());

		// With a validation server set, a receipt is signed with the secret keys; none is set, so nothing can be validated.
		Assert.False(ValnorexSecurity.IsGameSecretKeySet());
		Assert.False(ValnorexSecurity.IsSystemSecretKeySet());
		Assert.Throws<InvalidOperationException>(() => ValnorexSecurity.CreateValidation("device-skippowerup1-0.99-USD-receipt-android-ABCDEFGH-pad"));
		Player.Reset();
	}
}
