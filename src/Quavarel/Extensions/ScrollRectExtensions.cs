using UnityEngine;
using UnityEngine.UI;

namespace Quavarel.Extensions
{
    /// <summary>
    /// Where a centred child ends up in the visible area.
    /// </summary>
    public enum ScrollRectJustification
    {
        CENTER
    }

    public static class ScrollRectExtensions
    {
        /// <summary>
        /// Scrolls horizontally so the content child at index sits at the centre of the viewport, as
        /// far as the content allows. An index outside the children does nothing.
        /// </summary>
        public static void HorizontalCenterOnObjectAtIndex(this ScrollRect scrollRect, int index, ScrollRectJustification justification)
        {
            RectTransform content = scrollRect.content;

            if (content == null || index < 0 || index >= content.childCount)
            {
                return;
            }

            RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.transform as RectTransform;
            RectTransform child = content.GetChild(index) as RectTransform;

            float viewWidth = viewport.rect.width;
            float scrollable = content.rect.width - viewWidth;

            if (child == null || scrollable <= 0f)
            {
                scrollRect.horizontalNormalizedPosition = 0f;
                return;
            }

            // Child centre measured from the content's left edge, in content space.
            float childWidth = child.rect.width;
            float childCenter = child.localPosition.x + (0.5f - child.pivot.x) * childWidth - content.rect.x;
            float viewLeft = childCenter - viewWidth * 0.5f;

            scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(viewLeft / scrollable);
        }
    }
}
