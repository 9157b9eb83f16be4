using System.Collections.Generic;
using landetor.GameLogic.Core;
using landetor.GameLogic.Match;

namespace landetor.GameLogic.Board
{
	/// <summary>
	/// Settles a grid: every movable item is packed towards row 0 of its column(s) in sort order
	/// (walls first, then charging units, then the rest, each by row), skipping void cells. Items
	/// that cannot move stay where they are and nothing passes them: a movable item above one
	/// stays above it. Items keep their columns. A moved item is set with a visual offset equal
	/// to the rows it moved, so it is shown where it was and walks to its new cell.
	/// </summary>
	public static class GridSorter
	{
		private class Entry
		{
			public SortableItem item;
			public Vector2i from;
			public Vector2i to;
			public int sortOrder;
		}

		/// <summary>
		/// Returns true when any item changed cell.
		/// </summary>
		public static bool Sort(SortableGrid grid)
		{
			int width = grid.size.x;
			int height = grid.size.y + grid.extraRows;

			// Cells held by items that stay, and cells taken by items placed so far.
			bool[,] fixedCells = new bool[width, height];
			bool[,] taken = new bool[width, height];
			List<Entry> entries = new List<Entry>();

			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					SortableItem item = grid.GetItem(x, y);
					if (IsEmpty(item))
					{
						continue;
					}

					if (!item.IsMovable())
					{
						fixedCells[x, y] = true;
						taken[x, y] = true;
						continue;
					}

					// A multi-cell item is listed once, at its anchor (lower-left) cell.
					if (!IsAnchor(grid, item, x, y))
					{
						continue;
					}

					Entry entry = new Entry();
					entry.item = item;
					entry.from = new Vector2i(x, y);
					entry.sortOrder = item.GetSortOrder();
					entries.Add(entry);
				}
			}

			// Stable order: by sort order, then row, then column (entries were collected row by
			// row, column by column).
			List<Entry> ordered = new List<Entry>(entries.Count);
			for (int i = 0; i < entries.Count; i++)
			{
				int insertAt = ordered.Count;
				while (insertAt > 0 && ordered[insertAt - 1].sortOrder > entries[i].sortOrder)
				{
					insertAt--;
				}
				ordered.Insert(insertAt, entries[i]);
			}

			bool moved = false;
			foreach (Entry entry in ordered)
			{
				Vector2i size = entry.item.size;
				int floor = 0;
				int ceiling = height;
				for (int dx = 0; dx < size.x && entry.from.x + dx < width; dx++)
				{
					int column = entry.from.x + dx;
					floor = System.Math.Max(floor, GetFloor(fixedCells, taken, column, entry.from.y));
					ceiling = System.Math.Min(ceiling, GetCeiling(fixedCells, column, entry.from.y, height));
				}

				// An item with no room left in its stretch stays where it is.
				entry.to = entry.from;
				for (int y = floor; y + size.y <= ceiling; y++)
				{
					if (Fits(grid, taken, entry.from.x, y, size, width, height))
					{
						entry.to = new Vector2i(entry.from.x, y);
						break;
					}
				}

				for (int dx = 0; dx < size.x && entry.from.x + dx < width; dx++)
				{
					for (int dy = 0; dy < size.y && entry.to.y + dy < height; dy++)
					{
						taken[entry.from.x + dx, entry.to.y + dy] = true;
					}
				}

				moved |= entry.to != entry.from;
			}

			if (!moved)
			{
				return false;
			}

			// Every moving item leaves its cells before any is set again, so none overwrites
			// another.
			foreach (Entry entry in ordered)
			{
				if (entry.to != entry.from)
				{
					grid.Remove(entry.from);
				}
			}
			foreach (Entry entry in ordered)
			{
				if (entry.to != entry.from)
				{
					grid.SetUnit(entry.to, entry.item, entry.from.y - entry.to.y);
				}
			}

			return true;
		}

		/// <summary>
		/// The lowest row an item starting at fromY may use in a column: one above the nearest
		/// fixed cell below it, and above every cell already taken between that cell and fromY.
		/// </summary>
		private static int GetFloor(bool[,] fixedCells, bool[,] taken, int column, int fromY)
		{
			int floor = 0;
			for (int y = fromY - 1; y >= 0; y--)
			{
				if (fixedCells[column, y])
				{
					floor = y + 1;
					break;
				}
			}
			for (int y = fromY - 1; y >= floor; y--)
			{
				if (taken[column, y])
				{
					return y + 1;
				}
			}
			return floor;
		}

		/// <summary>
		/// The first fixed cell at or above fromY in a column, or the grid height.
		/// </summary>
		private static int GetCeiling(bool[,] fixedCells, int column, int fromY, int height)
		{
			for (int y = fromY; y < height; y++)
			{
				if (fixedCells[column, y])
				{
					return y;
				}
			}
			return height;
		}

		private static bool Fits(SortableGrid grid, bool[,] taken, int x, int y, Vector2i size, int width, int height)
		{
			if (x + size.x > width || y + size.y > height)
			{
				return false;
			}
			for (int dx = 0; dx < size.x; dx++)
			{
				for (int dy = 0; dy < size.y; dy++)
				{
					if (taken[x + dx, y + dy] || grid.IsVoid(x + dx, y + dy))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// A unit grid reports an empty cell as null; a match grid reports it as an unoccupied
		/// match unit.
		/// </summary>
		private static bool IsEmpty(SortableItem item)
		{
			if (item == null)
			{
				return true;
			}
			return item is MatchUnit && !((MatchUnit)item).occupied;
		}

		/// <summary>
		/// Unit grids know each unit's anchor; match grids keep non-anchor cells of a multi-cell
		/// unit as occupied cells that cannot move, so every movable match unit is its own anchor.
		/// </summary>
		private static bool IsAnchor(SortableGrid grid, SortableItem item, int x, int y)
		{
			if (item is MatchUnit)
			{
				return true;
			}
			Vector2i position = item.GetPosition();
			return position.x == x && position.y == y;
		}
	}
}
