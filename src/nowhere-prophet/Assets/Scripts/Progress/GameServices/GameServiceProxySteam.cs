namespace NowhereProphet.Progress
{
	// Steam's leaderboards, stats and achievements are not reachable through the Steamworks stand-in,
	// so the Steam service answers like the Null service: no leaderboards, achievements kept in the local progress.
	public class GameServiceProxySteam : GameServiceProxyNull
	{
	}
}
