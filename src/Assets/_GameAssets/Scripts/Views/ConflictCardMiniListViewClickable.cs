/*
 * Extends the mini card list so that clicking a card raises onCardClicked with its view, without
 * the pointer data. Before each refill it unsubscribes from the views it already has, and
 * afterwards it subscribes to every view again, so reused views never get a second handler and
 * newly created views get one.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace NowhereProphet.Convoy.Views
{
    public class ConflictCardMiniListViewClickable : ConflictCardMiniListView
    {
        public event Action<ConflictCardMiniView> onCardClicked;

        protected override void UpdateList(List<ConflictCardMiniWrapper> cardsWrapped)
        {
            for (int i = 0; i < miniCardViews.Count; i++)
            {
                miniCardViews[i].onButtonClicked -= HandleOnCardClicked;
            }
            
            base.UpdateList(cardsWrapped);
            
            for (int i = 0; i < miniCardViews.Count; i++)
            {
                miniCardViews[i].onButtonClicked += HandleOnCardClicked;
            }
        }

        private void HandleOnCardClicked(ConflictCardMiniView miniView, PointerEventData eventData)
        {
            // Clicks are dropped when nothing listens to onCardClicked.
            if (onCardClicked != null)
            {
                onCardClicked(miniView);
            }
        }
    }
}
