using UnityEngine;

// The shared sprites the friend game screens pick from.
public class SpriteManager : Singleton<SpriteManager>
{
	public Sprite m_EventStatusIconPlayActive_Sprite;
	public Sprite m_EventStatusIconPlayInactive_Sprite;
	public Sprite m_EventStatusIconChestActive_Sprite;
	public Sprite m_EventStatusIconTrophyActive_Sprite;
	public Sprite m_EventStatusIconTrophyInactive_Sprite;
	public Sprite m_MapActive_Sprite;
	public Sprite m_MapInactive_Sprite;
}
