// Stand-in for the Unity engine: ScrollRect (keeps its normalized position) and VerticalLayoutGroup.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private RectTransform m_Viewport;

        [SerializeField]
        private bool m_Inertia = true;

        [SerializeField]
        private Scrollbar m_HorizontalScrollbar;

        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        // Content starts at the top left: horizontal 0, vertical 1.
        private Vector2 position = new Vector2(0f, 1f);

        public RectTransform content
        {
            get { return m_Content; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
        }

        public bool inertia
        {
            get { return m_Inertia; }
            set { m_Inertia = value; }
        }

        public Scrollbar horizontalScrollbar
        {
            get { return m_HorizontalScrollbar; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        /// <summary>Setting a new position fires onValueChanged with it.</summary>
        public Vector2 normalizedPosition
        {
            get { return position; }
            set
            {
                if (position != value)
                {
                    position = value;
                    // Fires at once and moves nothing in this stub. Unity moves the content and
                    // raises onValueChanged from its late update.
                    m_OnValueChanged.Invoke(position);
                }
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return position.x; }
            set { normalizedPosition = new Vector2(value, position.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return position.y; }
            set { normalizedPosition = new Vector2(position.x, value); }
        }
    }

    public class VerticalLayoutGroup : UIBehaviour
    {
        [SerializeField]
        private float m_Spacing;

        public float spacing
        {
            // Read-only in this stub; Unity's layout groups also let spacing be set.
            get { return m_Spacing; }
        }
    }
}
