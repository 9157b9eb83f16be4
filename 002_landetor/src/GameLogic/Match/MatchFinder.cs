/*
 * Searches match grids for matches using the registered MatchTypes, in the order they were added.
 * FindMatches marks each found match's cells as used so that later positions and types reject them
 * through MatchRules, then clears the marks. It returns one shared list that the next call
 * overwrites. The UnitGrid overloads first copy the board into cached MatchGrids. The move checks
 * swap cells temporarily and test the result.
 */
using System.Collections.Generic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Core;

namespace landetor.GameLogic.Match
{
	public class MatchFinder
	{
		private readonly System.Collections.Generic.List<MatchType> types = new System.Collections.Generic.List<MatchType>();
		private readonly System.Collections.Generic.List<Match> matches = new System.Collections.Generic.List<Match>();
		private MatchGrid grid1, grid2;

		public MatchFinder()
		{
		}

		public void AddMatchType(MatchType type)
		{
			this.types.Add(type);
		}

		public bool HasMatches(MatchGrid matchGrid)
		{
			// Passes -1 as the latest action column.
			return this.FindMatches(matchGrid, -1).Count > 0;
		}

		public System.Collections.Generic.List<Match> FindMatches(MatchGrid matchGrid, int latestActionColumn)
		{
			this.matches.Clear();
			for (var i = 0; i < this.types.Count; i ++)
			{
				var type = this.types[i];
				// Order: match type outermost, then column x, then row y. An earlier type, or a
				// lower position, claims cells before later ones can.
				for (var x = 0; x < matchGrid.size.x; x ++)
				{
					for (var y = 0; y < matchGrid.size.y; y ++)
					{
						var match = type.FindMatch(matchGrid, x, y, latestActionColumn);
						if (match != null)
						{
							match.matchType = type;
							matches.Add(match);
							foreach (var c in match.coordsInvolved)
							{
								matchGrid.matchUnits[c.x, c.y].used = true;
							}
						}
					}
				}
			}
			// Clears the used marks so the grid can be searched again.
			matchGrid.ClearUsed();
			return matches;
		}

		public bool WillMatchAfterMove(MatchGrid matchGrid, Vector2i afterMoveFrom, Vector2i afterMoveTo)
		{
			var returnValue = false;

			matchGrid.Swap(afterMoveFrom, afterMoveTo);
			if (HasMatches(matchGrid))
			{
				returnValue = true;
			}
			else
			{
				returnValue = false;
			}
			// Swaps the same two cells back, undoing the test swap, so the grid ends as it
			// started.
			matchGrid.Swap(afterMoveFrom, afterMoveTo);

			return returnValue;
		}

		public bool WillMatchAfterMove(Board.UnitGrid unitGrid, Vector2i afterMoveFrom, Vector2i afterMoveTo)
		{
			// Works on a cached copy, so the board is untouched and no swap back is needed.
			var copy = GetGrid(unitGrid);
			copy.Swap(afterMoveFrom, afterMoveTo);
			return HasMatches(copy);
		}

		public bool WillMatchAfterDelete(MatchGrid matchGrid, Vector2i delete)
		{
			// Shifts the column above the deleted cell down by one and marks the top padded cell
			// unmatchable; the grid is left changed. Example: size.y 4 and delete (2,1) moves rows
			// 2–4 to 1–3 and disables row 4.
			for (int i = delete.y; i < matchGrid.paddedSizeY-1; i++)
			{
				matchGrid.matchUnits[delete.x, i] = matchGrid.matchUnits[delete.x, i+1];
			}
			matchGrid.matchUnits[delete.x, matchGrid.paddedSizeY - 1].canMatch = false;
			if (HasMatches(matchGrid))
			{
				return true;
			}
			return false;
		}

		public System.Collections.Generic.List<Match> FindMatches(Board.UnitGrid unitGrid, int latestActionColumn)
		{
			FindMatches(GetGrid(unitGrid), latestActionColumn);
			return matches;
		}

		/// <summary>
		/// grid1 is built for the first board seen. grid2 is built the first time a board of a
		/// different size than grid1 arrives and is reused after that. Whichever grid is picked is
		/// refreshed from the board on every call.
		/// </summary>
		private MatchGrid GetGrid(UnitGrid unitGrid)
		{
			MatchGrid returnGrid;
			if (grid1 == null)
			{
				grid1 = new MatchGrid(unitGrid);
				returnGrid = grid1;
			}
			else if (grid1.size != unitGrid.size)
			{
				if (grid2 == null)
				{
					grid2 = new MatchGrid(unitGrid);
				}
				returnGrid = grid2;
			}
			else
			{
				returnGrid = grid1;
			}
			returnGrid.Refresh(unitGrid);
			return returnGrid;
		}

		public bool CanMatchAfterAnyMove(MatchGrid matchGrid)
		{
			Vector2i a;
			// Both out arguments go to one throwaway local, since only the bool is wanted.
			var returnValue = GetFirstMoveThatMatches(matchGrid, out a, out a);
			return returnValue;
		}

		/// <summary>
		/// Tries every pickup with every drop and stops at the first pair that matches. If none
		/// matches, it returns false with both positions at Zero.
		/// </summary>
		public bool GetFirstMoveThatMatches(MatchGrid matchGrid, out Vector2i from, out Vector2i to)
		{
			var possibleMove = false;
			var possibleMoveFroms = new List<Vector2i>();
			var possibleMoveTos = new List<Vector2i>();
			from = Vector2i.Zero;
			to = Vector2i.Zero;
			matchGrid.GetAllPossibleMoves(ref possibleMoveFroms, ref possibleMoveTos);
			for (var i = 0; (!possibleMove) && (i < possibleMoveFroms.Count); i++)
			{
				for (var j = 0; (!possibleMove) && (j < possibleMoveTos.Count); j++)
				{
					var from2 = possibleMoveFroms[i];
					var to2 = possibleMoveTos[j];
					// Skips pairs in the same column.
					if (from2.x != to2.x)
					{
						if (this.WillMatchAfterMove(matchGrid, from2, to2))
						{
							possibleMove = true;
							from = from2;
							to = to2;
						}
					}
				}
			}
			return possibleMove;
		}
	}
}
