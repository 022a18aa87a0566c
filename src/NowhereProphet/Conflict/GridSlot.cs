/*
 * One grid slot treated as a board token. It keeps its position, an occupied flag and its own buff
 * list, and takes its owner side from the position it is built with.
 */
using System.Collections.Generic;
using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Conflict
{
	// Represents one slot of a grid, which followers can occupy and which can hold buffs itself.
	[System.Serializable]
	public class GridSlot : BoardToken, IBoardTokenBuffable
	{
		public GridPos pos;
		public bool isOccupied;
		public List<BoardBuff> boadBuffs = new List<BoardBuff>();

		/// <summary>
		/// The view is runtime-only and is excluded from both binary and JsonFx serialization.
		/// </summary>
		[System.NonSerialized, JsonFx.Json.JsonIgnore]
		public SlotView view;

		public GridSlot() { }

		public GridSlot(GridPos pos)
		{
			this.pos = pos;
			// The owner side comes from the position, so a slot built for side 1 belongs to side
			// 1.
			ownerSide = pos.side;
		}

		public override bool isInGrid { get { return true; } }
		public override GridPos Pos { get { return pos; } set { pos = value; } }
		public override BoardTokenView baseView { get { return view; } }

		public BoardToken GetBoardToken()
		{
			return this;
		}

		public List<BoardBuff> GetBuffs()
		{
			return boadBuffs;
		}

		/// <summary>
		/// Slots accept every buff offered, with no limit on how many the list holds.
		/// </summary>
		public bool CanAddBuff()
		{
			return true;
		}

		public void AddBuff(BoardBuff buff)
		{
			boadBuffs.Add(buff);
		}

		public bool HasBuff(BoardBuff buff)
		{
			return boadBuffs.Contains(buff);
		}

		/// <summary>
		/// Removes only the first matching entry if the same buff was added twice.
		/// </summary>
		public void RemoveBuff(BoardBuff buff)
		{
			boadBuffs.Remove(buff);
		}

		public void AddBuffView(BoardBuff buff)
		{
		}

		public void RemoveBuffView(BoardBuff buff)
		{
		}

		public override string GetDisplayName()
		{
			return "Slot " + pos;
		}
	}
}
