/*
 * Shows one player's picture, name and score as a row in a scrolling list, and fades the row by
 * how far it sits from the list's middle. Setup stores the row index and the ScrollRectHelper,
 * fills the texts and starts the picture download. After that, Update asks the helper for this
 * index's distance every frame and turns it into canvas-group alphas. Before Setup runs the helper
 * is null, so Update does nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RelayDetailPanel : MonoBehaviour
{

	public const float TEXT_ALPHA_MIN = 0.0f;
	public const float TEXT_ALPHA_MAX = 1.0f;
	/// <summary>
	/// Icons never fade below half opacity, while text can disappear completely.
	/// </summary>
	public const float ICON_ALPHA_MIN = 0.5f;
	public const float ICON_ALPHA_MAX = 1.0f;

	[SerializeField] 	private RawImage			m_PlayerIcon 		= null;
	[SerializeField] 	private TextMeshProUGUI		m_PlayerInfo 		= null;
	[SerializeField] 	private TextMeshProUGUI		m_PlayerScore 		= null;
	[SerializeField] 	private GameObject			m_Separator 		= null;

	[SerializeField]	private CanvasGroup			m_TextCanvasGroup	= null;
	[SerializeField]	private CanvasGroup			m_IconCanvasGroup	= null;

	private GameDataManager.GameInfos.UsersInfos		m_UserInfo 			= null;

	private GameDataManager.GameInfos 					m_GameInfo 			= null;
    private ScrollRectHelper							m_ScrollRectHelper	= null;

    private int 										m_Index				= 0;

    private void Awake()
    {
		m_PlayerInfo.text = string.Empty;
		m_PlayerScore.text = string.Empty;
    }

	private void Update()
	{
		UpdateScoreSize();
	}

	void UpdateScoreSize()
	{
		if (m_ScrollRectHelper != null)
		{
			float distance = m_ScrollRectHelper.PanelDistanceFromMiddle(m_Index);
			PanelDistanceFromMiddle(distance);
		}
	}

	void PanelDistanceFromMiddle(float distance)
    {
        // Alpha falls linearly with distance. At 0.3 both groups get 0.7. At 0.8 text gets 0.2
        // while the icon clamps to 0.5. At 1.5 the value is -0.5, so text is 0 and the icon stays
        // at 0.5.
        float value = 1.0f - (distance / 1.0f);
        m_TextCanvasGroup.alpha = Mathf.Clamp(value, TEXT_ALPHA_MIN, TEXT_ALPHA_MAX);
        m_IconCanvasGroup.alpha = Mathf.Clamp(value, ICON_ALPHA_MIN, ICON_ALPHA_MAX);
    }

	public void Setup(int index, GameDataManager.GameInfos.UsersInfos userInfo , GameDataManager.GameInfos gameInfo , ScrollRectHelper scrollRectHelper)
	{
        m_ScrollRectHelper = scrollRectHelper;
		m_Index = index;
		m_UserInfo = userInfo;
		m_GameInfo = gameInfo;

		m_Separator.SetActive(index == 0 ? false : true);
        // The "pictureLink" key is read without a ContainsKey check, unlike the name keys below.
        StartCoroutine(DownloadPicCoroutine(EscapeQuotes(m_UserInfo.m_Infos["pictureLink"].ToString())));

		string firstName = string.Empty;
		if (userInfo.m_Infos.ContainsKey("firstName"))
		{
			firstName = userInfo.m_Infos["firstName"];
		}

		string lastName = string.Empty;
		// The key is read exactly as "flastName". If it is absent the last name stays empty and
		// the text ends with a space.
		if (userInfo.m_Infos.ContainsKey("flastName"))
		{
			lastName = userInfo.m_Infos["flastName"];
		}

		m_PlayerInfo.text = string.Format("{0} {1}", firstName, lastName);

		EventManager.Event currentEvent = EventManager.Instance.GetEventFromID(m_GameInfo.m_Event.m_ID);
		if(currentEvent != null)
		{
			// Scoring fields other than streak and dollar leave the score text empty, as Awake set
			// it.
			switch(currentEvent.GetScoringField())
			{
				case EventManager.ScoreOrTieBreaker.streak:
					SetPlayerScore(userInfo, "streak");
					break;

				case EventManager.ScoreOrTieBreaker.dollar:
					SetPlayerScore(userInfo, "dollarGained");
					break;
			}
		}
	}

	void SetPlayerScore(GameDataManager.GameInfos.UsersInfos userInfo, string field)
	{
		if (userInfo.m_Infos.ContainsKey(field))
		{
			int score = 0;
			if (int.TryParse(userInfo.m_Infos[field], out score))
			{
				// A stored value of "12" shows as "+12". A missing or non-integer value leaves the
				// text unchanged.
				m_PlayerScore.text = string.Format("+{0}", score);
			}
		}
	}

    private IEnumerator DownloadPicCoroutine(string i_Link)
    {
        WWW www = new WWW(i_Link);
        yield return www;

        // The texture is assigned only when the request reports no error, and the request is
        // disposed in both cases.
        if (www.error == null)
        {
            m_PlayerIcon.texture = www.texture;  
        }
        www.Dispose();
       
    }

    private string EscapeQuotes(string i_String)
    {
        // Turns escaped slashes into plain ones, so "a\/b" becomes "a/b".
        return i_String.Replace(@"\/", "/");
    }

}
