using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionHandCardCount : EffectCondition
    {
		public enum TargetSelection
		{
			SelfSide,
			ActiveSide,
			TargetSide,
			LastActorSide,
			LastTargetSide
		}

		public enum HandState
		{
			IsFull,
			HasMinCards,
			HasMaxCards,
			HasNumCards
		}

		//which side's hands to check
		public TargetSelection targetSelection;



		//which hand to check
		public DeckType targetHand = DeckType.Both;
		//should we target the opponent instead of the player
		public bool useOpponentSide;
		//the state the hands should be in
		public HandState handState;
		//the number of cards in the hand, not used for IsFull
		public int cardCount;

		protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
		{
			// A negative side means the last actor or target was missing, and the condition then
			// fails.
			int side = GetOwnerSide(data, targetSelection, owner, target);

			if (side < 0)
				return false;

			// The opponent swap happens after selection, so it flips whichever side was chosen.
			if (useOpponentSide)
				side = data.GetOpposingSide(side);

			// This local shadows the cardCount field. GetNumTargetCards still reads the field.
			int cardCount; //how many cards are currently in the relevant hands
			int targetCounts; //how many cards should be in the relevant hands

			// Both adds the convoy and leader hands. For IsFull the target is the sum of both max
			// hand sizes. Example: max 5 and 3 with 4 and 3 cards gives 7 against 8, so the hand
			// is not full.
			if (targetHand == DeckType.Both)
			{
				CardDeck convoyDeck = data.GetDeck(DeckType.Convoy, side);
				CardDeck leaderDeck = data.GetDeck(DeckType.Leader, side);
				cardCount = convoyDeck.handCards.Count + leaderDeck.handCards.Count;
				targetCounts = GetNumTargetCards(convoyDeck, leaderDeck);
			}
			else
			{
				CardDeck deck = data.GetDeck(targetHand, side);
				cardCount = deck.handCards.Count;
				targetCounts = GetNumTargetCards(deck);
			}
			

			if(handState == HandState.HasMaxCards)
			{
				return (cardCount <= targetCounts);
			}
			else if(handState == HandState.HasMinCards)
			{
				return (cardCount >= targetCounts);
			}
			else //IsFull or HasNumCards
			{
				// HasNumCards needs an exact match with the cardCount field.
				return (cardCount == targetCounts);
			}

		}

		private int GetOwnerSide(ConflictData data, TargetSelection targetType, Leader owner, BoardToken target)
		{
			switch (targetType)
			{
				case TargetSelection.SelfSide:
					return owner.ownerSide;
				case TargetSelection.ActiveSide:
					return data.GetActiveSide();
				case TargetSelection.TargetSide:
					return target.ownerSide;
				case TargetSelection.LastActorSide:
					// The Last options need data.LastChangeSet to be set.
					if(data.LastChangeSet.lastActor != null)
						return data.LastChangeSet.lastActor.ownerSide;
					break;
				case TargetSelection.LastTargetSide:
					if (data.LastChangeSet.lastTarget != null)
						return data.LastChangeSet.lastTarget.ownerSide;
					break;
				default:
					break;
			}
			return -1;
		}

		/// <summary>
		/// Only IsFull ignores the cardCount field.
		/// </summary>
		private int GetNumTargetCards(params CardDeck[] deck)
		{
			switch (handState)
			{
				case HandState.IsFull:
					int maxCards = 0;
                    for (int i = 0; i < deck.Length; i++)
                    {
                        maxCards += deck[i].maxHandSize;
                    }

					return maxCards;
				default:
					return cardCount;
			}
		}

	}
}
