/*
 * Overlay controller for a conflict popup that accepts pointer clicks but takes no action on them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NowhereProphet.Conflict.Views
{
    public class ConflictPopup : AbstractOverlayController, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData) {
        }
    }
}
