/*
 * Checks a set of card conditions for an effect. It picks a list of board cards by
 * targetSelection, then runs each enabled comparison over that list in a fixed order: tag, deck
 * type, damage, cost, count. The first comparison that fails makes the check false. The check is
 * true only if at least one comparison is enabled and every enabled one passed. A null card list
 * fails at once, while an empty list still goes through the comparisons.
 */
using System.Collections.Generic;
using System.Linq;
using NowhereProphet.Conflict;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionCard : EffectCondition
    {
        /// <summary>
        /// Chooses where the cards come from; the single-card options yield zero or one card, and
        /// the AllCards options read a whole hand of deckType.
        /// </summary>
        public enum TargetCards
        {
            Source,
            Target,
            LastChangedActor,
            LastChangedTarget,
            AllCardsOfSource,
            AllCardsOfTarget,
            LastChangedCard
        }

        public TargetCards       targetSelection;
        /// <summary>
        /// Used only by the AllCards selections to pick which hand to read; deckTypeFilter is the
        /// value the compareDeckType check tests against.
        /// </summary>
        public DeckType          deckType       = DeckType.Leader;
        public bool              compareDeckType;
        public DeckType          deckTypeFilter = DeckType.Leader;
        public bool              compareCardTag;
        public CardTag           cardTag = CardTag.ARMOR;
        public bool              compareCardDamage;
        public int               cardDamage;
        public CompareMethod     checkTypeCardDamage;
        public bool              compareCardCost;
        public int               cardCost;
        public CompareMethod     checkTypeCardCost;
        public bool              compareCardCount;
        public int               cardCount;
        public CompareMethod     checkTypeCardCount;


        protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {
            // Stays false unless some enabled comparison passes, so a condition with every compare
            // flag off never succeeds.
            var sizeResult = false;
            // Source cards are resolved from the effect source's board token, not from owner.
            var cardsToProcess = GetCardsToProcess(data, targetSelection, source.GetBoardToken(), target);
            if (cardsToProcess == null)
                return false;

            if (compareCardTag)
            {
                // Each card yields one bool; CompareHelper.BooleanListCompare decides how that
                // sequence is reduced to a single answer.
                var temp = cardsToProcess.Select(a => a.GetTag() == cardTag);
                var result = CompareHelper.BooleanListCompare(temp);
                if (result)
                    sizeResult = true;
                else
                    return false;
            }

            if (compareDeckType)
            {
                var temp   = cardsToProcess.Select(a => a.deckType == deckTypeFilter);
                var result = CompareHelper.BooleanListCompare(temp);
                if (result)
                    sizeResult = true;
                else
                    return false;
            }

            if (compareCardDamage)
            {
                var temp = cardsToProcess.Select(x => x.GetDamage());
                var result = CompareHelper.ListToSingleBoolCompare(
                                                                   temp,
                                                                   cardDamage,
                                                                   checkTypeCardDamage);
                if (result)
                    sizeResult = true;
                else
                    return false;
            }

            if (compareCardCost)
            {
                var temp = cardsToProcess.Select(x => x.GetCost());
                var result = CompareHelper.ListToSingleBoolCompare(
                                                                   temp,
                                                                   cardCost,
                                                                   checkTypeCardCost);
                if (result)
                    sizeResult = true;
                else
                    return false;
            }

            if (compareCardCount)
            {
                // Counts the selected cards; for example, three hand cards with cardCount 2 call
                // Compare(3, 2, checkTypeCardCount), and an empty list counts as 0.
                var amount = cardsToProcess.Count;
                var result = CompareHelper.Compare(amount, cardCount, checkTypeCardCount);
                if (result)
                    sizeResult = true;
                else
                    return false;
            }

            return sizeResult;
        }

        /// <summary>
        /// Returns null, which fails the whole check, when a LastChanged option has no
        /// LastChangeSet or targetType matches no case; a token that is not a BoardCard gives an
        /// empty list instead.
        /// </summary>
        List<BoardCard> GetCardsToProcess(ConflictData  data, TargetCards targetType,
                                          BoardToken    source, BoardToken target)
        {
            switch (targetType)
            {
                case TargetCards.Source:
                    return GetList(source as BoardCard);
                case TargetCards.Target:
                    return GetList(target as BoardCard);
                case TargetCards.LastChangedCard:
                    return data.LastChangeSet == null ? null : GetList(data.LastChangeSet.lastCard);
                case TargetCards.LastChangedActor:
                    return data.LastChangeSet == null ? null : GetList(data.LastChangeSet.lastActor as BoardCard);
                case TargetCards.LastChangedTarget:
                    return data.LastChangeSet == null ? null : GetList(data.LastChangeSet.lastTarget as BoardCard);
                case TargetCards.AllCardsOfSource:
                    return data.GetHandCards(deckType, source.ownerSide);
                case TargetCards.AllCardsOfTarget:
                    return data.GetHandCards(deckType, target.ownerSide);
            }

            return null;
        }
        
        /// <summary>
        /// Wraps one card in a list, so a missing card shows up as an empty selection rather than
        /// null.
        /// </summary>
        List<BoardCard> GetList(BoardCard item)
        {
            var result = new List<BoardCard>();
            if (item != null)
            {
                result.Add(item);
            }
            return result;
        }
    }
}
