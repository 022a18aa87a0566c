// Stand-in for UnityEngine.Canvas, CanvasGroup, CanvasRenderer and RenderMode (Unity engine): values are kept; nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0 }

    public class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode;
        [SerializeField] private Camera m_Camera;

        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }

        // An overlay canvas covers the screen.
        public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }
    }

    public class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;

        public void SetAlpha(float alpha) { m_Color.a = alpha; }
        public float GetAlpha() => m_Color.a;
        public void SetColor(Color color) { m_Color = color; }

        // The material the Graphic on this object renders with.
        public Material GetMaterial()
        {
            // Unity returns the material last given to SetMaterial, which a Graphic sets while
            // rendering; this stub reads the Graphic's material directly, so under a Mask the two
            // differ.
            var graphic = GetComponent<UI.Graphic>();
            return graphic != null ? graphic.material : null;
        }
    }
}
