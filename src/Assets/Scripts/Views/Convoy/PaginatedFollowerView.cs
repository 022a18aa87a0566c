/*
 * Pages through followers using CardFollowerView views and shows a follower count label. Dead
 * followers sort before living ones, then the chosen sort type applies to each follower's linked
 * card. Remaining ties break on card name, join day, follower name and finally randomSort. A
 * non-zero woundDisplayOverride replaces the wounds shown on every card as it is assigned.
 */
using System;
using UnityEngine;
using TMPro;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Views;


namespace NowhereProphet.Convoy.Views
{
    public class PaginatedFollowerView : PaginatedView<Follower, CardFollowerView>
    {
        [Header("Stats")]
        [SerializeField]
        private TextMeshProUGUI cardCount;

        /// <summary>
        /// Zero means each card shows its follower's own wounds.
        /// </summary>
        public int woundDisplayOverride = 0;

        public void SetData(Follower[] followers)
        {
            SetAllElements(followers);
        }

        protected override void InitView(CardFollowerView view)
        {
            view.Init();
        }

        protected override void DeInitView(CardFollowerView view)
        {
            view.ClearCard();
        }

        public override void UpdateView()
        {
            base.UpdateView();

            if (cardCount != null) {
                // Counts all elements, not just those on the current page.
                cardCount.text = LocaStrings.NumFollowers(allElements.Length);
			}
        }

        protected override void SetElementView(CardFollowerView view, Follower element)
        {
            view.SetCardFromFollower(element);
            if (woundDisplayOverride != 0) {
                view.OverrideWounds(woundDisplayOverride);
			}
        }

        protected override void ClearElementView(CardFollowerView view)
        {
            view.ClearCard();
        }

        protected override int CompareElements(Follower a, Follower b)
        {
            Card cardA = a.cardLink.Asset;
            Card cardB = b.cardLink.Asset;

            if (a.isAlive != b.isAlive) {
                // false sorts before true, so dead followers come first.
                return a.isAlive.CompareTo(b.isAlive);
            }

            // ByFaction and any other sort type have no case here and go straight to the name
            // tie-breaks.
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
                        int vA = RarityHelper.GetRarityValue(cardA.rarity);
                        int vB = RarityHelper.GetRarityValue(cardB.rarity);

                        return vB.CompareTo(vA);
                    }
                    break;

                case CardSortType.ByType:
                    if (cardA.deckType != cardB.deckType)
                    {
                        return cardA.deckType.CompareTo(cardB.deckType);
                    }
                    break;
            }

            string nameA = cardA.GetDisplayName();
            string nameB = cardB.GetDisplayName();
            if (nameA != nameB) {
                return nameA.CompareTo(nameB);
            }

            if (a.joinDay != b.joinDay) {
                return a.joinDay.CompareTo(b.joinDay);
			}

            if (a.name != b.name) {
                return a.name.CompareTo(b.name);
			}

            // The last tie-break, used only when card name, join day and follower name all match.
            return a.randomSort.CompareTo(b.randomSort);
        }

        protected override bool IsElementInFilter(Follower element)
        {
            return true;
        }

        protected override bool IsViewSetToElement(CardFollowerView view, Follower element)
        {
            // Views are matched by follower uid rather than by object reference.
            return view.GetFollowerUID() == element.uid;
        }
    }
}
