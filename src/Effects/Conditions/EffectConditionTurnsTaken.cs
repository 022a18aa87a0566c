/*
 * Turns data.TurnsTaken into a 1-based turn or round number and compares it with targetTurn using
 * compareMethod.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionTurnsTaken : EffectCondition
    {
		[Tooltip("We start in Turn 1 and go up from there")]
		public int targetTurn;

		[Tooltip("Rounds are after both sided have acted once")]
        public bool useRounds = true;

		public CompareMethod compareMethod = CompareMethod.GreaterOrEqualTo;

		protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
		{
			int turnsTaken;

			if (useRounds)
			{
				// Integer division counts two turns as one round: TurnsTaken 0 or 1 gives round 1,
				// and 2 or 3 gives round 2.
				turnsTaken = 1 + (data.TurnsTaken / 2);
			}
			else
			{
				// Counting single turns from 1: TurnsTaken 0 is turn 1 and 4 is turn 5.
				turnsTaken = 1 + data.TurnsTaken;
			}

			return CompareHelper.Compare(turnsTaken, targetTurn, compareMethod);
		}

    }
}
