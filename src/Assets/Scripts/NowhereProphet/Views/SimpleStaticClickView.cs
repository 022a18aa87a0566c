/*
 * A drag flag is set by the begin-drag callback and cleared by the end-drag callback, and any
 * click that arrives while a drag is running is dropped. Only presses released without dragging
 * reach onClicked.
 */
using System;
using UnityEngine.EventSystems;

namespace NowhereProphet.Views
{
    // Reports clicks that were not the end of a drag (e.g. on a scroll view).
    public class SimpleStaticClickView : UnityEngine.MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IEndDragHandler
    {
        public event Action<PointerEventData> onClicked;

        private bool isDragging;

        public void OnBeginDrag(PointerEventData eventData)
        {
            isDragging = true;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            isDragging = false;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Either flag blocks the click: the local one comes from OnBeginDrag and OnEndDrag,
            // and eventData.dragging comes from the event system.
            if (isDragging || eventData.dragging)
                return;

            if (onClicked != null)
                onClicked.Invoke(eventData);
        }
    }
}
