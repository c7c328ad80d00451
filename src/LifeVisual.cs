/*
 * Shows the player's lives as a row of pooled LifeIcon objects under m_Container, plus one larger
 * icon for lives above the maximum and a countdown to the next life. Start hooks the connection
 * callbacks. Init subscribes to PlayerDataManager life callbacks and builds the icons in a
 * coroutine. Losing the connection returns the icons to the pool and unsubscribes, and regaining
 * it runs Init again. Each life callback animates the affected icons, then SetupLives reassigns
 * every sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LifeVisual : MonoBehaviour
{
    public TextMeshProUGUI m_SaveTimer;
    public Transform m_Container;
    public Sprite m_FullLifeSprite;
    public Sprite m_NextLifeSprite;
    public Sprite m_EmptyLifeSprite;

    private Image m_SaveExtraImage;
    /// <summary>
    /// Holds the child Images of the pooled icons, so pooling and LifeIcon lookups go through
    /// transform.parent.
    /// </summary>
    private List<Image> m_SavesImage = new List<Image>();

    private void Start()
    {
        ApplicationManager.Instance.m_ConnectionCallback += OnConnectionGain;
        ApplicationManager.Instance.m_DisconnectionCallback += OnConnectionLost;
        Init();
    }

    private void Update()
    {
        if (m_SaveTimer != null)
        {
            // The countdown shows only while lives are below a nonzero maximum.
            if (LifeManager.Instance.m_MaxLife != 0 && PlayerDataManager.Instance.m_MyPlayerInfos.m_LifeAmount < LifeManager.Instance.m_MaxLife)
            {
                string t = LifeManager.Instance.GetTimerInStringFormat(PlayerDataManager.Instance.m_MyPlayerInfos.m_LifeTime);
                if (!string.IsNullOrEmpty(t))
                {
                    m_SaveTimer.text = LifeManager.Instance.GetTimerInStringFormat(PlayerDataManager.Instance.m_MyPlayerInfos.m_LifeTime);
                }
                else
                {
                    m_SaveTimer.text = string.Empty;
                }
            }
            else
            {
                m_SaveTimer.text = string.Empty;
            }
        }
    }

    private void OnDestroy()
    {
        // The Exists checks stop unsubscribing from reaching a manager that is no longer present.
        if (PlayerDataManager.Exists())
        {
            PlayerDataManager.Instance.m_LifeFullCallback -= LifeAdded;
            PlayerDataManager.Instance.m_LifeAddedCallback -= LifeAdded;
            PlayerDataManager.Instance.m_LifeConsumedCallback -= LifeConsumed;
        }

        if (ApplicationManager.Exists())
        {
            ApplicationManager.Instance.m_ConnectionCallback -= OnConnectionGain;
            ApplicationManager.Instance.m_DisconnectionCallback -= OnConnectionLost;
        }
    }

    private void OnConnectionLost()
    {
        if (PoolManager.Exists())
        {
            foreach (var item in m_SavesImage)
            {
                PoolManager.Instance.PoolObject(item.transform.parent.gameObject);
            }
            // Clears the list so the next CreateLives starts from an empty row.
            m_SavesImage.Clear();
            if (m_SaveExtraImage != null)
            {
                PoolManager.Instance.PoolObject(m_SaveExtraImage.transform.parent.gameObject);
            }
        }

        PlayerDataManager.Instance.m_LifeFullCallback -= LifeAdded;
        PlayerDataManager.Instance.m_LifeAddedCallback -= LifeAdded;
        PlayerDataManager.Instance.m_LifeConsumedCallback -= LifeConsumed;
    }

    private void OnConnectionGain()
    {
        Init();
    }

    private void Init()
    {
        // With offline lives off, the timer is blanked and the component disabled, which stops
        // Update. No icons are built.
        if (OptionsManager.Instance.DisableOfflineLives)
        {
            m_SaveTimer.text = string.Empty;
            enabled = false;
            return;
        }
        enabled = true;

        // A maximum of zero or less hides the timer.
        if (LifeManager.Instance.m_MaxLife <= 0 && m_SaveTimer != null)
        {
            m_SaveTimer.gameObject.SetActive(false);
        }

        // Init runs on every reconnect, and OnConnectionLost removes these subscriptions to keep
        // them from stacking.
        PlayerDataManager.Instance.m_LifeFullCallback += LifeAdded;
        PlayerDataManager.Instance.m_LifeAddedCallback += LifeAdded;
        PlayerDataManager.Instance.m_LifeConsumedCallback += LifeConsumed;

        StartCoroutine(CreateLives());
    }

    /// <summary>
    /// Lets other code refresh the sprites, except when offline lives are turned off.
    /// </summary>
    public void UpdateVisual()
    {
        if (!OptionsManager.Instance.DisableOfflineLives)
        {
            SetupLives();
        }
    }

    private IEnumerator CreateLives()
    {
        // Creation waits for the end of the frame, and SetupLives, which reads an icon's
        // localPosition, waits for the next frame end.
        yield return new WaitForEndOfFrame();

        //Create the lives backgrounds
        for (int i = 0; i < LifeManager.Instance.m_MaxLife; i++)
        {
            var newObj = PoolManager.Instance.GetObjectForType("LifeIcon", false);
            newObj.transform.SetParent(m_Container);
            newObj.transform.localScale = Vector3.one;
            m_SavesImage.Add(newObj.GetComponentInChildren<Image>(true));
            // Each slot icon is built with a null callback; only the extra icon gets the shop
            // callback.
            newObj.GetComponent<LifeIcon>().InitLife(null);
        }

        //Create the extra images to the right in case the user has more than the maximum
        GameObject newObjExtra = PoolManager.Instance.GetObjectForType("LifeIcon", false);
        newObjExtra.transform.SetParent(m_Container);
        // The extra icon is drawn 1.5 times larger with a preferred width of 70.
        newObjExtra.transform.localScale = Vector3.one * 1.5f;
        newObjExtra.GetComponent<LayoutElement>().preferredWidth = 70.0f;

        m_SaveExtraImage = newObjExtra.GetComponentInChildren<Image>(true);
        yield return new WaitForEndOfFrame();
        SetupLives();
    }

    void LifeConsumed(int lifeConsumed)
    {
        for (int i = 0; i < m_SavesImage.Count; i++)
        {
            // Animates indices from the current amount up to amount plus consumed, inclusive. With
            // amount 2 after consuming 1, icons 2 and 3 animate.
            if (i <= PlayerDataManager.Instance.m_MyPlayerInfos.m_LifeAmount + lifeConsumed && i >= PlayerDataManager.Instance.m_MyPlayerInfos.m_LifeAmount)
            {
                LifeIcon icon = m_SavesImage[i].transform.parent.gameObject.GetComponent<LifeIcon>();
                if (icon != null)
                {
                    icon.StartLifeConsumedAnim();
                }
            }
        }

        SetupLives();
    }

    void LifeAdded(int lifeAdded)
    {
        for (int i = 0; i < m_SavesImage.Count; i++)
        {
            // Animates only the first index at or above amount minus added. With amount 3 after
            // adding 1, icon 2 animates.
            if ((PlayerDataManager.Instance.m_MyPlayerInfos.m_LifeAmount - lifeAdded) <= i)
            {
                LifeIcon icon = m_SavesImage[i].transform.parent.gameObject.GetComponent<LifeIcon>();
                if (icon != null)
                {
                    icon.StartLifeGainedAnim();
                }
                break;
            }
        }

        SetupLives();
    }

    /// <summary>
    /// With max 5 and amount 2, icons 0 and 1 are full, icon 2 shows the next-life sprite with the
    /// timer 15 units below it, and icons 3 and 4 are empty. When the amount reaches the slot
    /// count, no icon gets the next-life sprite and the timer stays where it was.
    /// </summary>
    void SetupLives()
    {
        bool setOnce = true;
        for (int i = 0; i < m_SavesImage.Count; i++)
        {
            if (PlayerDataManager.Instance.m_MyPlayerInfos.m_LifeAmount <= i)
            {
                if (setOnce)
                {
                    setOnce = false;
                    if (m_SaveTimer != null)
                    {
                        m_SaveTimer.transform.SetParent(m_SavesImage[i].transform);
                        m_SaveTimer.transform.localPosition = m_SavesImage[i].transform.localPosition + new Vector3(0, -15);
                    }
                    m_SavesImage[i].sprite = m_NextLifeSprite;
                    LifeIcon icon = m_SavesImage[i].transform.parent.gameObject.GetComponent<LifeIcon>();
                    if (icon != null)
                    {
                        icon.StartLifeRecoveredAnim();
                    }
                }
                else
                {
                    m_SavesImage[i].sprite = m_EmptyLifeSprite;
                    LifeIcon icon = m_SavesImage[i].transform.parent.gameObject.GetComponent<LifeIcon>();
                    if (icon != null)
                    {
                        icon.StartLifeConsumedAnim();
                    }
                }
            }
            else
            {
                m_SavesImage[i].sprite = m_FullLifeSprite;

                LifeIcon icon = m_SavesImage[i].transform.parent.gameObject.GetComponent<LifeIcon>();
                if (icon != null)
                {
                    icon.StartLifeGainedAnim();
                }
            }
        }
        // The extra icon shows the surplus above the maximum. Amount 7 with max 5 shows 2 with the
        // full sprite, and at or under max it shows 0.
        if (PlayerDataManager.Instance.m_MyPlayerInfos.m_LifeAmount <= LifeManager.Instance.m_MaxLife)
        {
            LifeIcon icon = m_SaveExtraImage.transform.parent.gameObject.GetComponent<LifeIcon>();
            if (icon != null)
            {
                icon.SetAmount(0, OnOpenShop);
            }
            m_SaveExtraImage.sprite = m_NextLifeSprite;
        }
        else
        {
            LifeIcon icon = m_SaveExtraImage.transform.parent.gameObject.GetComponent<LifeIcon>();
            if (icon != null)
            {
                icon.SetAmount((PlayerDataManager.Instance.m_MyPlayerInfos.m_LifeAmount - LifeManager.Instance.m_MaxLife), OnOpenShop);
            }
            m_SaveExtraImage.sprite = m_FullLifeSprite;
        }
    }

    private void OnOpenShop()
    {
        HudManager.Instance.OnClickShop();
    }
}
