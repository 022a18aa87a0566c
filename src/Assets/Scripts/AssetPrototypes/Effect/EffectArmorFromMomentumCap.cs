/*
 * Gives a leader target armor equal to its own momentum cap, passing false for the flag that
 * EffectArmorFromFollowerCount exposes as setTo.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectArmorFromMomentumCap : EffectShowImpactFX
    {
        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source,
            List<Command> commands)
        {
            // The impact effect plays even when the target then turns out not to be a leader.
            base.DoEffect(data, owner, target, source, commands);

            if (!(target is Leader target_leader))
                return;

            commands.Add(new ActionChangeArmor(target_leader, target_leader.MomentumCap, false));
        }
    }
}
