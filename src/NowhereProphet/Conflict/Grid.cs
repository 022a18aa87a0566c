/*
 * Holds one side's slots in a flat list built once by the three-argument constructor, row by row.
 * The three GetSlot overloads all read that list and return null instead of throwing when the
 * index or coordinates fall outside it, or when a position belongs to another side.
 */
using System.Collections.Generic;

namespace NowhereProphet.Conflict
{
	// The slots of one side of the battlefield. x is the column (0 = frontline), y the row.
	[System.Serializable]
	public class Grid
	{
		public int side;
		public int width;
		public int height;
		public List<GridSlot> slots;

		public Grid() { }

		public Grid(int side, int width, int height)
		{
			this.side = side;
			this.width = width;
			this.height = height;
			slots = new List<GridSlot>(width * height);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					slots.Add(new GridSlot(new GridPos(side, x, y)));
				}
			}
		}

		public int OnwerSide { get { return side; } }
		public int Width { get { return width; } }
		public int Height { get { return height; } }
		public int NumSlots { get { return slots.Count; } }

		public GridSlot GetSlot(int index)
		{
			if (index < 0 || index >= slots.Count) return null;
			return slots[index];
		}

		public GridSlot GetSlot(int x, int y)
		{
			if (x < 0 || y < 0 || x >= width || y >= height) return null;
			// Row-major index matching the order the constructor adds slots: in a grid 3 wide,
			// column 2 of row 1 is at 2 + 1 * 3 = 5.
			return slots[x + y * width];
		}

		public GridSlot GetSlot(GridPos pos)
		{
			// A position on the other side never resolves here, even if its column and row are in
			// range.
			if (pos.side != side) return null;
			return GetSlot(pos.x, pos.y);
		}
	}
}
