/*
 * Makes one chosen token attack another without exhausting the attacker. GetToken resolves each
 * role from the target, the effect source's token or the conflict's saved effect target. The
 * attack is queued only if the attacker is a follower that can attack and has positive attack, and
 * the attacked token is damageable.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectFollowerFight : EffectCommandTargeted
    {
        public enum TokenSelect
        {
            target,
            effectSource,
            savedTarget
        }
        
        /// <summary>
        /// With the defaults, the effect source attacks the saved effect target.
        /// </summary>
        public TokenSelect selectedAttacker = TokenSelect.effectSource;
        public TokenSelect selectedTarget = TokenSelect.savedTarget;

        public GameObject fx;

        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source, List<Command> commands)
        {
            var attacker = GetToken(data, target, source, selectedAttacker) as BoardFollower;
            var attackedToken = GetToken(data, target, source, selectedTarget);
            
            if (attacker == null || attackedToken == null)
                return;
            
            if (attacker.canAttack && attacker.Attack > 0 && attackedToken is IBoardTokenDamageable)
            {
                var attackCommand = new ActionStartAttack(attacker, attackedToken);
                // Cleared so that this fight does not exhaust the attacker.
                attackCommand.attack.exhaustFollower = false;
                // Without a custom fx, the command keeps the fx it already has.
                if(fx != null)
                    attackCommand.attack.fx = fx;
                commands.Add(attackCommand);
            }
        }

        private BoardToken GetToken(ConflictData data, BoardToken target, IEffectSource source, TokenSelect select)
        {
            switch (select)
            {
                case TokenSelect.effectSource:
                    return source.GetBoardToken();
                case TokenSelect.target:
                    return target;
                case TokenSelect.savedTarget:
                    return data.savedEffectTarget;
            }

            // Reached only for values outside the enum; the resulting null fails the check in
            // DoEffect.
            return null;
        }
    }
}
