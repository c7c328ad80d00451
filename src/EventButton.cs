/*
 * Drives UI buttons from pointer events. Each ButtonEvent entry changes scale, sprite, color or an
 * animator trigger, chosen by ButtonState. SoundDelegate entries play sounds for matching
 * MouseEvents, and EventDelegate entries call methods by name through SendMessage. The static
 * m_CurrentButton and m_Pressed are shared by every button: a press claims them, and a non-drag
 * release or pointer exit frees them, so only one button is pressed at a time. ButtonScrollHelper
 * reads m_CurrentButton to finish taps that began as drags.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

using RenneVan;

public class EventButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Set in OnPointerDown. Cleared on exit, or on a release that is not a drag.
    /// </summary>
    public static EventButton m_CurrentButton;
    
    public List<ButtonEvent> m_Events = new List<ButtonEvent>();
    public List<SoundDelegate> m_SoundsOnClick = new List<SoundDelegate>();
    public List<EventDelegate> m_EventsOnClick = new List<EventDelegate>();

    public bool m_Disabled;

    [HideInInspector]
    public static bool m_Pressed;
    /// <summary>
    /// Set on press and cleared on exit. Click_Normal fires on release only if the pointer never
    /// left.
    /// </summary>
    bool m_InButton = false;

    /// <summary>
    /// The numeric order is the index into m_Colors, m_Sprites, m_PunchValues and m_Triggers, so
    /// each used array needs four entries: Normal 0, Highlighted 1, Pressed 2, Disabled 3.
    /// </summary>
    public enum ButtonState { Normal, Highlighted, Pressed, Disabled }
    public enum MouseEvent { Click_Normal, Mouse_Hover, Mouse_Pressed, Click_Disabled, Mouse_Up }
    public enum ArgumentType { Void, Int, Float, String, Bool, Object }

    void Awake()
    {
        m_Pressed = false;

        //EVENTS INIT
        foreach (var evt in m_Events)
        {
            // Records the unpunched scale so each state multiplies the original rather than a
            // previously punched scale.
            evt.m_InitialScale = evt.m_MainObj.transform.localScale;
        }
    }

    // Use this for initialization
    void Start()
    {
        if(m_Disabled)
        {
            foreach(var evt in m_Events)
            {
                ApplyEvent(evt, EventButton.ButtonState.Disabled);
            }
        }
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover highlighting, sound and delegates are skipped while any button is pressed.
        if (!m_Disabled && !m_Pressed)
        {
            foreach (var evt in m_Events)
            {
                ApplyEvent(evt, ButtonState.Highlighted);
            }

            //Sound
            PlaySoundEvent(MouseEvent.Mouse_Hover);

            // Runs only the Mouse_Hover delegates; ApplyClick plays a sound only for Click_Normal
            // or a disabled button.
            ApplyClick(eventData, MouseEvent.Mouse_Hover);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        m_InButton = false;

        if (!m_Disabled)
        {
            foreach (var evt in m_Events)
            {
                ApplyEvent(evt, ButtonState.Normal);
            }
        }

        // Leaving releases the global claim, so a later release on this button produces no
        // Click_Normal.
        if (m_CurrentButton == this)
        {
            m_CurrentButton = null;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press is ignored while another button holds m_CurrentButton.
        if (!m_Disabled && m_CurrentButton == null)
        {
            m_CurrentButton = this;
            m_Pressed = true;
            m_InButton = true;
            foreach (var evt in m_Events)
            {
                ApplyEvent(evt, ButtonState.Pressed);
            }

            ApplyClick(eventData, MouseEvent.Mouse_Pressed);

            PlaySoundEvent(MouseEvent.Mouse_Pressed);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Mouse_Up delegates run on every release, including drags. On a disabled button this call
        // plays the Click_Disabled sound.
        ApplyClick(eventData, MouseEvent.Mouse_Up);

        if (!eventData.dragging)
        {
            //Restore scale
            if (m_CurrentButton == this)
            {

                if (m_InButton)
                {
                    m_InButton = false;
                    ApplyClick(eventData, MouseEvent.Click_Normal);
                }

                if (!m_Disabled)
                {
                    foreach (var evt in m_Events)
                    {
                        ApplyEvent(evt, ButtonState.Normal);
                    }
                }
               
            }

            // Only a non-drag release clears the shared press state.
            m_Pressed = false;
            m_CurrentButton = null;
        }

    }

    public void ApplyClick(PointerEventData eventData, MouseEvent i_MouseEvent)
    {
        // A disabled button runs no delegates, and any event routed here plays Click_Disabled
        // instead.
        if (!m_Disabled)
        {
            foreach (EventDelegate evt in m_EventsOnClick)
            {
                if (i_MouseEvent == evt.m_MouseEvent)
                    evt.CallEvent();
            }

            if (i_MouseEvent == MouseEvent.Click_Normal)
            {
                PlaySoundEvent(MouseEvent.Click_Normal);
            }
        }
        else
        {
            PlaySoundEvent(MouseEvent.Click_Disabled);
        }

    }

    public bool disabled
    {
        get
        {
            return m_Disabled;
        }
        // Reapplies visuals at once: the Disabled state, or Normal when re-enabled.
        set
        {
            m_Disabled = value;
            if (m_Disabled)
            {
                foreach (var evt in m_Events)
                {
                    ApplyEvent(evt, EventButton.ButtonState.Disabled);
                }
            }
            else //Enabled
            {
                foreach (var evt in m_Events)
                {
                    ApplyEvent(evt, EventButton.ButtonState.Normal);
                }
            }
        }
    }

    /// <summary>
    /// Resets only the sprite to the Normal entry, ignoring m_ChangeSprite, and leaves color, scale
    /// and animator unchanged.
    /// </summary>
    public void ForceNormal()
    {
        foreach(ButtonEvent evt in m_Events)
        {
            evt.m_MainObj.GetComponent<Image>().sprite = evt.m_Sprites[0];
        }
    }

    /// <summary>
    /// Each flag acts independently, and several effects can apply for the same state.
    /// </summary>
    public void ApplyEvent(ButtonEvent _evt, ButtonState _state)
    {
        if (_evt.m_PunchScale)
        {
            // A zero initial scale, the default before Awake, skips the punch.
            if(_evt.m_InitialScale != Vector3.zero)
                _evt.m_MainObj.transform.localScale = _evt.m_InitialScale * _evt.m_PunchValues[(int)_state];
        }

        if (_evt.m_ChangeSprite)
        {
            _evt.m_MainObj.GetComponent<Image>().sprite = _evt.m_Sprites[(int)_state];
        }

        if (_evt.m_ChangeColor)
        {

            // Only-alpha keeps the current RGB. Current (1,0,0,1) with state color (0,0,1,0.5)
            // becomes (1,0,0,0.5).
            if (!_evt.m_OnlyAlpha)
                _evt.m_MainObj.GetComponent<Graphic>().color = _evt.m_Colors[(int)_state];
            else
            {
                Color col = _evt.m_MainObj.GetComponent<Graphic>().color;
                col.a = _evt.m_Colors[(int)_state].a;
                _evt.m_MainObj.GetComponent<Graphic>().color = col;
            }


        }

        if (_evt.m_UseAnimator)
        {
            _evt.m_MainObj.GetComponent<Animator>().SetTrigger(_evt.m_Triggers[(int)_state]);
        }

    }

    /// <summary>
    /// Every entry matching the event plays, so one event can trigger several sounds.
    /// </summary>
    void PlaySoundEvent(MouseEvent _event)
    {
        foreach(SoundDelegate sound in m_SoundsOnClick)
        {
            if(sound.m_MouseEvent == _event)
            {
                AudioManager.Instance.Play(sound.m_SoundEvent);
            }
        }
    }

    /// <summary>
    /// One visual target and its per-state values, indexed by ButtonState.
    /// </summary>
    [System.Serializable]
    public class ButtonEvent
    {
        public GameObject m_MainObj;

        public Vector3 m_InitialScale = Vector3.zero;

        public Color[] m_Colors;
        public Sprite[] m_Sprites;

        public bool m_OpenInEditor = true;

        public bool m_ChangeSprite;
        public bool m_ChangeColor;
        public bool m_PunchScale;

        public bool m_OnlyAlpha;

        public float[] m_PunchValues;

        public bool m_UseAnimator;
        public string[] m_Triggers;

        /// <summary>
        /// Fills all four states with the object's current color, sprite and a scale of 1, so every
        /// state looks the same until edited. Color changes are on by default. The color and sprite
        /// arrays stay null if the object lacks a Graphic or an Image.
        /// </summary>
        public ButtonEvent(GameObject _obj)
        {
            m_MainObj = _obj;
            m_ChangeColor = true;

            Graphic graphic = m_MainObj.GetComponent<Graphic>();
            if (graphic != null)
            {
                Color color = graphic.color;
                m_Colors = new Color[]
                {
                    color,
                    color,
                    color,
                    color
                };
            }

            Image image = m_MainObj.GetComponent<Image>();
            if (image != null)
            {
                Sprite sprite = image.sprite;
                m_Sprites = new Sprite[]
                {
                    sprite,
                    sprite,
                    sprite,
                    sprite
                };
            }
            m_PunchValues = new float[]
            {
                1f,
                1f,
                1f,
                1f
            };
        }
    }

    [System.Serializable]
    public class SoundDelegate
    {
        public MouseEvent m_MouseEvent;
        /// <summary>
        /// Passed to AudioManager.Play as the sound identifier.
        /// </summary>
        public string m_SoundEvent = string.Empty;
    }

    /// <summary>
    /// Calls m_MethodName on m_GameObject through SendMessage with one stored argument.
    /// m_ArgumentType picks which argument field is sent.
    /// </summary>
    [System.Serializable]
    public class EventDelegate
    {
        public GameObject m_GameObject;
        public string m_MethodName;
        public ArgumentType m_ArgumentType;
        public MouseEvent m_MouseEvent;

        public int m_ArgInt;
        public float m_ArgFloat;
        public bool m_ArgBool;
        public string m_ArgString;
        public Object m_ArgObject;

        /// <summary>
        /// Leaves m_ArgumentType at its default Void, so the call carries no argument.
        /// </summary>
        public EventDelegate()
        {

        }

        public EventDelegate(GameObject i_GameObject, string i_MethodName)
        {
            m_GameObject = i_GameObject;
            m_MethodName = i_MethodName;
        }

        /// <summary>
        /// Each setter records the type together with the value, so CallEvent sends the field last
        /// set.
        /// </summary>
        public void SetInt(int i_Value)
        {
            m_ArgumentType = ArgumentType.Int;
            m_ArgInt = i_Value;
        }

        public void SetFloat(float i_Value)
        {
            m_ArgumentType = ArgumentType.Float;
            m_ArgFloat = i_Value;
        }

        public void SetBool(bool i_Value)
        {
            m_ArgumentType = ArgumentType.Bool;
            m_ArgBool = i_Value;
        }

        public void SetString(string i_Value)
        {
            m_ArgumentType = ArgumentType.String;
            m_ArgString = i_Value;
        }

        public void SetObject(Object i_Value)
        {
            m_ArgumentType = ArgumentType.Object;
            m_ArgObject = i_Value;
        }

        public void CallEvent()
        {
            switch (m_ArgumentType)
            {
                case ArgumentType.Int:
                    // RequireReceiver makes Unity log an error when no component on the target has
                    // the method.
                    m_GameObject.SendMessage(m_MethodName, m_ArgInt, SendMessageOptions.RequireReceiver);
                    break;
                case ArgumentType.Float:
                    m_GameObject.SendMessage(m_MethodName, m_ArgFloat, SendMessageOptions.RequireReceiver);
                    break;
                case ArgumentType.Bool:
                    m_GameObject.SendMessage(m_MethodName, m_ArgBool, SendMessageOptions.RequireReceiver);
                    break;
                case ArgumentType.String:
                    m_GameObject.SendMessage(m_MethodName, m_ArgString, SendMessageOptions.RequireReceiver);
                    break;
                case ArgumentType.Object:
                    m_GameObject.SendMessage(m_MethodName, m_ArgObject, SendMessageOptions.RequireReceiver);
                    break;
                case ArgumentType.Void:
                    m_GameObject.SendMessage(m_MethodName, SendMessageOptions.RequireReceiver);
                    break;
            }
        }
    }

}
