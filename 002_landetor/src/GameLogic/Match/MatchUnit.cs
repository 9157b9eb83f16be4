/*
 * Holds a light snapshot of one board cell for match detection in a MatchGrid, kept separate from
 * the live Unit. SetUnit fills it from a Unit or resets it for an empty cell. Set copies another
 * snapshot, and the two predicates tell which cells may be moved or deleted.
 */
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.GameLogic.Match
{
	public struct MatchUnit : SortableItem
	{
		public bool canMatch;
		public UnitElement element;
		public UnitForm form;
		public bool used;
		public bool isVoid;
		public Vector2i size{ get; set; }
		public Vector2i pos;
		public int sortOrder;
		public bool occupied;
		
		public Vector2i GetPosition()
		{
			return pos;
		}

		public int GetSortOrder()
		{
			return sortOrder;
		}

		/// <summary>
		/// A unit that is Merging cannot match, even if its type is matchable. The empty branch
		/// leaves pos and isVoid untouched, and used is reset in both cases.
		/// </summary>
		public void SetUnit(Unit unit)
		{
			if (unit)
			{
				canMatch = unit.type.data.matchable && unit.state != Unit.State.Merging;
				element = unit.type.data.element;
				form = unit.unitState.form;
				sortOrder = unit.GetSortOrder();
				size = unit.size;
				pos = unit.GetPosition();
				occupied = true;
			}
			else
			{
				element = UnitElement.NONE;
				canMatch = false;
				occupied = false;
				form = UnitForm.Invalid;
				size = Vector2i.One;
				sortOrder = 0;
			}
			used = false;
		}

		/// <summary>
		/// Copies every field except isVoid, which keeps its current value.
		/// </summary>
		public void Set(MatchUnit unit)
		{
			canMatch = unit.canMatch;
			element = unit.element;
			form = unit.form;
			sortOrder = unit.sortOrder;
			size = unit.size;
			pos = unit.pos;
			used = unit.used;
			occupied = unit.occupied;
		}
		
		public bool IsMovable()
		{
			return canMatch && form == UnitForm.Base;
		}
		
		/// <summary>
		/// Walls can be deleted but not moved, and both actions require canMatch.
		/// </summary>
		public bool IsDeletable()
		{
			return canMatch && (form == UnitForm.Base || form == UnitForm.Wall);
		}
	}
}
