// Stand-in for the Unity engine: Canvas and CanvasGroup (they keep what is set on them).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField]
        private Camera m_Camera;

        [SerializeField]
        private int m_SortingOrder;

        [SerializeField]
        private float m_ReferencePixelsPerUnit = 100f;

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public float referencePixelsPerUnit
        {
            // This stub only reads the value, unlike Unity's Canvas, where referencePixelsPerUnit
            // can also be set.
            get { return m_ReferencePixelsPerUnit; }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;

        [SerializeField]
        private bool m_Interactable = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }
}
