/*
 * Value type naming a slot by side, column and row; two positions are equal only when all three
 * fields match.
 */
namespace NowhereProphet.Conflict
{
	[System.Serializable]
	public struct GridPos
	{
		public int side;
		public int x;
		public int y;

		public GridPos(int side, int x, int y)
		{
			this.side = side;
			this.x = x;
			this.y = y;
		}

		public static bool operator ==(GridPos a, GridPos b)
		{
			return a.side == b.side && a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(GridPos a, GridPos b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is GridPos && this == (GridPos)obj;
		}

		public override int GetHashCode()
		{
			// Packs the fields into decimal places: side 0, x 2, y 1 gives 10000 + 300 + 2 =
			// 10302, and equal positions always give equal hashes.
			return (side + 1) * 10000 + (x + 1) * 100 + (y + 1);
		}

		public override string ToString()
		{
			return "[" + side + ": " + x + "/" + y + "]";
		}
	}
}
