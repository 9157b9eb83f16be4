/*
 * Detects a T or L shape and merges it into one TorL unit. The shape is a vertical run of at least
 * three Base units with a horizontal run of at least three crossing one of its cells. FindMatch
 * gathers the vertical run from the start cell upward, then FindAndAddRow appends the first
 * crossing row it finds and makes the crossing cell the origin. OnMatch merges on the Board with a
 * bonus for extra cells, and QuickMatch mirrors the result in the MatchGrid.
 */
using System.Collections.Generic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Core;

namespace landetor.GameLogic.Match.MatchTypes
{
	using GameLogic = global::landetor.GameLogic;
	internal class MatchTypeTL : MatchType
	{
		private readonly MatchRules rules = new MatchRules(GameLogic.Board.Unit.UnitForm.Base, GameLogic.Board.Unit.UnitForm.Base, true);
		
		private List<Vector2i> coordsInvolvedWorker = new List<Vector2i>();
		
		public Match FindMatch(MatchGrid grid, int posX, int posY, int latestActionColumn)
		{
			coordsInvolvedWorker.Clear();
			
			var currentUnit = grid.GetUnit(posX, posY);
			// Includes the start cell and stops at the first non-matching cell or at grid.size.y.
			for (int i = posY; i < grid.size.y; i++)
			{
				var compareUnit = grid.GetUnit(posX, i);
				if (rules.CanMatch(currentUnit, compareUnit))
				{
					coordsInvolvedWorker.Add(new Vector2i(posX, i));
				}
				else
				{
					break;
				}
			}

			Vector2i origin;
			// FindAndAddRow runs only when the vertical part is long enough, and it appends to the
			// same worker list.
			if (coordsInvolvedWorker.Count >= 3 && FindAndAddRow(grid, out origin))
			{
				Match match = new Match();
				Util.CopyList(coordsInvolvedWorker, match.coordsInvolved);
				match.origin = origin;
				return match;
			}
			
			return null;
		}

		public void OnMatch(Match match, Board.Board board)
		{
			Vector2i coords = match.origin;
			
			var originUnit = board.GetUnit(coords);

			// The smallest shape has 3 + 2 = 5 cells and gets no bonus. A vertical four with a
			// crossing row of three has 6 cells and adds 1 × stat strength.
			int strengthBonus = (match.coordsInvolved.Count - 5) * originUnit.GetUnitStats().strength;
			MatchUtil.MergeToPointOfOrigin(match, board, UnityEngine.Vector2.zero, GameLogic.Board.Unit.UnitForm.TorL, strengthBonus);
		}

		public void QuickMatch(Match match, MatchGrid grid)
		{
			MatchUtil.DeleteToPointOfOrigin(match, grid, GameLogic.Board.Unit.UnitForm.TorL);
		}

		/// <summary>
		/// Finds a row of at least three units crossing the vertical units and adds it; the crossing unit becomes the origin
		/// </summary>
		private bool FindAndAddRow(MatchGrid grid, out Vector2i origin)
		{
			// Every row cell is compared with the start cell's unit, at the bottom of the vertical
			// run.
			var originUnit = grid.GetUnit(coordsInvolvedWorker[0]);
			
			// Rows are tried from the bottom vertical cell upward, and the first row with enough
			// neighbours wins.
			foreach (var coord in coordsInvolvedWorker)
			{
				int matchesLeft = 0;
				// Counts contiguous matches to the left, stopping at the first failure or after
				// column 0.
				for (int x = coord.x - 1; x >= 0; x--)
				{
					var compareUnit = grid.GetUnit(x, coord.y);
					if (rules.CanMatch(compareUnit, originUnit))
					{
						matchesLeft++;
					}
					else
					{
						break;
					}
				}
				
				int matchesRight = 0;
				// Counts contiguous matches to the right, stopping at the first failure or at
				// grid.size.x.
				for (int x = coord.x + 1; x < grid.size.x; x++)
				{
					var compareUnit = grid.GetUnit(x, coord.y);
					if (rules.CanMatch(compareUnit, originUnit))
					{
						matchesRight++;
					}
					else
					{
						break;
					}
				}

				// Two neighbours plus the crossing cell make a row of three, such as one on each
				// side or two on one side.
				if (matchesLeft + matchesRight >= 2)
				{
					origin = coord;
					for (int x = coord.x - matchesLeft; x <= coord.x + matchesRight; x++)
					{
						// The crossing cell is already in the list from the vertical scan, so it
						// is skipped here to avoid a duplicate.
						if (x != coord.x)
						{
							coordsInvolvedWorker.Add(new Vector2i(x, coord.y));
						}
					}
					// Returning at once is required: the list was changed inside its own foreach,
					// and advancing that loop again would throw.
					return true;
				}
			}
			
			origin = Vector2i.Zero;
			return false;
		}
	}
}
