/*
 * Queues an armor command on a leader target with an amount of 0 and the multiplier, using the
 * float overload of ActionChangeArmor.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectArmorMultiply : EffectShowImpactFX
    {
        /// <summary>
        /// A float, so a fractional multiplier such as 1.5 reaches the command unrounded.
        /// </summary>
        public float multiplier = 2;

        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source, 
            List<Command> commands)
        {
            if (target == null)
                return;
            if (!(target is Leader target_leader))
                return;
            
            base.DoEffect(data, owner, target, source, commands);
            
            commands.Add(new ActionChangeArmor(target_leader, 0, multiplier));
        }
    }
}
