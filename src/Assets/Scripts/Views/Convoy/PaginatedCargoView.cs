/*
 * Pages through convoy cargo using CargoCard views, sorting items and filtering them by kind.
 * ShowData replaces the elements, then either resets or recalculates the current page before
 * redrawing. Showing an item on a card clears its isNew flag, so the new-first ordering holds only
 * until the item has been displayed.
 */
using UnityEngine;
using System;
using Nortevik.Localization;

namespace NowhereProphet.Convoy.Views
{
    public class PaginatedCargoView : PaginatedView<Cargo, CargoCard>
    {
        public void ShowData(Cargo[] cargo, bool resetCurrentPage = true)
        {
            SetAllElements(cargo);

            if (resetCurrentPage)
            {
                ResetCurrentPage();
            }
            else
            {
                RecalculateCurrentPage();
            }

            UpdateView();
        }

        protected override void InitView(CargoCard view)
        {
            view.ShowOutline(true);
        }

        protected override void DeInitView(CargoCard view)
        {
            view.SetLinkedObject(null);
        }

        protected override void SetElementView(CargoCard view, Cargo element)
        {
            view.SetLinkedObject(element);
            element.isNew = false;
        }

        protected override void ClearElementView(CargoCard view)
        {
            view.SetLinkedObject(null);
        }

        /// <summary>
        /// An item with sort priority int.MinValue goes first. After that, new items come before
        /// old ones, lower priority wins, and finally the localized name decides. When both
        /// priorities are int.MinValue, a is still placed first.
        /// </summary>
        protected override int CompareElements(Cargo a, Cargo b)
        {
            int prioA = a.GetSortPrio();
            int prioB = b.GetSortPrio();

            if (prioA == int.MinValue)
                return -1;
            else if (prioB == int.MinValue)
                return 1;
            else if (a.isNew != b.isNew) {
                // The arguments are reversed so that true (new) sorts before false.
                return b.isNew.CompareTo(a.isNew);
            }
            else if (prioA != prioB)
                return prioA.CompareTo(prioB);

            string nameA = Localizer.Get(a.GetName(), true);
            string nameB = Localizer.Get(b.GetName(), true);


            return nameA.CompareTo(nameB);
        }

        /// <summary>
        /// Equipment is hidden by the tool or gear flags and valuables by the luxury or junk flags.
        /// Any other cargo always passes.
        /// </summary>
        protected override bool IsElementInFilter(Cargo element)
        {
            Equipment eq = element as Equipment;

            if (!currentFilter.showEquipTool && eq != null && eq.GetItemType() == Equipment.ItemType.Tool)
            {
                return false;
            }

            if (!currentFilter.showEquipGear && eq != null && eq.GetItemType() == Equipment.ItemType.Gear)
            {
                return false;
            }

            Valuable valuable = element as Valuable;

            if (!currentFilter.showValaubleLuxury && valuable != null && valuable.valuableType == Valuable.ValuableType.Luxury)
            {
                return false;
            }

            if (!currentFilter.showValuableTrash && valuable != null && valuable.valuableType == Valuable.ValuableType.Junk)
            {
                return false;
            }

            return true;
        }

        protected override bool IsViewSetToElement(CargoCard view, Cargo element)
        {
            return view.LinkedObject == element;
        }
    }
}
