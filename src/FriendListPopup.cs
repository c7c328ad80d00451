/*
 * Minimal popup whose only action, BtnClose, closes it with Close(true).
 */
using UnityEngine;


public class FriendListPopup : DaltaZo.Window
{
    private void InitLayout()
    {
    }

    public void BtnClose()
    {
        Close(true);
    }
}
