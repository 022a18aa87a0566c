/*
 * Pages through buyable card links using buttons that show each card's buy state, and tracks at
 * most one selected button. Each button's clicks go through HandleOnCardClicked to
 * SetSelectedCard, which swaps the highlight. It then raises onCardSelected with the view and
 * whether the selection changed. Setting new data, deinitialising a view or disabling interaction
 * clears the selection. Cards are ordered by momentum cost, then display name, and the filter lets
 * every card through.
 */
using NowhereProphet.Cards;
using UnityEngine;
using System;
using UnityEngine.EventSystems;

using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Convoy.Views
{
	public class PaginatedCardBuyableView : PaginatedView<CardAssetLinkBuyable, CardViewButtonBuyable>
	{
        /// <summary>
        /// Clears the selection after replacing the elements, so listeners receive onCardSelected
        /// with a null view.
        /// </summary>
        public virtual void SetData(CardAssetLinkBuyable[] cards)
        {
            SetAllElements(cards);
            SetSelectedCard(null);
        }

        protected override void InitView(CardViewButtonBuyable view)
        {
            view.Init();
            view.onCardClicked += HandleOnCardClicked;
            enabled = true;
        }

        protected override void DeInitView(CardViewButtonBuyable view)
        {
            view.SetCard(null, null);
            SetSelectedCard(null);
        }

        /// <summary>
        /// Kept so repeated calls with an unchanged value skip the loop over every view.
        /// </summary>
        private bool interactable = true;
        public void EnableInteraction(bool canInteract)
        {
            if (interactable == canInteract)
                return;

            interactable = canInteract;

            for (int i = 0; i < elementViews.Count; i++)
            {
                elementViews[i].SetInteractable(canInteract);
            }

            // Disabling interaction drops the current selection. Re-enabling does not restore it.
            if (!interactable)
            {
                SetSelectedCard(null);
            }
        }

        protected override void SetElementView(CardViewButtonBuyable view, CardAssetLinkBuyable element)
        {
            view.SetCardBuyable(element);
            view.cardAnimator.TurnToFrontInstant(true);
        }

        protected override void ClearElementView(CardViewButtonBuyable view)
        {
            view.SetCard(null, null);
        }

        public void UpdateAllCosts()
        {
            for (int i = 0; i < elementViews.Count; i++)
            {
                elementViews[i].UpdateCost();
            }
        }

        /// <summary>
        /// For example, cards costing 2 and 3 order by cost, while two cards costing 2 fall back to
        /// display name order.
        /// </summary>
        protected override int CompareElements(CardAssetLinkBuyable a, CardAssetLinkBuyable b)
        {
            if (a.Asset.momentumCost != b.Asset.momentumCost)
            {
                return a.Asset.momentumCost.CompareTo(b.Asset.momentumCost);
            }

            string nameA = a.Asset.GetDisplayName();
            string nameB = b.Asset.GetDisplayName();
            return nameA.CompareTo(nameB);
        }

        protected override bool IsElementInFilter(CardAssetLinkBuyable card)
        {
            return true;
        }

        protected override bool IsViewSetToElement(CardViewButtonBuyable view, CardAssetLinkBuyable element)
        {
            return view.IsCardBuyable(element);
        }

        private CardViewButtonBuyable selectedCard;

        private void HandleOnCardClicked(CardViewButton view, PointerEventData eventData)
        {
            // Clicks are ignored while the base view reports busy or interaction is off.
            if (isBusy || !interactable) return;

            SetSelectedCard(view as CardViewButtonBuyable);
        }

        private void SetSelectedCard(CardViewButtonBuyable view)
        {
            // If the same view is set again, onCardSelected still fires, with hasChanged false, so
            // listeners can tell a repeat click from a new selection.
            bool hasChanged = view != selectedCard;

            if (hasChanged)
            {
                if (selectedCard != null)
                {
                    selectedCard.cardVisuals.ShowAsNormalCard();
                }

                selectedCard = view;

                if (selectedCard != null)
                {
                    selectedCard.cardVisuals.ShowAsActiveCard(true);
                    // The click sound plays only when a card becomes selected, not when the
                    // selection is cleared.
                    SoundManager.PlaySfx("UIClickPositive");
                }
            }

            if (onCardSelected != null)
            {
                onCardSelected(view, hasChanged);
            }
        }

        public CardViewButtonBuyable GetSelectedCardView()
        {
            return selectedCard;
        }

        public event Action<CardViewButtonBuyable, bool> onCardSelected;
    }
}
