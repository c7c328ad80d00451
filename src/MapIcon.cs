/*
 * A map marker that shows a texture on a RawImage. It switches between SpriteManager's active and
 * inactive map sprites, shows or hides its container, and reads and writes its local position.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapIcon : MonoBehaviour
{

    public RawImage m_ProfilePic;
    public GameObject m_Container;
    public Image m_Visual;
    public GameObject m_LocUnknown;

    /// <summary>
    /// Also resets the marker to the parent's origin at unit scale, so SetPosition has to be called
    /// afterwards to place it.
    /// </summary>
    public void SetImage(Texture2D i_Tex)
    {
        m_ProfilePic.texture = i_Tex;
        transform.localPosition = new Vector2(0, 0);
        transform.localScale = Vector3.one;
    }

    public void SetActiveVisual(bool i_Active)
    {
        m_Visual.sprite = i_Active ? Singleton<SpriteManager>.Instance.m_MapActive_Sprite : Singleton<SpriteManager>.Instance.m_MapInactive_Sprite;
    }

    public void Show(bool i_Show)
    {
        m_Container.SetActive(i_Show);
    }

    public void SetPosition(Vector2 i_Pos)
    {
        transform.localPosition = i_Pos;
    }

    public Vector2 GetPosition()
    {
        return new Vector2(transform.localPosition.x, transform.localPosition.y);
    }

}
