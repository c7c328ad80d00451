using System;
using DaltaZo;
using UnityEngine;

// The launcher scene's object: starts the game with the splash window and watches the connection.
public class ApplicationManager : Singleton<ApplicationManager>
{
	public Action m_ConnectionCallback;
	public Action m_DisconnectionCallback;

	public bool doPlayTitleAnim = false;
	public bool doGetMyPlayerSuccess = false;

	private void Start()
	{
		WindowManager.Instance.AddWindow(WindowID.ID.SplashWindow);
	}

	public void EndStreak(Action i_OnAdClosed)
	{
		if (i_OnAdClosed != null)
		{
			i_OnAdClosed();
		}
	}
}
