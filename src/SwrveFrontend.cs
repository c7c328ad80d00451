/*
 * Builds a Swrve SDK object at startup when a Swrve API key is configured, attaches message,
 * button and push listeners, and exposes it through SwrveInstance.
 */
using UnityEngine;

public class SwrveFrontend : Singleton< SwrveFrontend >
{
	private SwrveSDK		mo_SDKObj = null;
	
	void Start ()
	{
		string lo_APIKey = PluginPlatformData.Instance.GetData( "Galdavo_Swrve", "APIKey" );

		// With no API key the SDK is never created, so SwrveInstance stays null.
		if ( !string.IsNullOrEmpty( lo_APIKey ) )
		{
			// int.Parse throws if GameID is null or not a whole number.
			int li_GameID = int.Parse( PluginPlatformData.Instance.GetData( "Galdavo_Swrve", "GameID" ) );

			mo_SDKObj = new SwrveSDK();
			mo_SDKObj.GlobalMessageListener = new SwrveMessageListener();
			mo_SDKObj.GlobalCustomButtonListener = new SwrveButtonListener();
			mo_SDKObj.PushNotificationListener = new SwrvePushNotificationListener();
			mo_SDKObj.Init( this, li_GameID, lo_APIKey );
		}
	}
	
	public SwrveSDK SwrveInstance
	{
		get
		{
			return mo_SDKObj;
		}
		// Assignments are ignored; only Start sets the SDK object.
		set
		{
			//do nothing
		}
	}
}
