/*
 * Builds slide-in and slide-out animations that move a UI entity between its place and a point
 * just past one screen edge. Each method picks a direction from the anchor and scales it, then
 * hands it to UILerpAnimation with the given duration or the matching default; the canvas
 * reference must be set first.
 */
using UnityEngine;
using Quavarel.Managers;

namespace Quavarel.UI
{
    public class UIAnimationLab : KoSingletonManager<UIAnimationLab>
    {
        public enum Anchor
        {
            Top,
            Bottom,
            Left,
            Right
        }

        [SerializeField]
        protected Canvas canvas;

        /// <summary>
        /// Screen size in canvas units; a 1920-pixel-high screen at 100 pixels per unit gives 19.2.
        /// </summary>
        public float HeightUnits { get { return Screen.height / canvas.referencePixelsPerUnit; } }
        public float WidthUnits { get { return Screen.width / canvas.referencePixelsPerUnit; } }

        public float animateInTime = 0.3f;
        public float animateOutTime = 0.3f;

        public IUIAnimation FallIn(Anchor anchor, IUIEntity entity, float? duration = null)
        {
            Vector3 start = Vector3.zero;


            // All four anchors offset by 1.1 screen heights, so the entity starts fully off
            // screen; at 19.2 units that is 21.12.
            switch (anchor)
            {
                case Anchor.Top:
                    start = Vector3.up * (HeightUnits * 1.1f);
                    break;
                case Anchor.Bottom:
                    start = Vector3.down * (HeightUnits * 1.1f);
                    break;
                case Anchor.Left:
                    start = Vector3.left * (HeightUnits * 1.1f);
                    break;
                case Anchor.Right:
                    start = Vector3.right * (HeightUnits * 1.1f);
                    break;
            }

            // A null duration falls back to animateInTime.
            return UILerpAnimation.LerpFrom(entity as UIEntityBase, start, duration ?? animateInTime);
        }

        public IUIAnimation FallOut(Anchor anchor, IUIEntity entity, float? duration = null)
        {
            Vector3 end = Vector3.zero;


            // Same offsets as FallIn, but used as the end point, so the entity leaves through the
            // anchored edge.
            switch (anchor)
            {
                case Anchor.Top:
                    end = Vector3.up * (HeightUnits * 1.1f);
                    break;
                case Anchor.Bottom:
                    end = Vector3.down * (HeightUnits * 1.1f);
                    break;
                case Anchor.Left:
                    end = Vector3.left * (HeightUnits * 1.1f);
                    break;
                case Anchor.Right:
                    end = Vector3.right * (HeightUnits * 1.1f);
                    break;
            }

            // A null duration falls back to animateOutTime.
            return UILerpAnimation.LerpTo(entity as UIEntityBase, end, duration ?? animateOutTime);
        }
    }
}
