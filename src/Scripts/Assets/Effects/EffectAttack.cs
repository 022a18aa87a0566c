/*
 * Effect that starts an attack from the source's board token on a damageable target. The attack
 * carries the damage, the assigned effect prefab, the damage type and the owner as its source.
 * Damage is the base value plus the source's damage modifier. GetAttack and GetDamage are virtual,
 * so subclasses can change how the attack or its damage is built.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectAttack : EffectCommandTargeted
    {
        [UnityEngine.HideInInspector] public GameObject fx;
        [UnityEngine.HideInInspector] public int damage = 2;
        [UnityEngine.HideInInspector] public DamageType damageType = DamageType.Projectile;

        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands)
        {
            // Nothing is queued without an owner or a damageable target.
            if (owner == null || target == null || !(target is IBoardTokenDamageable))
                return;

            var attack = GetAttack(data, owner, target, source);
            // For example, damage 2 with a source modifier of -2 gives 0, so no attack command is
            // added.
            if (attack.damage != 0)
                commands.Add(new ActionStartAttack(source.GetBoardToken(), target, attack));
        }

        protected virtual Attack GetAttack(ConflictData data, Leader owner, BoardToken target, IEffectSource source)
        {
            return new Attack
            {
                damage = GetDamage(data, owner, target, source),
                fx = fx,
                damageType = damageType,
                source = owner,
            };
        }

        protected virtual int GetDamage(ConflictData data, Leader owner, BoardToken target, IEffectSource source)
        {
            return damage + source.GetDamageModifier();
        }
    }
}
