// Stand-in for UnityEngine.RectTransform (Unity engine): anchors, pivot, size and the rect computed from the parent's rect; lays out nothing.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        internal Vector2 m_AnchoredPosition;
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector3 anchoredPosition3D
        {
            get => new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z);
            set { m_AnchoredPosition = new Vector2(value.x, value.y); m_LocalPosition.z = value.z; }
        }
        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

        public override Vector3 localPosition
        {
            get { var r = AnchorReference(); return new Vector3(m_AnchoredPosition.x + r.x, m_AnchoredPosition.y + r.y, m_LocalPosition.z); }
            set { var r = AnchorReference(); m_AnchoredPosition = new Vector2(value.x - r.x, value.y - r.y); m_LocalPosition.z = value.z; }
        }

        Rect ParentRect() => m_Parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        Vector2 AnchorReference()
        {
            var pr = ParentRect();
            return new Vector2(pr.x + pr.width * Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
                               pr.y + pr.height * Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
        }
        static float Lerp(float a, float b, float t) => a + (b - a) * t;

        public Rect rect
        {
            get
            {
                var pr = ParentRect();
                float w = pr.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float h = pr.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get => new Vector2(m_AnchoredPosition.x - m_SizeDelta.x * m_Pivot.x, m_AnchoredPosition.y - m_SizeDelta.y * m_Pivot.y);
            set
            {
                var cur = offsetMin; float dx = value.x - cur.x, dy = value.y - cur.y;
                m_SizeDelta = new Vector2(m_SizeDelta.x - dx, m_SizeDelta.y - dy);
                m_AnchoredPosition = new Vector2(m_AnchoredPosition.x + dx * (1f - m_Pivot.x), m_AnchoredPosition.y + dy * (1f - m_Pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get => new Vector2(m_AnchoredPosition.x + m_SizeDelta.x * (1f - m_Pivot.x), m_AnchoredPosition.y + m_SizeDelta.y * (1f - m_Pivot.y));
            set
            {
                var cur = offsetMax; float dx = value.x - cur.x, dy = value.y - cur.y;
                m_SizeDelta = new Vector2(m_SizeDelta.x + dx, m_SizeDelta.y + dy);
                m_AnchoredPosition = new Vector2(m_AnchoredPosition.x + dx * m_Pivot.x, m_AnchoredPosition.y + dy * m_Pivot.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var pr = ParentRect();
            if (axis == Axis.Horizontal) m_SizeDelta = new Vector2(size - pr.width * (m_AnchorMax.x - m_AnchorMin.x), m_SizeDelta.y);
            else m_SizeDelta = new Vector2(m_SizeDelta.x, size - pr.height * (m_AnchorMax.y - m_AnchorMin.y));
        }

        internal static void Promote(GameObject go)
        {
            var old = go.m_Transform;
            if (old is RectTransform) return;
            var rt = new RectTransform { m_Parent = old.m_Parent, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale };
            if (old.m_Parent != null) old.m_Parent.children[old.m_Parent.children.IndexOf(old)] = rt;
            rt.children.AddRange(old.children);
            foreach (var c in old.children) c.m_Parent = rt;
            go.AttachTransform(rt);
            rt.localPosition = old.m_LocalPosition;
            old.children.Clear();
            old.destroyed = true;
        }
    }
}
