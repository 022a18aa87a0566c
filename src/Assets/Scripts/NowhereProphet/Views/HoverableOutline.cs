/*
 * Extends SimpleOutline so keyboard or gamepad selection and pointer enter/exit drive its hover
 * state, ignored whenever the outline isn't hoverable.
 */
namespace NowhereProphet.Views
{
    using UnityEngine.EventSystems;

    public class HoverableOutline : SimpleOutline, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// The base first updates the hover state and color. Toggling enabled then runs
        /// SimpleOutline's OnEnable (sets the color immediately) or OnDisable (clears hover and
        /// resets scale). enabled is assigned even when the base returns early because the state is
        /// unchanged.
        /// </summary>
        public override void SetHoverable(bool state, bool updateOutline = true)
        {
            base.SetHoverable(state, updateOutline);
            enabled = state;
        }

        public void OnSelect(BaseEventData eventData)
        {
            if (isHoverable)
                SetHovered(true);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if (isHoverable)
                SetHovered(false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (isHoverable)
                SetHovered(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (isHoverable)
                SetHovered(false);
        }
    }
}
