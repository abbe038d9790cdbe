// Stand-in for the Unity engine: Selectable and the controls built on it (Button, Toggle, Slider, Scrollbar, InputField, Dropdown).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color disabledColor;
    }

    public class Selectable : UIBehaviour
    {
        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Disabled
        }

        [SerializeField]
        private bool m_Interactable = true;

        [SerializeField]
        private Graphic m_TargetGraphic;

        [SerializeField]
        private ColorBlock m_Colors = new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f)
        };

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable != value)
                {
                    m_Interactable = value;
                    DoStateTransition(currentSelectionState, false);
                }
            }
        }

        /// <summary>Interactable, and no CanvasGroup on this object or above it has interactable off.</summary>
        public virtual bool IsInteractable()
        {
            // Unity stops this climb at a CanvasGroup with ignoreParentGroups set; this stub never
            // does.
            for (Transform t = transform; t != null && m_Interactable; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                {
                    return false;
                }
            }
            return m_Interactable;
        }

        public ColorBlock colors
        {
            get { return m_Colors; }
            set { m_Colors = value; }
        }

        /// <summary>The target graphic as an Image; without a target, the Image on this object.</summary>
        public Image image
        {
            get
            {
                if (m_TargetGraphic != null)
                {
                    // Unity returns only the target graphic as an Image, with no GetComponent
                    // fallback.
                    return m_TargetGraphic as Image;
                }
                return GetComponent<Image>();
            }
        }

        protected SelectionState currentSelectionState
        {
            // Only Normal or Disabled here; Unity also tracks Highlighted and Pressed.
            get { return IsInteractable() ? SelectionState.Normal : SelectionState.Disabled; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            DoStateTransition(currentSelectionState, true);
        }

        /// <summary>
        /// Empty in this stub, so the colours never tint the target graphic as Unity's transition
        /// does.
        /// </summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Setting a new value fires onValueChanged with it.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField]
        private float m_MinValue = 0f;

        [SerializeField]
        private float m_MaxValue = 1f;

        [SerializeField]
        private float m_Value;

        public float value
        {
            get { return m_Value; }
            // Clamps only; Unity's Slider also rounds when wholeNumbers is on and fires
            // onValueChanged.
            set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
        }
    }

    public class Scrollbar : Selectable
    {
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private string m_Text = "";

        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        /// <summary>Setting a new text fires onValueChanged with it.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text != (value ?? ""))
                {
                    m_Text = value ?? "";
                    onValueChanged.Invoke(m_Text);
                }
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
        }

        [SerializeField]
        private int m_Value;

        [SerializeField]
        private List<OptionData> m_Options = new List<OptionData>();

        /// <summary>Index of the selected option.</summary>
        public int value
        {
            get { return m_Value; }
            // Stored unclamped and silently; Unity clamps to the option range, refreshes the
            // caption and fires onValueChanged.
            set { m_Value = value; }
        }

        public List<OptionData> options
        {
            get { return m_Options; }
        }
    }
}
