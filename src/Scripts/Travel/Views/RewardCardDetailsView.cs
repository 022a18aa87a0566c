/*
 * Shows details for a reward card and hides the view for null. Valuable and stat-change rewards
 * share the valuable layout, and equipment uses its own. Followers show base info and function
 * text from the valuable, plus a mini list of the follower's cards. Any other type leaves the view
 * unchanged.
 */
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy.Views;
using System.Collections.Generic;
using NowhereProphet.Travel;

namespace NowhereProphet.Travel.Views {

	public class RewardCardDetailsView : CargoDetailsView {

		public void ShowRewardCardDetails(RewardCard reward) {
			if(reward == null) {
				Hide();
				return;
			}
			switch (reward.type) {
				case RewardCard.Type.Valuable:
				case RewardCard.Type.StatChange:
					ShowCargoDetails(reward.valuable);
					break;
				case RewardCard.Type.Equipment:
					ShowCargoDetails(reward.equipment);
					break;
				case RewardCard.Type.Follower:
					ShowFollowerDetails(reward);
					break;
				
			}
		}

		void ShowFollowerDetails(RewardCard reward) {
			ShowBaseInfo(reward.valuable);
			ShowFunctionDescription(reward.valuable);
			ShowFollowerDeck(reward);
			Show();
		}

		void ShowFollowerDeck(RewardCard reward) {
			// With no follower cards only the deck list is hidden. Otherwise the deck is shown and
			// the buff list is hidden.
			if(reward == null || reward.followerCards == null || reward.followerCards.Length == 0) {
				cardMiniList.Hide();
				return;
			}
			List<Card> cards = new List<Card>();
			for(int i=0; i < reward.followerCards.Length; ++i) {
				cards.Add(reward.followerCards[i].Asset as Card);
			}
			cardMiniList.ShowDeck(cards);
			buffMiniList.Hide();
		}
	}
}
