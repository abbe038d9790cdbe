/*
 * Moves an entity's local position in a straight line, with t = 0 at startPos and t = 1 at endPos.
 * LerpFrom and LerpTo build one from the entity's current local position plus an offset.
 */
using UnityEngine;

namespace Quavarel.UI {
    /// <summary>
    /// An Animation that goes from a start point to the end point in local space
    /// </summary>
    public class UILerpAnimation : UIPositionAnimation {
        protected Vector3 startPos;
        protected Vector3 endPos;

        public UILerpAnimation(IUIEntity entity, float duration, Vector3 startPos, Vector3 endPos) : base(entity, duration) {
            this.startPos = startPos;
            this.endPos = endPos;
        }

        override public void Animate(float t) {
            // transform is null when the entity is not a MonoBehaviour, and then Animate does
            // nothing.
            if (transform != null) {
                transform.localPosition = Vector3.Lerp(startPos, endPos, t);
            }
        }

        public static UILerpAnimation LerpFrom(UIEntityBase entity, Vector3 relativeStartPosition, float duration) {
            // InverseTransformVector converts the offset from world space into the entity's own
            // space before it is added to localPosition. The end point is where the entity
            // currently sits.
            Vector3 absoluteStartPosition = entity.transform.localPosition + entity.transform.InverseTransformVector(relativeStartPosition);
            Vector3 absoluteEndPosition = entity.transform.localPosition;
            return new UILerpAnimation(entity, duration, absoluteStartPosition, absoluteEndPosition);
        }

        public static UILerpAnimation LerpTo(UIEntityBase entity, Vector3 relativeEndPosition, float duration) {
            Vector3 absoluteStartPosition = entity.transform.localPosition;
            // This mirrors LerpFrom: it starts from the current position and ends at the offset
            // point.
            Vector3 absoluteEndPosition = entity.transform.localPosition + entity.transform.InverseTransformVector(relativeEndPosition);
            return new UILerpAnimation(entity, duration, absoluteStartPosition, absoluteEndPosition);
        }
    }
}
