/*
 * Wraps a cargo grid in an overlay that lets the player pick one cargo item for an action the
 * caller chooses. Init hides the popup and subscribes to the grid's action event.
 * InitActionAndSlot then sets the grid's action type and slot and rebuilds its filter. The overlay
 * lifecycle reloads the grid's data when the overlay is created and again when it is uncovered.
 * When the overlay is hidden, the grid is deinitialized and onClosePopup is raised. Choosing a
 * card asks the screen manager to remove the top overlay and then reports the card's cargo through
 * onSelectedCargo.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using TMPro;

using Localizer = Nortevik.Localization.Localizer;
using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Convoy.Views
{
    public class CargoSelectPopup : AbstractOverlayController
    {
        public event Action<Cargo> onSelectedCargo;
        public event Action onClosePopup;

        [SerializeField] private TextMeshProUGUI header;
        [SerializeField] private CargoGridManager cargoGrid;

        [Header("Popups")]
        [SerializeField] private ValuablesDetailsView valuablesDetailsPopup;

        public void Init()
        {
            gameObject.SetActive(false);

            cargoGrid.Init();
            // HandleOnCargoAction is the only route by which this popup reports a chosen item, and
            // this subscription is what connects it.
            cargoGrid.onCargoActionTriggered += HandleOnCargoAction;
        }

        /// <summary>
        /// The default slot of -1 means no equipment slot: the filter applies no slot-type
        /// restriction, and no equipped item is put at the front of the data. UpdateFilter runs
        /// last because it reads the action type and slot that the two setters just stored.
        /// </summary>
        public void InitActionAndSlot(CargoGridManager.CargoActionType actionType, int slot = -1)
        {
            cargoGrid.SetActionType(actionType);
            cargoGrid.SetEquipSlotToShow(slot);
            cargoGrid.UpdateFilter();
        }

        // Overlay
        public override void OnCreate(ScreenParams screenParams)
        {
            // The data is loaded before the base OnCreate runs, with SetCargoData's resetPage left
            // at its default of true.
            cargoGrid.SetCargoData();
            base.OnCreate(screenParams);
        }
        public override void OnHidden(ScreenParams screenParams)
        {
            base.OnHidden(screenParams);

            // Listeners of onClosePopup run only after the base hide handling and the grid's
            // DeInit have both completed.
            cargoGrid.DeInit();
            onClosePopup?.Invoke();
        }
        public override void OnUncover(ScreenParams screenParams)
        {
            // The data is reloaded each time this overlay becomes the top one again. This keeps
            // the grid in step with the convoy's current cargo, and it also clears the grid's
            // selected card.
            cargoGrid.SetCargoData();
            base.OnUncover(screenParams);
        }

        // equipment selects
        private void ShowEquipmentDetails(Equipment cargo)
        {
            EquipmentDetailsPopup.instance.gameObject.SetActive(true);
            EquipmentDetailsPopup.instance.SetEquipment(cargo, true);
            ScreenManager.TriggerShowOverlay(EquipmentDetailsPopup.instance, null, null);
        }

        // valuable selects
        private void ShowValuablesDetails(Valuable cargo)
        {
            // show instantiated instance so we dont overwrite the original popup
            ValuablesDetailsView popup = Instantiate(valuablesDetailsPopup);
            popup.gameObject.SetActive(true);

            popup.SetCargo(cargo);
            ScreenManager.TriggerShowOverlay(popup, null, null);
        }

        private void HandleOnCargoAction(CargoCard card)
        {
            // A missing card, or a card with no linked cargo, is ignored, so the popup stays open
            // and no event is raised.
            if (card == null || card.LinkedObject == null)
            {
                return;
            }

            // The overlay removal is requested before onSelectedCargo fires.
            ScreenManager.TriggerRemoveTopOverlay();
            onSelectedCargo?.Invoke(card.LinkedObject);
        }

        // button interactions
        public void ClosePopup()
        {
            ScreenManager.TriggerRemoveTopOverlay();
        }
    }
}
