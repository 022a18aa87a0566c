/*
 * A collection-progress version of the card pager, where a card counts as known when GameStats
 * holds a true bool under its name. SetData gathers the known names before setting the elements,
 * so the list is ready when sorting, filtering and face-up state consult it. Known cards sort
 * ahead of unknown ones, unknown cards are shown face down, and the label shows the known count
 * against the total.
 */
using NowhereProphet.Cards;
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;
using Nortevik;
using Nortevik.Stats;
using Nortevik.Localization;

using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy.Views;
using NowhereProphet.Conflict.Views;
using NowhereProphet.Conflict;

namespace NowhereProphet.Menu
{
	public class PaginatedCardViewProgress : PaginatedCardView
	{
        
        [SerializeField]
        private TextMeshProUGUI cardCount;

        private List<string> knownCards = new List<string>();

        public override void SetData(Card[] cards)
        {
            InitKnownCards(cards);
            SetAllElements(cards);  
        }

        private void InitKnownCards(Card[] allCards)
        {
            knownCards.Clear();
            for (int i = 0; i < allCards.Length; i++)
            {
                if (GameStats.GetBool(allCards[i].name)) {
                    knownCards.Add(allCards[i].name);
                }
            }
        }

        public override void UpdateView()
        {
            base.UpdateView();

            if (cardCount != null && knownCards != null && allElements != null) {
                // The known count covers every card passed to SetData, whatever the filter.
                cardCount.text = LocaStrings.GetCardsKnown(knownCards.Count, allElements.Length);
            }

        }

        protected override void SetElementView(CardViewButton view, Card element)
        {
            view.SetCard(element);
            view.cardAnimator.TurnToFrontInstant(KnowsCard(element));
        }

        protected override int CompareElements(Card a, Card b)
        {
            bool compareKnownCards = KnowsCard(a);
            bool compareUnknownCards = KnowsCard(b);
          
            if (compareKnownCards != compareUnknownCards)
            {
                // The reversed comparison puts known (true) before unknown (false). Ties use the
                // base sort.
                return compareUnknownCards.CompareTo(compareKnownCards);
            }

            return base.CompareElements(a, b);
        }

        private bool KnowsCard(Card card) {
            return knownCards.Contains(card.name);
        }

        /// <summary>
        /// The base filters apply first, then the known and unknown toggles.
        /// </summary>
        protected override bool IsElementInFilter(Card card)
        {
            if (!base.IsElementInFilter(card))
            {
                return false;
            }

            bool known = KnowsCard(card);

            if (!currentFilter.showKnownCards && known)
            {
                return false;
            }

            if (!currentFilter.showUnknownCards && !known)
            {
                return false;
            }

            return true;
        }
	}
}
