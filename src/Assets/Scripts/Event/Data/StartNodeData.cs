/*
 * Entry node of an event, carrying its display data and the conditions under which it may occur.
 * IsLegal first requires a matching reward type for Reward events. It then requires the location,
 * convoy, cargo and special conditions to pass in that order, stopping at the first failure; the
 * special condition gets no temporary followers.
 */
using NowhereProphet.Convoy;
using NowhereProphet.Travel;
using UnityEngine;

namespace NowhereProphet.GameEvents.Data
{
	[System.Serializable]
	public class StartNodeData : NodeData
	{
		public string DisplayName;
		public Sprite headerImage;
		public bool isUnique;
		public bool isBasic;
		public GameEventType EventType = GameEventType.Scripted;
		public Rarity Rarity = Rarity.Common;
		public RewardType ConditionRewardType;

		public GameEventConditionLocation ConditionLocation = new GameEventConditionLocation();
		public GameEventConditionConvoy ConditionConvoy = new GameEventConditionConvoy();
		public GameEventConditionCargo ConditionCargo = new GameEventConditionCargo();
		public GameEventConditionSpecial ConditionSpecial = new GameEventConditionSpecial();
		
		public StartNodeData()
		{
			Name = "Start";
			// New events are barred from Urban and Crypt terrain unless this flag set is edited.
			ConditionLocation.illegalTerrainType = TerrainType.Urban | TerrainType.Crypt;
		}

		public bool IsLegal(RouteTriggerData triggerData)
		{
			if (EventType == GameEventType.Reward)
			{
				if (triggerData.rewardType != ConditionRewardType)
				{
					return false;
				}
			}
			return 
				ConditionLocation.IsLegal(triggerData) &&
				ConditionConvoy.IsLegal(triggerData, ConvoyHolder.Instance) &&
				ConditionCargo.IsLegal(ConvoyHolder.Instance) &&
				ConditionSpecial.IsLegal(ConvoyHolder.Instance, null);
		}
	}
}
