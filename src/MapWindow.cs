using DaltaZo;

// Where a friend game's players are, on a map.
public class MapWindow : Window
{
	public void Setup(FriendGamePanel i_Panel) { }
}
