/*
 * Holds a matching-only copy of a board: a MatchUnit per cell in an array of width × (height + 5)
 * rows. Refresh copies from a UnitGrid or another MatchGrid. A unit is stored at its anchor cell,
 * and cells it covers elsewhere are flagged occupied. The grid implements SortableGrid so
 * GridSorter can sort it. The per-column pickup and drop queries feed MatchFinder's move search.
 */
using System.Collections.Generic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.GameLogic.Match
{
	public class MatchGrid : SortableGrid
	{
		public MatchUnit[,] matchUnits;
		private readonly MatchUnit emptyUnmatchableUnit;

		/// <summary>
		/// Copy constructor used by ShallowCopy.
		/// </summary>
		public MatchGrid(MatchGrid grid)
		{
			// Out-of-range GetUnit calls return this unit, so match rules treat outside cells as
			// unmatchable.
			emptyUnmatchableUnit.canMatch = false;
			size = new Vector2i(grid.size.x, grid.size.y);
			matchUnits = new MatchUnit[grid.size.x, grid.size.y + extraRows];
			this.Refresh(grid);
		}

		public MatchGrid(Board.UnitGrid unitGrid)
		{
			emptyUnmatchableUnit.canMatch = false;
			size = new Vector2i(unitGrid.size.x, unitGrid.size.y);
			matchUnits = new MatchUnit[unitGrid.size.x, unitGrid.size.y + extraRows];
			this.Refresh(unitGrid);
		}

		public Vector2i size { get; private set; }

		/// <summary>
		/// One row above the visible height. GetUnit and ClearUsed both range over it.
		/// </summary>
		public int paddedSizeY
		{
			get
			{
				return this.size.y + 1;
			}
		}

		public int extraRows
		{
			get
			{
				return 5;
			}
		}
		public SortableItem GetItem (int x, int y)
		{
			return matchUnits[x, y];
		}

		public SortableGrid ShallowCopy()
		{
			return new MatchGrid(this);
		}

		public void Set(SortableGrid other)
		{
			this.Refresh((MatchGrid)other);
		}

		public bool IsVoid(int x, int y)
		{
			return matchUnits[x, y].isVoid;
		}

		/// <summary>
		/// Clears every cell the unit at pos covers. A 2x2 unit at (1,1) clears (1,1), (2,1), (1,2)
		/// and (2,2).
		/// </summary>
		public void Remove(Vector2i pos)
		{
			Vector2i size = matchUnits[pos.x, pos.y].size;
			for (int x = 0; x < size.x; x++)
			{
				for (int y = 0; y < size.y; y++)
				{
					matchUnits[pos.x+x, pos.y+y].SetUnit(null);
				}
			}
		}

		/// <summary>
		/// Writes the same unit into every cell its size covers, starting at newPos.
		/// </summary>
		public void SetUnit(Vector2i newPos, SortableItem unit, float visualOffset)
		{
			for (int x = 0; x < unit.size.x; x++)
			{
				for (int y = 0; y < unit.size.y; y++)
				{
					matchUnits[newPos.x + x, newPos.y + y].Set((MatchUnit)unit);
				}
			}
		}

		public void Refresh(MatchGrid grid)
		{
			for (var i = 0; i < grid.size.x; i++)
			{
				for (var j = 0; j < grid.size.y + extraRows; j ++)
				{
					this.matchUnits[i, j].Set(grid.matchUnits[i, j]);
				}
			}
		}

		/// <summary>
		/// Up to the board's padded height: a unit anchored at the cell is copied, a cell covered
		/// by a unit anchored elsewhere is cleared and flagged occupied, and an empty cell is
		/// cleared. The void flag is copied for each of these cells. Rows above up to size.y +
		/// extraRows are cleared.
		/// </summary>
		public void Refresh(Board.UnitGrid unitGrid)
		{
			for (int i = 0; i < unitGrid.size.x; i++)
			{
				for (int j = 0; j < unitGrid.sizePaddedY; j++)
				{
					if (unitGrid[i, j].unit)
					{
						Vector2i p = unitGrid[i, j].unit.GetPosition();
						if (p.x == i && p.y == j)
						{
							matchUnits[i, j].SetUnit(unitGrid[i, j].unit);
						}
						else
						{
							matchUnits[i, j].SetUnit(null);
							matchUnits[i, j].occupied = true;
						}
					}
					else
					{
						matchUnits[i, j].SetUnit(null);
					}
					matchUnits[i, j].isVoid = unitGrid[i, j].IsVoid();
				}
				for (int j = unitGrid.sizePaddedY; j < unitGrid.size.y + extraRows; j ++)
				{
					matchUnits[i, j].SetUnit(null);
				}
			}
		}

		public void ClearUsed()
		{
			for (var x = 0; x < this.size.x; x ++)
			{
				for (var y = 0; y < this.paddedSizeY; y ++)
				{
					this.matchUnits[x, y].used = false;
				}
			}
		}

		/// <summary>
		/// The bounds check uses paddedSizeY, so the row just above the visible grid is still
		/// readable.
		/// </summary>
		public MatchUnit GetUnit(int x, int y)
		{
			if (x >= 0 && x < this.size.x && y >= 0 && y < this.paddedSizeY)
			{
				return this.matchUnits[x, y];
			}
			return emptyUnmatchableUnit;
		}

		public MatchUnit GetUnit(Vector2i point)
		{
			return this.GetUnit(point.x, point.y);
		}

		/// <summary>
		/// Swaps whole cell contents without a bounds check.
		/// </summary>
		public void Swap(Vector2i p1, Vector2i p2)
		{
			var matchUnit = this.matchUnits[p1.x, p1.y];
			this.matchUnits[p1.x, p1.y] = this.matchUnits[p2.x, p2.y];
			this.matchUnits[p2.x, p2.y] = matchUnit;
		}

		/// <summary>
		/// Walks down from the top visible row and picks the first matchable movable unit. It gives
		/// up at an occupied cell or a matchable unit that can't move. Example: empty rows 4 and 3
		/// over a movable unit at 2 set pos.y to 2.
		/// </summary>
		public bool GetLastMovableUnitInColumn(int x, ref Vector2i pos)
		{
			for (var y = this.size.y - 1; y >= 0; y -= 1)
			{
				var matchUnit = this.matchUnits[x, y];
				if (matchUnit.canMatch && matchUnit.IsMovable())
				{
					pos.y = y;
					return true;
				}
				if (matchUnit.occupied || (matchUnit.canMatch && !matchUnit.IsMovable()))
				{
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Walks down recording every free cell, meaning one that is not matchable, not void and
		/// not occupied. It stops at the first matchable or occupied cell, so pos ends at the
		/// lowest free cell above the stack. Void cells are passed over. Example: rows 4 and 3 free
		/// over a unit at row 2 give pos.y 3.
		/// </summary>
		public bool GetFirstEmptySlotInColumn(int x, ref Vector2i pos)
		{
			var hoverValid = false;
			for (var y = this.size.y - 1; y >= 0; y -= 1)
			{
				var matchUnit = this.matchUnits[x, y];
				if (!matchUnit.canMatch && !matchUnit.isVoid && !matchUnit.occupied)
				{
					hoverValid = true;
					pos.y = y;
				}
				else if (matchUnit.canMatch || matchUnit.occupied)
				{
					return hoverValid;
				}
			}
			return hoverValid;
		}

		/// <summary>
		/// Only visible rows are checked.
		/// </summary>
		public List<Vector2i> GetDeletables()
		{
			var list = new List<Vector2i>();
			for (int x = 0; x < this.size.x; x ++)
			{
				for (int y = 0; y < this.size.y; y ++)
				{
					var matchUnit = this.matchUnits[x, y];
					if (matchUnit.IsDeletable())
					{
						list.Add(new Vector2i(x, y));
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Each column adds at most one pickup and one drop, and the lists are appended to rather
		/// than cleared.
		/// </summary>
		public void GetAllPossibleMoves(ref List<Vector2i> possiblePickups, ref List<Vector2i> possibleDrops)
		{
			for (int x = 0; x < this.size.x; x ++)
			{
				var hoverPos = new Vector2i(x, 0);
				var hoverValid = this.GetLastMovableUnitInColumn(x, ref hoverPos	);
				if (hoverValid)
				{
					possiblePickups.Add(hoverPos);
				}
				var swapPos = new Vector2i(x, 0);
				var swapValid = this.GetFirstEmptySlotInColumn(x, ref swapPos);
				if (swapValid)
				{
					possibleDrops.Add(swapPos);
				}
			}
		}

		public void Sort()
		{
			Board.GridSorter.Sort(this);
			ClearUsed();
		}
	}
}
