/*
 * Effect that applies a buff for a set duration to a buffable target, after the base impact
 * effect. It adds nothing if no buff is assigned, the source is null, or the target cannot take
 * buffs.
 */
using System;
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectAddBuff : EffectShowImpactFX
    {
        public Buff buff;
        public Int32 duration;

        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands)
        {
            if (buff == null || source == null || !(target is IBoardTokenBuffable))
                return;

            // The base effect is queued ahead of the buff command, so it plays before the buff is
            // applied.
            base.DoEffect(data, owner, target, source, commands);
            commands.Add(new ActionAddBuff(target as IBoardTokenBuffable, buff, duration));
        }
    }
}
