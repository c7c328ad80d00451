/*
 * Serves as a globally reachable background window: Awake stores the instance in a static field,
 * overwriting any earlier one. SlowLineSpeed, NormalLineSpeed and StaticLineSpeed record a start
 * speed and a target. Update then interpolates the "Speed" parameter of both line animators over
 * the given duration before snapping to the target. Transition callbacks are forwarded to the
 * ShowQuestionWindow, which is found through WindowManager on first use and cached. Color calls
 * delegate to the BackgroundColorChanger on the same GameObject.
 */
using RenneVan;
using DaltaZo;
using UnityEngine;

/// <summary>
/// Background window. It contains all background animation and sound.
/// </summary>
public class BackGroundWindow : Window
{
    //////////////////////////////////////////////////////////
    //Singleton
    private static BackGroundWindow m_Instance;
    /// <summary>
    /// This stays null until some BackGroundWindow has run Awake.
    /// </summary>
    public static BackGroundWindow Instance
    {
        get { return m_Instance; }
    }

    //////////////////////////////////////////////////////////
    ///Background

    [Header("Animators")]
    public Animator m_BGAnimator; //background animator
    public Animator m_Line1;    //line1 animator
    public Animator m_Line2;    //line2 animator
    private BackgroundColorChanger m_ColorChanger; //Controller for the change of color of the background

    //question window notified by the transition callbacks
    private ShowQuestionWindow m_ShowQuestionWindow;

    [Header("Lines")]
    public float m_SlowSpeed = 0.25f;
    public float m_NormalSpeed = 1f;
    public float m_SpeedChangeDuration = 0.5f;
    /// <summary>
    /// Target, start and elapsed time of the current speed change; m_ChangeLineSpeed decides
    /// whether Update runs the change.
    /// </summary>
    private float m_SpeedObjectif = 1f;
    private float m_StartingSpeed = 1f;
    private bool m_ChangeLineSpeed = false;
    private float m_SpeedTimer = 0f;

    //////////////////////////////////////////////////////////7
    //Function

    //Monobehavior

    protected override void Awake()
    {
        base.Awake();

        //reference gameObject
        m_Instance = this;
        m_ColorChanger = GetComponent<BackgroundColorChanger>();
    }

    protected override void Update()
    {
        base.Update();

        if(m_ChangeLineSpeed)
        {
            m_SpeedTimer += Time.deltaTime;
            // Blends linearly by the elapsed fraction. For example, start 1, target 0.25, duration
            // 0.5 and timer 0.25 give 0.625.
            if(m_SpeedTimer <= m_SpeedChangeDuration)
            {
                m_Line1.SetFloat("Speed", Mathf.Lerp(m_StartingSpeed, m_SpeedObjectif, m_SpeedTimer / m_SpeedChangeDuration));
                m_Line2.SetFloat("Speed", Mathf.Lerp(m_StartingSpeed, m_SpeedObjectif, m_SpeedTimer / m_SpeedChangeDuration));
            }
            else
            {
                // Once past the duration, both lines are set exactly to the target and the change
                // ends.
                m_Line1.SetFloat("Speed", m_SpeedObjectif);
                m_Line2.SetFloat("Speed", m_SpeedObjectif);
                m_SpeedTimer = 0;
                m_ChangeLineSpeed = false;
            }
        }
    }

    //Callback
    public void TransitionCallback()
    {
        // The lookup result is cached. If the window is missing or of another type, the cast gives
        // null and the following call throws.
        if (m_ShowQuestionWindow == null)
        {
            m_ShowQuestionWindow = WindowManager.Instance.GetWindow(WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
        }
        m_ShowQuestionWindow.PlayOverlayOut();
    }

    public void DDTransitionCallback()
    {
        if (m_ShowQuestionWindow == null)
        {
            m_ShowQuestionWindow = WindowManager.Instance.GetWindow(WindowID.ID.ShowQuestionWindow) as ShowQuestionWindow;
        }
        m_ShowQuestionWindow.DDTransitionDone();
    }

    #region COLOR CHANGE
    public void StartColorLerp()
    {
        m_ColorChanger.StartLerp();
    }
    public void EndColorLerp()
    {
        m_ColorChanger.EndLerp();
    }
    public void ResetColorLerp()
    {
        m_ColorChanger.ResetLerp();
    }
    #endregion

    #region LINES
    public void SlowLineSpeed(float i_Duration)
    {
        m_SpeedTimer = 0.0f;
        m_SpeedChangeDuration = i_Duration;
        m_SpeedObjectif = m_SlowSpeed;
        // Both lines start from m_Line1's current speed, so m_Line2 takes that value from the
        // first interpolated frame.
        m_StartingSpeed = m_Line1.GetFloat("Speed");
        m_ChangeLineSpeed = true;
    }

    public void NormalLineSpeed(float i_Duration)
    {
        m_SpeedTimer = 0.0f;
        m_SpeedChangeDuration = i_Duration;
        m_SpeedObjectif = m_NormalSpeed;
        m_StartingSpeed = m_Line1.GetFloat("Speed");
        m_ChangeLineSpeed = true;
    }

    public void StaticLineSpeed(float i_Duration)
    {
        m_SpeedTimer = 0;
        m_SpeedChangeDuration = i_Duration;
        // A target of 0 brings the lines to a stop.
        m_SpeedObjectif = 0;
        m_StartingSpeed = m_Line1.GetFloat("Speed");
        m_ChangeLineSpeed = true;
    }

    public void SetLineSpeed(float i_SpeedMultiplier)
    {
        // Applies at once without interpolation; a speed change in progress overwrites this on the
        // next Update.
        m_Line1.SetFloat("Speed", m_Line1.GetFloat("Speed") * i_SpeedMultiplier);
        m_Line2.SetFloat("Speed", m_Line2.GetFloat("Speed") * i_SpeedMultiplier);
    }

    public void SetLineSpeed(float i_Line1Speed, float i_Line2Speed)
    {
        m_Line1.SetFloat("Speed", i_Line1Speed);
        m_Line2.SetFloat("Speed", i_Line2Speed);
    }
    #endregion
}
