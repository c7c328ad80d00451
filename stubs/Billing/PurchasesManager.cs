// Stand-in for the store plugin com.Galdavo.PurchasesManager (the Java billing plugin PurchaseManager reaches through
// AndroidJavaClass): a billing service that knows the products of the list it is handed, with the names and prices of its
// own data file (Billing/Products.json), and answers by messages to the manager's object, as the plugin does. It answers
// unpaid: nothing is pending and a restore restores nothing.
using System.IO;
using System.Text.Json.Nodes;
using com.unity3d.player;

namespace com.Galdavo
{
	public class PurchasesManager
	{
		private static PurchasesManager m_Instance;

		private string m_ManagerObject;

		public static PurchasesManager GetInstance()
		{
			return m_Instance ?? (m_Instance = new PurchasesManager());
		}

		// The product ID list is a JSON array; each ID the data file knows comes back as a product, the others as invalid.
		public bool ValnorexPurchaseManager_Init(string i_ManagerObject, string i_ClientID, string i_ProductIDList)
		{
			m_ManagerObject = i_ManagerObject;
			JsonNode products = JsonNode.Parse(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Billing", "Products.json")));
			UnityPlayer.UnitySendMessage(m_ManagerObject, "NewProductListState", "START");
			foreach (JsonNode id in JsonNode.Parse(string.IsNullOrEmpty(i_ProductIDList) ? "[]" : i_ProductIDList).AsArray())
			{
				JsonNode product = products["Products"][(string)id];
				if (product == null)
				{
					UnityPlayer.UnitySendMessage(m_ManagerObject, "InvalidProductID", (string)id);
					continue;
				}
				double price = (double)product["Price"];
				JsonObject information = new JsonObject
				{
					["ID"] = (string)id, ["Name"] = (string)product["Name"], ["Description"] = (string)product["Description"], ["Price"] = price,
					["Currency"] = (string)products["Currency"], ["CurrencyCode"] = (string)products["CurrencyCode"],
					["FormattedCurrency"] = (string)products["Currency"] + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),
				};
				UnityPlayer.UnitySendMessage(m_ManagerObject, "NewProductInformation", information.ToJsonString());
			}
			UnityPlayer.UnitySendMessage(m_ManagerObject, "NewProductListState", "END");
			return true;
		}

		public bool ValnorexPurchaseManager_HasPendingTransactions()
		{
			return false;
		}

		public bool ValnorexPurchaseManager_RestoreTransactions()
		{
			UnityPlayer.UnitySendMessage(m_ManagerObject, "RestoreSuccess", string.Empty);
			return true;
		}
	}
}
