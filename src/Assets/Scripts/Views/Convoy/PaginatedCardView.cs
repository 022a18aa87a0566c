/*
 * Pages through plain Card objects using CardViewButton views, ordering and hiding them by the
 * sort type and filter state held in the base paginated view. CompareElements picks a primary key
 * for each sort type and falls through to display name when that key ties. IsElementInFilter hides
 * leader or convoy cards and cards whose cost is switched off in the cost filter. Each view turns
 * face up at once when it is given a card.
 */
using NowhereProphet.Cards;
using UnityEngine;
using System;
using Nortevik.Localization;

using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict.Views;
using NowhereProphet.Conflict;

namespace NowhereProphet.Convoy.Views
{
    public class PaginatedCardView : PaginatedView<Card, CardViewButton>
    {
        public virtual void SetData(Card[] cards)
        {
            SetAllElements(cards);
        }

        protected override void InitView(CardViewButton view)
        {
            view.Init();
        }

        protected override void DeInitView(CardViewButton view)
        {
            view.SetCard(null, null);
        }

        protected override void SetElementView(CardViewButton view, Card element)
        {
            view.SetCard(element);
            view.cardAnimator.TurnToFrontInstant(true);
        }

        protected override void ClearElementView(CardViewButton view)
        {
            view.SetCard(null, null);
        }

        /// <summary>
        /// Each case returns only when its keys differ. A tie breaks out of the switch to the final
        /// name comparison, and sort types without a case go straight to the name.
        /// </summary>
        protected override int CompareElements(Card a, Card b)
        {
            switch (currentSortType)
            {
                case CardSortType.ByCost:
                    if (a.momentumCost != b.momentumCost)
                    {
                        return a.momentumCost.CompareTo(b.momentumCost);
                    }
                    break;

                case CardSortType.ByRarity:
                    if (a.rarity != b.rarity)
                    {
                        int vA = RarityHelper.GetRarityValue(a.rarity);
                        int vB = RarityHelper.GetRarityValue(b.rarity);

                        // Rarity values are compared in reverse, so a higher RarityHelper value
                        // sorts first.
                        return vB.CompareTo(vA);
                    }
                    else if (a.momentumCost != b.momentumCost)
                    {
                        return a.momentumCost.CompareTo(b.momentumCost);
                    }
                    break;

                case CardSortType.ByType:
                    if (a.deckType != b.deckType)
                    {
                        return a.deckType.CompareTo(b.deckType);
                    }
                    else if (a.momentumCost != b.momentumCost)
                    {
                        return a.momentumCost.CompareTo(b.momentumCost);
                    }
                    break;

                case CardSortType.ByFaction:
                    if (a.deckType != b.deckType)
                    {
                        return a.deckType.CompareTo(b.deckType);
                    }
                    else if (a.IsFollowerCard() && b.IsFollowerCard())
                    {
                        CardFollower fa = a as CardFollower;
                        CardFollower fb = b as CardFollower;
                        if (fa.primaryFaction != fb.primaryFaction)
                        {
                            // Cards with no faction sort after any card that has one.
                            if (fa.primaryFaction == Faction.None)
                                return 1; // B first
                            else if (fb.primaryFaction == Faction.None)
                                return -1; // A first
                            return fa.primaryFaction.CompareTo(fb.primaryFaction);
                        }
                    }
                    // Also reached when factions tie or either card is not a follower.
                    if (a.rarity != b.rarity)
                    {
                        int vA = RarityHelper.GetRarityValue(a.rarity);
                        int vB = RarityHelper.GetRarityValue(b.rarity);

                        return vB.CompareTo(vA);
                    }
                    break;
            }

            string nameA = a.GetDisplayName();
            string nameB = b.GetDisplayName();
            return nameA.CompareTo(nameB);
        }

        protected override bool IsElementInFilter(Card card)
        {
            if (card.deckType == DeckType.Leader && !currentFilter.showLeaderCards) {
                return false;
            }

            if (card.deckType == DeckType.Convoy && !currentFilter.showConvoyCards) {
                return false;
            }

            // A null cost filter lets every cost through.
            if (currentFilter.costFilter != null)
            {
                // Clamping means the last filter entry covers all higher costs and negative costs
                // use the first. For example, with five entries a card costing 7 reads index 4.
                int cost = Mathf.Clamp(card.momentumCost, 0, currentFilter.costFilter.Length - 1);
                return currentFilter.costFilter[cost];
            }

            return true;
        }

        protected override bool IsViewSetToElement(CardViewButton view, Card element)
        {
            return view.GetCard() == element;
        }
    }
}
