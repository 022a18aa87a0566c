/*
 * Defines reusable filter assets that decide whether a board token qualifies as a target, given
 * the conflict state and the source token. Check is the single entry point: it runs the subclass's
 * DoCheck and flips the answer when invert is set. Subclasses cast the token to a card, follower
 * or leader and test one property or a set of comparisons. The filters with several comparisons
 * combine the enabled ones with And or Or through a private GetResult helper.
 */
using NowhereProphet.AssetPrototypes.Effects;
using NowhereProphet.Conflict;
using Nortevik;
using UnityEngine;
using UnityEngine.Serialization;

namespace NowhereProphet.AssetPrototypes
{
	public abstract class TargetFilter : ScriptableObject
	{
		[SerializeField]
		private bool invert;

		/// <summary>
		/// Invert flips the whole answer, so an inverted filter also accepts tokens that a subclass
		/// rejects for being the wrong kind, such as a leader given to a follower-only filter.
		/// </summary>
		public bool Check(ConflictData state, BoardToken source, BoardToken token)
		{
			if (invert)
				return ! DoCheck(state, source, token);

			return DoCheck(state, source, token);
		}

		protected abstract bool DoCheck(ConflictData state, BoardToken source, BoardToken token);
	}

	public class TargetFilterCardIsAttack : TargetFilter
	{
		protected override bool DoCheck(ConflictData state, BoardToken source, BoardToken token)
		{
			// This check takes cards only, so followers fail it.
			BoardCard boardCard = token as BoardCard;
			if (boardCard == null)
				return false;

			return boardCard.GetCard().IsAttackCard();
		}
	}

	public class TargetFilterCardStats : TargetFilter
	{
		public bool compareCardCost;
		public bool useSavedValue;
		public int cardCost;
		public CompareMethod checkTypeCardCost;

		protected override bool DoCheck(ConflictData state, BoardToken source, BoardToken token)
		{
			BoardCard boardCard = token as BoardCard;
			if (boardCard == null)
				return false;

			// With compareCardCost off, any card passes. With useSavedValue on, the cost is
			// compared against the conflict's savedEffectValue instead of the fixed cardCost.
			if (compareCardCost)
			{
				int val = useSavedValue ? state.savedEffectValue : cardCost;
				if (!CompareHelper.Compare(boardCard.GetCost(), val, checkTypeCardCost))
					return false;
			}

			return true;
		}
	}

	public class TargetFilterCardTags : TargetFilter
	{
		public CardTag cardTag;

		protected override bool DoCheck(ConflictData state, BoardToken source, BoardToken token)
		{
			BoardCard boardCard = token as BoardCard;
			// A follower is checked through its boardCard, so this filter accepts both cards and
			// followers.
			if (boardCard == null)
			{
				BoardFollower boardFollower = token as BoardFollower;
				if (boardFollower != null)
					boardCard = boardFollower.boardCard;
			}

			if (boardCard == null)
				return false;

			return boardCard.GetTag() == cardTag;
		}
	}

	public class TargetFilterExhausted : TargetFilter
	{
		protected override bool DoCheck(ConflictData state, BoardToken source, BoardToken token)
		{
			BoardFollower boardFollower = token as BoardFollower;
			if (boardFollower == null)
				return false;

			// This is a plain exhausted check. TargetFilterFollowerActState can test the same flag
			// together with others.
			return boardFollower.isExhausted;
		}
	}

	public class TargetFilterFollowerActState : TargetFilter
	{
		public ListCompareMethod listCompareMethod;

		public bool compareStun;
		public bool isStunned;

		public bool compareExhausted;
		public bool isExhausted;

		public bool compareCanAttack;
		public bool canAttack;

		public bool compareCanMove;
		public bool canMove;

