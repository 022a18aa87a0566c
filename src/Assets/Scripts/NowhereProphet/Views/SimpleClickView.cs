/*
 * Forwards Unity pointer clicks on this object to subscribers of onClicked; with no subscribers a
 * click does nothing.
 */
using System;
using UnityEngine.EventSystems;

namespace NowhereProphet.Views
{
    public class SimpleClickView : UnityEngine.MonoBehaviour, IPointerClickHandler
    {
        public event Action<PointerEventData> onClicked;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (onClicked != null)
                onClicked.Invoke(eventData);
        }
    }
}
