/*
 * Shows a timed loading bar while a server request is pending, and all of its work happens in
 * Update. Progress comes from unscaled time counted only while the app has focus, spread over
 * MAX_LOAD_TIME and held at 95% until CloseWindow sets m_Completed. The next Update then fills the
 * bar and closes the window, either at once or half a second later. The fill image and the sliding
 * icon are both redrawn from m_Percent every frame. If TIMEOUT_TIME passes without completion,
 * ServerManager.Instance.EndLoad is called, and the back button never closes the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerWaitOverlay : DaltaZo.Window
{
	//******************************************************************************************************
	// Usefull Components
	//******************************************************************************************************
	[SerializeField]	private Image				m_LoadingImage;
	/// <summary>
	/// This icon slides along x between m_XPosition0 and m_XPosition1 in step with m_Percent.
	/// </summary>
	[SerializeField]	private RectTransform		m_LoadingIcon;
	[SerializeField]	private Text				m_LoadingText;

	//*****************************************************************************************************
	// Internal Variables
	//*****************************************************************************************************
	private float								m_Percent;
	/// <summary>
	/// m_Completed is only set by CloseWindow, and m_Closing makes the completion branch in Update
	/// run only once.
	/// </summary>
	private bool								m_Completed, m_Closing;
	/// <summary>
	/// Counts seconds since Awake, but only the ones that passed while the application had focus.
	/// </summary>
	private float								m_ElapsedTime;
	private Vector3								m_Position;

	//*****************************************************************************************************
	// Serialized Variables
	//*****************************************************************************************************
	[SerializeField]	private float				m_XPosition0, m_XPosition1;
	
	//*****************************************************************************************************
	// Consts
	//*****************************************************************************************************
	private const float							MAX_LOAD_TIME = 15.0f;
	/// <summary>
	/// At 7.5 s the bar is at 50%. From 14.25 s (0.95 × 15) it stays at 95%, and at 30 s the
	/// timeout call starts.
	/// </summary>
	private const float							TIMEOUT_TIME = 30.0f;

	//*****************************************************************************************************
	//*****************************************************************************************************
	//*****************************************************************************************************
	protected override void Awake()
	{
		base.Awake ();

		m_LoadingImage.fillAmount = 0.0f;
		m_LoadingText.text = "Loading...";
		m_ElapsedTime = 0.0f;
		m_Percent = 0.0f;
		// m_Completed is not reset here and relies on its default false.
		m_Closing = false;
	}

	//*****************************************************************************************************
	//*****************************************************************************************************
	//*****************************************************************************************************
	private bool								m_ApplicationHasFocus = true;

	protected override void Update ()
	{
		base.Update ();

		if (m_ApplicationHasFocus == true) {
			// Unscaled time keeps the bar moving even when Time.timeScale is 0.
			m_ElapsedTime += Time.unscaledDeltaTime;
		}

		if ((m_Completed == true) && (m_Closing == false)) {
			m_Closing = true;
			m_Percent = 1.0f;
			// Invoke delays run on scaled time, so with any time scale other than 1 the window
			// closes immediately. At normal speed the full bar stays visible for half a second
			// first.
			if (Time.timeScale != 1.0f) {
				OnLoadCompleted ();
			} else {
				// Invoke looks the method up by its string name, so renaming OnLoadCompleted needs
				// this string changed too.
				Invoke ("OnLoadCompleted", 0.5f);
			}
		} else if ((!m_Closing) && (m_ElapsedTime <= MAX_LOAD_TIME)) {
			// Once elapsed time passes MAX_LOAD_TIME this branch stops, and m_Percent keeps its
			// last value of 0.95.
			m_Percent = Mathf.Clamp (m_ElapsedTime / MAX_LOAD_TIME, 0.0f, 0.95f);
		}

		m_Position = m_LoadingIcon.localPosition;
		// Linear interpolation: with x0 = -100, x1 = 100 and 50% progress, x = 0. The clamp only
		// acts as bounds when m_XPosition0 is not greater than m_XPosition1.
		m_Position.x = Mathf.Clamp (m_XPosition0 + m_Percent * (m_XPosition1 - m_XPosition0), m_XPosition0, m_XPosition1);
		m_LoadingIcon.localPosition = m_Position;

		m_LoadingImage.fillAmount = Mathf.Clamp01 (m_Percent);

		if ((m_Completed == false) && (m_ElapsedTime >= TIMEOUT_TIME)) {
			// This runs every frame while m_Completed stays false past the timeout.
			ServerManager.Instance.EndLoad();
		}
	}

	//*****************************************************************************************************
	//*****************************************************************************************************
	//*****************************************************************************************************
	public void CloseWindow()
	{
		// Only raises the flag; the actual close happens in the next Update.
		m_Completed = true;
	}

	//*****************************************************************************************************
	//*****************************************************************************************************
	//*****************************************************************************************************
	private void OnLoadCompleted()
	{
		// Reached either directly from Update or by name through Invoke.
		Close (true);
	}

	//*****************************************************************************************************
	//*****************************************************************************************************
	//*****************************************************************************************************
	void OnApplicationFocus(bool i_FocusStatus)
	{
		// Unity message; while focus is lost, m_ElapsedTime stops advancing.
		m_ApplicationHasFocus = i_FocusStatus;
	}

	//*****************************************************************************************************
	//*****************************************************************************************************
	//*****************************************************************************************************
	public override bool OnBackButton()
	{
		//Prevent the window to close with this method
		return true;
	}
}
