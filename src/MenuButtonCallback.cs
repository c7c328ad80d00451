/*
 * Provides a component method taking an integer whose body is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonCallback : MonoBehaviour
{
    public void EnableMenuButton(int _type)
    {

    }
}
