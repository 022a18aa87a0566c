/*
 * Effect that changes the momentum, damage and health modifiers of one or more cards. targetCards
 * picks the cards: the target, the source's card, the last changed card, one random hand card, or
 * every hand card. In the hand modes, IsCardLegal filters the cards first. It applies optional tag
 * and deck-type filters, then optional comparisons of cost, attack, health and wounds against
 * thresholds that can include the saved effect value.
 */
using System;
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;
using UnityEngine.Serialization;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectChangeCard : EffectShowImpactFX
    {
        public enum Target
        {
            ThisCard,
            RandomHandCard,
            AllHandCards,
            LastChangedCard,
            TargetCard
        }

        public Target targetCards = Target.RandomHandCard;
        public int momentumModifier;
        public int damageModifier;
        public int healthModifier;

        public bool filterDeckType;
        public bool filterCardTag;

        public bool isDeckTypeTrue = true;
        public bool isCardTagTrue = true;

        public CardTag targetCardTag;
        public DeckType targetDeckType;

        public bool compareCost;
        public bool addCostSavedValue;
        public int cost;
        public CompareMethod checkTypeCost = CompareMethod.GreaterOrEqualTo;

        public bool compareAttack;
        public bool addAttackSavedValue;
        public int attack;
        public CompareMethod checkTypeAttack = CompareMethod.GreaterOrEqualTo;

        public bool compareHealth;
        [FormerlySerializedAs("addhealthSavedValue")] public bool addHealthSavedValue;
        public int health;
        public CompareMethod checkTypeHealth = CompareMethod.GreaterOrEqualTo;

        public bool compareWounds;
        public bool addWoundsSavedValue;
        public int wounds;
        public CompareMethod checkTypeWounds = CompareMethod.GreaterOrEqualTo;


        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands)
        {
            // The three single-card modes skip IsCardLegal, so the filters and comparisons apply
            // only to the hand modes.
            if (targetCards == Target.TargetCard)
                AddCommandAndFX(data, target as BoardCard, source, commands);
            else if (targetCards == Target.ThisCard)
                AddCommandAndFX(data, source.GetBoardToken() as BoardCard, source, commands);
            else if (targetCards == Target.LastChangedCard)
                AddCommandAndFX(data, data.LastChangeSet.lastCard, source, commands);
            else
            {
                // Hand cards are fetched by targetDeckType on the target's side, even when
                // filterDeckType is off.
                var cards = data.GetHandCards(targetDeckType, target.ownerSide);
                if (cards.Count == 0)
                    return;
                // RandomHandCard picks one card uniformly from the legal ones; if none pass,
                // nothing is queued.
                if (targetCards == Target.RandomHandCard)
                {
                    var options = new List<BoardCard>(cards.Count);
                    for (int i = 0; i < cards.Count; i++)
                    {
                        if (IsCardLegal(data, cards[i]))
                            options.Add(cards[i]);
                    }

                    if (options.Count > 0)
                        AddCommandAndFX(data, options[data.rnd.Next(options.Count)], source, commands);
                }
                else
                {
                    // AllHandCards handles each legal card in hand order, adding one effect and
                    // one change command per card.
                    for (int i = 0; i < cards.Count; i++)
                    {
                        if (IsCardLegal(data, cards[i]))
                            AddCommandAndFX(data, cards[i], source, commands);
                    }
                }
            }
        }

        /// <summary>
        /// A null card adds nothing; this covers a target that is not a card. Otherwise the card's
        /// effect is queued before its change command.
        /// </summary>
        protected virtual void AddCommandAndFX(ConflictData data, BoardCard targetCard, IEffectSource source, List<Command> commands)
        {
            if (targetCard == null)
                return;
            DoFX(data, targetCard, source, commands);
            commands.Add(new ActionChangeCard(targetCard, momentumModifier, damageModifier, healthModifier));
        }

        private bool IsCardLegal(ConflictData data, BoardCard card)
        {
            if (!IsCardMatchingTagType(card))
                return false;

            // With addCostSavedValue the threshold is cost plus the saved value. For example, cost
            // 2 with saved value 3 compares the card's cost against 5 using checkTypeCost.
            if (compareCost && !CompareHelper.Compare(card.GetCost(), cost + (addCostSavedValue ? data.savedEffectValue : 0), checkTypeCost))
                return false;
            if (compareAttack && !CompareHelper.Compare(card.GetAttack(), attack + (addAttackSavedValue ? data.savedEffectValue : 0), checkTypeAttack))
                return false;
            if (compareHealth && !CompareHelper.Compare(card.GetHealth(), health + (addHealthSavedValue ? data.savedEffectValue : 0), checkTypeHealth))
                return false;
            // Wounds use the card's followerWounds field with the same threshold rule.
            if (compareWounds && !CompareHelper.Compare(card.followerWounds, wounds + (addWoundsSavedValue ? data.savedEffectValue : 0), checkTypeWounds))
                return false;

            return true;
        }

        /// <summary>
        /// Each filter's paired bool sets its sense. With filterCardTag on and isCardTagTrue false,
        /// cards tagged targetCardTag are rejected and all others pass.
        /// </summary>
        private bool IsCardMatchingTagType(BoardCard card)
        {
            if (filterCardTag && (card.GetTag() == targetCardTag) != isCardTagTrue)
                return false;
            // The deck type is read from the card asset returned by GetCard.
            if (filterDeckType && (card.GetCard().deckType == targetDeckType) != isDeckTypeTrue)
                return false;
            return true;
        }
    }
}
