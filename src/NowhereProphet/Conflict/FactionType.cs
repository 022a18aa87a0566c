namespace NowhereProphet.Conflict
{
	// Faction values a follower card can name as its primary faction
	public static class FactionType
	{
		public const Faction None = 0;
	}
}
