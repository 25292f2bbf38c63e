// Stand-in for UnityEngine.UI's controls: Selectable, Toggle, Slider, Scrollbar, InputField and ScrollRect, keeping their values and raising their events (no pointer input here).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour { }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
    }

    public class Slider : Selectable { }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [SerializeField] Direction m_Direction;
        [SerializeField] float m_Value;
        public Direction direction { get => m_Direction; set => m_Direction = value; }
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content, m_Viewport;
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport != null ? m_Viewport : (RectTransform)transform; set => m_Viewport = value; }

        // 1 is the top of the content, 0 its bottom; the content moves up by the part of it hidden below the viewport.
        float Hidden => m_Content.rect.height - viewport.rect.height;
        public float verticalNormalizedPosition
        {
            get => Hidden <= 0 ? 1 : 1 - m_Content.anchoredPosition.y / Hidden;
            set { if (Hidden <= 0) return; var p = m_Content.anchoredPosition; p.y = (1 - value) * Hidden; m_Content.anchoredPosition = p; }
        }
    }
}
