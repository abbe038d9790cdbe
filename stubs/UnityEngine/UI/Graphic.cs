// Stand-in for the Unity engine: Graphic, MaskableGraphic, Text and Image (they keep what is set on them).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        [SerializeField]
        private Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            // Stores only; Unity also marks the vertices dirty for a redraw.
            set { m_Color = value; }
        }

        public virtual Material material
        {
            // Gives null when no material is set in this stub, unlike Unity, which falls back to
            // the default material.
            get { return m_Material; }
            set { m_Material = value; }
        }

        /// <summary>The nearest Canvas on this object or its parents.</summary>
        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = "";

        [SerializeField]
        private int m_FontSize = 14;

        [SerializeField]
        private bool m_RichText = true;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public bool supportRichText
        {
            get { return m_RichText; }
            set { m_RichText = value; }
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
