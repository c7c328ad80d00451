/*
 * Declares a window type that adds nothing to its Window base.
 */
using UnityEngine;
using DaltaZo;

public class InputLockWindow : Window
{
}
