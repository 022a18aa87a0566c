// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity UI package): colour, material and fades are kept; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        protected static Material s_DefaultUI;
        protected static Texture2D s_WhiteTexture;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        /// <summary>
        /// Vertices are marked dirty even when the colour is unchanged; Unity's setter does this
        /// only on a real change.
        /// </summary>
        public virtual Color color { get => m_Color; set { m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>();

        public CanvasRenderer canvasRenderer
        {
            get
            {
                var r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        public static Material defaultGraphicMaterial => s_DefaultUI ?? (s_DefaultUI = new Material("Default UI Material"));
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set { m_Material = value; SetMaterialDirty(); }
        }
        public virtual Texture mainTexture => s_WhiteTexture;

        // Nothing is rebuilt or drawn, so marking dirty has no further effect.
        public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }

        // The default geometry: one quad over the rect, in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = rectTransform.rect;
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.x, r.y), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.x, r.y + r.height), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.x + r.width, r.y + r.height), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.x + r.width, r.y), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        // Fades complete at once.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            var r = canvasRenderer;
            r.SetColor(useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, r.GetAlpha()));
        }

        /// <summary>
        /// The duration and time-scale arguments are ignored, whereas Unity tweens the renderer's
        /// alpha over the given duration.
        /// </summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);
    }

    public class MaskableGraphic : Graphic { }
}
