/*
 * Checks whether a follower's attack and/or maximum health have moved away from its card's base
 * values in the configured direction. Each stat is tested only when its flag is set, and both must
 * pass when both are set. With neither flag set, finding a follower is enough to return true.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionFollowerStatChanged : EffectCondition
    {
		public enum CheckFollower
		{
			LastActor = 0,
			SourceToken = 1,
			LastTarget = 2
		}

		public enum ChangeType
		{
			Unchanged = 0,
			Changed = 1,
			Reduced = 2,
			Increased = 3
		}

		public CheckFollower checkFollower;

		public bool isAttackChanged;
		public ChangeType attackChange;

		public bool isHealthChanged;
		public ChangeType healthChange;



		protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
		{
			if (data.LastChangeSet == null)
				return false;

			BoardFollower fol = GetFollower(data, owner, source, target, checkFollower);
			if (fol == null)
				return false;
	
			// Compares the card's base attack with the follower's current Attack.
			if(isAttackChanged && !MeetsCheck(fol.boardCard.GetBaseAttack(), fol.Attack, attackChange))
				return false;

			// Uses MaxHealth rather than a current-health value, so the comparison is against the
			// follower's maximum.
			if (isHealthChanged && !MeetsCheck(fol.boardCard.GetBaseHealth(), fol.MaxHealth, healthChange))
				return false;

			return true;


		}



		private BoardFollower GetFollower(ConflictData data, Leader owner, IEffectSource source, BoardToken target, CheckFollower selector)
		{
			switch (selector)
			{
				case CheckFollower.LastActor:
					return data.LastChangeSet.lastActor as BoardFollower;
				case CheckFollower.LastTarget:
					return data.LastChangeSet.lastTarget as BoardFollower;
				case CheckFollower.SourceToken:
					return source.GetBoardToken() as BoardFollower;
				default:
					return null;
			}
		}

		/// <summary>
		/// Example: base 3 and now 5 make Changed and Increased true and Unchanged and Reduced
		/// false; an unknown type gives false.
		/// </summary>
		public bool MeetsCheck(int baseStat, int nowStat, ChangeType checkType)
		{
			switch (checkType)
			{
				case ChangeType.Unchanged:
					return nowStat == baseStat;
				case ChangeType.Changed:
					return nowStat != baseStat;
				case ChangeType.Reduced:
					return nowStat < baseStat;
				case ChangeType.Increased:
					return nowStat > baseStat;
				default:
					return false;
			}
		}

	}
}
