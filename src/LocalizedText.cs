/*
 * Sets a UI label's text once at startup from the localization entry keyed by m_LocalizedId,
 * turning XML-style entities into their characters and each asterisk into a line break.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour {
	public string m_LocalizedId;

	void Start() {
		if (m_LocalizedId == null || m_LocalizedId == string.Empty) {
			return;
		}

		// Legacy Text takes priority; TextMeshProUGUI is written only when no Text component
		// exists.
		Text textComponent = GetComponent<Text>();
		if (textComponent != null) {
			textComponent.text = GetLoc();
			return;
		}

		TMPro.TextMeshProUGUI tmproComponent = GetComponent<TMPro.TextMeshProUGUI>();
		if (tmproComponent != null) {
			tmproComponent.text = GetLoc();
			return;
		}
	}

	private string GetLoc() {
		string textLoc = Singleton<LocalizationManager>.Instance.GetString(m_LocalizedId);
		textLoc = textLoc.Replace("&apos;", "\'");
		textLoc = textLoc.Replace("&amp;", "&");
		textLoc = textLoc.Replace("&quot;", "\"");
		textLoc = textLoc.Replace("&lt;", "<");
		textLoc = textLoc.Replace("&gt;", ">");
		// Example: "Don&apos;t*go" becomes "Don't" and "go" on two lines.
		textLoc = textLoc.Replace("*", "\n");
		return textLoc;
	}
}
