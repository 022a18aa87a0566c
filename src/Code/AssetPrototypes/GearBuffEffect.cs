/*
 * Serializable buff granted by gear, whose duration can grow with level; GetBoardBuff turns it
 * into a BoardBuff for the conflict.
 */
using System;
using NowhereProphet.Conflict;

namespace NowhereProphet.AssetPrototypes
{
	[Serializable]
	public class GearBuffEffect
	{
		public Buff buff;
		public int duration;
		public int durationPerLevel;

		public bool HasBuff()
		{
			return buff != null;
		}

		/// <summary>
		/// Durations of 0 or less pass through unchanged; otherwise duration 2, durationPerLevel 1
		/// and level 3 give 5.
		/// </summary>
		public int GetDurationForLevel(int level)
		{
			if (duration <= 0)
				return duration;
			return duration + durationPerLevel * level;
		}

		public BoardBuff GetBoardBuff(int level)
		{
			return new BoardBuff(buff, GetDurationForLevel(level));
		}
	}
}
