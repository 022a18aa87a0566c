/*
 * Adds single selection to the reward card pager. Clicking a card selects it and clicking it again
 * clears it; a successful page change or DeInit also clears it. Every change, including clearing
 * to null, is reported through onCardSelected.
 */
using UnityEngine;

namespace NowhereProphet.Travel.Views {

	public class PaginatedRewardCardViewInteractive : PaginatedRewardCardView {
		RewardCardView selectedCard;

		public event System.Action<RewardCardView> onCardSelected;

		protected override void InitView(RewardCardView view) {
			base.InitView(view);
			view.onCardSelected += HandleOnCardClicked;
		}
		public override void DeInit() {
			SetSelectedCard(null);
			base.DeInit();
		}
		protected override void DeInitView(RewardCardView view) {
			base.DeInitView(view);
		}

		public override bool ChangePage(int offset) {
			if (base.ChangePage(offset)) {
				SetSelectedCard(null);
				return true;
			}
			return false;
		}
		void HandleOnCardClicked(RewardCardView view) {
			if (selectedCard == view) {
				SetSelectedCard(null);
			} else {
				SetSelectedCard(view);
			}
		}

		/// <summary>
		/// Unmarks the previous card before marking the new one, so at most one card shows as
		/// active.
		/// </summary>
		public void SetSelectedCard(RewardCardView view) {
			if (selectedCard != null) {
				selectedCard.MarkAsActive(false);
			}
			selectedCard = view;
			if (selectedCard != null) {
				selectedCard.MarkAsActive(true);
			}
			if(onCardSelected != null) {
				onCardSelected(view);
			}
		}

		public RewardCardView GetCardView() {
			return selectedCard;
		}
	}
}
