/*
 * Effect that blacks out a follower target, credited to the source's board token, after queuing
 * the base impact effect. A target that is not a follower produces no commands, not even the
 * effect.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectBlackoutFollower : EffectShowImpactFX
    {
        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands)
        {
            var follower = target as BoardFollower;
            if (follower == null)
                return;

            base.DoEffect(data, owner, target, source, commands);
            commands.Add(new ActionBlackoutFollower(source.GetBoardToken(), follower));
        }
    }
}
