// Stand-in for UnityEngine.UI.Selectable and ColorBlock (Unity UI package): interactable state and colour tint, applied at once to the target graphic.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [System.Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color selectedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
            selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f
        };
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private Graphic m_TargetGraphic;

        private bool isPointerInside, isPointerDown, hasSelection;

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                var es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
                ApplyTint();
            }
        }

        public ColorBlock colors { get => m_Colors; set { m_Colors = value; ApplyTint(); } }
        public Graphic targetGraphic { get => m_TargetGraphic; set { m_TargetGraphic = value; ApplyTint(); } }

        // False when this or an enclosing CanvasGroup (up to one that ignores its parents) is not interactable.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            // Unity skips this call while the EventSystem is already selecting; this stub makes no
            // such check.
            if (es != null) es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            // Selection goes through Select, so select and deselect handlers get a new
            // BaseEventData rather than this pointer event, which Unity passes on.
            if (IsInteractable()) Select();
            isPointerDown = true;
            ApplyTint();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
            ApplyTint();
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; ApplyTint(); }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; ApplyTint(); }
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; ApplyTint(); }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; ApplyTint(); }

        private void ApplyTint()
        {
            if (m_TargetGraphic == null) return;
            Color c = !IsInteractable() ? m_Colors.disabledColor
                : isPointerDown && isPointerInside ? m_Colors.pressedColor
                : hasSelection ? m_Colors.selectedColor
                : isPointerInside ? m_Colors.highlightedColor
                : m_Colors.normalColor;
            // The tint uses zero duration and ignores colors.fadeDuration; Unity fades the tint
            // over that time.
            m_TargetGraphic.CrossFadeColor(c * m_Colors.colorMultiplier, 0f, true, true);
        }
    }
}
