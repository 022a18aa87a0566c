/*
 * Turns a signed card count into draw or discard commands for the hand on the target's side. A
 * positive numCards queues one draw per card, each carrying the cost, damage and health modifiers.
 * A negative numCards discards up to its absolute value: either unpicked cards, or, with
 * filterDiscardedCards, random cards that pass IsCardLegal. A null target or a count of zero adds
 * nothing, not even the impact FX.
 */
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects {
	[CreateAssetMenu( menuName = "Pieces/Effect/Effect Hand Cards" )]
	public class EffectHandCards : EffectShowImpactFX {
		public DeckType deckType = DeckType.Convoy;
		public int numCards = 0;

		[Header( "If Drawing Cards" )]
		public int costModifier = 0;
		public int damageModifier = 0;
		public int healthModifier = 0;

		[Header( "If Discarding Cards" )]
		public bool filterDiscardedCards;
		public CardTag filterCardTag;

		public override void DoEffect( ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands ) {
			if ( target == null || numCards==0 ) {
				return;
			}

			base.DoEffect( data, owner, target, source, commands );

			// Drawing returns early, so the discard settings below are never read for positive
			// counts.
			if ( numCards > 0 ) {
				for ( int index = 0 ; index < numCards ; index++ ) {
					commands.Add( new ActionDrawCard( data.GetLeader( target.ownerSide ), deckType, costModifier, damageModifier, healthModifier ) );
				}
				return;
			}


			Leader leader = data.GetLeader( target.ownerSide );
			List<BoardCard> cards = data.GetHandCards( deckType, target.ownerSide );
			if ( leader == null ||
				 cards.Count == 0 ) {
				return;
			}



			if ( !filterDiscardedCards ) {
				// Caps the discard count at the hand size; e.g. numCards -5 with 3 cards in hand
				// queues 3 discards.
				int amountToDiscard = Mathf.Min( cards.Count, Mathf.Abs( numCards ) );
				for ( int index = 0 ; index < amountToDiscard ; index++ ) {
					commands.Add( new ActionDiscardCard( leader, deckType ) );
				}
				return;
			}



			// numCards is negative here, so -numCards is the requested count. When it reaches the
			// hand size, every matching card is discarded instead of a random pick.
			if ( -numCards < cards.Count ) {

				DiscardSomeCardsFiltered( data, leader, cards, -numCards, commands, source );
			} else { // discard all legal cards
				DiscardAllCardsFiltered( leader, cards, commands, source );
			}
		}

		private void DiscardSomeCardsFiltered( ConflictData data, Leader target, List<BoardCard> cards, int numCards, List<Command> commands, IEffectSource source ) {
			List<int> legalIndices = new List<int>();
			for ( int index = 0 ; index < (cards.Count) ; index++ ) { // get all legals
				if ( IsCardLegal( cards[index] ) ) {
					legalIndices.Add( index );
				}
			}

			// Never asks for more cards than are legal; e.g. 2 requested with only 1 legal card
			// discards 1.
			if ( numCards > legalIndices.Count ) { // caps to max amount of legals
				numCards = legalIndices.Count;
			}

			int tmpIndex;
			for ( ; numCards > 0 ; numCards-- ) { // pick from legal
				// Each picked index is removed from legalIndices, so the picks stay distinct and
				// no card is discarded twice.
				tmpIndex = data.rnd.Next( legalIndices.Count );
				commands.Add( new ActionDiscardCard( target, cards[legalIndices[tmpIndex]] ) );
				legalIndices.RemoveAt( tmpIndex );
			}
		}

		private void DiscardAllCardsFiltered( Leader target, List<BoardCard> cards, List<Command> commands, IEffectSource source ) {
			for ( int index = 0 ; index < cards.Count ; index++ ) {
				if ( IsCardLegal( cards[index] ) ) {
					commands.Add( new ActionDiscardCard( target, cards[index] ) );
				}
			}
		}

		private bool IsCardLegal( BoardCard card ) {
			// CardTag.None turns the filter off, so every card counts as legal.
			if (filterCardTag!=CardTag.None && card.GetTag()!=filterCardTag ) {
				return false;
			}

			return true;
		}
	}
}
