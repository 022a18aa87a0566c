namespace Nortevik.Stats
{
    /// <summary>
    /// Represents how far up the stats hierarchy you wish to go concerning scope.
    /// </summary>
    public enum GameStatsScope
    {
        /// <summary>
        /// Total 0 is the widest scope and Conflict 15 the narrowest.
        /// </summary>
        Total = 0,
        Game = 1,
        Journey = 5,
        Event = 10,
        Conflict = 15
    }
}
