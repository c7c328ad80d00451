/*
 * A divider in the list whose label SetupPanel sets from a localized LocID string.
 */
using TMPro;
using UnityEngine;

public class FriendGameSeparation : MonoBehaviour
{
    public TextMeshProUGUI m_Text;
    [HideInInspector]
    public string m_PrefabName;

    public void SetupPanel(LocID i_ID)
    {
        m_Text.text = Singleton<LocalizationManager>.Instance.GetString(i_ID);
    }
}
