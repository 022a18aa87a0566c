/*
 * Queues a leader refresh command with the canScrap flag and ignores the owner, target and source.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;
using UnityEngine.Serialization;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectExhaustScrap : EffectCommand
    {
        /// <summary>
        /// Passed straight to ActionRefreshLeader.
        /// </summary>
        public bool canScrap;

        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source,
            List<Command> commands)
        {
            commands.Add(new ActionRefreshLeader(canScrap));
        }
    }
}
