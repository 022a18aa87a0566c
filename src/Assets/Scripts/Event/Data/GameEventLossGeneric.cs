/*
 * Serializable loss of a convoy stat, at Normal quantity by default.
 */
using NowhereProphet.Convoy;

namespace NowhereProphet.GameEvents
{
	[System.Serializable]
	public class GameEventLossGeneric
	{
		public ConvoyStat stat;
		public RewardQuantity quantity = RewardQuantity.Normal;
	}
}
