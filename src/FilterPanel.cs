/*
 * A filter button in the achievement window. Setup must be called before a click, because the
 * click forwards its stored index to that window.
 */
using UnityEngine;
using TMPro;

public class FilterPanel : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_Title;

    private int m_Index;
    private AchievementWindow m_AchievementWindow = null;

    public void Setup(AchievementWindow achievementWindow, int index, string title)
    {
        m_Title.text = title;

        m_AchievementWindow = achievementWindow;
        m_Index = index;
    }

    public void OnClickFilter()
    {
        m_AchievementWindow.OnClickSelectFilter(m_Index);
    }
}
