/*
 * A travel event scheduled for a later day. InitTargetTime must run before CanBeTriggered can
 * succeed, because a targetDay of 0 means not scheduled.
 */
using System;
using NowhereProphet.AssetPrototypes;
using UnityEngine;
using UnityEngine.Serialization;

namespace NowhereProphet.GameEvents
{
	[Serializable]
	public class DelayedTravelGameEvent
	{
		public string gameEventID;
		public int minTargetDay;
		public int maxTargetDay;
		public bool removeIfIllegalAtTriggerDay;
		[HideInInspector] public int targetDay;

		/// <summary>
		/// Needs a non-empty id that the event factory knows; returns false when no factory exists.
		/// </summary>
		public bool CanBeAdded()
		{
			if (string.IsNullOrEmpty(gameEventID))
			{
				return false;
			}
			if (Factory<GameEventFactory>.Instance != null)
			{
				return Factory<GameEventFactory>.Instance.HasEventWithUID(gameEventID);
			}
			return false;
		}

		public bool CanBeTriggered(ConvoyHolder convoy)
		{
			if (targetDay == 0)
			{
				return false;
			}
			return convoy.GetDay() >= targetDay;
		}
		
		public void InitTargetTime()
		{
			targetDay = GetTargetDay();
		}

		private int GetTargetDay()
		{
			return ConvoyHolder.Instance.GetDay() + Mathf.Max(0, GetTargetDayOffset());
		}
        
		/// <summary>
		/// Averages three rolls between min and max inclusive, which favours middle values.
		/// Example: min 2 and max 6 with rolls 3, 5 and 6 give 14/3, which rounds to 5.
		/// GetTargetDay clamps negative offsets to 0.
		/// </summary>
		private int GetTargetDayOffset()
		{
			if (minTargetDay == maxTargetDay)
			{
				return minTargetDay;
			}
			int dayRolls = 3;
			float dayResult = 0;
			for (int i = 0; i < dayRolls; i++)
			{
				dayResult += UnityEngine.Random.Range(minTargetDay, maxTargetDay + 1);
			}
			return Mathf.RoundToInt(dayResult / dayRolls);
		}
	}
}
