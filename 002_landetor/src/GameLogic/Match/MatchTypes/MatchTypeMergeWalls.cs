/*
 * Merges a Wall unit with the Wall above it. FindMerge locates a vertical run from the start cell.
 * OnMatch raises the lower wall's strength and then merges, and QuickMatch removes the other cells
 * from the MatchGrid.
 */
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using UnityEngine;

namespace landetor.GameLogic.Match.MatchTypes
{
	internal class MatchTypeMergeWalls : MatchType
	{
		private readonly MatchRules rules = new MatchRules(UnitForm.Wall, UnitForm.Wall, false);

		public Match FindMatch(MatchGrid grid, int posX, int posY, int latestActionColumn)
		{
			return MatchUtil.FindMerge(grid, posX, posY, rules);
		}

		public void OnMatch(Match match, Board.Board board)
		{
			Unit originUnit = board.GetUnit(match.origin);
			// Index 1 is the cell directly above the origin, because FindMerge lists the run from
			// the start cell upward.
			Unit matchUnit = board.GetUnit(match.coordsInvolved[1]);

			int max = Mathf.Max(originUnit.GetStrength(), matchUnit.GetStrength());
			int min = Mathf.Min(originUnit.GetStrength(), matchUnit.GetUnitStats().fuseBonus);
			int oldStrength = originUnit.GetStrength();

			int strengthBonus = max - oldStrength;
			// Adds (max − old) plus the smaller of the origin's strength and the upper wall's
			// fuseBonus. For example, origin 5 and upper 8 with fuseBonus 3 give (8 − 5) + 3 = 6.
			originUnit.AddStrength(strengthBonus + min);
			
			MatchUtil.MergeToPointOfOrigin(match, board, Vector2.zero);
		}

		public void QuickMatch(Match match, MatchGrid grid)
		{
			MatchUtil.DeleteToPointOfOrigin(match, grid);
		}
	}
}
