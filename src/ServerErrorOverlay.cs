/*
 * A dismissable window that shows a server error code and description: Awake blanks both labels,
 * SetError fills them, and Close or the back button closes it.
 */
using UnityEngine;
using TMPro;

public class ServerErrorOverlay : DaltaZo.Window
{
	public TextMeshProUGUI		m_ErrorCode;
	public TextMeshProUGUI		m_ErrorDesc;

	//******************************************************************************************************
	// Initialisation
	//******************************************************************************************************
	protected override void Awake ()
	{
		base.Awake();
		m_ErrorCode.text = string.Empty;
		m_ErrorDesc.text = string.Empty;
	}

	public void SetError(string errorCode, string errorDesc)
	{
		m_ErrorCode.text = errorCode;
		m_ErrorDesc.text = errorDesc;
	}

	public void Close()
	{
		this.Close (true);
	}

	public override bool OnBackButton()
	{
		Close();

		// Returning true reports the back press as handled, after the window has already been
		// closed.
		return true;
	}
}
