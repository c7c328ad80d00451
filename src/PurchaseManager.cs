using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using DRAVATRO.MiniJSON;


/// <summary>
/// Purchase manager. Handles In App Purchases
/// </summary>
public class PurchaseManager : Singleton<PurchaseManager>
{
	/// <summary>
	/// Operation states.
	/// </summary>
	public enum OPERATION_STATE
	{
		SUCCESS = 0,	/* < When operation results are Success */
		FAILED,			/* < When operation results are Failed */
		CANCELLED		/* < When operation results are Cancelled */
	};
	
	/// <summary>
	/// Purchase callbaxk method. Use this to receive IAP's information. All calls are handled synchronously after the server returns the expected result
	/// </summary>
	public delegate void Callback( OPERATION_STATE ao_State, string ao_Information, string ao_SndInfo );

	/// <summary>
	/// Restore products callback method. Receives the product ID and transaction ID of each purchased product that has been restored.
	/// </summary>
	public delegate void RestoreCallback( string ao_ProductName, string ao_DeviceTransactionID );

	/// <summary>
	/// Product information which is generally populated after the purcahase manager connection has finished.
	/// </summary>
	public class ProductInformation
	{

		/// <summary>
		/// Internals holders.
		/// </summary>
		protected internal string 			m_ID;
		protected internal string			m_Name;
		protected internal string			m_Description;
		protected internal float			m_Price;
		protected internal string			m_Currency;
		protected internal string			m_CurrencyCode;
		protected internal string			m_FormattedPrice;

		/// <summary>
		/// Every field starts as an empty string rather than null, so GetID().Equals and
		/// GetName().Equals work on a fresh product.
		/// </summary>
		protected internal ProductInformation()
		{
			m_ID 				= String.Empty;
			m_Name				= String.Empty;
			m_Description		= String.Empty;
			m_Price 			= 0.0f;
			m_Currency			= String.Empty;
			m_CurrencyCode 		= String.Empty;
			m_FormattedPrice	= String.Empty;
		}

		/// <summary>
		/// Gets this product's name.
		/// </summary>
		public string GetName()
		{
			return m_Name;
		}

		/// <summary>
		/// Gets this product's ID.
		/// </summary>
		public string GetID()
		{
			return m_ID;
		}

		/// <summary>
		/// Gets this product's description.
		/// </summary>
		public string GetDescription()
		{
			return m_Description;
		}

		/// <summary>
		/// Gets the price of the item (local currency).
		/// <para>Notes:</para>Android: Converted to local currency using a fixed exchange rate.<para> Apple: Obtained from iTunes Connect</para>
		/// </summary>
		/// <returns></returns>
		public float GetPrice()
		{
			return m_Price;
		}

		public string GetPriceDisplayed()
		{
			// The "#.##" format drops the leading zero, so 0.5 would print ".5". Prefixing "0"
			// gives "0.5". A price of 0 formats to an empty string, which gives "0".
			if ( m_Price < 1 )
				return "0" + m_Price.ToString("#.##");
			else 
				return m_Price.ToString("#.##");
		}
		
		/// <summary>
		/// Gets the currency symbol ($ , C, etc..), obtained from the store
		/// </summary>
		/// <returns></returns>
		public string GetCurrencySymbol()
		{
			return m_Currency;
		}
				
		/// <summary>
		/// Gets the currency code (USD, CAD, etc...), obtained from the store
		/// </summary>
		/// <returns></returns>
		public string GetCurrencyCode()
		{
			return m_CurrencyCode;
		}
		
		/// <summary>
		/// Gets the formatted price with currency format.
		/// <para>Notes:</para>Android: Converted to local currency using a fixed exchange rate.<para> Apple: Returned from the store</para>
		/// </summary>
		/// <returns></returns>
		public string GetFormattedPrice()
		{
			return m_FormattedPrice;
		}
	}

	/// <summary>
	/// Purchase information containing all important data regarding a purchase.
	/// </summary>
	public class PurchaseInformation
	{

		/// <summary>
		/// Local ID in the form "Purchase_NNNN", made in TransactionSuccess. The store's own ID is
		/// kept in m_DeviceTransactionID.
		/// </summary>
		protected internal string 							m_TransactionID;
		protected internal string							m_ProductID;
		protected internal int								m_Quantity;
		protected internal string							m_Receipt;
		protected internal ProductInformation 				m_AssociatedProduct;
		protected internal string 							m_DeviceTransactionID;
		protected internal string							m_Payload;
		protected internal string							m_Signature;
		protected internal string							m_PurchaseData;
		protected internal string							m_Token;

		//Other
		protected internal string 							m_OneTimeKey;
		protected internal string							m_OneTimePad;
		protected internal string							m_RandomString;


		/// <summary>
		/// Quantity defaults to 1. The one-time fields are cleared through ResetInternals so
		/// construction and invalidation share one path.
		/// </summary>
		protected internal PurchaseInformation()
		{

			m_TransactionID	 			= String.Empty;
			m_ProductID 				= String.Empty;
			m_Quantity					= 1;
			m_Receipt					= String.Empty;
			m_AssociatedProduct			= null;
			m_DeviceTransactionID		= String.Empty;
			m_Payload					= String.Empty;
			m_Signature					= String.Empty;
			m_PurchaseData				= String.Empty;
			m_Token						= String.Empty;
			
			ResetInternals();
		}

		/// <summary>
		/// Clears the one-time key, pad and random string after a confirmation attempt, so a later
		/// reply cannot be verified against them again.
		/// </summary>
		protected internal void ResetInternals()
		{
			m_OneTimeKey				= String.Empty;
			m_OneTimePad				= String.Empty;
			m_RandomString				= String.Empty;
		}
		

		/// <summary>
		/// Gets the transaction ID.
		/// </summary>
		public string GetTransactionID()
		{
			return m_TransactionID;
		}
		
		/// <summary>
		/// Gets the product ID.
		/// </summary>
		public string GetProductID()
		{
			return m_ProductID;
		}

		/// <summary>
		/// Gets the quantity.
		/// </summary>
		public int GetQuantity()
		{
			return m_Quantity;
		}

