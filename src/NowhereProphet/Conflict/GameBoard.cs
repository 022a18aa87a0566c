/*
 * Exposes the player's side number as a constant copied from Side.Player.
 */
namespace NowhereProphet.Conflict
{
	public static class GameBoard
	{
		public const int PLAYER_SIDE = Side.Player;
	}
}
