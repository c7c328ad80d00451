/*
 * A life icon that shows a count, or "+" when there are none. It plays heart animations through
 * Animator triggers and passes the end of the out animation and icon clicks on to callbacks. Awake
 * hides both effects and caches the heart effect's Animator.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LifeIcon : MonoBehaviour
{
    [SerializeField]
    private Image m_Icon;
    [SerializeField]
    private Sprite m_NextLifeSprite;
    public TextMeshProUGUI m_SaveExtraImageAmount;
    [SerializeField]
    private GameObject m_FxHeart;
    [SerializeField]
    private GameObject m_FxWrong;
    [SerializeField]
    private Color m_PlusColor;
    [SerializeField]
    private Color m_NumberColor;

    /// <summary>
    /// The Animator comes from m_FxHeart, which InitLife activates.
    /// </summary>
    private Animator m_FXHeartAnimator;
    private System.Action m_Callback;
    private System.Action m_OutAnimCompletedCallback;

    void Awake()
    {
        m_SaveExtraImageAmount.text = string.Empty;
        m_FxHeart.SetActive(false);
        m_FxWrong.SetActive(false);
        m_FXHeartAnimator = m_FxHeart.GetComponent<Animator>();
    }

    /// <summary>
    /// Swaps in the next-life sprite, shows the heart effect and stores the callback that
    /// OnOutAnimCompleted will run.
    /// </summary>
    public void InitLife(System.Action callback = null)
    {
        m_Icon.sprite = m_NextLifeSprite;
        m_FxHeart.SetActive(true);

        m_OutAnimCompletedCallback = callback;
    }

    /// <summary>
    /// Also stores the callback that OnClickIcon runs.
    /// </summary>
    public void SetAmount(int lifeAmount, System.Action callback = null)
    {
        m_Callback = callback;

        // Zero or a negative count shows "+" in the plus colour; positive counts show the number.
        if (lifeAmount <= 0)
        {
            m_SaveExtraImageAmount.text = "+";
            m_SaveExtraImageAmount.color = m_PlusColor;
        }
        else
        {
            m_SaveExtraImageAmount.text = lifeAmount.ToString();
            m_SaveExtraImageAmount.color = m_NumberColor;
        }
    }

    public void OnWrong()
    {
        m_FxWrong.SetActive(true);
    }

    /// <summary>
    /// Each Start…Anim method clears one competing trigger before setting its own, so a pending
    /// trigger does not fire later: IN clears OUT, OUT clears Recover and Recover clears IN.
    /// Nothing happens while the Animator is not initialized.
    /// </summary>
    public void StartLifeGainedAnim()
    {
        if (m_FXHeartAnimator.isInitialized)
        {
            m_FXHeartAnimator.ResetTrigger("OUT");
            m_FXHeartAnimator.SetTrigger("IN");
        }
    }

    public void StartLifeConsumedAnim()
    {
        if (m_FXHeartAnimator.isInitialized)
        {
            m_FXHeartAnimator.ResetTrigger("Recover");
            m_FXHeartAnimator.SetTrigger("OUT");
        }
    }

    public void StartLifeRecoveredAnim()
    {
        if (m_FXHeartAnimator.isInitialized)
        {
            m_FXHeartAnimator.ResetTrigger("IN");
            m_FXHeartAnimator.SetTrigger("Recover");
        }
    }

    /// <summary>
    /// Does nothing when InitLife was given no callback.
    /// </summary>
    public void OnOutAnimCompleted()
    {
        if (m_OutAnimCompletedCallback != null)
        {
            m_OutAnimCompletedCallback();
        }
    }

    /// <summary>
    /// Runs the callback stored by SetAmount, if there is one.
    /// </summary>
    void OnClickIcon()
    {
        if (m_Callback != null)
        {
            m_Callback();
        }
    }
}
