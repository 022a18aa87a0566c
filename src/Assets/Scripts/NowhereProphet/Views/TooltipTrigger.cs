/*
 * Pointer enter and exit call the virtual ShowTooltip and HideTooltip. By default these pass this
 * object's text and rect to TooltipManager, and subclasses override them to show other kinds of
 * tooltip.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace NowhereProphet.Views
{
    // Shows its text as tooltip while the pointer is over it.
    public class TooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public string text;

        public void OnPointerEnter(PointerEventData eventData)
        {
            ShowTooltip();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            HideTooltip();
        }

        private void OnDisable()
        {
            // Hiding on disable stops a tooltip from staying up after its trigger is gone; the
            // null check skips this when no manager instance is set.
            if (TooltipManager.Instance != null)
                HideTooltip();
        }

        protected virtual void ShowTooltip()
        {
            TooltipManager.Instance.ShowTooltip(text, transform as RectTransform);
        }

        protected virtual void HideTooltip()
        {
            TooltipManager.Instance.HideTooltip();
        }
    }
}
