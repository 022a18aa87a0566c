/*
 * Picks one token by sourceCard and passes when its card asset is one of compareCards. Followers
 * are checked through their boardCard, BoardCard tokens are checked directly, and any other token
 * type fails.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionIsCard : EffectCondition
    {
		public enum SourceCard
		{
			SelectedTarget,
			LastActor,
			LastCard,
			LastTarget,
			SavedTarget
		}

		public SourceCard sourceCard;
		public Card[] compareCards;

		protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
		{
			BoardToken sourceToken = GetSourceCard(data, owner, source, target);
			if (sourceToken == null)
				return false;

			BoardFollower fol = sourceToken as BoardFollower;
			if(fol != null)
			{
				return TargetIsCard(fol.boardCard);
			}

			BoardCard card = sourceToken as BoardCard;
			if(card != null)
			{
				return TargetIsCard(card);
			}

			return false;
		}

		private BoardToken GetSourceCard(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
		{
			switch (sourceCard)
			{
				case SourceCard.SelectedTarget:
					return target;
				case SourceCard.LastActor:
					return data.LastChangeSet.lastActor;
				case SourceCard.LastCard:
					return data.LastChangeSet.lastCard;
				case SourceCard.LastTarget:
					return data.LastChangeSet.lastTarget;
				case SourceCard.SavedTarget:
                    // Reads the target saved in the conflict data, not the last change set.
                    return data.savedEffectTarget;
				default:
					break;
			}

			return null;
		}

		/// <summary>
		/// Matches cardLink.Asset against each entry in turn; an empty compareCards array returns
		/// false.
		/// </summary>
		private bool TargetIsCard(BoardCard card)
		{
            for (int i = 0; i < compareCards.Length; i++)
            {
                if (card.cardLink.Asset == compareCards[i])
                {
                    return true;
                }
            }
            return false;
		}

    }
}
