/*
 * Effect that adds cards to a deck on the target's side. cardTarget picks the cards: every list
 * entry, one random entry, a copy of the source card, or a copy of the saved effect target.
 * CanExecute checks that the chosen input exists, and the deck must exist, before the base impact
 * effect is queued. Each new card is built with this effect's modifiers, and copies also inherit
 * the modifiers of the card they copy.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;
using UnityEngine.Serialization;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectAddCards : EffectShowImpactFX
    {
        public enum CardTarget
        {
            EntireList,
            RandomFromList,
            CopyThisCard,
            SavedTarget
        }

        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field names.
        /// </summary>
        [FormerlySerializedAs("target")] public CardTarget cardTarget;
        [FormerlySerializedAs("cardsNew")] public Card[] cards;

        [Space]
        public DeckType deckType;
        [FormerlySerializedAs("deckTargetNew")] public CardDeck.DeckTarget deckTarget = CardDeck.DeckTarget.ShuffledIntoDeck;
        [Space]
        public int costModifier;
        public int damageModifier;
        public int healthModifier;

        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands)
        {
            if (!CanExecute(data, source))
                return;
            // The deck is looked up by deckType on the target's side, not the owner's.
            var deck = data.GetDeck(deckType, target.ownerSide);
            if (deck == null)
                return;

            base.DoEffect(data, owner, target, source, commands);
            // EntireList queues one add per entry, in list order. The other modes go through
            // GetBoardCard and add at most one card.
            if (cardTarget == CardTarget.EntireList)
                for (int i = 0; i < cards.Length; i++)
                    commands.Add(new ActionAddCard(deck, BuildBoardCard(data, cards[i], target), deckTarget));
            else
            {
                var boardCard = GetBoardCard(data, owner, target, source);
                if (boardCard != null)
                    commands.Add(new ActionAddCard(deck, boardCard, deckTarget));
            }
        }

        private bool CanExecute(ConflictData data, IEffectSource source)
        {
            switch (cardTarget)
            {
                case CardTarget.EntireList:
                case CardTarget.RandomFromList:
                    // Both list modes need a non-empty array; a null or empty array adds nothing.
                    return cards != null && cards.Length > 0;
                case CardTarget.CopyThisCard:
                    // Copy mode needs the source's board token to be a card.
                    return source.GetBoardToken() is BoardCard;
                case CardTarget.SavedTarget:
                    // Saved-target mode needs the conflict's saved effect target to be a card.
                    return data.savedEffectTarget != null && data.savedEffectTarget is BoardCard;
                default:
                    return false;
            }
        }

        private BoardCard GetBoardCard(ConflictData data, Leader owner, BoardToken target, IEffectSource source)
        {
            switch (cardTarget)
            {
                case CardTarget.RandomFromList:
                    // One entry is chosen using the conflict's shared random source.
                    return BuildBoardCard(data, cards.GetRandom(data.rnd), target);
                case CardTarget.CopyThisCard:
                    return BuildBoardCard(data, source.GetBoardToken() as BoardCard, target);
                case CardTarget.SavedTarget:
                    return BuildBoardCard(data, data.savedEffectTarget as BoardCard, target);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The copy overload sums modifiers. For example, costModifier 1 on this effect plus 2 on
        /// the copied card gives 3.
        /// </summary>
        private BoardCard BuildBoardCard(ConflictData data, BoardCard boardCard, BoardToken target)
        {
            var card = BuildBoardCard(data, boardCard.cardLink.Asset, target);
            card.attackModifier += boardCard.attackModifier;
            card.costModifier += boardCard.costModifier;
            card.healthModifier += boardCard.healthModifier;
            return card;
        }

        /// <summary>
        /// damageModifier becomes the new card's attackModifier. The card is assigned to the
        /// target's side and this effect's deckType.
        /// </summary>
        private BoardCard BuildBoardCard(ConflictData data, Card card, BoardToken target)
        {
            return new BoardCard(card, target.ownerSide, deckType) {costModifier = costModifier, attackModifier = damageModifier, healthModifier = healthModifier};
        }
    }
}
