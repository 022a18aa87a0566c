using System.Collections.Generic;
using NowhereProphet.Conflict;
using UnityEngine;
using UnityEngine.Serialization;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public class EffectConditionUnitCount : EffectCondition
    {
		public enum SideSelection
		{
			AllFollowers,
			SourceSide,
			TargetSide
		}

		//what should be compared, all followers, followers with the source token, followers with the target token
		public SideSelection sideSelection;


		//how many units/followers should we compare the selected type of followers to
		public int numFollowers;

		//what type of followers should we count
		[EnumFlags]
		public UnitType unitType = UnitType.Followers;

		//what kind of comparison we should make
		[FormerlySerializedAs("checkTypeAttack")]
		public CompareMethod checkType = CompareMethod.GreaterThan;

		

		protected override bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
		{
			// An unknown sideSelection yields null, and the condition then fails.
			List<BoardFollower> followers = GetFollowers(data, sideSelection, source.GetBoardToken(), target);

			if (followers == null)
				return false;

			int count = 0;
			for (int i = 0; i < followers.Count; i++)
			{
				// unitType is a flags value. Only followers matching it are counted.
				if (followers[i].IsUnitType(unitType))
					count++;
			}

			// Example: 3 matching followers with numFollowers 2 and GreaterThan passes.
			return CompareHelper.Compare(count, numFollowers, checkType);
		}

		private List<BoardFollower> GetFollowers(ConflictData data, SideSelection sideSelection, BoardToken source, BoardToken target)
		{
			switch (sideSelection)
			{
				case SideSelection.AllFollowers:
					return data.GetAllFollowers();
				case SideSelection.SourceSide:
					// SourceSide uses the side of the effect source's board token.
					return data.GetAllFollowersByOwner(source.ownerSide);
				case SideSelection.TargetSide:
					return data.GetAllFollowersByOwner(target.ownerSide);
				default:
					return null;
			}
		}

    }
}
