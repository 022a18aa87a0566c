using UnityEngine;
using NowhereProphet.Conflict;

namespace NowhereProphet.Views
{
    // Shows the set card as tooltip while the pointer is over it.
    public class TooltipCardDirectTrigger : TooltipTrigger
    {
        private BoardCard card;

        public void SetCardSource(BoardCard card)
        {
            this.card = card;
        }

        protected override void ShowTooltip()
        {
            TooltipManager.Instance.ShowCardTooltip(card, transform as RectTransform);
        }
    }
}
