/*
 * Serializable generic event reward: a type, a quantity that defaults to Normal, and optional
 * specific valuables. GeneratesCards is true for six types and false for every other.
 */
namespace NowhereProphet.GameEvents
{
	[System.Serializable]
	public class GameEventRewardGeneric
	{
		public RewardType type;
		public RewardQuantity quantity = RewardQuantity.Normal;
		public RewardSource[] specificValuables;

		public bool GeneratesCards()
		{
			switch (type)
			{
				case RewardType.Food:
				case RewardType.ValuableLuxury:
				case RewardType.ValuableTrash:
				case RewardType.Batteries:
				case RewardType.Equipment:
				case RewardType.Followers:
					return true;
				default:
					return false;
			}
		}

		public bool HasSpecificValuables()
		{
			// A null array and an empty one both count as having no specific valuables.
			return specificValuables != null && specificValuables.Length > 0;
		}
	}
}
