/*
 * Holds the settings for a node whose changeData picks one of several travel or progress changes,
 * such as setting a flag, changing the location, scheduling a travel or quest event, or unlocking
 * content. GetLocationChangeSet packages the location change by copying the deplete flags and the
 * camp rest change into a LocationChangeSet.
 */
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy;
using NowhereProphet.Travel;
using Nortevik.Localization;
using UnityEngine;

namespace NowhereProphet.GameEvents.Data
{
	[System.Serializable]
	public class SetFlagNodeData : NodeData
	{
		public Type changeData;
		public string flagName = string.Empty;
		public bool flagState = true;
		public FollowerFilter followerFilters;
		[Tooltip("SetFollowerFlag: With an active definition, we will try to set as many as we can but no guarantees!")]
		public int numFollowersToSet = 1;
		
		public bool DoNotDepleteBuilding;
		public int changeCampRests;
		public bool DoDepleteShop;
		public bool DoDepleteTeacher;
		public bool DoDepleteRecruiting;
		public bool DoDepleteAllEvent;
		public bool DoEnableLeave;
		public DelayedTravelGameEvent travelEvent;
		public QuestNodeGameEvent nodeEvent;
		public LoadoutClassData loadoutToUnlock;
		public LoadoutConvoyData convoyToUnlock;
		
		public SetFlagNodeData()
		{
			Name = "Change Travel";
		}

		/// <summary>
		/// DoNotDepleteBuilding is inverted, so by default the building is consumed, while the
		/// other parts are consumed only when their flag is on.
		/// </summary>
		public LocationChangeSet GetLocationChangeSet()
		{
			return new LocationChangeSet()
			{
				consumeBuilding = !DoNotDepleteBuilding,
				consumeShop = DoDepleteShop,
				consumeTeacher = DoDepleteTeacher,
				consumeRecruiting = DoDepleteRecruiting,
				consumeAllEvents = DoDepleteAllEvent,
				enableLeave = DoEnableLeave,
				changeCamps = changeCampRests,
			};
		}
		
		public enum Type
		{
			SetFlag,
			ChangeLocation,
			SetTravelEvent,
			SetNodeEvent,
			UnlockLoadout,
			SetFollowerFlag,
			UnlockConvoy,
			UnlockGameMode
		}
	}
}
