/*
 * Convoy-side requirements for an event or option. IsLegal checks each enabled test in turn and
 * fails on the first one not met: follower counts by type and by flag, mindset value against a
 * level-scaled target, minimum and maximum stat, and prophet class and level. A test whose flag is
 * off is skipped.
 */
using System;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy;
using UnityEngine;
using UnityEngine.Serialization;

namespace NowhereProphet.GameEvents
{
	[Serializable]
	public class GameEventConditionConvoy
	{
		public bool useMinConvoyStat;
		public bool useMaxConvoyStat;
		public bool useMinFollowerType;
		public bool useMinFollowerFlag;
		public string followerFlag;
		public bool useFollowerMindset;
		[FormerlySerializedAs("targetMindset")] public FollowerMindset mindset;
		public bool useOperatorClass;
		public OperatorClass hasOperatorClass;
		public int minLevel;
		public int maxLevel;
		public ConvoyStatChange minConvoyStat = new ConvoyStatChange(ConvoyStat.Followers, 50);
		public ConvoyStatChange maxConvoyStat = new ConvoyStatChange(ConvoyStat.Followers, 50);
		public FollowerType followerType = FollowerType.Human;
		public int followerTypeCount = 1;
		public int followerFlagCount = 1;
		public CheckDifficulty mindsetDiff = CheckDifficulty.Easy;
		
		public bool IsLegal(RouteTriggerData triggerData, ConvoyHolder convoy)
		{
			if (useMinFollowerType)
			{
				if (convoy.GetNumFollowers(followerType)<followerTypeCount)
					return false;
			}
			if (useMinFollowerFlag)
			{
				if (convoy.GetNumFollowers(followerFlag)<followerFlagCount)
					return false;
			}
			// Skipped when the mindset is Null, even if enabled. The target comes from Config
			// using the trigger's level, mindsetDiff and the game difficulty.
			if (useFollowerMindset && mindset != FollowerMindset.Null)
			{
				if (convoy.GetMindsetValue(mindset) < Config.GetMindsetTargetValue(triggerData.level, mindsetDiff, ConvoyHolder.Difficulty))
					return false;
			}
			// Both stat bounds are inclusive: a stat equal to change passes.
			if (useMinConvoyStat)
			{
				if (convoy.GetStat(minConvoyStat.stat)<minConvoyStat.change)
					return false;
			}	
			if (useMaxConvoyStat)
			{
				if (convoy.GetStat(maxConvoyStat.stat)>maxConvoyStat.change)
					return false;
			}
			// Level bounds are checked only inside the class test; 0 means no bound, and a null
			// class checks only the levels.
			if (useOperatorClass)
			{
				if (hasOperatorClass != null && convoy.prophet.operatorClass.Asset != hasOperatorClass)
				{
					return false;
				}
				if (minLevel>0 && convoy.prophet.Level.Value < minLevel)
				{
					return false;
				}
				if (maxLevel > 0 && convoy.prophet.Level.Value > maxLevel)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Medium is an alias of Normal.
		/// </summary>
		public enum CheckDifficulty
		{
			Easy = 1,
			Normal = 2,
			Medium = Normal,
			Hard = 3
		}
	}
}
