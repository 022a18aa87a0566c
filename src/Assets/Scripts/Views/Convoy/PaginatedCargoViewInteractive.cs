/*
 * Adds toggleable single selection to the cargo pager. Clicking a card selects it, clicking it
 * again clears it, and changing page or deinitialising also clears it. Each change marks the
 * active card and raises onCardSelected, including with null.
 */
using UnityEngine;
using System;

namespace NowhereProphet.Convoy.Views
{
    public class PaginatedCargoViewInteractive : PaginatedCargoView
    {
        public event Action<CargoCard> onCardSelected;

        protected override void InitView(CargoCard view)
        {
            base.InitView(view);
            view.onCardSelected += HandleOnCardClicked;
        }

        public override void DeInit()
        {
            SetSelectedCard(null);
            base.DeInit();
        }

        protected override void DeInitView(CargoCard view)
        {
            base.DeInitView(view);
        }

        /// <summary>
        /// The selection is cleared only when the base reports that the page actually changed.
        /// </summary>
        public override bool ChangePage(int offset)
        {
            if (base.ChangePage(offset))
            {
                SetSelectedCard(null);
                return true;
            }

            return false;
        }

        private void HandleOnCardClicked(CargoCard view)
        {
            if (selectedCard == view)
            {
                SetSelectedCard(null);
            }
            else
            {
                SetSelectedCard(view);
            }
        }

        /// <summary>
        /// Public so callers can set or clear the selection directly. The new card's new-status
        /// display is refreshed after listeners have run.
        /// </summary>
        public void SetSelectedCard(CargoCard view)
        {
            if (selectedCard != null)
            {
                selectedCard.MarkAsActive(false);
            }

            selectedCard = view;

            if (selectedCard != null)
            {
                selectedCard.MarkAsActive(true);
            }

            if (onCardSelected != null)
            {
                onCardSelected(view);
            }

            if(view != null)
                view.UpdateNewStatus();
        }

        public CargoCard GetCardView()
        {
            return selectedCard;
        }

        private CargoCard selectedCard;
    }
}