		/// <summary>
		/// Gets the associated product information.
		/// </summary>
		public ProductInformation GetAssociatedProduct()
		{
			return m_AssociatedProduct;
		}

		/// <summary>
		/// Gets the device transaction ID.
		/// </summary>
		public string GetDeviceTransactionID()
		{
			return m_DeviceTransactionID;
		}
		
		/// <summary>
		/// Gets the receipt.
		/// </summary>
		public byte[] GetReceipt()
		{
			return new byte[0];			
		}

		public string GetPayload()
		{
			return m_Payload;
		}

		public string GetSignature()
		{
			return m_Signature;
		}

		public string GetPurchaseData()
		{
			return m_PurchaseData;
		}

		public string GetPurchaseToken()
		{
			return m_Token;
		}
	}

	//Server error codes
	private const int								ERROR_TRY_AGAIN_LATER		= 60000;
	private const int								ERROR_INVALID_TRANSACTION	= 60001;
	private const int								ERROR_INVALID_PURCHASE		= 56;
	private const int								ERROR_DUPLICATION			= 9999;
	private const int								REQUEST_NOT_COMPLETED		= 65536;
	private const int								REQUEST_NOT_STARTED			= 131072;

	private List<ProductInformation> 				m_ProductList;
	private List<ProductInformation> 				m_UnknownProductList;
	private List<PurchaseInformation>				m_PurchaseList;
	/// <summary>
	/// Purchases waiting on the validation server. The busy flag is cleared only when this list is
	/// empty.
	/// </summary>
	private List<PurchaseInformation>				m_ConfirmingPurchaseList;
	
	private List<string>							m_InvalidProductIDList;
	
	private Callback								m_CurrentCallback;
	private bool									m_WaitingForResult;
	
	private bool									m_IsConnected;
	
	/// <summary>
	/// Increments once per successful transaction to give each local transaction ID its own number.
	/// </summary>
	private int										m_TransactionCounter;
	
	/// <summary>
	/// Names of restored products, each followed by ';'. RestoreSuccess trims the final ';'.
	/// </summary>
	private string									m_RestoredProductList = String.Empty;
	private PurchaseInformation						mo_ValidatingPurchase;
	private string									m_ValidationServerAddress = String.Empty;

	//Subscribe to this variable to get the products' name and transactionID that have been restored
	public event RestoreCallback					m_RestoreProductEvent;

	private string									m_ClientID = String.Empty;

	/// <summary>
	/// True for a single Purchase, so the callback and busy flag are released after one result.
	/// False while processing pending transactions, so the callback stays for every transaction
	/// until PendingTransactionCompleted.
	/// </summary>
	private bool									m_ResetPurchaseCallback = true;

	//Enable / disable automatic connection
	public bool										m_AutoConnection = true;

		/// <summary>
		/// Start automatically creates the purchase manager,  connects to the store and obtains the list of available products
		/// </summary>
	public void Start()
	{
		// The lists must exist before Connect, because the store handlers write into them.
		m_ProductList				= new List<ProductInformation>();
		m_UnknownProductList		= new List<ProductInformation>();
		m_PurchaseList 				= new List<PurchaseInformation>();
		m_ConfirmingPurchaseList	= new List<PurchaseInformation>();
		m_InvalidProductIDList 		= new List<string>();
		
		m_CurrentCallback 			= null;
		m_WaitingForResult 			= false;
		m_RestoredProductList 		= String.Empty;
		
		m_ClientID 					= PluginPlatformData.Instance.GetData( "Purchases", "ClientID" );
		// An empty address means purchases are accepted without any server check.
		m_ValidationServerAddress 	= PluginPlatformData.Instance.GetData( "Purchases", "ValidationServer" );
		
		if ( ApplicationSettings.GetPlatform() == ApplicationSettings.Platform.Platform_Android &&
		     ApplicationSettings.GetPlatformType() == ApplicationSettings.PlatformType.Type_Android_Google )
		{
			// On Google Android the market ID replaces the configured client ID.
			m_ClientID = ApplicationSettings.GetMarketID();
		}
		
		// Must run before Connect. Without the plugin object, every native call returns false.
		InternalInit();

		if ( m_AutoConnection )
			Connect( null );
	}

	/// <summary>
	/// Determines whether this instance is busy.
	/// </summary>
	public bool IsBusy()
	{
		return m_WaitingForResult;
	}
	
	/// <summary>
	/// Determines whether this instance is connected to the store.
	/// </summary>
	public bool IsConnected()
	{
		return m_IsConnected;
	}
	
	/// <summary>
	/// Connect to the store, this will also retrieve the available products list. 
	/// </summary>
	/// <param name="ao_ConnectionCallback">Callback function</param>
	/// <returns>True upon successful operation, false otherwise</returns>
	public bool Connect( Callback ao_ConnectionCallback )
	{
		// A second Connect while connecting or connected is refused instead of restarting.
		if ( IsBusy() )
			return false;
		if ( IsConnected() )
			return false;
		
		// The callback is set before the native call and cleared if the plugin refuses, so a
		// failed start leaves no stale callback.
		m_CurrentCallback = ao_ConnectionCallback;
		// The GameObject name lets the plugin address this object. The private handlers below are
		// not called from C#; the plugin reaches them by method name, so their names must not
		// change.
		if ( ValnorexPurchaseManager_Init( name, m_ClientID, PluginPlatformData.Instance.GetData( "Purchases", "ProductInfo" ) ) )
		{
			m_WaitingForResult = true;
			return true;
		}

		m_CurrentCallback = null;
		return false;
	}
	
	/// <summary>
	/// Disconnect from the store
	/// </summary>
	/// <returns>True upon successful disconnect, false otherwise</returns>
	public bool Disconnect()
	{
		if ( IsBusy() )
			return false;
		if ( !IsConnected() )
			return false;

		// The local state becomes disconnected even if the plugin reports failure.
		m_IsConnected = false;
		return ValnorexPurchaseManager_Disconnect();
	}

