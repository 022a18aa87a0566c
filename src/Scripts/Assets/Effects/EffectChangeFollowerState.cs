/*
 * Effect that sets a follower's exhausted and stunned states. Each set flag enables its change,
 * and the paired value is the state written; for example, setExhausted with exhaustedTo false
 * queues an un-exhaust. Targets that are not followers produce nothing. The base impact effect is
 * queued first.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectChangeFollowerState : EffectShowImpactFX
    {
        public bool setExhausted;
        public bool exhaustedTo;

        public bool setStun;
        public bool stunTo;

        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands)
        {
            var follower = target as BoardFollower;
            if (follower == null)
                return;

            base.DoEffect(data, owner, target, source, commands);
            if (setExhausted)
                commands.Add(new ActionExhaustFollower(follower, exhaustedTo));
            if (setStun)
                commands.Add(new ActionStunFollower(follower, stunTo));
        }
    }
}
