/*
 * Tests where a follower stands: next to a second follower, in the first, second or last column,
 * or on the board at all. OnCheck asks NeedFolB whether the chosen test needs a second follower,
 * resolves one or two followers through GetFollower, and passes them to DoCheck, which dispatches
 * on posCheck. A missing change set or a missing follower gives false.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionFollowerPosition : EffectCondition
    {
		public enum CheckFollower
		{
			LastActor = 0,
			SourceToken = 1,
			LastTarget = 2
		}

		public enum PositionCheck
		{
			IsNeighborTo = 0,
			IsInFirstCol = 1,
			IsInSecondCol = 2,
			IsInLastCol = 3,
			IsOnBoard = 4
		}

		public CheckFollower checkFollower;
		/// <summary>
		/// Read only when posCheck is IsNeighborTo; the other tests never resolve it.
		/// </summary>
		public CheckFollower compareFollower = CheckFollower.SourceToken;

		public PositionCheck posCheck;


		protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
		{
			if (data.LastChangeSet == null)
				return false;

			// Only the neighbour test needs both followers; every other test gets null for folB.
			if (NeedFolB())
			{
				BoardFollower fol = GetFollower(data, owner, source, target, checkFollower);
				BoardFollower fol2 = GetFollower(data, owner, source, target, compareFollower);

				if (fol != null && fol2 != null)
					return DoCheck(data, fol, fol2);
			}
			else
			{
				BoardFollower fol = GetFollower(data, owner, source, target, checkFollower);

				if (fol != null)
					return DoCheck(data, fol, null);
			}
			
			
			return false;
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

		private bool NeedFolB()
		{
			switch (posCheck)
			{
				case PositionCheck.IsNeighborTo:
					return true;
				default:
					break;
			}

			return false;
		}

		private bool DoCheck(ConflictData data, BoardFollower folA, BoardFollower folB)
		{
			switch (posCheck)
			{
				case PositionCheck.IsNeighborTo:
					return IsNeighbor(data, folA, folB);
				case PositionCheck.IsInFirstCol:
					return IsInCol(data, folA, 0);
				case PositionCheck.IsInSecondCol:
					return IsInCol(data, folA, 1);
				case PositionCheck.IsInLastCol:
					// The last column depends on the grid width of the follower's owner side; for
					// a width of 4 the test is x == 3.
					int width = data.GetGrid(folA.ownerSide).Width;
					return IsInCol(data, folA, width - 1);
				case PositionCheck.IsOnBoard:
					// Requires both a non-negative side and the follower's presence in the list of
					// all followers.
					return (folA.Pos.side >= 0 && data.GetAllFollowers().Contains(folA));
				default:
					return false;
			}
		}

		/// <summary>
		/// Neighbours share a side and differ by exactly one step in row or column; diagonals do
		/// not count. For example, (2,1) and (3,1) are neighbours, but (2,1) and (3,2) are not.
		/// </summary>
		private bool IsNeighbor(ConflictData data, BoardFollower folA, BoardToken folB)
		{
			if(folA.Pos.side != folB.Pos.side)
			{
				//not on same side
				return false;
			}

			if(folA.Pos.y == folB.Pos.y)
			{
				//Same Row
				if(folA.Pos.x + 1 == folB.Pos.x)
				{
					//is to the right
					return true;
				}
				if(folA.Pos.x - 1 == folB.Pos.x)
				{
					//is to the left
					return true;
				}
			}
			else if(folA.Pos.x == folB.Pos.x)
			{
				//Same col
				if(folA.Pos.y + 1 == folB.Pos.y)
				{
					//is above
					return true;
				}
				if(folA.Pos.y - 1 == folB.Pos.y)
				{
					//is below
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Only the x coordinate is compared; data is not used.
		/// </summary>
		private bool IsInCol(ConflictData data, BoardFollower folA, int posX)
		{
			return (folA.Pos.x == posX);
		}
    }
}
