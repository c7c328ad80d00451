/*
 * Buys shop items through PurchaseManager and grants what each one gives to the local player. The
 * wait overlay opens when a purchase starts and closes when it ends. A successful purchase maps
 * the product id to an ItemID, applies its reward, refreshes the shop buttons and saves the
 * player. Restoring transactions grants only the ad-free pass.
 */
using System;
using System.Collections.Generic;

// The shop's items, their deals, and buying them.
public class ShopManager : Singleton<ShopManager>
{
	// Product names, in the order of the shop's items (swap packs 0..2, life packs 5..7).
	public enum ItemID { skippowerup1, skippowerup2, skippowerup3, skipads, refilllives, lifepack1, lifepack2, lifepack3, buyonelife }
	public enum DealBannerColor { none = 0, Red, Blue, Green }

	[Serializable]
	public class ShopItems
	{
		public ItemID m_ID;
		public int m_OldAmount;
		public DealBannerColor m_BannerColor;
		public string m_BannerText;
	}

	public List<ShopItems> m_ShopItems = new List<ShopItems>();
	public Action m_RefreshShopButtons;

	// The store grants only what a completed purchase gives.
	public void OnBuyItem(string i_ProductID, Action i_OnDone)
	{
		Singleton<ServerManager>.Instance.StartLoad();
		// The product id must be an ItemID name, because a success parses it with Enum.Parse,
		// which throws on an unknown name.
		bool started = Singleton<PurchaseManager>.Instance.Purchase(i_ProductID, 1, (PurchaseManager.OPERATION_STATE i_State, string i_Information, string i_SndInfo) =>
		{
			if (i_State == PurchaseManager.OPERATION_STATE.SUCCESS)
			{
				GrantItem((ItemID)Enum.Parse(typeof(ItemID), i_ProductID));
			}
			PurchaseDone(i_OnDone);
		});

		// When the purchase does not start, the overlay closes and i_OnDone runs here.
		if (!started)
		{
			PurchaseDone(i_OnDone);
		}
	}

	private void GrantItem(ItemID i_Item)
	{
		PlayerDataManager.PlayerInfos player = Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos;
		// The reward size comes from the game constants by product name; lives and swap packs use
		// it, and the other items ignore it.
		int amount = GameConstants.GetRewardAmountForProduct(i_Item.ToString());
		switch (i_Item)
		{
			case ItemID.skippowerup1:
			case ItemID.skippowerup2:
			case ItemID.skippowerup3:
				player.AddSkip(default(Sony.Analytics.SwapEarnedLocationType), amount);
				break;
			case ItemID.lifepack1:
			case ItemID.lifepack2:
			case ItemID.lifepack3:
				player.AddLife(amount);
				break;
			case ItemID.skipads:
				player.m_SkipAds = true;
				break;
			case ItemID.refilllives:
				// Adds just enough to reach the maximum; nothing is added when lives are already
				// full or above.
				player.AddLife(Math.Max(0, Singleton<LifeManager>.Instance.m_MaxLife - player.m_LifeAmount));
				break;
			case ItemID.buyonelife:
				player.AddLife(1);
				break;
		}

		if (m_RefreshShopButtons != null)
		{
			m_RefreshShopButtons();
		}
		Singleton<ServerManager>.Instance.SaveGame();
	}

	private void PurchaseDone(Action i_OnDone)
	{
		Singleton<ServerManager>.Instance.EndLoad();
		if (i_OnDone != null)
		{
			i_OnDone();
		}
	}

	// The ad-free pass is the one item a store gives back.
	public void RestoreTransaction()
	{
		Singleton<PurchaseManager>.Instance.RestoreTransactions((PurchaseManager.OPERATION_STATE i_State, string i_Information, string i_SndInfo) =>
		{
			// i_Information is treated as a ';'-separated list of product ids.
			if (i_State == PurchaseManager.OPERATION_STATE.SUCCESS && Array.IndexOf(i_Information.Split(';'), ItemID.skipads.ToString()) >= 0)
			{
				GrantItem(ItemID.skipads);
			}
		});
	}
}
