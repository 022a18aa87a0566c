/*
 * Connects a paginated grid of reward cards to one shared details panel and re-raises user actions
 * as its own events. Init must run before use: it initializes the grid and the details panel and
 * subscribes to the grid's selection event and the panel's action and detail-button events. A
 * selection flows from the grid through HandleOnCardSelected into ShowRewardCardDetails, which
 * fills the panel and raises onRewardDetailsShown. The action button raises
 * onRewardActionTriggered with the grid's current card view, and the detail button opens a popup
 * overlay chosen by the card's type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using NowhereProphet.Convoy;
using NowhereProphet.Convoy.Views;

namespace NowhereProphet.Travel.Views
{
    public class RewardCardGridManager: MonoBehaviour
    {   

        /// <summary>
        /// Both button handlers ask this grid for its current card view through GetCardView, so
        /// they act on whatever it reports at click time.
        /// </summary>
        [SerializeField] PaginatedRewardCardViewInteractive paginatedReward;

        [SerializeField] private RewardCardDetailsView cargoDetails;
        [SerializeField] private ValuablesDetailsView valuablesDetailsPopup;   // Copy of this gets activated when clicked (assign this from scene)
        [SerializeField] private FollowerRewardDetailsPopup followerDetailsPopup;   // Copy of this gets activated when clicked (assign this from scene)

        /// <summary>
        /// Also raised with null when the selection is cleared or points at an empty view.
        /// </summary>
        public event Action<RewardCard> onRewardDetailsShown;
        /// <summary>
        /// The argument is whatever GetCardView returns at click time, and it is not null-checked
        /// here, so subscribers may receive null.
        /// </summary>
        public event Action<RewardCardView> onRewardActionTriggered;

        //---------
        // BASE
        //---------

        public void Init()
        {
            paginatedReward.Init();
            // Subscribed after the grid's own Init has run.
            paginatedReward.onCardSelected += HandleOnCardSelected;

            // Detail view
            cargoDetails.Init();
            cargoDetails.onActionClick += HandleOnActionClick;
            cargoDetails.onDetailClick += HandleOnDetailClick;
        }

        public void DeInit()
        {
            paginatedReward.DeInit();
            cargoDetails.DeInit();
        }

        //---------
        // DISPLAY
        //---------

        public void SetRewardData(RewardCard[] cards, bool resetPage = true)
        {
            paginatedReward.ShowData(cards, resetPage);
            // Clears the grid's selection after new cards are shown, so no card from the previous
            // set stays marked as selected.
            paginatedReward.SetSelectedCard(null);
        }

        public void HideRewardDetails()
        {
            // Unlike ShowRewardCardDetails(null), this path does not raise onRewardDetailsShown.
            cargoDetails.ShowCargoDetails(null);
        }

        //---------
        // HANDLERS
        //---------

        // Get card selected info from view and pass to detail panel
        private void HandleOnCardSelected(RewardCardView view)
        {
            // A missing view or a view with no card is treated as a cleared selection.
            if (view == null || view.LinkedObject == null)
            {
                ShowRewardCardDetails(null);
                return;
            }

            ShowRewardCardDetails(view.LinkedObject);
        }

        private void ShowRewardCardDetails(RewardCard card)
        {
            if (card != null)
            {
                // Whether the button is clickable comes from the convoy holder's check for this
                // card. The label is always the Buy text, whatever the card's type.
                cargoDetails.SetActionButtonInteractive(ConvoyHolder.Instance.CanActivateRewardCard(card));
                cargoDetails.SetActionButtonText(LocaStrings.GetCargoActionButtonText(null, CargoGridManager.CargoActionType.Buy));
                
                // Value
                int value = card.GetCost();
                // For example, a cost of 12 produces "12 <style=batteries>", a TextMeshPro style
                // tag. A cost of 0 or less passes null instead.
                cargoDetails.SetActionButtonValue(value > 0 ? (card.GetCost().ToString() + " <style=batteries>") : null);
            }
            
            // Runs for null cards too, skipping only the button setup above.
            cargoDetails.ShowRewardCardDetails(card);
            if (onRewardDetailsShown != null)
            {
                onRewardDetailsShown(card);
            }
        }

        // Action button is buy
        private void HandleOnActionClick()
        {
            // No null check here; the event passes the view through unchanged.
            RewardCardView view = paginatedReward.GetCardView();
            if (onRewardActionTriggered != null)
            {
                onRewardActionTriggered(view);
            }
        }


        // On detail button click show popup with extra info
        private void HandleOnDetailClick()
        {
            RewardCardView view = paginatedReward.GetCardView(); 

            // Nothing opens when no card is selected.
            if (view == null || view.LinkedObject == null)
            {
                return;
            }
            // Show smaller popup with extra info
            if (view.LinkedObject.type == RewardCard.Type.Equipment)
            {
                // Equipment uses one shared singleton popup. The other types instantiate a fresh
                // copy of their template on every click. Card types not listed here, such as
                // StatChange, open nothing.
                ShowEquipmentDetails(view.LinkedObject.equipment);
            }
            // Valuable
            else if (view.LinkedObject.type == RewardCard.Type.Valuable)
            {
                ShowValuablesDetails(view.LinkedObject.valuable);
            }
            // Follower
            else if (view.LinkedObject.type == RewardCard.Type.Follower)
            {
                ShowFollowerDetails(view.LinkedObject);
            }
        }

        private void ShowEquipmentDetails (Equipment cargo)
        {
            // Activated before SetEquipment is called.
            EquipmentDetailsPopup.instance.gameObject.SetActive(true);
            EquipmentDetailsPopup.instance.SetEquipment(cargo, false);
            ScreenManager.TriggerShowOverlay(EquipmentDetailsPopup.instance);
        }

        private void ShowValuablesDetails (Valuable cargo)
        {
            // Each click creates a new instance from the template. The serialized template itself
            // is never shown.
            ValuablesDetailsView view = UnityEngine.Object.Instantiate(valuablesDetailsPopup);
            view.gameObject.SetActive(true);
            view.SetCargo(cargo);
            ScreenManager.TriggerShowOverlay(view);
        }

        private void ShowFollowerDetails (RewardCard card)
        {
            FollowerRewardDetailsPopup view = UnityEngine.Object.Instantiate(followerDetailsPopup);
            view.gameObject.SetActive(true);
            // Receives the whole RewardCard, not a sub-object like the other popups.
            view.SetRewardCard(card);
            ScreenManager.TriggerShowOverlay(view);
        }


    }
}
