/*
 * Sums a deck's momentum costs into one bucket per cost bar, then draws each bar relative to the
 * fullest bucket; the last bar also counts every cost at or above its index. It accepts either
 * plain cards, one entry per copy, or wrapped stacks that repeat each card amount times and carry
 * follower wounds. Each call resets the totals, parses every copy, averages power and cost, and
 * redraws the bars.
 */
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes;
using UnityEngine;

namespace NowhereProphet.Convoy.Views
{
    public class ConflictCardDeckStats : MonoBehaviour
    {
        [SerializeField] private FillableBarView[] costBars;

        private int numCards;
        private int numCardsLeader;
        private int numCardsConvoy;

        private float averagePower;
        private float averageCost;
        /// <summary>
        /// One counter per cost bar. It is rebuilt by ClearValues, so its length always matches
        /// costBars.
        /// </summary>
        private int[] costCount;
        private int maxCostCount;
        
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void ShowStats(List<Card> cards)
        {
            // A null or empty list hides the panel instead of showing all-zero bars.
            if (cards == null || cards.Count == 0)
            {
                Hide();
                return;
            }
            
            ClearValues();
            for (int i = 0; i < cards.Count; i++)
            {
                ParseCard(cards[i]);
            }
            AverageValues(cards.Count);
            
            UpdateView();
        }

        public void ShowStats(List<ConflictCardMiniWrapper> cardsWrapped)
        {
            ClearValues();
            gameObject.SetActive(true);
            
            for (int i = 0; i < cardsWrapped.Count; i++)
            {
                // Empty wrappers and wrappers without a card are skipped, not counted.
                if (cardsWrapped[i] == null || cardsWrapped[i].card == null)
                {
                    continue;
                }
                
                for (int a = 0; a < cardsWrapped[i].amount; a++)
                {
                    ParseCard(cardsWrapped[i].card, cardsWrapped[i].wounds);
                }
            }
            AverageValues(numCardsLeader + numCardsConvoy);

            UpdateView();
        }
        
        private void ClearValues()
        {
            numCards = 0;
            numCardsLeader = 0;
            numCardsConvoy = 0;
            averagePower = 0;
            averageCost = 0;
            costCount = new int[costBars.Length];
            maxCostCount = 0;
        }

        private void ParseCard(Card card, int wounds = 0)
        {
            int cost;

            // A wounded card (wounds above 0) costs one less, clamped to the range 0 to 9. For
            // example, cost 3 becomes 2, and cost 0 stays 0. Negative wounds only clamp, and zero
            // wounds use the raw cost.
            if (wounds > 0)
            {
                cost = Mathf.Clamp(card.momentumCost + (-1), 0, 9);
            }
            else if (wounds < 0) 
            {
                cost = Mathf.Clamp(card.momentumCost, 0, 9);
            }
            else
            {
                cost = card.momentumCost;
            }
            
            numCards++;
            averagePower += GetPowerFromRarity(card.rarity);
            averageCost += cost;
            if (card.deckType == Conflict.DeckType.Leader)
            {
                numCardsLeader++;
            }
            else if (card.deckType == Conflict.DeckType.Convoy)
            {
                numCardsConvoy++;
            }

            // Costs beyond the last bar go into the last bar. With 5 bars, a cost of 7 is counted
            // in bar 4.
            if (cost >= costCount.Length)
            {
                costCount[costCount.Length - 1]++;
                maxCostCount = Mathf.Max(maxCostCount, costCount[costCount.Length - 1]);
            }
            else
            {
                costCount[cost]++;
                maxCostCount = Mathf.Max(maxCostCount, costCount[cost]);
            }
        }

        /// <summary>
        /// Weights rarity for the average power figure: Mythic 4, Legendary 3, Rare 2, and Common
        /// or any other rarity 1.
        /// </summary>
        private float GetPowerFromRarity(Rarity rarity)
        {
            switch (rarity)
            {
                case Rarity.Mythic:
                    return 4;
                case Rarity.Legendary:
                    return 3;
                case Rarity.Rare:
                    return 2;
                case Rarity.Common:
                default:
                    return 1;
            }
        }

        private void AverageValues(int numCards)
        {
            averagePower /= numCards;
            // Rounds to one decimal place. For example, 2.46 becomes 24.6, rounds to 25, and ends
            // as 2.5.
            averagePower = Mathf.Round(averagePower * 10) * 0.1f;
            averageCost /= numCards;
            averageCost = Mathf.Round(averageCost * 10) * 0.1f;
        }

        private void UpdateView()
        {
            for (int a = 0; a < costBars.Length; a++)
            {
                // Each bar is drawn as its own count against the largest bucket, so the fullest
                // cost fills its bar.
                costBars[a].SetBar(costCount[a], maxCostCount);
            }
        }
    }
}