		protected override bool DoCheck(ConflictData state, BoardToken source, BoardToken token)
		{
			BoardFollower tmpFollower = token as BoardFollower;
			if (tmpFollower == null)
				return false;

			// The result stays null until the first enabled comparison sets it, and each later
			// comparison combines with it. If no comparison is enabled, the filter fails.
			bool? result = null;
			bool res;

			if (compareStun)
			{
				res = tmpFollower.isStunned == isStunned;
				result = GetResult(result, res, listCompareMethod);
			}

			if (compareExhausted)
			{
				res = tmpFollower.isExhausted == isExhausted;
				result = GetResult(result, res, listCompareMethod);
			}

			if (compareCanAttack)
			{
				res = tmpFollower.canAttack == canAttack;
				result = GetResult(result, res, listCompareMethod);
			}

			if (compareCanMove)
			{
				res = tmpFollower.canMove == canMove;
				result = GetResult(result, res, listCompareMethod);
			}

			return result.HasValue ? result.Value : false;
		}

		/// <summary>
		/// Any method other than Or combines with And. For example, with Or a stun match of true
		/// and an exhausted match of false give true, while with And they give false.
		/// </summary>
		private bool GetResult(bool? result, bool tmpResult, ListCompareMethod listCompareMethod)
		{
			if (result.HasValue == false)
				return tmpResult;

			if (listCompareMethod == ListCompareMethod.Or)
				return result.Value || tmpResult;

			return result.Value && tmpResult;
		}
	}

	public class TargetFilterFollowerAlive : TargetFilter
	{
		protected override bool DoCheck(ConflictData state, BoardToken source, BoardToken token)
		{
			BoardFollower boardFollower = token as BoardFollower;
			if (boardFollower == null)
				return false;

			return boardFollower.IsAlive();
		}
	}

	public class TargetFilterFollowerHaveAbility : TargetFilter
	{
		protected override bool DoCheck(ConflictData state, BoardToken source, BoardToken token)
		{
			BoardFollower boardFollower = token as BoardFollower;
			if (boardFollower == null)
				return false;

			return boardFollower.HasSpecialAbility(true);
		}
	}

	public class TargetFilterFollowerPositionState : TargetFilter
	{
		public ListCompareMethod listCompareMethod;

		public bool compareFrontline;
		public bool isFrontline;

		public bool compareIsInFirstCol;
		public bool isInFirst;

		public bool compareIsInLastCol;
		public bool isInLast;

		protected override bool DoCheck(ConflictData state, BoardToken source, BoardToken token)
		{
			BoardFollower tmpFollower = token as BoardFollower;
			if (tmpFollower == null)
				return false;

			bool? result = null;

			if (compareFrontline)
				result = GetResult(result, tmpFollower.IsFrontline == isFrontline, listCompareMethod);

			// The first column is x == 0, and the last column is x == Width - 1 of the grid on the
			// follower's own side, so a width of 5 makes the last column x 4.
			if (compareIsInFirstCol)
				result = GetResult(result, (tmpFollower.Pos.x == 0) == isInFirst, listCompareMethod);

			if (compareIsInLastCol)
			{
				int gridLength = state.GetGrid(tmpFollower.ownerSide).Width;
				result = GetResult(result, (tmpFollower.Pos.x == gridLength - 1) == isInLast, listCompareMethod);
			}

			return result.HasValue ? result.Value : false;
		}

		private bool GetResult(bool? result, bool tmpResult, ListCompareMethod listCompareMethod)
		{
			if (result.HasValue == false)
				return tmpResult;

			if (listCompareMethod == ListCompareMethod.Or)
				return result.Value || tmpResult;

			return result.Value && tmpResult;
		}
	}

	public class TargetFilterFollowerStats : TargetFilter
	{
		public ListCompareMethod listCompareMethod;

		public bool compareCost;
		public int cost;
		public CompareMethod checkTypeCost;

		public bool compareAttack;
		public int attack;
		public CompareMethod checkTypeAttack;

		public bool compareHealth;
		public int health;
		public CompareMethod checkTypeHealth;

		/// <summary>
		/// FormerlySerializedAs keeps values saved under the old field names when assets load.
		/// </summary>
		[FormerlySerializedAs("compareWound")]
		public bool compareDamaged;
		[FormerlySerializedAs("isWounded")]
		public bool isDamaged;

