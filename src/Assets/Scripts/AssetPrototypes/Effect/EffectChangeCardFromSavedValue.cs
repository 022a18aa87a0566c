/*
 * Changes a card's cost, attack and health by the inherited modifiers, each optionally raised by
 * the conflict's saved effect value.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectChangeCardFromSavedValue : EffectChangeCard
    {
        public bool getCostFromSavedValue;
        public bool getAttackFromSavedValue;
        public bool getHealthFromSavedValue;

        protected override void AddCommandAndFX(ConflictData data, BoardCard targetCard, IEffectSource source,
            List<Command> commands)
        {
            if (targetCard == null)
                return;

            DoFX(data, targetCard, source, commands);

            // Example: saved value 3, only getAttackFromSavedValue on and damageModifier 1 give an
            // attack change of 4, while cost and health use just their modifiers.
            commands.Add(new ActionChangeCard(targetCard, (getCostFromSavedValue ? data.savedEffectValue : 0) + momentumModifier,
                (getAttackFromSavedValue ? data.savedEffectValue : 0) + damageModifier,
                (getHealthFromSavedValue ? data.savedEffectValue : 0) + healthModifier));
        }
    }
}
