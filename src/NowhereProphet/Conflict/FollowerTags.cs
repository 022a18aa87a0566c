namespace NowhereProphet.Conflict
{
	// Card tags that describe the kind of follower a card puts on the board
	public static class FollowerTags
	{
		public const CardTag None = 0;
	}
}
