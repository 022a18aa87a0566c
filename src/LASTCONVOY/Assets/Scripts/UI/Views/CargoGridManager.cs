/*
 * Links a paginated grid of cargo cards to a details panel and decides, for the current action
 * type, what the panel's action button shows. Callers set the action type and optional equipment
 * slot first, because UpdateFilter and SetCargoData both read the stored values. Selecting a card
 * shows its details along with an action value worked out for that action type. The action button
 * passes the grid's current card out through onCargoActionTriggered, and the detail button opens
 * an equipment or valuables popup. Init subscribes to the grid and details events and must run
 * before any of this.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


namespace NowhereProphet.Convoy.Views
{
    public class CargoGridManager : MonoBehaviour
    {
        public enum CargoActionType
        {
            Buy,
            Sell,
            Trash,
            Equip,
            ShareHope
        }

        public event Action<Cargo> onCargoDetailsShown;
        public event Action<CargoCard> onCargoActionTriggered;

        [SerializeField] private PaginatedCargoViewInteractive paginatedCargo = default;

        [SerializeField] private CargoDetailsView cargoDetails = default;
        [SerializeField] private ValuablesDetailsView valuablesDetailsPopup = default;

        /// <summary>
        /// Until SetActionType is called, this holds the enum's first value, Buy.
        /// </summary>
        private CargoActionType actionType;
        /// <summary>
        /// A value of -1 or any negative number means no equipment slot. A slot of 0 or more limits
        /// equipment to that slot's item type and puts its equipped item first in the data.
        /// </summary>
        private int equipSlotToShow = -1;




        public void Init()
        {
            paginatedCargo.Init();
            paginatedCargo.onCardSelected += HandleOnCargoSelected;

            cargoDetails.Init();
            cargoDetails.onActionClick += HandleOnActionClick;
            cargoDetails.onDetailClick += HandleOnDetailClick;
        }

        public void DeInit()
        {
            paginatedCargo.DeInit();
            cargoDetails.DeInit();
        }

        public void SetActionType(CargoActionType actionType)
        {
            this.actionType = actionType;
        }

        public void SetEquipSlotToShow(int slot)
        {
            equipSlotToShow = slot;
        }

        public void UpdateFilter()
        {
            var cardFilter = new CardFilter();

            // ShareHope hides all equipment. With a slot of 0 or more, only the item type that
            // slot takes is shown. For example, a slot whose type is Gear gives showEquipTool
            // false and showEquipGear true, while slot -1 shows both.
            cardFilter.showEquipTool = (
                actionType != CargoActionType.ShareHope
                && (equipSlotToShow < 0 || Operator.GetItemTypeForSlotNum(equipSlotToShow) == Equipment.ItemType.Tool)
            );

            cardFilter.showEquipGear = (
                actionType != CargoActionType.ShareHope
                && (equipSlotToShow < 0 || Operator.GetItemTypeForSlotNum(equipSlotToShow) == Equipment.ItemType.Gear)
            );

            // Luxury valuables are hidden only for Equip; trash valuables are hidden for Equip and
            // for ShareHope.
            cardFilter.showValaubleLuxury = (actionType != CargoActionType.Equip);
            cardFilter.showValuableTrash = (actionType != CargoActionType.Equip && actionType != CargoActionType.ShareHope);

            paginatedCargo.SetFilter(cardFilter);
        }

        public void SetCargoData(bool resetPage = true)
        {
            // Because || short-circuits, a negative slot never indexes equipment. The equipped
            // item is added only when that slot is occupied.
            if (equipSlotToShow < 0 || ConvoyHolder.Instance.prophet.equipment[equipSlotToShow] == null)
            {
                paginatedCargo.ShowData(ConvoyHolder.Instance.cargo.ToArray(), resetPage);
            }
            else
            {
                int equipCount = ConvoyHolder.Instance.cargo.Count;
                // The equipped item goes first, followed by the convoy cargo in order. For
                // example, 3 cargo items give a 4-element array with the equipped item at index 0.
                Cargo[] cargo = new Cargo[equipCount + 1];
                cargo[0] = ConvoyHolder.Instance.prophet.equipment[equipSlotToShow];

                for (int i = 0; i < ConvoyHolder.Instance.cargo.Count; i++)
                {
                    cargo[i + 1] = ConvoyHolder.Instance.cargo[i];
                }

                paginatedCargo.ShowData(cargo, resetPage);
            }

            // clear last selected item
            paginatedCargo.SetSelectedCard(null);
        }

        public List<CargoCard> GetAllCargoCardViews()
        {
            return paginatedCargo.GetElementViews();
        }

        public void HideCargoDetails()
        {
            cargoDetails.ShowCargoDetails(null);
        }

        private void HandleOnCargoSelected(CargoCard view)
        {
            // This is read before ShowCargoDetails, because that path ends in
            // CargoDetailsView.ShowCargoDetails, which clears isNew. Read afterwards it would
            // always be false, and the card's new marker would never be refreshed.
            bool wasNew = view != null && view.LinkedObject != null && view.LinkedObject.isNew;

            ShowCargoDetails(view != null ? view.LinkedObject : null);

            if (wasNew)
            {
                view.LinkedObject.isNew = false;
                view.UpdateNewStatus();
            }
        }

        private void ShowCargoDetails(Cargo cargo)
        {
            // Null cargo gets no action value.
            ConvoyStatChange actionValue = (cargo != null) ? GetActionValue(cargo, actionType) : null;

            // populate needed values
            bool isInteractive;
            // Buy and Equip are always interactive, and Sell always is for non-null cargo because
            // it always returns a value. Trash is interactive when it yields a value or when the
            // item is equipment. ShareHope never yields a value, so it is never interactive here.
            if (actionType == CargoActionType.Buy || actionType == CargoActionType.Equip)
            {
                isInteractive = true;
            }
            else if (actionValue != null)
            {
                isInteractive = true;
            }
            else if (actionType == CargoActionType.Trash && cargo is Equipment)
            {
                isInteractive = true;
            }
            else
            {
                isInteractive = false;
            }

            cargoDetails.SetActionButtonInteractive(isInteractive);
            cargoDetails.SetActionButtonText(isInteractive ? LocaStrings.GetCargoActionButtonText(cargo, actionType) : LocaStrings.noCargoActionButtonText);
            // Without an action value the value line is hidden.
            cargoDetails.SetActionButtonValue(actionValue != null ? LocaStrings.GetNumIconForConvoyStatChange(actionValue) : null);

            // show
            cargoDetails.ShowCargoDetails(cargo);

            // action
            onCargoDetailsShown?.Invoke(cargo);
        }

        private ConvoyStatChange GetActionValue(Cargo cargo, CargoActionType actionType)
        {
            switch (actionType)
            {
                case CargoActionType.Sell:
                    return new ConvoyStatChange(ConvoyStat.Batteries, cargo.GetSellValue());

                case CargoActionType.Trash:
                    Valuable valuable = cargo as Valuable;
                    if (valuable != null && valuable.valuableType == Valuable.ValuableType.Luxury)
                    {
                        int hopeShareValue = valuable.GetShareValue();

                        // Got some hope?
                        int hopeGainWithinCap = ConvoyHolder.Instance.Hope.maxValue - ConvoyHolder.Instance.Hope.Value;
                        return new ConvoyStatChange(ConvoyStat.Hope, Mathf.Min(hopeShareValue, hopeGainWithinCap));
                    }
                    else
                    {
                        int batteryValue = cargo.GetTrashValue();
                        // A trash value of 0 gives null, which hides the value line and disables
                        // the button unless the item is equipment.
                        return (batteryValue != 0) ? new ConvoyStatChange(ConvoyStat.Batteries, batteryValue) : null;
                    }

                case CargoActionType.Buy:
                case CargoActionType.Equip:
                case CargoActionType.ShareHope:
                default:
                    return null;
            }
        }

        private void HandleOnActionClick()
        {
            // The action targets the grid's current card view, looked up again at click time.
            CargoCard cargoCard = paginatedCargo.GetCardView();
            if (cargoCard == null)
            {
                return;
            }

            onCargoActionTriggered?.Invoke(cargoCard);
        }

        private void HandleOnDetailClick()
        {
            CargoCard cargoCard = paginatedCargo.GetCardView();
            if (cargoCard == null)
            {
                return;
            }

            // Equipment is checked before Valuable. Cargo that is neither one opens nothing.
            Equipment equip = cargoCard.LinkedObject as Equipment;
            if (equip != null)
            {
                ShowEquipmentDetails(equip);
                return;
            }

            Valuable valuable = cargoCard.LinkedObject as Valuable;
            if (valuable != null)
            {
                ShowValuablesDetails(valuable);
                return;
            }
        }

        private void ShowEquipmentDetails(Equipment cargo)
        {
            EquipmentDetailsPopup.instance.gameObject.SetActive(true);
            // Whether the popup may dismantle depends on the action type, and CanDismantle returns
            // false only for Buy and any value not listed.
            EquipmentDetailsPopup.instance.SetEquipment(cargo, CanDismantle(cargo, actionType));
            ScreenManager.TriggerShowOverlay(EquipmentDetailsPopup.instance, null, null);
        }

        private bool CanDismantle(Equipment cargo, CargoActionType actionType)
        {
            switch (actionType)
            {
                case CargoActionType.Sell:
                case CargoActionType.Trash:
                case CargoActionType.Equip:
                case CargoActionType.ShareHope:
                    return true;
                case CargoActionType.Buy:
                default:
                    return false;
            }
        }

        private void ShowValuablesDetails(Valuable cargo)
        {
            // show instantiated instance so we dont overwrite the original popup
            ValuablesDetailsView popup = Instantiate(valuablesDetailsPopup);
            popup.gameObject.SetActive(true);

            popup.SetCargo(cargo);
            ScreenManager.TriggerShowOverlay(popup, null, null);
        }
    }
}
