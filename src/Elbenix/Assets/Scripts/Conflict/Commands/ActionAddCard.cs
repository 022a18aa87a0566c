/*
 * Moves one or more BoardCards into a chosen position of a deck. CanBeExecuted computes
 * numCardsToAdd, so it must run before ChangeState. For hand targets it trims the count to the
 * free hand slots. Each card is registered with the conflict data and pulled out of every deck
 * list. Hand targets are then routed through a new ActionDrawCard, and other targets are placed
 * directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet.Conflict.Commands
{
    public class ActionAddCard : Command
    {
        readonly CardDeck deck;
        readonly CardDeck.DeckTarget targetDeckPos;
        /// <summary>
        /// Set in CanBeExecuted and read by ChangeState; it may be smaller than the list when the
        /// hand is the target.
        /// </summary>
        int numCardsToAdd;
        readonly List<BoardCard> cardsToAdd;

        public ActionAddCard(CardDeck deck, BoardCard cardToAdd, CardDeck.DeckTarget targetDeckPos)
        {
            this.deck = deck;
            this.cardsToAdd = new List<BoardCard>() { cardToAdd };
            this.targetDeckPos = targetDeckPos;
        }

        public ActionAddCard(CardDeck deck, List<BoardCard> cardsToAdd, CardDeck.DeckTarget targetDeckPos)
        {
            this.deck = deck;
            this.cardsToAdd = cardsToAdd;
            this.targetDeckPos = targetDeckPos;
        }

        public override bool CanBeExecuted(ConflictData data)
        {
            numCardsToAdd = cardsToAdd.Count;
            if (targetDeckPos == CardDeck.DeckTarget.Hand)
            {
                // With 3 cards, maxHandSize 10 and 8 in hand, 2 are added. With a full hand the
                // count is 0 and the command still executes but adds nothing. It fails only when
                // the hand already exceeds its maximum.
                numCardsToAdd = Mathf.Min(numCardsToAdd, deck.maxHandSize - deck.handCards.Count);
                if (numCardsToAdd < 0)
                    return false;
            }
            return true;
        }

        protected override void ChangeState(ConflictData data, CommandList commands)
        {
            for (int i = 0; i < numCardsToAdd; i++)
            {
                data.RegisterToken(cardsToAdd[i], true);
                // Pulling the card out of hand, discard and draw pile first keeps it from being in
                // two places once it is placed.
                deck.RemoveCardFromDeck(cardsToAdd[i]);
                //remove card from the discard pile (never drawn)
                if (deck.discardPile.Contains(cardsToAdd[i]))
                {
                    deck.discardPile.Remove(cardsToAdd[i]);
                }
                if (targetDeckPos == CardDeck.DeckTarget.Hand)
                {//this will also handle the drawFromEmptySideEffect damage
                    commands.AddNewActionCommand(new ActionDrawCard(data.GetLeader(deck.ownerSide), deck.deckType, cardsToAdd[i], 0, 0, 0));
                }
                else
                {
                    // Non-hand targets go straight through PutCardIntoPos, which skips null cards.
                    deck.PutCardIntoPos(cardsToAdd[i], targetDeckPos);
                }
            }
        }

        protected override void ChangeView(ConflictData data)
        {
            // Hand additions return early here; other targets trigger a single deck or graveyard
            // view update, however many cards were added.
            if (targetDeckPos == CardDeck.DeckTarget.Hand)
                return;
            Leader leader = data.GetLeader(deck.ownerSide);
            var deckViewInfo = leader.sideView.GetHandView(deck.deckType);
            if (targetDeckPos == CardDeck.DeckTarget.Graveyard)
            {
                deckViewInfo.CardAddedToGraveyard();
            }
            else if (targetDeckPos != CardDeck.DeckTarget.Hand)
            {
                deckViewInfo.CardAddedToDeck();
            }
        }
    }
}
