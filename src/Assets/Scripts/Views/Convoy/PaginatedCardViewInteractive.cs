/*
 * Adds single selection to the card pager. Each button's click goes to HandleOnCardClicked, which
 * moves the active highlight and raises onCardSelected. Redrawing the view or disabling
 * interaction clears the selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace NowhereProphet.Convoy.Views
{
    public class PaginatedCardViewInteractive : PaginatedCardView
    {
        protected override void InitView(NowhereProphet.Cards.CardViewButton view)
        {
            base.InitView(view);
            view.onCardClicked += HandleOnCardClicked;
            view.SetNegativeOutline(true);
            enabled = true;
        }

        public override void UpdateView()
        {
            base.UpdateView();
            // Clears the selection after every redraw, so no highlight stays on a button that was
            // just reassigned.
            SetSelectedCard(null);
        }

        private bool interactable = true;
        public void EnableInteraction(bool canInteract) {
            if (interactable == canInteract)
                return;

            interactable = canInteract;

            for (int i = 0; i < elementViews.Count; i++)
            {
                elementViews[i].SetInteractable(canInteract);
            }

            if (!interactable)
            {
                SetSelectedCard(null);
            }
        }

        public event System.Action<NowhereProphet.Cards.CardViewButton> onCardSelected;

        private NowhereProphet.Cards.CardViewButton selectedCard;

        private void HandleOnCardClicked(NowhereProphet.Cards.CardViewButton view, PointerEventData eventData)
        {
            // Clicking the card that is already selected does nothing, so a click cannot toggle
            // the selection off.
            if (selectedCard == view || isBusy || !interactable) return;

            SetSelectedCard(view);
        }

        /// <summary>
        /// Fires onCardSelected on every call, including with null when the selection is cleared.
        /// </summary>
        private void SetSelectedCard(NowhereProphet.Cards.CardViewButton view) 
        {
            if (selectedCard != null)
            {
                selectedCard.cardVisuals.ShowAsNormalCard();
            }

            selectedCard = view;

            if (selectedCard != null)
            {
                selectedCard.cardVisuals.ShowAsActiveCard(true);
                SoundManager.PlaySfx("UIClickPositive");
            }

            if (onCardSelected != null)
            {
                onCardSelected(view);
            }
        }

        public NowhereProphet.Cards.CardViewButton GetSelectedCardView()
        {
            return selectedCard;
        }
    }
}
