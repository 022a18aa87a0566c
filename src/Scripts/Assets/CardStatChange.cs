/*
 * Card that turns its configured stat deltas into a list of conflict commands for one target. An
 * optional visual effect is queued first. Attack and health changes are added for any target.
 * Armor, momentum, momentum cap and card draws or discards are added only when the target is a
 * Leader. Fields left at zero add nothing, so the result may be empty or hold only the effect.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
    public class CardStatChange : Card
    {
        [UnityEngine.HideInInspector] public GameObject fxPrefab;
        [UnityEngine.HideInInspector] public FXDictionary.FXname fxName;
        [UnityEngine.HideInInspector] public int attack;
        [UnityEngine.HideInInspector] public int health;
        [UnityEngine.HideInInspector] public int armor;
        [UnityEngine.HideInInspector] public int momentum;
        [UnityEngine.HideInInspector] public int momentumCap;
        [UnityEngine.HideInInspector] public bool refillMomentum;
        [UnityEngine.HideInInspector] public int leaderCards;
        [UnityEngine.HideInInspector] public int convoyCards;

        public override List<Command> GetCommands(ConflictData data, Leader source, BoardCard boardCard, BoardToken target)
        {
            var commands = new List<Command>();
            // The prefab takes priority: fxName is used only when no prefab is assigned, and None
            // means no effect at all.
            if (fxPrefab != null)
                commands.Add(new ActionShowFX(target, fxPrefab));
            else if (fxName != FXDictionary.FXname.None)
                commands.Add(new ActionShowFX(target, fxName));
            if (attack != 0)
                commands.Add(new ActionChangeAttack(target as BoardFollower, attack));
            if (health != 0)
                commands.Add(new ActionChangeHealth(source, target, health, ActionChangeHealth.ChangeHealthSource.Misc));
            var targetLeader = target as Leader;
            // Non-leader targets stop here, and all leader-only fields are ignored for them.
            if (targetLeader == null)
                return commands;
            if (armor != 0)
                commands.Add(new ActionChangeArmor(targetLeader, armor, false));
            if (momentum != 0)
                commands.Add(new ActionChangeMomentum(targetLeader, momentum, false));
            // refillMomentum travels only with the cap change, so it has no effect while
            // momentumCap is 0.
            if (momentumCap != 0)
                commands.Add(new ActionChangeMomentumCap(targetLeader, momentumCap, refillMomentum));
            // Leader deck changes are queued before convoy ones. For example, leaderCards 2 and
            // convoyCards -1 give two leader draws, then one convoy discard.
            AddCardCommands(commands, targetLeader, DeckType.Leader, leaderCards);
            AddCardCommands(commands, targetLeader, DeckType.Convoy, convoyCards);

            return commands;
        }

        /// <summary>
        /// The sign of count picks the action: positive draws that many cards, negative discards
        /// its absolute value, and zero adds nothing. For example, -3 queues three discards.
        /// </summary>
        private void AddCardCommands(List<Command> commands, Leader target, DeckType type, int count)
        {
            if (count == 0)
                return;
            if (count > 0)
            {
                for (var i = 0; i < count; i++)
                    commands.Add(new ActionDrawCard(target, type, 0, 0, 0));
            }
            else
            {
                for (var i = 0; i < Mathf.Abs(count); i++)
                    commands.Add(new ActionDiscardCard(target, type));
            }
        }
    }
}
