/*
 * Queues up to a set number of random attacks from the effect source, each aimed through
 * targetDefinition. Every chain needs its own successful roll.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;
using UnityEngine.Serialization;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectAttackRandomChain : EffectAttack
    {
        [FormerlySerializedAs("customTargetDefinition")]
        public TargetDefinition targetDefinition;
        public float chainChance = 0.5f;
        public int numChains = 3;
        public bool numChainsFromSavedValue = false;

        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source,
            List<Command> commands)
        {
            if (owner == null || target == null || !(target is IBoardTokenDamageable))
                return;

            int chains = numChains;
            // The saved value replaces numChains entirely; a zero or negative count queues
            // nothing.
            if (numChainsFromSavedValue)
                chains = data.savedEffectValue;

            if (chains <= 0)
                return;

            // The attack is built once against the given target and reused for every chain.
            var attack = GetAttack(data, owner, target, source);
            for (int i = 0; i < chains; i++)
            {
                // The first roll above chainChance ends the loop, so each chain depends on all
                // earlier rolls. Example: numChains 3 with chainChance 0.5 queues between 0 and 3
                // attacks.
                if (data.rnd.NextDouble() > chainChance)
                    return;

                commands.Add(new ActionStartAttackRandom(source.GetBoardToken(), targetDefinition, attack));
            }
        }
    }
}
