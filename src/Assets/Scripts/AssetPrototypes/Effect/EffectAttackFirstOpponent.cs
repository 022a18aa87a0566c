/*
 * Makes a damageable target on the grid attack the first opposing follower in its row, or the
 * opposing leader if that row is empty and the fallback is on. The attack comes from the base
 * GetAttack and may grow by the target follower's own attack. It is queued only when its damage is
 * nonzero.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;
using Mathf = UnityEngine.Mathf;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectAttackFirstOpponent : EffectAttack
    {
        public bool attackSourceIsTarget = true;
        public bool targetLeaderAsFallback = true;
        public bool addTargetAttackToDamage = true;

        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source,
            List<Command> commands)
        {
            if (owner == null || target == null || !(target is IBoardTokenDamageable) ||
                !target.isInGrid)
                return;

            // Opponents are found relative to the target's side, not the owner's.
            var otherSide = data.GetOpposingSide(target.ownerSide);

            // Pos.y selects the row the target sits in.
            BoardToken opponentTarget = data.GetFirstFollowerInRow(otherSide, target.Pos.y);
            if (opponentTarget == null && targetLeaderAsFallback)
                opponentTarget = data.GetLeader(otherSide);

            if (opponentTarget == null)
                return;

            var attack = GetAttack(data, owner, opponentTarget, source);
            if (addTargetAttackToDamage)
            {
                if (target is BoardFollower targetFollower && targetFollower.Attack > 0)
                    attack.damage = Mathf.Max(0, attack.damage + targetFollower.Attack);
            }

            if (attack.damage != 0)
            {
                // By default the target token is the attacker; otherwise the effect source's token
                // is.
                var sourceToken = attackSourceIsTarget ? target : source.GetBoardToken();
                commands.Add(new ActionStartAttack(sourceToken, opponentTarget, attack));
            }
        }
    }
}
