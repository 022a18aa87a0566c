/*
 * Counts the owner's followers that are not exhausted and queues a Blast attack on a damageable
 * target, with damage equal to that count times the multiplier.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectAttackFromRefreshedFollowers : EffectCommandTargeted
    {
        /// <summary>
        /// Scales damage per refreshed follower, so three refreshed followers with multiplier 2
        /// give 6 damage.
        /// </summary>
        public int multiplier = 1;

        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source,
            List<Command> commands)
        {
            // Returns without adding a command unless there is an owner and a target that can take
            // damage.
            if (owner == null || target == null || !(target is IBoardTokenDamageable))
                return;

            var followers = data.GetAllFollowersByOwner(owner.ownerSide);
            int refreshedFollowers = 0;
            for (int i = 0; i < followers.Count; i++)
            {
                if (!followers[i].isExhausted)
                    refreshedFollowers++;
            }

            var attack = new Attack();
            attack.damage = refreshedFollowers * multiplier;
            attack.damageType = DamageType.Blast;
            attack.source = owner;

            // With zero refreshed followers or a zero multiplier, no attack is queued.
            if (attack.damage != 0)
                commands.Add(new ActionStartAttack(source.GetBoardToken(), target, attack));
        }
    }
}
