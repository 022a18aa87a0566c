using NowhereProphet.Cards;
using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Views
{
    // Shows the keyword legend of a card view while the pointer is over it and the card shows its front.
    public class TooltipCardTrigger : TooltipTrigger
    {
        private CardViewVisuals cardVisuals;
        private CardViewAnimator cardAnimator;

        public void SetCardSource(CardViewVisuals cardVisuals, CardViewAnimator cardAnimator)
        {
            this.cardVisuals = cardVisuals;
            this.cardAnimator = cardAnimator;
        }

        protected override void ShowTooltip()
        {
            if (cardVisuals != null && cardAnimator.IsFront())
                TooltipManager.Instance.ShowCardLegend(cardVisuals);
        }

        protected override void HideTooltip()
        {
            TooltipManager.Instance.HideCardLegend();
        }
    }
}
