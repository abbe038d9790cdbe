// Stand-in for the Unity engine: RectTransform (anchors, pivot, size and the rect they give).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        internal override void CopyLocal(Transform from)
        {
            base.CopyLocal(from);
            if (from is RectTransform r)
            {
                anchorMinValue = r.anchorMinValue;
                anchorMaxValue = r.anchorMaxValue;
                pivotValue = r.pivotValue;
                sizeDeltaValue = r.sizeDeltaValue;
            }
        }

        public Vector2 anchorMin
        {
            get { return anchorMinValue; }
            set { anchorMinValue = value; }
        }

        public Vector2 anchorMax
        {
            get { return anchorMaxValue; }
            set { anchorMaxValue = value; }
        }

        public Vector2 pivot
        {
            get { return pivotValue; }
            set { pivotValue = value; }
        }

        public Vector2 sizeDelta
        {
            get { return sizeDeltaValue; }
            set { sizeDeltaValue = value; }
        }

        // The parent's rect, or the screen for a rect without a RectTransform parent.
        private Rect ParentRect =>
            parentRef is RectTransform p ? p.rect : new Rect(0f, 0f, Screen.width, Screen.height);

        private Vector2 Size
        {
            get
            {
                Rect pr = ParentRect;
                return new Vector2(
                    sizeDeltaValue.x + (anchorMaxValue.x - anchorMinValue.x) * pr.width,
                    sizeDeltaValue.y + (anchorMaxValue.y - anchorMinValue.y) * pr.height);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 s = Size;
                return new Rect(-pivotValue.x * s.x, -pivotValue.y * s.y, s.x, s.y);
            }
        }

        // The point of the parent rect (in parent space) that anchoredPosition is measured from.
        private Vector2 AnchorReference
        {
            get
            {
                if (!(parentRef is RectTransform))
                {
                    return Vector2.zero;
                }
                Rect pr = ParentRect;
                float ax = anchorMinValue.x + (anchorMaxValue.x - anchorMinValue.x) * pivotValue.x;
                float ay = anchorMinValue.y + (anchorMaxValue.y - anchorMinValue.y) * pivotValue.y;
                return new Vector2(pr.x + ax * pr.width, pr.y + ay * pr.height);
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 p = localPosition;
                Vector2 r = AnchorReference;
                return new Vector2(p.x - r.x, p.y - r.y);
            }
            set
            {
                Vector2 r = AnchorReference;
                localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z);
            }
        }

        /// <summary>
        /// Nothing checks the array here, so a null array throws a NullReferenceException and one
        /// shorter than four throws an IndexOutOfRangeException, while Unity logs an error and
        /// returns.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }
    }
}
