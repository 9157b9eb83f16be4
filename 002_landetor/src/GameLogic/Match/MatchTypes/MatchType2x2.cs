/*
 * Finds 2×2 squares of Base-form, same-element units whose lower-left corner is the scan cell
 * (posX, posY). The squares extend toward +x and +y. OnMatch merges a found square on the board
 * into a Large2x2 unit with a (0.5, 0.5) offset, and QuickMatch deletes it to its origin on a
 * match grid as Large2x2.
 */
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor.GameLogic.Match.MatchTypes
{
	internal class MatchType2x2: MatchType
	{
		/// <summary>
		/// Each cell is compared against the origin itself, so the origin must also pass against
		/// itself: unused, Base form, matchable.
		/// </summary>
		private readonly MatchRules rules = new MatchRules(UnitForm.Base, UnitForm.Base, true);
		private readonly System.Collections.Generic.List<Vector2i> coordsInvolvedWorker = new System.Collections.Generic.List<Vector2i>();

		public Match FindMatch(MatchGrid grid, int posX, int posY, int latestActionColumn)
		{
			this.coordsInvolvedWorker.Clear();
			var origin = grid.GetUnit(posX, posY);
			
			// The loops stop at the grid edge, so squares cut off by the edge collect fewer than
			// four cells. break leaves only the inner loop. Example: at (3,2), if (3,3) fails,
			// column 3 gives 1 cell and column 4 at most 2, so the match is rejected.
			for (var x = posX; x < grid.size.x && x < (posX + 2); x += 1)
			{
				for (var y = posY; y < grid.size.y && y < (posY + 2); y += 1)
				{
					if (rules.CanMatch(origin, grid.GetUnit(x, y)))
					{
						this.coordsInvolvedWorker.Add(new Vector2i(x, y));
					}
					else
					{
						break;
					}
				}
			}
			if (this.coordsInvolvedWorker.Count == 4)
			{
				var match = new Match();
				Util.CopyList(this.coordsInvolvedWorker, match.coordsInvolved);
				// The first coordinate added is (posX, posY), so that becomes the origin.
				match.origin = match.coordsInvolved[0];
				return match;
			}
			return null;
		}

		public void OnMatch(Match match, Board.Board board)
		{
			MatchUtil.MergeToPointOfOrigin(match, board, new Vector2(.5f, .5f), UnitForm.Large2x2, 0, false);
		}

		public void QuickMatch(Match match, MatchGrid grid)
		{
			MatchUtil.DeleteToPointOfOrigin(match, grid, UnitForm.Large2x2);
		}
	}
}
