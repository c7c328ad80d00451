using System;
using System.Collections.Generic;

// The shop's items, their deals, and buying them.
public class ShopManager : Singleton<ShopManager>
{
	public enum ItemID { skippowerup1, skippowerup2, skippowerup3, lifepack1, lifepack2, lifepack3, skipads, refilllives, buyonelife }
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

	public void OnBuyItem(string i_ProductID, Action i_OnDone) { }
	public void RestoreTransaction() { }
}
