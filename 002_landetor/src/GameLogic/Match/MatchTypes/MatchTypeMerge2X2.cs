/*
 * Merges two Large2x2 units stacked one on top of the other into the lower one. FindMatch compares
 * the unit at the start cell with the unit two rows up, which sits directly above a two-row unit.
 * OnMatch combines their strength and attack delay on the Board before merging. QuickMatch removes
 * the upper unit from the MatchGrid.
 */
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor.GameLogic.Match.MatchTypes
{
	internal class MatchTypeMerge2X2 : MatchType
	{
		private readonly MatchRules rules = new MatchRules(UnitForm.Large2x2, UnitForm.Large2x2, true);
		
		public Match FindMatch(MatchGrid grid, int posX, int posY, int latestActionColumn)
		{
			var currentUnit = grid.GetUnit(posX, posY);
			var compareUnit = grid.GetUnit(posX, posY + 2);
			if (rules.CanMatch(currentUnit, compareUnit))
			{
				Match match = new Match();
				match.coordsInvolved.Add(new Vector2i(posX, posY));
				match.coordsInvolved.Add(new Vector2i(posX, posY + 2));
				match.origin = match.coordsInvolved[0];
				return match;
			}

			return null;
		}

		public void OnMatch(Match match, Board.Board board)
		{
			var originUnit = board.GetUnit(match.origin);
			
			// The bonus is the summed strength of the charging units minus the origin's own
			// strength. For example, origin 4 and upper 6, both charging, give 10 − 4 = 6.
			int strengthBonus = MatchUtil.GetStrengthOfAttackingUnits(match, board) - originUnit.GetStrength();
			
			originUnit.AddStrength(strengthBonus);
			int delay = originUnit.unitState.stats.attackDelay;
			// The loop includes the origin, so the result is the smaller attackDelay of the two
			// units.
			for (int i = 0; i < match.coordsInvolved.Count; i++)
			{
				delay = Mathf.Min(board.GetUnit(match.coordsInvolved[i]).unitState.stats.attackDelay, delay);
			}
			originUnit.unitState.stats.attackDelay = delay;
			
			// Strength and delay are set before merging, while both units are still on the board
			// to be read.
			MatchUtil.MergeToPointOfOrigin(match, board, Vector2.zero);
		}

		public void QuickMatch(Match match, MatchGrid grid)
		{
			MatchUtil.DeleteToPointOfOrigin(match, grid);
		}
	}
}
