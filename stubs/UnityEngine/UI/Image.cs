// Stand-in for UnityEngine.UI.Image and RawImage (Unity UI package): sprite/texture, type and fill are kept; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0 }

        [SerializeField] private Sprite m_Sprite;
        [System.NonSerialized] private Sprite m_OverrideSprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set { m_Sprite = value; SetAllDirty(); } }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set { m_OverrideSprite = value; SetAllDirty(); } }
        public Type type { get => m_Type; set { m_Type = value; SetVerticesDirty(); } }
        public float fillAmount { get => m_FillAmount; set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }

        // Sprite pixels per unit over the canvas reference pixels per unit; both are Unity's default 100 here.
        public float pixelsPerUnit => 1f;

        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) => true;
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get => m_Texture; set { m_Texture = value; SetAllDirty(); } }
        public override Texture mainTexture => m_Texture != null ? m_Texture : s_WhiteTexture;
    }
}
