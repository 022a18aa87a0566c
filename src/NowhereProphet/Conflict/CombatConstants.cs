/*
 * Exposes Side.Player and Side.Enemy as int constants for combat code.
 */
namespace NowhereProphet.Conflict
{
	public static class CombatConstants
	{
		public const int PlayerSide = Side.Player;
		public const int EnemySide = Side.Enemy;
	}
}