		protected override bool DoCheck(ConflictData state, BoardToken source, BoardToken token)
		{
			BoardFollower tmpFollower = token as BoardFollower;
			if (tmpFollower == null)
				return false;

			bool? result = null;
			bool tmpResult = false;

			// Cost comes from the follower's boardCard, while attack and health are read from the
			// follower itself.
			if (compareCost)
			{
				tmpResult = CompareHelper.Compare(tmpFollower.boardCard.GetCost(), cost, checkTypeCost);
				result = GetResult(result, tmpResult, listCompareMethod);
			}

			if (compareAttack)
			{
				tmpResult = CompareHelper.Compare(tmpFollower.Attack, attack, checkTypeAttack);
				result = GetResult(result, tmpResult, listCompareMethod);
			}

			if (compareHealth)
			{
				tmpResult = CompareHelper.Compare(tmpFollower.Health, health, checkTypeHealth);
				result = GetResult(result, tmpResult, listCompareMethod);
			}

			if (compareDamaged)
			{
				// IsDamaged is compared with isDamaged, so setting isDamaged to false selects
				// undamaged followers.
				tmpResult = tmpFollower.IsDamaged() == isDamaged;
				result = GetResult(result, tmpResult, listCompareMethod);
			}

			return result.HasValue ? result.Value : false;
		}

		private bool GetResult(bool? result, bool tmpResult, ListCompareMethod listCompareMethod)
		{
			if (result.HasValue == false)
				return tmpResult;

			if (listCompareMethod == ListCompareMethod.Or)
				return result.Value || tmpResult;

			return result.Value && tmpResult;
		}
	}

	public class TargetFilterFollowerTag : TargetFilter
	{
		public CardTag cardTag;

		protected override bool DoCheck(ConflictData state, BoardToken source, BoardToken token)
		{
			BoardFollower boardFollower = token as BoardFollower;
			if (boardFollower == null)
				return false;

			// Unlike TargetFilterCardTags, this filter reads the tag from the follower and rejects
			// cards.
			return boardFollower.GetCardTag() == cardTag;
		}
	}

	public class TargetFilterIsLeader : TargetFilter
	{
		protected override bool DoCheck(ConflictData state, BoardToken source, BoardToken token)
		{
			// No cast is needed here: any token that is a Leader passes, whatever its side.
			return token is Leader;
		}
	}

	public class TargetFilterKeyword : TargetFilter
	{
		public Keywords keyword;

		protected override bool DoCheck(ConflictData state, BoardToken source, BoardToken token)
		{
			BoardFollower boardFollower = token as BoardFollower;
			if (boardFollower == null)
				return false;

			return boardFollower.HasKeyword(keyword);
		}
	}

	public class TargetFilterOwnerSide : TargetFilter
	{
		public enum CheckType
		{
			IsPlayer,
			IsEnemy,
			IsSameAsSource,
			IsActiveSide
		}
		/// <summary>
		/// Defaults to matching the source token's side.
		/// </summary>
		[SerializeField] public CheckType checkType = CheckType.IsSameAsSource;
		
		protected override bool DoCheck(ConflictData state, BoardToken source, BoardToken token)
		{
			// Side 0 counts as the player and side 1 as the enemy, and IsActiveSide compares
			// against the conflict's active side. A value not listed in the switch returns false.
			switch (checkType)
			{
				case CheckType.IsPlayer:
					return token.ownerSide == 0;
				case CheckType.IsEnemy:
					return token.ownerSide == 1;
				case CheckType.IsSameAsSource:
					return token.ownerSide == source.ownerSide;
				case CheckType.IsActiveSide:
					return token.ownerSide == state.GetActiveSide();
			}

			return false;
		}
	}

	public class TargetFilterUnitType : TargetFilter
	{
		/// <summary>
		/// EnumFlags lets the inspector set several unit types at once, and the follower's
		/// IsUnitType decides how a combined value matches.
		/// </summary>
		[EnumFlags]
		public UnitType unitType;

		protected override bool DoCheck(ConflictData state, BoardToken source, BoardToken token)
		{
			BoardFollower boardFollower = token as BoardFollower;
			if (boardFollower == null)
				return false;

			return boardFollower.IsUnitType(unitType);
		}
	}
}
