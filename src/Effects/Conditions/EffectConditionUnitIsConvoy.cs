/*
 * Passes when the selected follower exists and its followerUID is zero or more. GetFollower turns
 * the selector into a follower: Source and Target are cast directly, and LastActor and LastTarget
 * give null when there is no change set. The group selections throw.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionUnitIsConvoy : EffectCondition
    {
		//which follower should be checked
		public EffectConditionFollower.TargetSelection targetSelection = EffectConditionFollower.TargetSelection.LastActor;
		protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
		{
			// Uses the effect source's board token as the Source candidate.
			BoardFollower fol = GetFollower(data, targetSelection, source.GetBoardToken(), target);
			if (fol == null)
				return false;

			//follower token
			if (fol.followerUID >= 0)
				return true;

			return false;


		}

		private BoardFollower GetFollower(ConflictData data, EffectConditionFollower.TargetSelection targetType, BoardToken source, BoardToken target)
		{
			switch (targetType)
			{
				case EffectConditionFollower.TargetSelection.Source:
					return source as BoardFollower;
				case EffectConditionFollower.TargetSelection.Target:
					return target as BoardFollower;
				case EffectConditionFollower.TargetSelection.LastActor:
					// This guard lets the check run with no change set; the result is then null
					// and the check fails.
					if (data.LastChangeSet != null)
						return data.LastChangeSet.lastActor as BoardFollower;
					break;
				case EffectConditionFollower.TargetSelection.LastTarget:
					if (data.LastChangeSet != null)
						return data.LastChangeSet.lastTarget as BoardFollower;
					break;
				case EffectConditionFollower.TargetSelection.FriendlyFollowers:
				case EffectConditionFollower.TargetSelection.EnemyFollowers:
					// Selections that name a group of followers cannot resolve to one follower and
					// throw.
					throw new System.NotImplementedException();

			}

			return null;
		}
            
            /// <summary>
            /// Wraps one follower in a new list; a null item gives an empty list.
            /// </summary>
            List<BoardFollower> GetList(BoardFollower item)
			{
				List<BoardFollower> list = new List<BoardFollower>();

				if(item != null)
					list.Add(item);

				return list;
			}
    
    }
}
