/*
 * Shows an array of Follower records as interactive cards in a paged grid, building on the generic
 * paged grid base. It supplies the filter defaults, the filter test and the sort order, and it
 * says how a card view is filled, cleared and matched to a follower by uid. Card views are hooked
 * up in InitView when the base builds them, and their click and rename events are raised again
 * through this class's own events, so listeners subscribe once here. SetData passes the array to
 * the base, which filters and sorts it. UpdateView then also writes the count of all followers,
 * not only the filtered ones.
 */
using NowhereProphet.AssetPrototypes;
using System;
using TMPro;
using UnityEngine;

namespace NowhereProphet.Convoy.Views
{
	public class PaginatedFollowerViewInteractive : PaginatedView<Follower, CardFollowerViewInteractive>
	{
		public event Action<CardFollowerViewInteractive> onCardClicked;
		public event Action<CardFollowerViewInteractive> onCardRenameClicked;

		[Header("Stats")]
		[SerializeField]
		private TextMeshProUGUI cardCount;


		public void SetData(Follower[] followers)
		{
			SetAllElements(followers);
		}

		/// <summary>
		/// Runs once for each pooled card when the base builds it; DeInitView only clears the card
		/// and does not remove these subscriptions.
		/// </summary>
		protected override void InitView(CardFollowerViewInteractive view)
		{
			view.Init();
			view.onCardClicked += HandleOnCardClicked;
			view.onCardRenameClicked += HandleOnCardRenameClicked;
		}

		protected override void DeInitView(CardFollowerViewInteractive view)
		{
			view.ClearCard();
		}

		/// <summary>
		/// Replaces the base defaults so that in-deck followers start hidden and all other groups
		/// start shown; costFilter has nine slots (costs 0–8) and rarityFilter has four.
		/// </summary>
		protected override void InitFilter()
		{
			currentFilter.showKnownCards = false;
			currentFilter.showUnknownCards = true;
			currentFilter.showValaubleLuxury = true;
			currentFilter.showValuableTrash = true;
			currentFilter.showEquipTool = true;
			currentFilter.showLeaderCards = true;
			currentFilter.showConvoyCards = true;
			currentFilter.filterText = null;
			currentFilter.costFilter = new bool[] { true, true, true, true, true, true, true, true, true };
			currentFilter.rarityFilter = new bool[] { true, true, true, true };
		}

		private void HandleOnCardClicked(CardFollowerViewInteractive view)
		{
			onCardClicked?.Invoke(view);
		}

		private void HandleOnCardRenameClicked(CardFollowerViewInteractive view)
		{
			onCardRenameClicked?.Invoke(view);
		}

		public override void UpdateView()
		{
			base.UpdateView();

			if (cardCount != null)
			{
				cardCount.text = LocaStrings.NumFollowers(allElements.Length);
			}
		}

		protected override void SetElementView(CardFollowerViewInteractive view, Follower element)
		{
			view.SetCardFromFollower(element);
		}

		protected override void ClearElementView(CardFollowerViewInteractive view)
		{
			view.ClearCard();
		}

		/// <summary>
		/// Dead followers sort before living ones because false compares below true. Next comes the
		/// chosen sort key; ByRarity and ByNewest run descending, so higher rarity values and later
		/// joinDay come first. Ties then fall to display name, then favorites first, then follower
		/// name, and finally randomSort.
		/// </summary>
		protected override int CompareElements(Follower a, Follower b)
		{
			CardFollower cardA = (CardFollower)a.cardLink.Asset;
			CardFollower cardB = (CardFollower)b.cardLink.Asset;

			if (a.isAlive != b.isAlive)
			{
				return a.isAlive.CompareTo(b.isAlive);
			}

			switch (currentSortType)
			{
				case CardSortType.ByCost:
					if (cardA.momentumCost != cardB.momentumCost)
					{
						return cardA.momentumCost.CompareTo(cardB.momentumCost);
					}
					break;
				case CardSortType.ByRarity:
					if (cardA.rarity != cardB.rarity)
					{
						return RarityHelper.GetRarityValue(cardB.rarity).CompareTo(RarityHelper.GetRarityValue(cardA.rarity));
					}
					break;
				case CardSortType.ByType:
					if (cardA.deckType != cardB.deckType)
					{
						return cardA.deckType.CompareTo(cardB.deckType);
					}
					break;
				case CardSortType.ByNewest:
					if (a.joinDay != b.joinDay)
					{
						return b.joinDay.CompareTo(a.joinDay);
					}
					break;
				case CardSortType.ByFaction:
					if (cardA.primaryFaction != cardB.primaryFaction)
					{
						return cardA.primaryFaction.CompareTo(cardB.primaryFaction);
					}
					break;
			}


			string nameA = cardA.GetDisplayName();
			string nameB = cardB.GetDisplayName();

			if (nameA != nameB)
			{
				return nameA.CompareTo(nameB);
			}

			if (a.isFavorite != b.isFavorite)
			{
				return b.isFavorite.CompareTo(a.isFavorite);
			}

			if (a.name != b.name)
			{
				return a.name.CompareTo(b.name);
			}

			return a.randomSort.CompareTo(b.randomSort);
		}

		/// <summary>
		/// Discarded followers are excluded whatever the filter says; each pair of flags splits
		/// followers by isInDeck, by isFavorite, or by the sign of wounds.
		/// </summary>
		protected override bool IsElementInFilter(Follower element)
		{
			if (element.isDiscarded)
			{
				return false;
			}

			if (!currentFilter.showKnownCards && element.isInDeck)
			{
				return false;
			}

			if (!currentFilter.showUnknownCards && !element.isInDeck)
			{
				return false;
			}

			if (!currentFilter.showValaubleLuxury && element.isFavorite)
			{
				return false;
			}

			if (!currentFilter.showValuableTrash && !element.isFavorite)
			{
				return false;
			}

			if (!currentFilter.showEquipTool && element.wounds > 0)
			{
				return false;
			}

			if (!currentFilter.showLeaderCards && element.wounds < 0)
			{
				return false;
			}

			if (!currentFilter.showConvoyCards && element.wounds == 0)
			{
				return false;
			}

			if (!currentFilter.IsRarityInFilter(element.cardLink.Asset.rarity))
			{
				return false;
			}

			// A follower with wounds above zero is checked one cost lower, and the result is
			// clamped to the slot range. For example, momentumCost 12 checks slot 8, and cost 0
			// with wounds goes to -1 and clamps to slot 0.
			int cardCost = element.cardLink.Asset.momentumCost;
			if (element.wounds > 0)
			{
				cardCost += -1;
			}
			else if (element.wounds < 0)
			{
				cardCost = cardCost;
			}

			cardCost = Mathf.Clamp(cardCost, 0, currentFilter.costFilter.Length - 1);
			if (!currentFilter.costFilter[cardCost])
			{
				return false;
			}

			// The trimmed text is matched case-insensitively as a substring of the name,
			// description and tag text joined together; a null filterText skips this check.
			if (currentFilter.filterText != null)
			{
				var card = element.cardLink.Asset;

				var filter = currentFilter.filterText.Trim();
				var strToCheck = card.GetDisplayName() + card.GetDescription(0) + LocaStrings.CardTagDescription(card.cardTag);

				if (strToCheck.IndexOf(filter, 0, StringComparison.InvariantCultureIgnoreCase) < 0)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// The base uses this uid match to find which pooled view already shows a follower during
		/// the move animation.
		/// </summary>
		protected override bool IsViewSetToElement(CardFollowerViewInteractive view, Follower element)
		{
			return view.GetFollowerUID() == element.uid;
		}
	}
}
