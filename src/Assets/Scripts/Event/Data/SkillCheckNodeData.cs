/*
 * Skill check nodes roll a follower against a chance from Config and route to a win or lose
 * branch. DoCheck fails null or dead followers, always passes None and always fails Impossible.
 * Other difficulties compare a roll in [0, 1) with GetChance; for example, a chance of 0.7 and a
 * roll of 0.65 win. GetNode takes the win branch from OutGoingNodes[0] and the loss branch from
 * [1].
 */
using NowhereProphet.Conflict;
using NowhereProphet.Convoy;
using UnityEngine;

namespace NowhereProphet.GameEvents.Data
{
	[System.Serializable]
	public class SkillCheckNodeData : NodeData
	{
		public Difficulty difficulty = Difficulty.Normal;
		public int useTempFollower;
		[EnumFlags] public Keywords keywordBonus;
		public ChangeFollowerNodeData.FollowerAction actionOnWin;
		public ChangeFollowerNodeData.FollowerAction actionOnLose = ChangeFollowerNodeData.FollowerAction.Wound;
		public bool showChance = true;
		
		public SkillCheckNodeData()
		{
			Name = "Skill Check";
		}

		public bool ChangesFollowers()
		{
			return true;
		}

		public bool DoCheck(Follower follower, System.Random rnd)
		{
			if (follower == null)
			{
				return false;
			}
			if (!follower.isAlive)
			{
				return false;
			}
			if (difficulty == Difficulty.None)
			{
				return true;
			}
			if (difficulty == Difficulty.Impossible)
			{
				return false;
			}
			float randomValue = (float)rnd.NextDouble();
			float chance = GetChance(follower);
			// A chance above 1 passes outright.
			return (chance > 1 || randomValue < chance);
		}

		public float GetChance(Follower follower)
		{
			if (difficulty == Difficulty.None)
			{
				return 1f;
			}
			if (difficulty == Difficulty.Impossible)
			{
				return 0f;
			}
			return Config.GetSkillCheckChance(difficulty, ConvoyHolder.Difficulty, follower, keywordBonus);
		}

		public string GetNode(bool hasWon)
		{
			if (hasWon)
				return OutGoingNodes[0];
			return OutGoingNodes[1];
		}

		
		public enum Difficulty
		{
			None,
			Easy,
			Normal,
			Hard,
			Impossible,
			/// <summary>
			/// Trivial equals None and Medium equals Normal, so each pair behaves identically.
			/// </summary>
			Trivial = None,
			Medium = Normal
		}
	}
}
