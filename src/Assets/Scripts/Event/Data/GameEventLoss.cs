/*
 * Serializable follower loss of an event: tag, count or all followers, and wounds.
 */
namespace NowhereProphet.GameEvents
{
	[System.Serializable]
	public class GameEventLoss
	{
		public string followerTag = string.Empty;
		public bool affectAllFollowers;
		public int followerAmount;
		public int wounds;
	}
}
