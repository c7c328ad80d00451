/*
 * A leaderboard row that starts with empty texts and a hidden selection line. Setup writes the
 * title and the selection state, and Select shows or hides the line later.
 */
using TMPro;
using UnityEngine;

public class LeaderboardElement : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI m_Title;
    [SerializeField]
    TextMeshProUGUI m_Rank;
    [SerializeField]
    GameObject m_SelectedLine;

    public bool m_IsSelected = false;

    void Awake()
    {
        m_Title.text = string.Empty;
        m_Rank.text = string.Empty;
        m_SelectedLine.SetActive(false);
    }

    public void Setup(string title, int rank, int amountOfPlayer, bool isSelected)
    {
        m_Title.text = title;
        m_SelectedLine.SetActive(isSelected);
    }

    public void Select(bool value)
    {
        m_SelectedLine.SetActive(value);
    }
}
