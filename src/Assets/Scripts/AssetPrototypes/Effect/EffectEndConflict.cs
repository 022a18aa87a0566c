/*
 * Ends the conflict with a fixed outcome, or with the owner or its opponent as the winner. When
 * useOutcomeIfPlayerWins is on, GetCommand lets a winner on side 0 end with the configured outcome
 * instead, provided that outcome is neither None nor Loss.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Convoy;
using UnityEngine.Serialization;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectEndConflict : EffectCommand
    {
        public enum EndConflictType
        {
            FixedOutcome,
            OwnerLoses,
            OwnerWins,
        }
        public EndConflictType endConflict;
        public bool useOutcomeIfPlayerWins = false;
        /// <summary>
        /// Used by FixedOutcome and, conditionally, by GetCommand.
        /// </summary>
        public ConflictOutcome conflictOutcome;

        public override void DoEffect(ConflictData data, Leader owner, BoardToken target, IEffectSource source,
            List<Command> commands)
        {
            switch (endConflict)
            {
                case EndConflictType.FixedOutcome:
                    commands.Add(new ActionEndConflict(conflictOutcome));
                    break;
                case EndConflictType.OwnerWins:
                    commands.Add(GetCommand(data, owner));
                    break;
                case EndConflictType.OwnerLoses:
                    // OwnerLoses is expressed as the opponent winning.
                    commands.Add(GetCommand(data, data.GetOpponent(owner)));
                    break;
            }
        }

        private Command GetCommand(ConflictData data, Leader winner)
        {
            if (useOutcomeIfPlayerWins)
                if (winner.ownerSide == 0 && conflictOutcome != ConflictOutcome.None && conflictOutcome != ConflictOutcome.Loss)
                    return new ActionEndConflict(conflictOutcome);

            return new ActionEndConflict(winner);
        }
    }
}
