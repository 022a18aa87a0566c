/*
 * Pages through reward cards shown in RewardCardView slots, outlining each slot on init and
 * linking or unlinking one card per slot. Every card passes the filter. ShowData loads the whole
 * array, then either resets the page or recalculates it, and then redraws.
 */
using Nortevik.Localization;
using System;
using UnityEngine;

namespace NowhereProphet.Travel.Views {
	public class PaginatedRewardCardView : Convoy.Views.PaginatedView<RewardCard, RewardCardView> {

		protected override void InitView(RewardCardView view) {
			view.ShowOutline(true);
		}

		protected override void DeInitView(RewardCardView view) {
			view.SetLinkedObject(null);
		}
		protected override void SetElementView(RewardCardView view, RewardCard element) {
			view.SetLinkedObject(element);
		}
		protected override void ClearElementView(RewardCardView view) {
			view.SetLinkedObject(null);
		}
		/// <summary>
		/// Sorts by ascending sort priority and then by localized name, so cards of equal priority
		/// appear alphabetically in the player's language.
		/// </summary>
		protected override int CompareElements(RewardCard a, RewardCard b) {
			int prioA = a.GetSortPrio();
			int prioB = b.GetSortPrio();
			if (prioA != prioB) {
				return prioA.CompareTo(prioB);
			}
			string nameA = Localizer.Get(a.GetName(), true);
			string nameB = Localizer.Get(b.GetName(), true);
			return nameA.CompareTo(nameB);
		}

		protected override bool IsElementInFilter(RewardCard element) {
			return true;
		}

		protected override bool IsViewSetToElement(RewardCardView view, RewardCard element) {
			return view.LinkedObject == element;
		}

		public void ShowData(NowhereProphet.Travel.RewardCard[] cargo, bool resetCurrentPage = true) {
			SetAllElements(cargo);
			if (resetCurrentPage) {
				ResetCurrentPage();
			} else {
				RecalculateCurrentPage();
			}
			UpdateView();
		}
	}
}