	/// <summary>
	/// Gets the product information by ID.
	/// </summary>
	/// <returns>The product information by ID.</returns>
	/// <param name="ao_ProductID">The product ID.</param>
	/// <param name="ab_ReturnNullProduct">If set to <c>true</c> if the product isn't found returns an empty ProductInformation.</param>
	public ProductInformation GetProductInformationByID( string ao_ProductID, bool ab_ReturnNullProduct = false )
	{
		for ( int i = 0; i < m_ProductList.Count; i++ )
		{
			// Exact, case-sensitive match. The first matching product wins.
			if ( m_ProductList[i].GetID().Equals( ao_ProductID ) )
				return m_ProductList[i];
		}

		// The placeholder is built fresh and is never added to the product list.
		if ( ab_ReturnNullProduct )
		{
			return GetInvalidProductInfo( String.Empty, ao_ProductID );
		}

		return null;
	}
	
	/// <summary>
	/// Gets the product information by name.
	/// </summary>
	/// <returns>The product information by name.</returns>
	/// <param name="ao_ProductName">The product name.</param>
	/// <param name="ab_ReturnNullProduct">If set to <c>true</c> return empty purchase information if the product is not found.</param>
	public ProductInformation GetProductInformationByName( string ao_ProductName, bool ab_ReturnNullProduct = false )
	{
		for ( int i = 0; i < m_ProductList.Count; i++ )
		{
			// Names are unique here because NewProductInformation skips duplicate names.
			if ( m_ProductList[i].GetName().Equals( ao_ProductName ) )
				return m_ProductList[i];
		}

		if ( ab_ReturnNullProduct )
		{
			return GetInvalidProductInfo( ao_ProductName, String.Empty );
		}
		
		return null;
	}
	
	/// <summary>
	/// Gets the available product list once the purchase manager has connected to the store.
	/// </summary>
	/// <returns>A product information type array.</returns>
	public ProductInformation[] GetAvailableProductIDList()
	{
		// ToArray returns a new array, so callers cannot change the internal list.
		return m_ProductList.ToArray();
	}
	
	/// <summary>
	/// Gets the purchases.
	/// </summary>
	/// <returns>Purchase Information type array.</returns>
	public PurchaseInformation[] GetPurchases()
	{
		return m_PurchaseList.ToArray();
	}
	
	/// <summary>
	/// Purchase the specified a product, by its name and quantity.
	/// </summary>
	/// <param name="ao_ProductName">Product name.</param>
	/// <param name="ai_Quantity">Product quantity.</param>
	/// <param name="ao_PurchaseCallback">Purchase callback function.</param>
	public bool Purchase( string ao_ProductName, int ai_Quantity, Callback ao_PurchaseCallback )
	{
		if ( IsBusy() )
			return false;
		if ( !IsConnected() )
			return false;
		// A new purchase is refused while the store still holds unprocessed transactions. Those go
		// through ProcessPendingTransactions.
		if ( HasPendingTransactions() )
			return false;
		if ( !CanMakePurchases() )
			return false;
		
		// Zero or negative quantities become 1.
		if ( ai_Quantity <= 0 ) ai_Quantity = 1;

		ProductInformation loProduct = GetProductInformationByName( ao_ProductName, false );
		if ( loProduct == null )
			return false;
		
		m_CurrentCallback = ao_PurchaseCallback;
		m_ResetPurchaseCallback = true;
		
		// Products are looked up by name, but the plugin is given the store ID.
		if ( ValnorexPurchaseManager_PurchaseProduct( loProduct.GetID(), ai_Quantity ) )
		{
			m_WaitingForResult = true;
			return true;
		}
		
		m_CurrentCallback = null;
		return false;

	}

	/// <summary>
	/// Gets the purchase information based a transaction ID.
	/// </summary>
	/// <returns>The purchase information.</returns>
	/// <param name="ao_TransactionID">Transaction identifier.</param>
	public PurchaseInformation GetPurchaseInformation( string ao_TransactionID )
	{
		for ( int i = 0; i < m_PurchaseList.Count; i++ )
		{
			if ( m_PurchaseList[i].m_TransactionID.Equals( ao_TransactionID ) )
				return m_PurchaseList[i];
		}
		
		return null;
	}
	
	/// <summary>
	/// Restores the transactions.
	/// </summary>
	/// <param name="ao_RestoreCallback">Restore callback function.</param>
	public bool RestoreTransactions( Callback ao_RestoreCallback )
	{
		if ( IsBusy() )
			return false;
		if ( !IsConnected() )
			return false;
		if ( HasPendingTransactions() )
			return false;
		// Unlike Connect, a restore needs a callback, because its result is delivered only through
		// it.
		if ( ao_RestoreCallback == null )
			return false;
		
		m_RestoredProductList = String.Empty;
		m_CurrentCallback = ao_RestoreCallback;
		
		if ( ValnorexPurchaseManager_RestoreTransactions() )
		{
			m_WaitingForResult = true;
			return true;
		}
		
		m_CurrentCallback = null;
		return false;
	}

	/// <summary>
	/// Determines whether this instance has pending transactions.
	/// </summary>
	/// <returns><c>true</c> if this instance has pending transactions; otherwise, <c>false</c>.</returns>
	public bool HasPendingTransactions()
	{
		// Returns false without asking the plugin when not connected.
		if ( !IsConnected() )
			return false;
		return ValnorexPurchaseManager_HasPendingTransactions();
	}

	/// <summary>
	/// Processes the pending transactions.
	/// </summary>
	/// <returns><c>true</c>, if pending transactions was processed, <c>false</c> otherwise.</returns>
	/// <param name="ao_TransactionCallback">Callback function.</param>
	public bool ProcessPendingTransactions( Callback ao_TransactionCallback )
	{
		if ( IsBusy() )
			return false;
		if ( !IsConnected() )
			return false;
		if ( !HasPendingTransactions() )
			return false;
		if ( ao_TransactionCallback == null )
			return false;
		
		if ( !CanMakePurchases() )
			return false;

		m_CurrentCallback = ao_TransactionCallback;
		m_ResetPurchaseCallback = false;
		
		if ( ValnorexPurchaseManager_ProcessPendingTransactions() )
		{
			m_WaitingForResult = true;
			return true;
		}
		
		m_CurrentCallback = null;
		return false;
	}

	/// <summary>
	/// Gets the country locale. Only applies for certain platforms.
	/// </summary>
	public string GetLocaleCountry()
	{
		return ValnorexPurchaseManager_GetLocaleCountry();
	}

