/*
 * Contract for any object that exposes a read-write Vector2f coordinate.
 */
namespace csDelaunay
{
	public interface ICoord
	{
		Vector2f Coord { get; set; }
	}
}
