/*
 * Fills one shop entry (item name, price, deal banner, icon and icon backgrounds) and handles taps
 * on it. Setup is the entry point: with shop data it derives everything from the item ID and the
 * purchase catalogue, and with null data it shows caller-supplied name, deal and price text
 * instead. A tap runs the caller's callback if one was given; otherwise it starts a purchase after
 * checking connectivity. For the skipads and refilllives items the panel subscribes to player-data
 * and shop events so it can mark itself sold or full, and OnDestroy removes those same
 * subscriptions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DaltaZo;

public class ShopPanel : MonoBehaviour
{
	/// <summary>
	/// These values index m_DealGroups, so element 0 must be the no-deal group and element 1 the
	/// deal group.
	/// </summary>
	public enum DealGroup
	{
		NoDeal,
		Deal
	}

	/// <summary>
	/// Used to choose the icon only when no shop data is given.
	/// </summary>
	public enum IconType
	{
		Facebook,
		Play,
		None
	}

	[SerializeField] 	private EventButton 		m_ShopButton			= null;
	[SerializeField] 	private Image 				m_Icon					= null;

	[SerializeField] 	private GameObject[] 		m_Deals					= null;
	[SerializeField] 	private GameObject[] 		m_DealGroups			= null;
	[SerializeField] 	private GameObject[] 		m_IconBG				= null;
	[SerializeField] 	private GameObject 			m_RedCross				= null;

	[Header("Text")]
	[SerializeField] 	private TextMeshProUGUI[] 	m_ItemName				= null;
	[SerializeField] 	private TextMeshProUGUI 	m_OldItemName			= null;
	[SerializeField] 	private TextMeshProUGUI 	m_Price					= null;
	[SerializeField] 	private TextMeshProUGUI 	m_DealName				= null;

	private ShopManager.ShopItems 					m_ShopData				= null;
	private Action 									m_Callback				= null;
	private IconType								m_IconType				= IconType.None;

	void Awake()
	{
		m_Price.text = string.Empty;
		m_OldItemName.text = string.Empty;
		m_DealName.text = string.Empty;
		SetItemName(string.Empty);
		m_RedCross.SetActive(false);
	}

	void OnDestroy()
	{
		// Mirrors the subscriptions Setup makes, which exist only for skipads and refilllives. The
		// Exists checks keep teardown from touching managers that are already gone.
		if (ShopManager.Exists() && PlayerDataManager.Exists() && m_ShopData != null)
		{
			if (m_ShopData.m_ID == ShopManager.ItemID.skipads ||
			    m_ShopData.m_ID ==  ShopManager.ItemID.refilllives)
			{
				if (PlayerDataManager.Instance != null)
				{
					PlayerDataManager.Instance.m_LifeFullCallback -= OnLifeFullCallback;
				}
				if (ShopManager.Instance != null)
				{
					ShopManager.Instance.m_RefreshShopButtons -= RefreshButton;
				}
			}
		}
	}

	public void Setup(ShopManager.ShopItems shopData, Action callback = null, string itemName = "" 
	                  , string dealName = "", string price = ""
	                  , IconType iconType = IconType.None)
	{
		m_Callback = callback;
		m_ShopData = shopData;
		m_IconType = iconType;

		if (m_ShopData != null)
		{
			// The price shows as "$" plus the catalogue's displayed price. If the purchase manager
			// or the product is missing, the not-available string is shown instead.
			if (PurchaseManager.Instance != null)
			{
				if (PurchaseManager.Instance.GetProductInformationByName(m_ShopData.m_ID.ToString(), false) != null)
				{
					m_Price.text = "$" + PurchaseManager.Instance.GetProductInformationByName(m_ShopData.m_ID.ToString(), false).GetPriceDisplayed();
				}
				else
				{
					m_Price.text = LocalizationManager.Instance.GetString(LocID.id_Store_NA);
				}
			}
			else
			{
				m_Price.text = LocalizationManager.Instance.GetString(LocID.id_Store_NA);
			}
		}

		// These three read m_ShopData and m_IconType, so they must run after those fields are
		// assigned above.
		SetDeal();
		UpdateIcon();
		UpdateIconBG();
		if (m_ShopData != null)
		{
			switch (m_ShopData.m_ID)
			{
				case ShopManager.ItemID.skippowerup1:
				case ShopManager.ItemID.skippowerup2:
				case ShopManager.ItemID.skippowerup3:
					int skipAmount = GameConstants.GetRewardAmountForProduct(m_ShopData.m_ID.ToString());
					// An amount of 1 uses the singular string. Any other amount, such as 3, is
					// formatted into the plural string's {0}.
					if (skipAmount == 1)
					{
						SetItemName(LocalizationManager.Instance.GetString(LocID.id_Store_Skip));
					}
					else
					{
						SetItemName(string.Format(LocalizationManager.Instance.GetString(LocID.id_Store_Skips), skipAmount));
					}
					break;

				case ShopManager.ItemID.refilllives:
					SetItemName(LocalizationManager.Instance.GetString(LocID.id_Store_Refill));
					// Both events lead to RefreshButton, so the entry can switch to full or sold
					// while it is on screen.
					PlayerDataManager.Instance.m_LifeFullCallback += OnLifeFullCallback;
					ShopManager.Instance.m_RefreshShopButtons += RefreshButton;
					break;

				case ShopManager.ItemID.skipads:
					SetItemName(LocalizationManager.Instance.GetString(LocID.id_Store_Ads));
					PlayerDataManager.Instance.m_LifeFullCallback += OnLifeFullCallback;
					ShopManager.Instance.m_RefreshShopButtons += RefreshButton;
					break;

				case ShopManager.ItemID.lifepack1:
				case ShopManager.ItemID.lifepack2:
				case ShopManager.ItemID.lifepack3:
					int lifeAmount = GameConstants.GetRewardAmountForProduct(m_ShopData.m_ID.ToString());
					if (lifeAmount == 1)
					{
						SetItemName(LocalizationManager.Instance.GetString(LocID.id_Store_Life));
					}
					else
					{
						SetItemName(string.Format(LocalizationManager.Instance.GetString(LocID.id_Store_Lives), lifeAmount));
					}
					break;
			}
		}
		else
		{
			// Without shop data, the optional arguments supply the name, deal and price text.
			SetItemName(itemName);
			m_DealName.text = dealName;
			m_Price.text = price;
		}

		// Runs once here so an item that is already owned or full is disabled right away.
		RefreshButton();
	}

	void UpdateIconBG()
	{
		if (m_ShopData != null)
		{
			switch (m_ShopData.m_ID)
			{
				case ShopManager.ItemID.skipads:
				case ShopManager.ItemID.skippowerup1: 
				case ShopManager.ItemID.refilllives:
				case ShopManager.ItemID.lifepack1: 
					ShowIconBG(1);
					break;

				case ShopManager.ItemID.skippowerup2:
				case ShopManager.ItemID.lifepack2: 
					ShowIconBG(2);
					break;

				case ShopManager.ItemID.skippowerup3:
				case ShopManager.ItemID.lifepack3: 
					ShowIconBG(3);
					break;
			}
		}
		else
		{
			ShowIconBG(1);
		}
	}

	/// <summary>
	/// Activates the first amount backgrounds and hides the rest. With three backgrounds, an amount
	/// of 2 shows indices 0 and 1 and hides 2.
	/// </summary>
	void ShowIconBG(int amount)
	{
		for (int i = 0 ; i<m_IconBG.Length ; i++)
		{
			m_IconBG[i].SetActive(i < amount);
		}
	}

	void UpdateIcon()
	{
		if (m_ShopData != null)
		{
			switch (m_ShopData.m_ID)
			{
				case ShopManager.ItemID.skipads:
					m_Icon.sprite = Resources.Load<Sprite>("Icon_adfree");
					break;

				case ShopManager.ItemID.skippowerup1:
				case ShopManager.ItemID.skippowerup2:
				case ShopManager.ItemID.skippowerup3:
					m_Icon.sprite = Resources.Load<Sprite>("Icon_swap");
					break;

				case ShopManager.ItemID.lifepack1: 
				case ShopManager.ItemID.lifepack2: 
				case ShopManager.ItemID.lifepack3: 
					m_Icon.sprite = Resources.Load<Sprite>("Icon_saves");
					break;

				case ShopManager.ItemID.refilllives:
					m_Icon.sprite = Resources.Load<Sprite>("Icon_saves");
					break;
			}
		}
		else
		{
			// With IconType.None the sprite is left as it was.
			switch (m_IconType)
			{
				case IconType.Play:
					m_Icon.sprite = Resources.Load<Sprite>("Icon_play");
					break;

				case IconType.Facebook:
					m_Icon.sprite = Resources.Load<Sprite>("Icon_saves_progress_normal");
					break;
			}
		}
	}

	void SetDeal()
	{
		if (m_ShopData != null)
		{
			// Banner colours map to m_Deals at one below their numeric value. A colour of value 2
			// activates m_Deals[1], and a value of 0 matches no index, so every deal object is
			// hidden.
			const int BANNERCOLOR_OFFSET = 1;
			for (int deal = 0; deal < m_Deals.Length; deal++)
			{
				m_Deals[deal].SetActive(deal == (int)m_ShopData.m_BannerColor-BANNERCOLOR_OFFSET);
			}

			if (m_ShopData.m_BannerColor == ShopManager.DealBannerColor.none)
			{
				m_DealGroups[(int)DealGroup.Deal].SetActive(false);
				m_DealGroups[(int)DealGroup.NoDeal].SetActive(true);
			}
			else
			{
				m_DealGroups[(int)DealGroup.Deal].SetActive(true);
				m_DealGroups[(int)DealGroup.NoDeal].SetActive(false);
			}

			// The old amount and the red cross appear only for a positive old amount. Otherwise
			// they stay as Awake left them.
			if (m_ShopData.m_OldAmount > 0)
			{
				m_OldItemName.text = m_ShopData.m_OldAmount.ToString();
				m_RedCross.SetActive(true);
			}

			m_DealName.text = m_ShopData.m_BannerText;
		}
		else
		{
			for (int i = 0 ; i < m_Deals.Length ; i++)
			{
				m_Deals[i].SetActive(false);
			}
			m_DealGroups[(int)DealGroup.Deal].SetActive(false);
			m_DealGroups[(int)DealGroup.NoDeal].SetActive(true);
		}
	}

	void SetItemName(string name)
	{
		for (int i = 0 ; i < m_ItemName.Length ; i++)
		{
			m_ItemName[i].text = name;
		}
	}

	/// <summary>
	/// A supplied callback replaces the purchase flow entirely. Without one, a purchase starts only
	/// when the device has a network and the purchase manager reports a connection. With null shop
	/// data nothing happens on that path.
	/// </summary>
	void OnBtnClick()
	{
		if (m_Callback != null)
		{
			m_Callback.Invoke();
		}
		else
		{
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				if (PurchaseManager.Instance.IsConnected())
				{
					if (m_ShopData != null)
					{
						ShopManager.Instance.OnBuyItem(m_ShopData.m_ID.ToString(), OnBuyCompleted);
					}
				}
				else
				{
					ShowConnectPopup();
				}
			}
			else
			{
				ShowConnectPopup();
			}
		}
	}

	void ShowConnectPopup()
	{
		WindowManager.Instance.AddWindow(WindowID.ID.ConfirmationPopup, null);
		ConfirmationPopup confirmationPopUpWindow = WindowManager.Instance.GetWindow(WindowID.ID.ConfirmationPopup) as ConfirmationPopup;
		// The message is chosen by reachability at display time: with a network it uses
		// id_ConfirmationPopup_NoInternet, without one id_ConfirmationPopup_LogAndroid.
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			confirmationPopUpWindow.Setup(LocalizationManager.Instance.GetString(LocID.id_Relay_NoConnection_Title)
			                              , LocalizationManager.Instance.GetString(LocID.id_ConfirmationPopup_NoInternet)
			                              , LocalizationManager.Instance.GetString(LocID.id_ConfirmationPopup_Button)
			                              , string.Empty);
		}
		else
		{
			confirmationPopUpWindow.Setup(LocalizationManager.Instance.GetString(LocID.id_Relay_NoConnection_Title)
			                              , LocalizationManager.Instance.GetString(LocID.id_ConfirmationPopup_LogAndroid)
			                              , LocalizationManager.Instance.GetString(LocID.id_ConfirmationPopup_Button)
			                              , string.Empty);
		}
	}

	/// <summary>
	/// Passed to OnBuyItem, so ServerManager's EndLoad runs when the purchase flow completes.
	/// </summary>
	void OnBuyCompleted()
	{
		ServerManager.Instance.EndLoad ();
	}

	void OnClickRestorePurchase()
	{
		ShopManager.Instance.RestoreTransaction();
	}

	void OnLifeFullCallback(int lifeAdded)
	{
		RefreshButton();
	}

	/// <summary>
	/// This method only disables the button and swaps the price text; nothing here re-enables it.
	/// skipads counts as sold once the player has m_SkipAds set. refilllives counts as full once
	/// the life amount reaches the maximum.
	/// </summary>
	public void RefreshButton()
	{
		if (m_ShopData != null)
		{
			if (m_ShopData.m_ID == ShopManager.ItemID.skipads)
			{
				if (PlayerDataManager.Instance.m_MyPlayerInfos.m_SkipAds && m_ShopButton != null)
				{
					m_ShopButton.disabled = true;
					m_Price.text = LocalizationManager.Instance.GetString(LocID.id_Store_Sold);
				}
			}
			if (m_ShopData.m_ID == ShopManager.ItemID.refilllives)
			{
				if (PlayerDataManager.Instance.m_MyPlayerInfos.m_LifeAmount >= LifeManager.Instance.m_MaxLife && m_ShopButton != null)
				{
					m_ShopButton.disabled = true;
					m_Price.text = LocalizationManager.Instance.GetString(LocID.id_Store_Full);
				}
			}
		}
	}
}
