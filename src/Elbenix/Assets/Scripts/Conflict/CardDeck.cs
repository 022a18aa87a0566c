/*
 * Holds one side's cards for one deck type in three lists: the draw pile, where index 0 is the
 * top, the discard pile and the hand. The constructors leave the lists null, so Init must run
 * before any other method. Drawing moves the card at index 0 into the hand, and callers use
 * CanDrawCard and ShouldDrawPain to decide whether to draw. ResetDeck moves the whole hand to the
 * discard pile and shuffles it back into the draw pile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet.Conflict
{
    [System.Serializable]
    public class CardDeck
    {
        public DeckType deckType;
        public int ownerSide;

        public List<BoardCard> drawPile;
        public List<BoardCard> discardPile;
        public List<BoardCard> handCards;
        /// <summary>
        /// Checked by CanDrawCard; PutCardIntoPos and AddCardToHand add to the hand without
        /// checking it.
        /// </summary>
        public int maxHandSize;

        /// <summary>
        /// PutCardIntoPos maps each value to a list position; Graveyard means the discard pile.
        /// </summary>
        public enum DeckTarget
        {
            Hand,
            ShuffledIntoDeck,
            BottomOfDeck,
            TopOfDeck,
            Graveyard
        }

        public CardDeck() { }

        public CardDeck(DeckType deckType, int ownerSide, int handSize)
        {
            this.deckType = deckType;
            this.ownerSide = ownerSide;
            this.maxHandSize = handSize;
        }

        /// <summary>
        /// Capacities only preallocate; the lists start empty and can grow past these sizes.
        /// </summary>
        public void Init(int deckSize)
        {
            drawPile = new List<BoardCard>(deckSize);
            discardPile = new List<BoardCard>(deckSize);
            handCards = new List<BoardCard>(maxHandSize);
        }

        public bool IsCardInHand(BoardCard card)
        {
            for(int i = 0; i < handCards.Count; i++)
            {
                if(handCards[i] == card)
                    return true;
            }
            return false;

        }

        public bool ShouldDrawPain()
        {
            // True whenever the draw pile is empty, no matter how full the hand is.
            return drawPile.Count == 0;
        }

        public bool CanDrawCard()
        {
            if (handCards.Count >= maxHandSize)
                return false;
            if (drawPile.Count == 0)
                return false;
            return true;

        }

        /// <summary>
        /// Expects a non-empty draw pile: indexing an empty List throws
        /// ArgumentOutOfRangeException, so callers check CanDrawCard first.
        /// </summary>
        public BoardCard DrawCard()
        {
            var card = TakeCardFromDeck(0);
            handCards.Add(card);
            return card;
        }

        private BoardCard TakeCardFromDeck(int index = 0)
        {
            var card = drawPile[index];
            drawPile.RemoveAt(index);
            return card;
        }

        public void DiscardCard(BoardCard card)
        {
            // Null cards and cards that are not in the hand are ignored, so the discard pile only
            // ever receives cards from the hand here.
            if (card == null)
                return;
            if (!handCards.Contains(card))
                return;

            discardPile.Add(card);
            handCards.Remove(card);
        }

        public void RemoveCardFromHand(BoardCard card)
        {
            if (card == null || !handCards.Contains(card))
                return;
            handCards.Remove(card);
        }

        /// <summary>
        /// Removes at most one matching entry from each of the hand, the discard pile and the draw
        /// pile, in that order.
        /// </summary>
        public void RemoveCardFromDeck(BoardCard card)
        {
            if (card == null)
                return;
            for(int i = 0; i < handCards.Count; i++)
            {
                if(handCards[i] == card)
                {
                    handCards.RemoveAt(i);
                    break;
                }
            }
            for (int i = 0; i < discardPile.Count; i++)
            {
                if (discardPile[i] == card)
                {
                    discardPile.RemoveAt(i);
                    break;
                }
            }
            for (int i = 0; i < drawPile.Count; i++)
            {
                if (drawPile[i] == card)
                {
                    drawPile.RemoveAt(i);
                    break;
                }
            }
        }

        public void PutCardIntoPos(BoardCard card, CardDeck.DeckTarget targetDeckPos)
        {
            switch (targetDeckPos)
            {
                // The Hand case adds without a null check or hand-size limit, unlike the other
                // targets, which skip null.
                case CardDeck.DeckTarget.Hand:
                    handCards.Add(card);
                    break;
                case CardDeck.DeckTarget.TopOfDeck:
                    AddCardAtTop(card);
                    break;
                case CardDeck.DeckTarget.BottomOfDeck:
                    AddCardAtBottom(card);
                    break;
                case CardDeck.DeckTarget.ShuffledIntoDeck:
                    AddCardAtRandom(card);
                    break;
                case CardDeck.DeckTarget.Graveyard:
                    AddCardToDiscard(card);
                    break;
            }
        }

        public void AddCardToHand(BoardCard newCard)
        {
            handCards.Add(newCard);
        }

        public void AddCardAtBottom(BoardCard card)
        {
            if (card != null)
                drawPile.Add(card);
        }

        public void AddCardAtRandom(BoardCard card)
        {
            if (card != null)
            {
                var rand = new System.Random();
                // Random.Next(Count) returns 0 to Count-1. With 3 cards the new card lands at
                // index 0, 1 or 2 and never at the end; with an empty pile it goes to index 0.
                drawPile.Insert(rand.Next(drawPile.Count), card);
            }
        }

        //NOTE: this is the same as draw pile position
        public void AddCardAtTop(BoardCard card)
        {
            if (card != null)
                drawPile.Insert(0, card);
        }

        public void AddCardToDiscard(BoardCard card)
        {
            if (card != null)
                discardPile.Add(card);
        }

        public void Shuffle()
        {
            drawPile.Shuffle();
        }

        /// <summary>
        /// Appends the discard pile to the draw pile, shuffles the combined pile and empties the
        /// discard. With nothing to move, it logs a warning and returns false.
        /// </summary>
        private bool ShuffleDiscardPileIntoDeck()
        {
            if (discardPile.Count == 0)
            {
                Debug.LogWarning("Trying to shuffle discard pile into deck " + deckType + " of player " + ownerSide + " while discard pile is 0");
                return false;
            }

            drawPile.AddRange(discardPile);
            drawPile.Shuffle();
            discardPile.Clear();
            return true;
        }

        public void ResetDeck()
        {
            // The count is taken first because each DiscardCard removes handCards[0], moving the
            // next card to the front. For example, a 3-card hand is discarded in three passes of
            // index 0.
            int handCount = handCards.Count;
            for (int i = 0; i < handCount; i++)
            {
                DiscardCard(handCards[0]);
            }
            // The check skips the warning that ShuffleDiscardPileIntoDeck logs for an empty
            // discard pile.
            if (discardPile.Count > 0)
                ShuffleDiscardPileIntoDeck();
        }
    }
}
