/*
 * Enums that choose a gradient's direction and whether it applies globally or locally.
 */
namespace UnityEngine.UI.Extensions
{
	public enum GradientDir
	{
		Vertical,
		Horizontal,
		DiagonalLeftToRight,
		DiagonalRightToLeft
	}

	public enum GradientMode
	{
		Global,
		Local
	}
}
