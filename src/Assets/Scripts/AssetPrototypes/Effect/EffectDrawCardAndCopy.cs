/*
 * Queues a draw-and-copy for the leader on the target's side. The deck type, copy count, stat-copy
 * and modify flags and the three modifiers are passed through unchanged.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Convoy;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectDrawCardAndCopy : EffectShowImpactFX
    {
        public DeckType deckType = DeckType.Convoy;
        public int numCopies = 1;

        public bool modifyCopy = true;

        public bool copyOriginalStats = true;
        [Header("Modifiers")]
        public int costModifier;
        public int damageModifier;
        public int healthModifier;

        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source,
            List<Command> commands)
        {
            // Without a target there is neither FX nor a draw.
            if (target == null)
                return;

            base.DoEffect(data, owner, target, source, commands);

            // The target only chooses the side; the draw goes to that side's leader even when the
            // target is a follower.
            commands.Add(new ActionDrawCardAndCopy(data.GetLeader(target.ownerSide), deckType, numCopies,
                copyOriginalStats, modifyCopy, costModifier, damageModifier, healthModifier));
        }
    }
}
