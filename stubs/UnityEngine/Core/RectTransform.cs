// Stand-in for the Unity engine (UnityEngine.RectTransform): the Transform of a UI element, with anchors, pivot and
// size. Every GameObject of the stand-in carries one, so UI lookups find it on any object.
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        [NonSerialized] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [NonSerialized] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [NonSerialized] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [NonSerialized] private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { Vector2 keep = anchoredPosition; m_AnchorMin = value; anchoredPosition = keep; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { Vector2 keep = anchoredPosition; m_AnchorMax = value; anchoredPosition = keep; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        internal override void CopyFrom(Transform source)
        {
            base.CopyFrom(source);
            var rect = source as RectTransform;
            if ((object)rect == null) return;
            m_AnchorMin = rect.m_AnchorMin;
            m_AnchorMax = rect.m_AnchorMax;
            m_Pivot = rect.m_Pivot;
            m_SizeDelta = rect.m_SizeDelta;
        }

        private Rect ParentRect()
        {
            var parentRect = m_Parent as RectTransform;
            return (object)parentRect == null ? new Rect(0f, 0f, 0f, 0f) : parentRect.rect;
        }

        // The point of the parent's rect that the anchors (weighted by the pivot) refer to.
        private Vector2 AnchorReference()
        {
            Rect parentRect = ParentRect();
            Vector2 anchor = new Vector2(
                Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
            return new Vector2(parentRect.x + parentRect.width * anchor.x, parentRect.y + parentRect.height * anchor.y);
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                return new Vector2(m_LocalPosition.x - reference.x, m_LocalPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                m_LocalPosition = new Vector3(reference.x + value.x, reference.y + value.y, m_LocalPosition.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get { Vector2 p = anchoredPosition; return new Vector3(p.x, p.y, m_LocalPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); m_LocalPosition.z = value.z; }
        }

        public Rect rect
        {
            get
            {
                Rect parentRect = ParentRect();
                float width = parentRect.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float height = parentRect.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * width, -m_Pivot.y * height, width, height);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
