/*
 * Shows a deck as a list of mini cards, stacking copies of the same card into wrappers that hold a
 * count. Plain card lists are stacked by card. Board cards are also split by follower wounds into
 * unwounded, negatively wounded and positively wounded stacks. UpdateList passes the stacks to the
 * optional deck stats panel, sorts them, fills the layout while reusing the existing mini views,
 * and records each shown card in the conflict stats. Subclasses override UpdateList to hook into
 * the views after each fill.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;
using Nortevik.Stats;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NowhereProphet.Convoy.Views
{
    public class ConflictCardMiniListView : MonoBehaviour
    {
        [SerializeField] private LayoutGroup layoutParent;
        [SerializeField] private ConflictCardMiniView miniCardPrefab; 
        
        [SerializeField] private ConflictCardDeckStats deckStats;

        /// <summary>
        /// The views created by FillList are kept between calls so they can be reused. The field is
        /// protected so subclasses can subscribe to the views' events.
        /// </summary>
        protected List<ConflictCardMiniView> miniCardViews = new List<ConflictCardMiniView>();
        
        public void Hide()
        {
            layoutParent.gameObject.SetActive(false);
            if (deckStats != null)
            {
                deckStats.Hide();
            }
        }

        public void ShowDeck(List<Card> cards)
        {
            // An empty deck hides both the list and the stats panel instead of showing an empty
            // layout.
            if (cards.Count > 0)
            {
                UpdateList(GetCardsWrapped(cards));
            }
            else
            {
                Hide();
            }
        }

        public void ShowDeck(List<BoardCard> cards)
        {
            if (cards.Count > 0)
            {
                UpdateList(GetCardsWrappedWithWounds(cards));
            }
            else
            {
                Hide();
            }
        }

        protected virtual void UpdateList(List<ConflictCardMiniWrapper> cardsWrapped)
        {
            if (deckStats != null)
            {
                deckStats.ShowStats(cardsWrapped);
            }

            // Sorting happens after the stats panel has read the stacks, because the stats do not
            // depend on order and the sort fixes the unordered dictionary output.
            SortCardsWrapped(ref cardsWrapped);
            layoutParent.gameObject.SetActive(true);
            layoutParent.FillList(ref miniCardViews, miniCardPrefab, cardsWrapped);

            for (int i = 0; i < cardsWrapped.Count; i++)
            {
                if (cardsWrapped[i].card != null)
                {
                    // Every card shown sets its own key to true in the conflict-scope stats.
                    GameStats.SetStat(GameStatsScope.Conflict, StatKeys.GetCardKey(cardsWrapped[i].card), true);
                }
            }
        }

        /// <summary>
        /// Check duplicates
        /// </summary>
        private List<ConflictCardMiniWrapper> GetCardsWrapped(List<Card> cards)
        {
            ConflictCardMiniWrapper cw;
            Dictionary<Card, ConflictCardMiniWrapper> cardDictionary = new Dictionary<Card, ConflictCardMiniWrapper>();

            for (int i = 0; i < cards.Count; i++)
            {
                // The first copy of a card creates its wrapper, and each later copy increments
                // that wrapper's amount. For example, [A, B, A] gives a stack for A with its
                // amount raised once, and a single stack for B.
                cardDictionary.TryGetValue(cards[i], out cw);
                if (cw != null)
                {
                    cw.amount++;
                }
                else
                {
                    cardDictionary.Add(cards[i], new ConflictCardMiniWrapper(cards[i]));
                }
            }
            
            return new List<ConflictCardMiniWrapper>(cardDictionary.Values);
        }
        
        /// <summary>
        /// Check duplicates
        /// </summary>
        private List<ConflictCardMiniWrapper> GetCardsWrappedWithWounds(List<BoardCard> boardCards)
        {
            Card card;
            ConflictCardMiniWrapper cw;
            // Separate dictionaries keep wounded and unwounded copies of the same card in
            // different stacks, so each stack shows the cost its wounds produce.
            Dictionary<Card, ConflictCardMiniWrapper> normalCards = new Dictionary<Card, ConflictCardMiniWrapper>();
            Dictionary<Card, ConflictCardMiniWrapper> negativeCards = new Dictionary<Card, ConflictCardMiniWrapper>();
            Dictionary<Card, ConflictCardMiniWrapper> positiveCards = new Dictionary<Card, ConflictCardMiniWrapper>();

            for (int i = 0; i < boardCards.Count; i++)
            {
                card = boardCards[i].cardLink.Asset;
                if (boardCards[i].followerWounds == 0)
                {
                    normalCards.TryGetValue(card, out cw);
                    if (cw != null)
                    {
                        cw.amount += 1;
                    }
                    else
                    {
                        normalCards.Add(card, new ConflictCardMiniWrapper(card));
                    }
                }
                else if (boardCards[i].followerWounds < 0)
                {
                    negativeCards.TryGetValue(card, out cw);
                    if (cw != null)
                    {
                        cw.amount += 1;
                    }
                    else
                    {
                        // Only the first copy's wound value is stored. A later copy with a
                        // different negative value joins the same stack: wounds of -1 then -2 on
                        // one card give one stack that records -1. Positive wounds are merged the
                        // same way.
                        negativeCards.Add(card, new ConflictCardMiniWrapper(card, boardCards[i].followerWounds));
                    }
                }
                else
                {
                    positiveCards.TryGetValue(card, out cw);
                    if (cw != null)
                    {
                        cw.amount += 1;
                    }
                    else
                    {
                        positiveCards.Add(card, new ConflictCardMiniWrapper(card, boardCards[i].followerWounds));
                    }
                }
            }

            List<ConflictCardMiniWrapper> cards = new List<ConflictCardMiniWrapper>(normalCards.Count + positiveCards.Count);
            // Stacks are appended in the order unwounded, negative, positive, although UpdateList
            // later re-sorts them.
            cards.AddRange(normalCards.Values);
            cards.AddRange(negativeCards.Values);
            cards.AddRange(positiveCards.Values);

            return cards;
        }
        
        /// <summary>
        /// Check duplicates
        /// </summary>
        private List<ConflictCardMiniWrapper> CompareCardsWrapped(List<Card> cards, List<Card> cardsToCompareTo)
        {
            Dictionary<Card, ConflictCardMiniWrapper> cardDictionary = new Dictionary<Card, ConflictCardMiniWrapper>();

            Card card;
            for (int i = 0; i < cards.Count; i++)
            {
                card = cards[i];
                if (!cardDictionary.ContainsKey(card))
                {
                    // Counts each card's copies in both lists. A card from the first list is
                    // seeded with amounts 1 and 0, and a card found only in the comparison list is
                    // seeded with 0 and 1. Each further copy raises amount or compareAmount.
                    cardDictionary.Add(card, new ConflictCardMiniWrapper(card, 1, 0));
                }
                else
                {
                    cardDictionary[card].amount++;
                }
            }

            for (int i = 0; i < cardsToCompareTo.Count; i++)
            {
                card = cardsToCompareTo[i];
                if (!cardDictionary.ContainsKey(card))
                {
                    cardDictionary.Add(card, new ConflictCardMiniWrapper(card, 0, 1));
                }
                else
                {
                    cardDictionary[card].compareAmount++;
                }
            }

            return new List<ConflictCardMiniWrapper>(cardDictionary.Values);
        }

        private void SortCardsWrapped(ref List<ConflictCardMiniWrapper> wrappedCards)
        {
            // Stacks are ordered by deck type, then momentum cost, then name, then wounds. So two
            // copies of the same card with wounds -1 and 1 sit next to each other, with the -1
            // stack first.
            wrappedCards.Sort((w1, w2) =>
            {
                int comparison = w1.card.deckType.CompareTo(w2.card.deckType);
                if (comparison != 0)
                {
                    return comparison;
                }

                comparison = w1.card.momentumCost.CompareTo(w2.card.momentumCost);
                if (comparison != 0)
                {
                    return comparison;
                }

                comparison = w1.GetName().CompareTo(w2.GetName());
                if (comparison != 0)
                {
                    return comparison;
                }

                return w1.wounds.CompareTo(w2.wounds);
            });
        }
        
        /// <summary>
        /// Check no duplicates
        /// </summary>
        private List<ConflictCardMiniWrapper> GetCardsWrappedUnstacked(List<Card> cards)
        {
            // Builds one wrapper per copy with no stacking, so duplicate cards get separate
            // entries.
            List<ConflictCardMiniWrapper> list = new List<ConflictCardMiniWrapper>();
            for (int i = 0; i < cards.Count; i++)
            {
                list.Add(new ConflictCardMiniWrapper(cards[i]));
            }
                
            return list;
        }
    }
}