	/// <summary>
	/// Generates an 'empty' product.
	/// </summary>
	/// <param name="ao_Name">Product name.</param>
	/// <param name="ao_ID">Product ID.</param>
	private ProductInformation GetInvalidProductInfo( string ao_Name, string ao_ID )
	{
		ProductInformation loProd = new ProductInformation();
		loProd.m_ID = ao_ID;
		loProd.m_Name = ao_Name;
		// Placeholder values for callers that asked for a non-null result. None of them come from
		// the store.
		loProd.m_Price = 5555.55f;
		loProd.m_Currency = "$";
		loProd.m_CurrencyCode = "USD";
		loProd.m_Description = "Invalida product";
		loProd.m_FormattedPrice = "5555.55$";
		
		return loProd;
	}

	/// <summary>
	/// Determines whether this instance can make purchases.
	/// </summary>
	private bool CanMakePurchases()
	{
		// Before attemting purchase the game secret key must be set
		if ( !string.IsNullOrEmpty( m_ValidationServerAddress ) )
		{
			if ( !ValnorexSecurity.IsGameSecretKeySet() || !ValnorexSecurity.IsSystemSecretKeySet() )
			{
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Clears the data.
	/// </summary>
	private void ClearData()
	{
		m_ProductList.Clear();
		m_PurchaseList.Clear();
		m_ConfirmingPurchaseList.Clear();
		
		// Lists are replaced as well as cleared, and the restored names are reset with them.
		m_ProductList				= new List<ProductInformation>();
		m_UnknownProductList		= new List<ProductInformation>();
		m_PurchaseList 				= new List<PurchaseInformation>();
		m_ConfirmingPurchaseList	= new List<PurchaseInformation>();
		m_InvalidProductIDList 		= new List<string>();
		m_RestoredProductList 		= String.Empty;
	}
	
	/// <summary>
	/// Handlers for notifications coming from store (IAB)
	/// </summary>
	/// <param name="ao_State">Connection state.</param>
	private void NewProductListState( string ao_State )
	{
		// "START" begins a fresh product list and marks the manager connected. "END" reports the
		// result and releases the busy flag.
		if ( ao_State.Equals("START") )
		{
			m_ProductList.Clear();
			m_UnknownProductList.Clear();
			m_InvalidProductIDList.Clear();
			m_IsConnected = true;
		}
		else if ( ao_State.Equals("END") )
		{
			if ( m_CurrentCallback != null )
			{
				// Connecting counts as a success only if at least one product arrived.
				if( m_ProductList.Count > 0 )
				{
					m_CurrentCallback( OPERATION_STATE.SUCCESS, String.Empty, String.Empty );
				}
				else
				{
					m_CurrentCallback( OPERATION_STATE.FAILED, "No product information found", String.Empty );
				}
				m_CurrentCallback = null;
			}
			m_WaitingForResult = false;
		}
	}
	
	/// <summary>
	/// Receives an invalid product ID.
	/// </summary>
	/// <param name="ao_ProductID">Product name.</param>
	private void InvalidProductID( string ao_ProductID )
	{
		m_InvalidProductIDList.Add( ao_ProductID );
	}
	
	/// <summary>
	/// Gets received product information.
	/// </summary>
	/// <param name="ao_ProductInformation">Product information.</param>
	private void NewProductInformation( string ao_ProductInformation )
	{
		if ( String.IsNullOrEmpty( ao_ProductInformation ) ) return;
		
		// An entry lacking any of the keys below is dropped without notice.
		var loJSONData = Json.Deserialize( ao_ProductInformation ) as Dictionary<string, object>;
		if ( !loJSONData.ContainsKey( "ID" ) 				|| 
		     !loJSONData.ContainsKey( "Name" ) 				||
		     !loJSONData.ContainsKey( "Price" ) 			||
		     !loJSONData.ContainsKey( "Currency" ) 			||
		     !loJSONData.ContainsKey( "CurrencyCode" ) 		||
		     !loJSONData.ContainsKey( "FormattedCurrency" ) ||
		     !loJSONData.ContainsKey( "Description" ) 
		   ) return;
		
		//Product id validation
		string lo_Name = (string)loJSONData[ "Name" ];
		// Duplicate names are skipped, so the first entry for a name is kept.
		if ( GetProductInformationByName( lo_Name, false ) != null )
		{
			return;
		}
		
		ProductInformation loProduct = new ProductInformation();
		loProduct.m_ID 				= (string)loJSONData[ "ID" ];
		loProduct.m_Name 			= lo_Name;

		object lo_Value = loJSONData[ "Price" ];
		// The parser may hand back a double or a long. Both are stored as float, and any other
		// type fails the cast.
		if ( lo_Value.GetType() == typeof( double ) )
		{
			loProduct.m_Price		= (float)((double)(loJSONData[ "Price" ]));
		}
		else
		{
			loProduct.m_Price		= (long)loJSONData[ "Price" ];
		}

		loProduct.m_Currency		= (string)loJSONData[ "Currency" ];
		loProduct.m_CurrencyCode	= (string)loJSONData[ "CurrencyCode" ];
		loProduct.m_Description 	= (string)loJSONData[ "Description" ];
		loProduct.m_FormattedPrice 	= (string)loJSONData[ "FormattedCurrency" ];

		// Products with an empty name go to a separate list and cannot be found by name.
		if ( String.IsNullOrEmpty( loProduct.m_Name ) ) 
		{
			m_UnknownProductList.Add( loProduct );
		}
		else
		{
			m_ProductList.Add( loProduct );
		}
	}
	
	/// <summary>
	/// Transaction cancelled.
	/// </summary>
	/// <param name="ao_ProductID">Product name.</param>
	private void TransactionCancelled( string ao_ProductID )
	{
		if ( m_CurrentCallback != null )
		{
			// The message is "productID" or "productID:extra". Only the first field is used for
			// the lookup.
			string[] lda_Values = ao_ProductID.Split(':');
			string lo_Extra = String.Empty;
			if ( lda_Values.Length > 1 )
			{
				lo_Extra = lda_Values[1];
			}
			m_CurrentCallback( OPERATION_STATE.CANCELLED, this.GetProductInformationByID( lda_Values[0], false ).GetName(), lo_Extra );
			m_CurrentCallback = null;
		}
		m_WaitingForResult = false;
	}
	
	/// <summary>
	/// Transaction failed.
	/// </summary>
	/// <param name="ao_Error">Error.</param>
	private void TransactionFailed( string ao_Error )
	{
		if ( m_CurrentCallback != null )
		{
			// The message is split on ':'. The first field is the message and the third is the
			// extra. For example, "Error:12:abc" gives "Error" and "abc".
			string[] lda_Values = ao_Error.Split(':');
			string lo_Extra = String.Empty;
			if ( lda_Values.Length > 2 )
			{
				lo_Extra = lda_Values[2];
			}
			m_CurrentCallback( OPERATION_STATE.FAILED, lda_Values[0], lo_Extra );
			m_CurrentCallback = null;
		}
		m_WaitingForResult = false;
	}

	/// <summary>
	/// Transaction success, we are honoring security issues and confirming transactions with our own server for those that handle in-app security, if there is no server validation in place transactions are processed directly
	/// </summary>
	/// <param name="ao_TransactionInformation">Product transaction information</param>
	private void TransactionSuccess( string ao_TransactionInformation )
	{
		if ( m_CurrentCallback != null )
		{
			var loJSONData 								= Json.Deserialize( ao_TransactionInformation ) as Dictionary<string, object>;
			PurchaseInformation loPurchaseInformation 	= new PurchaseInformation();
			
			// The counter is zero-padded to four digits, so 7 becomes "Purchase_0007". Past 9999
			// the number simply grows longer.
			loPurchaseInformation.m_TransactionID 		= "Purchase_" + m_TransactionCounter.ToString("D4");

			m_TransactionCounter++;
			
			loPurchaseInformation.m_ProductID 			= (string)loJSONData[ "ProductID" ];
			// Whole JSON numbers arrive as long, so they are cast through long to int.
			loPurchaseInformation.m_Quantity 			= (int)((long)loJSONData[ "Quantity" ]);
			loPurchaseInformation.m_Receipt 			= (string)loJSONData[ "Receipt" ];
			loPurchaseInformation.m_AssociatedProduct	= GetProductInformationByID( loPurchaseInformation.m_ProductID );
			
			//These are only for Android
			if ( loJSONData.ContainsKey("TransactionID") )
				loPurchaseInformation.m_DeviceTransactionID	= (string)loJSONData["TransactionID"];
			if ( loJSONData.ContainsKey("Signature") )
				loPurchaseInformation.m_Signature = loJSONData["Signature"].ResultToString();
			if ( loJSONData.ContainsKey("Payload") )
				loPurchaseInformation.m_Payload = loJSONData["Payload"].ResultToString();
			//Store data is saved only to have more information in the future
			if ( loJSONData.ContainsKey("Data") )
				loPurchaseInformation.m_PurchaseData = loJSONData["Data"].ResultToString();
			if ( loJSONData.ContainsKey("Token") )
				loPurchaseInformation.m_Token = loJSONData["Token"].ResultToString();
			
			if ( !String.IsNullOrEmpty( m_ValidationServerAddress ) )
			{
				// This value does not contact the server and continues on the direct path below.
				if ( m_ValidationServerAddress == "IAPValidation" )
				{
					mo_ValidatingPurchase = loPurchaseInformation;
				}
				else
				{
					//We do not want to overload the networks and try to confirm all the purchases at the same time, instead we will confirm one at a time and move to the next until one at a time
					m_ConfirmingPurchaseList.Add( loPurchaseInformation );
					// The transaction ID is passed as user data, so the reply can find this entry
					// through GetConfirmingPurchase. The callback, store confirmation and busy
					// flag are then handled by the server replies.
					ServerRequestManager.Instance.SendRequest( "getonetimepad", null, m_ValidationServerAddress, GetOneTimePadRequest, loPurchaseInformation.GetTransactionID() );
					return;
				}
			}

			mo_ValidatingPurchase = null;
			m_PurchaseList.Add( loPurchaseInformation );
			
			if ( m_CurrentCallback != null )
			{
				//Notify a transaciton has been donde succesfully, allow the client to record it
				m_CurrentCallback( OPERATION_STATE.SUCCESS, loPurchaseInformation.m_TransactionID, String.Empty );
				//We only reset the callback when we are expecting a single purchase confirmation, when we are retrieving transactions we don't want to reset it
				if ( m_ResetPurchaseCallback )
				{
					m_CurrentCallback = null;
				}
			}
			
			//Confirm with the store the transaction has been processed successfully
			ValnorexPurchaseManager_FinishTransaction( loPurchaseInformation.m_Receipt );

			//If we are confirming a a purchase outside an update or the user actually sent a request to make a purchase, then wait for validation to end to allow other purchases - if not , leave the operation in progress
			if ( m_ResetPurchaseCallback )
			{
				m_WaitingForResult = false;
			}
		}
	}
	
	/// <summary>
	/// Receives the validation results
	/// </summary>
	/// <param name="ab_Success">Validation result</param>
	/// <param name="ao_Message">Validation message</param>
	private void ReceiptVerificationCompletionHandler( bool ab_Success, int ai_Code, string ao_Name, string ao_Message )
	{
		// Expects mo_ValidatingPurchase to be set. The store transaction is finished whether
		// validation passed or failed.
		if ( ab_Success )
		{
			m_PurchaseList.Add( mo_ValidatingPurchase );
			if ( m_CurrentCallback != null )
			{
				m_CurrentCallback( OPERATION_STATE.SUCCESS, mo_ValidatingPurchase.m_TransactionID, String.Empty );
				if ( m_ResetPurchaseCallback )
				{
					m_CurrentCallback = null;
				}
			}
		}
		else
		{
			if ( m_CurrentCallback != null )
			{
				m_CurrentCallback( OPERATION_STATE.FAILED, ao_Message, String.Empty );
				if ( m_ResetPurchaseCallback )
				{
					m_CurrentCallback = null;
				}
			}
		}

		ValnorexPurchaseManager_FinishTransaction( mo_ValidatingPurchase.m_Receipt );
		if ( m_ResetPurchaseCallback )
		{
			m_WaitingForResult = false;
		}

		mo_ValidatingPurchase = null;
	}
	
	public void Receive( string ao_ResponseFromLibrary )
	{
	}

	//Generate a random uppercase string of the specified length.
	private string GenerateRandomString( int ai_Length ) 
	{
		StringBuilder loBuilder = new StringBuilder();
		using ( RNGCryptoServiceProvider loRandom = new RNGCryptoServiceProvider() )
		{
			byte[] lda_Byte = new byte[1];
			char lc_Char;
			for (int i = 0; i < ai_Length; i++)
			{
				do
				{
					// Bytes from 234 up are rejected because 234 is 9 × 26. Keeping only 0–233
					// makes every letter equally likely after % 26.
					loRandom.GetBytes( lda_Byte );
				}
				while ( lda_Byte[0] >= 234 );
				// For example, byte 27 gives 27 % 26 = 1, which is 'B'.
				lc_Char = (char)( 'A' + ( lda_Byte[0] % 26 ) );
				loBuilder.Append(lc_Char);
			}
		}
		
		return loBuilder.ToString();
	}

	private void GetOneTimePadRequest( int ai_RequestResultCode, Dictionary<string, object> ao_RequestData, object ao_UserData )
	{
		// The user data is the transaction ID. Replies for entries no longer queued are ignored.
		PurchaseInformation loPurchaseInformation = GetConfirmingPurchase( (string)ao_UserData );
		if ( loPurchaseInformation == null ) return;
		
		string lo_ErrorMessage = loPurchaseInformation.GetProductID() + " (Unknown OneTimePad error)";
		if ( ai_RequestResultCode == ServerRequestManager.SUCCESS )
		{
			try
			{
				loPurchaseInformation.m_OneTimeKey = (string)ao_RequestData[ "onetimekey" ];
				loPurchaseInformation.m_OneTimePad = (string)ao_RequestData[ "onetimepad" ];

				loPurchaseInformation.m_RandomString = GenerateRandomString( 8 );
				
				var loRequestData = new Dictionary<string, object>();
				
				ProductInformation loProduct = loPurchaseInformation.GetAssociatedProduct();
				
				// Only the last dot-separated part is sent. For example, "com.game.gems100"
				// becomes "gems100".
				string [] lda_ProductCodes = loProduct.GetID().Split( '.' );
				string lo_ID = lda_ProductCodes[ lda_ProductCodes.Length - 1 ];
			
				loRequestData.Add( "itemid", lo_ID );
				loRequestData.Add( "price", loProduct.GetPrice().ToString() );
				loRequestData.Add( "currency", loProduct.GetCurrencyCode() );
				loRequestData.Add( "rand", loPurchaseInformation.m_RandomString );
				loRequestData.Add( "key", loPurchaseInformation.m_OneTimeKey );

				// Joined with '-' in this order:
				// device-item-price-currency-receipt-platform-rand-pad. The server must build the
				// same string for the validation to match.
				string lo_Values = ServerRequestManager.GetSafeDeviceID();
				lo_Values = lo_Values + "-" + lo_ID;
				lo_Values = lo_Values + "-" + loProduct.GetPrice().ToString();
				lo_Values = lo_Values + "-" + loProduct.GetCurrencyCode();
				lo_Values = lo_Values + "-" + loPurchaseInformation.m_Receipt;
				lo_Values = lo_Values + "-" + ApplicationSettings.GetGenericPlatformName().ToLower();
				
				lo_Values = lo_Values + "-" + loPurchaseInformation.m_RandomString;
				lo_Values = lo_Values + "-" + loPurchaseInformation.m_OneTimePad;
				
				loRequestData.Add( "validation", ValnorexSecurity.CreateValidation( lo_Values ) );
				loRequestData.Add( "ostype", ApplicationSettings.GetGenericPlatformName().ToLower() );
				loRequestData.Add( "receipt", loPurchaseInformation.m_Receipt );
				
				// The next step is PurchaseValidation, tagged with the same transaction ID.
				ServerRequestManager.Instance.SendRequest( "purchase", loRequestData, m_ValidationServerAddress, PurchaseValidation, loPurchaseInformation.GetTransactionID() );
				return;
			}
			catch ( Exception loException )
			{
				lo_ErrorMessage = loPurchaseInformation.GetProductID() + "(System OneTimePad exception: " + loException.Message + " )";
			}
		}
		else if ( ao_RequestData.ContainsKey( ServerRequestManager.KEY_ERROR_ID ) && ao_RequestData[ ServerRequestManager.KEY_ERROR_ID ] != null )
		{
			// Only these two codes carry a readable message in KEY_ERROR_INFO. Other codes keep
			// the default message.
			int li_ErrorCode = (int )ao_RequestData[ ServerRequestManager.KEY_ERROR_ID ].ResultToInt();
			if ( li_ErrorCode == REQUEST_NOT_COMPLETED || li_ErrorCode == REQUEST_NOT_STARTED )
			{
				lo_ErrorMessage = ( string )ao_RequestData[ ServerRequestManager.KEY_ERROR_INFO ];
			}
		}

		//We perform validation when downloading transactions so a validation request failed remove it from the list
		m_ConfirmingPurchaseList.Remove( loPurchaseInformation );

		//Invalidate all fields so in case someone tries to confirm it twice it won't
		loPurchaseInformation.ResetInternals();

		if ( m_CurrentCallback != null )
		{
			m_CurrentCallback( OPERATION_STATE.FAILED, lo_ErrorMessage, String.Empty );
			if ( m_ResetPurchaseCallback )
			{
				m_CurrentCallback = null;
			}
		}
		
		//Stop waiting once no receipts are being verified
		if ( m_ConfirmingPurchaseList.Count == 0 )
		{
			m_WaitingForResult = false;
		}
	}

	private void PurchaseValidation( int ai_RequestResultCode, Dictionary<string, object> ao_RequestData, object ao_UserData )
	{
		//The received UserData is expected to be the transaction ID, so look for a transaction
		PurchaseInformation loPurchaseInformation = GetConfirmingPurchase( (string)ao_UserData );
		if ( loPurchaseInformation == null ) return;
		
		OPERATION_STATE lo_State	= OPERATION_STATE.FAILED;
		string lo_Message			= loPurchaseInformation.GetProductID() + " (Unknown error)";
		bool lb_Confirm = false;
		
		//We remove it from the confirm queue list in case we have received a duplicated response, we don't want to call the callback again or have requests hanging like zombies
		m_ConfirmingPurchaseList.Remove( loPurchaseInformation );
		
		if ( ai_RequestResultCode == ServerRequestManager.SUCCESS )
		{
			try
			{
				// The server signs its own fields, and the locally kept random string and pad are
				// appended. A reply verifies only if it was made for this request.
				string lo_Signature = (string)ao_RequestData["signature"];
				string lo_Values = ao_RequestData["device_id"].ResultToString();
				lo_Values = lo_Values + "-" + ao_RequestData["product_id"].ResultToString();
				lo_Values = lo_Values + "-" + ao_RequestData["transaction_id"].ResultToString();
				
				lo_Values = lo_Values + "-" + loPurchaseInformation.m_RandomString;
				lo_Values = lo_Values + "-" + loPurchaseInformation.m_OneTimePad;
				
				string lo_CalculatedSignature = ValnorexSecurity.CreateValidation( lo_Values );
				
				if ( lo_CalculatedSignature.Equals( lo_Signature ) )
				{
					m_PurchaseList.Add( loPurchaseInformation );
					lo_State		= OPERATION_STATE.SUCCESS;
					lo_Message		= loPurchaseInformation.m_TransactionID;
				}
				else
				{
					lo_State		= OPERATION_STATE.FAILED;
					lo_Message		= loPurchaseInformation.GetProductID() + " (Invalid signature)";
				}
				
				// Both a verified and a rejected signature finish the store transaction. An
				// exception leaves it pending.
				lb_Confirm 	= true;
			}
			catch ( Exception loException )
			{
				lo_State		= OPERATION_STATE.FAILED;
				lo_Message		= loPurchaseInformation.GetProductID() + "(System exception: " + loException.Message + " )";
			}
		}
		else if ( ao_RequestData.ContainsKey( ServerRequestManager.KEY_ERROR_ID ) && ao_RequestData[ ServerRequestManager.KEY_ERROR_ID ] != null )
		{
			int li_ErrorCode = (int )ao_RequestData[ ServerRequestManager.KEY_ERROR_ID ].ResultToInt();
			switch ( li_ErrorCode )
			{
				// The store transaction is not finished, so it stays pending and can be retried.
				case ERROR_TRY_AGAIN_LATER 			:
					//We will retry later on. This will leave the transaction pending but also confirmable
					lo_Message		= "Try again later";
					break;
				case ERROR_INVALID_TRANSACTION		:
				case ERROR_INVALID_PURCHASE			:
					//Finish this transaction, we don't want it to show up again
					lo_Message		= loPurchaseInformation.GetProductID() + " (Invalid transaction)";
					lb_Confirm 		= true;
					break;
				case REQUEST_NOT_COMPLETED : 
				case REQUEST_NOT_STARTED 	:
					lo_Message 		= ( string )ao_RequestData[ ServerRequestManager.KEY_ERROR_INFO ];
					break;
				case ERROR_DUPLICATION 		: //Duplication
					lo_Message		= loPurchaseInformation.GetProductID() + " (Duplication)";
					lb_Confirm 		= true;
					break;
				// Unknown codes keep "(Unknown error)" and leave the transaction unfinished.
				default :
					break;
			}
		}
		
		// Must come after the signature check, which reads the random string and pad that this
		// clears.
		loPurchaseInformation.ResetInternals();
		
		// Only finished transactions are dropped by the store. The others return as pending
		// transactions.
		if ( lb_Confirm )
		{
			ValnorexPurchaseManager_FinishTransaction( loPurchaseInformation.m_Receipt );
		}
		
		//Report the validation results back only if a callback has been set
		if ( m_CurrentCallback != null )
		{
			m_CurrentCallback( lo_State, lo_Message, String.Empty );
			if ( m_ResetPurchaseCallback )
			{
				m_CurrentCallback = null;
			}
		}
		
		//We will only stop waiting for transactions when there are no receipts being verified
		if ( m_ConfirmingPurchaseList.Count == 0 )
		{
			m_WaitingForResult = false;
		}
	}


	/// <summary>
	/// Iterating, when transactions are restored succesfully
	/// </summary>
	/// <param name="ao_Empty">Ao_ empty.</param>
	private void RestoreSuccess( string ao_Empty )
	{
		if ( m_CurrentCallback != null )
		{
			//Do not use ; at the end of the list
			if ( m_RestoredProductList.Length > 1 )
				m_RestoredProductList		= m_RestoredProductList.Substring( 0, m_RestoredProductList.Length - 1 );

			m_CurrentCallback( OPERATION_STATE.SUCCESS, m_RestoredProductList, String.Empty );
			m_CurrentCallback = null;
		}
		m_WaitingForResult = false;
	}

	/// <summary>
	/// End of restore transactions, when transactions could not be restored for some reason.
	/// </summary>
	/// <param name="ao_Error">Error description.</param>
	private void RestoreError( string ao_Error )
	{
		if ( m_CurrentCallback != null )
		{
			m_CurrentCallback( OPERATION_STATE.FAILED, ao_Error, String.Empty );
			m_CurrentCallback = null;
		}

		m_WaitingForResult = false;
	}
	
	/// <summary>
	/// Restore a transaction
	/// </summary>
	/// <param name="ao_TransactionJSON">Transaction summary on JSON</param>
	private void RestoredTransaction( string ao_TransactionJSON )
	{
		var loJSONData 		= Json.Deserialize( ao_TransactionJSON ) as Dictionary<string, object>;
		string ao_ProductID = (string)loJSONData[ "ProductID" ];
		
		ProductInformation loAssociatedProduct 	= GetProductInformationByID( ao_ProductID );
		// Transactions for products not in the list are skipped entirely, including the event.
		if ( loAssociatedProduct != null )
		{
			//Allow more than one purchase of these products
			m_RestoredProductList	= m_RestoredProductList + loAssociatedProduct.GetName() + ';';
			
			//Let know which transactions have been restored
			if ( m_RestoreProductEvent != null )
			{
				string lo_TransactionID = String.Empty;
				// The transaction ID is empty when the store data has none.
				if ( loJSONData.ContainsKey("TransactionID") )
					lo_TransactionID = (string)loJSONData["TransactionID"];

				m_RestoreProductEvent( loAssociatedProduct.GetName(), lo_TransactionID );
			}
		}
	}
	
	/// <summary>
	/// Used when retrieving transactions.
	/// </summary>
	/// <returns>The confirming purchase.</returns>
	/// <param name="ao_TransactionID">Transaction identifier.</param>
	private PurchaseInformation GetConfirmingPurchase( string ao_TransactionID )
	{
		for ( int i = 0; i < m_ConfirmingPurchaseList.Count; i++ )
		{
			if ( m_ConfirmingPurchaseList[i].m_TransactionID.Equals( ao_TransactionID ) )
				return m_ConfirmingPurchaseList[i];
		}

		return null;
	}
	
	/// <summary>
	/// Handle end of transaction from pending transactions.
	/// </summary>
	/// <param name="ao_Empty">Argument.</param>
	private void PendingTransactionCompleted( string ao_Empty )
	{
		//If we are done processing pending transactions we need to reset the wait for result flag
		if ( m_ConfirmingPurchaseList.Count == 0 )
		{
			m_WaitingForResult = false;
		}
	}
	
	//Platform clases initialization
	
	private AndroidJavaObject m_PurchasesManager;
	
	/// <summary>
	/// The internal initialize.
	/// </summary>
	void InternalInit()
	{
		// The plugin object is fetched once and reused. If it stays null, every wrapper below
		// returns false or an empty string.
		if ( m_PurchasesManager == null )
		{
			using ( AndroidJavaClass purchasePluginClass = new AndroidJavaClass( "com.Galdavo.PurchasesManager" ) )
			{
				m_PurchasesManager = purchasePluginClass.CallStatic<AndroidJavaObject>( "GetInstance" );
			}
		}
	}
	
	/// <summary>
	/// Init in the PurchasesManager on Java side.
	/// </summary>
	/// <returns><c>true</c>, if the manager was initialized, <c>false</c> otherwise.</returns>
	/// <param name="ao_ManagerObjName">Manager object name.</param>
	/// <param name="ao_ClientID">Client ID.</param>
	/// <param name="ao_JSONProductIDList">JSON product ID list.</param>
	bool ValnorexPurchaseManager_Init( string ao_ManagerObjName, string ao_ClientID, string ao_JSONProductIDList )
	{
		if ( m_PurchasesManager != null )
		{
			return m_PurchasesManager.Call<bool>( "ValnorexPurchaseManager_Init", ao_ManagerObjName, ao_ClientID, ao_JSONProductIDList );
		}
		
		return false;
	}
	
	/// <summary>
	/// Are purchases allowed
	/// </summary>
	bool ValnorexPurchaseManager_IsEnabled()
	{
		if ( m_PurchasesManager != null )
		{
			return m_PurchasesManager.Call<bool>( "ValnorexPurchaseManager_IsEnabled" );
		}
		
		return false;
	}
	
	/// <summary>
	/// Disconnect from Google Play
	/// </summary>
	bool ValnorexPurchaseManager_Disconnect()
	{
		if ( m_PurchasesManager != null )
		{
			return m_PurchasesManager.Call<bool>( "ValnorexPurchaseManager_Disconnect" );
		}
		
		return false;
	}
	
	/// <summary>
	/// Are we connected to the store
	/// </summary>
	bool ValnorexPurchaseManager_IsLoggedIn()
	{
		if ( m_PurchasesManager != null )
		{
			return m_PurchasesManager.Call<bool>( "ValnorexPurchaseManager_IsLoggedIn" );
		}
		
		return false;
	}
	
	/// <summary>
	/// Restore transactions
	/// </summary>
	bool ValnorexPurchaseManager_RestoreTransactions()
	{
		if ( m_PurchasesManager != null )
		{
			return m_PurchasesManager.Call<bool>( "ValnorexPurchaseManager_RestoreTransactions" );
		}
		
		return false;
	}
	
	/// <summary>
	/// Purchase the specified product id of quantity.
	/// </summary>
	/// <param name="ao_ProductID">Product ID.</param>
	/// <param name="ai_Quantity">Quantity.</param>
	bool ValnorexPurchaseManager_PurchaseProduct( string ao_ProductID, int ai_Quantity )
	{
		if ( m_PurchasesManager != null )
		{
			return m_PurchasesManager.Call<bool>( "ValnorexPurchaseManager_PurchaseProduct", ao_ProductID, ai_Quantity );
		}
		
		return false;
	}

	/// <summary>
	/// Are there any transactions waiting for processing.
	/// </summary>
	bool ValnorexPurchaseManager_HasPendingTransactions()
	{
		if ( m_PurchasesManager != null )
		{
			return m_PurchasesManager.Call<bool>( "ValnorexPurchaseManager_HasPendingTransactions" );
		}
		
		return false;
	}
	
	/// <summary>
	/// Process next pending transactions if any.
	/// </summary>
	bool ValnorexPurchaseManager_ProcessPendingTransactions()
	{
		if ( m_PurchasesManager != null )
		{
			return m_PurchasesManager.Call<bool>( "ValnorexPurchaseManager_ProcessPendingTransactions" );
		}
		
		return false;
	}
	
	/// <summary>
	/// Confirm the transaction was correctly processed.
	/// </summary>
	/// <param name="ao_Receipt">Transaction receipt.</param>
	bool ValnorexPurchaseManager_FinishTransaction( string ao_Receipt )
	{
		if ( m_PurchasesManager != null )
		{
			return m_PurchasesManager.Call<bool>( "ValnorexPurchaseManager_FinishTransaction", ao_Receipt );
		}
		
		return false;
	}

	/// <summary>
	/// Gets the store locale country.
	/// </summary>
	string ValnorexPurchaseManager_GetLocaleCountry()
	{
		if ( m_PurchasesManager != null )
		{
			return m_PurchasesManager.Call<string>( "ValnorexPurchaseManager_GetLocaleCountry" );
		}
		
		return String.Empty;
	}
}
