using System.Globalization;
using DaltaZo;
using TMPro;
using UnityEngine;

// The world map with a pin (MapIcon) at each player's place: the players of a friend game (Setup), else the player
// and the friends. The pin of the one who plays now is the active one. Closing it goes back to the friend games.
public class MapWindow : Window
{
	[SerializeField] private TextMeshProUGUI	m_TitleTxt = null;
	[SerializeField] private RectTransform	m_Map = null;
	[SerializeField] private MapIcon		m_IconTemplate = null;

	private FriendGamePanel	m_Panel;

	private void Start()
	{
		m_TitleTxt.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Map_Title);

		if (m_Panel == null)
		{
			PlayerDataManager.PlayerInfos me = Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos;
			AddIcon(me.m_ProfilePic, me.m_City, me.m_Latitude, me.m_Longitude, true);
			foreach (PlayerDataManager.PlayerInfos friend in Singleton<PlayerDataManager>.Instance.m_FriendsInfos)
			{
				AddIcon(friend.m_ProfilePic, friend.m_City, friend.m_Latitude, friend.m_Longitude, false);
			}
		}
	}

	public void Setup(FriendGamePanel i_Panel)
	{
		m_Panel = i_Panel;
		foreach (GameDataManager.GameInfos.UsersInfos user in i_Panel.m_GameInfos.m_UsersInfos)
		{
			double latitude;
			double longitude;
			// A value that does not parse leaves 0, so a user with a city but no readable place
			// gets a pin at the map's middle. The invariant culture keeps "48.5" readable on
			// devices with comma decimals.
			double.TryParse(user.m_Infos[GameDataManager.TokenLatitude], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude);
			double.TryParse(user.m_Infos[GameDataManager.TokenLongitude], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude);
			// Only the user whose Facebook id is the game's m_ToFacebookID is shown active.
			AddIcon(user.GetExistingTexture(), user.m_Infos[GameDataManager.TokenCity], latitude, longitude,
				user.m_Infos[GameDataManager.TokenFacebookID] == i_Panel.m_GameInfos.m_ToFacebookID);
		}
	}

	// A place with no city is unknown: its pin stays in the middle with the unknown mark.
	private void AddIcon(Texture2D i_Picture, string i_City, double i_Latitude, double i_Longitude, bool i_Active)
	{
		MapIcon icon = Instantiate(m_IconTemplate.gameObject).GetComponent<MapIcon>();
		icon.transform.SetParent(m_Map, false);
		// The template may be kept inactive in the scene, so each copy is switched on here.
		icon.gameObject.SetActive(true);
		icon.SetImage(i_Picture);
		icon.SetActiveVisual(i_Active);

		bool known = !string.IsNullOrEmpty(i_City);
		icon.m_LocUnknown.SetActive(!known);
		if (known)
		{
			// Longitude -180..180 spans the map's width and latitude -90..90 its height. For
			// example, longitude 90 and latitude 45 on an 800×400 map give (200, 100).
			icon.SetPosition(new Vector2((float)(i_Longitude / 180.0) * m_Map.rect.width / 2f, (float)(i_Latitude / 90.0) * m_Map.rect.height / 2f));
		}
	}

	private void OnClickBack()
	{
		Close(false);
	}

	protected override void StateOutro_Exit()
	{
		// The friend games window is asked for before the base exit.
		Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.FriendGameWindow);
		base.StateOutro_Exit();
	}
}
