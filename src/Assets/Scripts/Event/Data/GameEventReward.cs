/*
 * Serializable settings of an event reward. Each isDefined flag and setFollower flag is a bool
 * stored next to its value. Defaults are Common rarity and Nature source, and the follower fields
 * hold cards, amount, wounds, flag and naming.
 */
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy;

namespace NowhereProphet.GameEvents
{
	[System.Serializable]
	public class GameEventReward
	{
		public RewardType rewardType;
		public bool isDefinedRarity;
		public Rarity rarity = Rarity.Common;
		public bool isDefinedRewardSource;
		public RewardSource rewardSource = RewardSource.Nature;
		public EquipmentTemplate item;
		public bool isDefinedItemType;
		public Equipment.ItemType itemType;
		public ValuableData valuableData;
		public bool isDefinedCard;
		public CardFollower[] followerCards;
		public bool isDefinedAmount;
		public int followerAmount;
		public int followerWounds;
		public bool setFollowerFlag;
		public bool setFollowerName;
		public string followerFlag;
	}
}
