/*
 * Merges a vertical stack of Column or TorL units into its bottom unit. MatchUtil.FindMerge finds
 * a run of at least two from the start cell upward. OnMatch gives the bottom unit the combined
 * strength of the units charging an attack and the smallest attack delay among all of them, then
 * merges the rest into it. QuickMatch removes the upper units from the MatchGrid.
 */
using System.Collections.Generic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using UnityEngine;

namespace landetor.GameLogic.Match.MatchTypes
{
	internal class MatchTypeMergeColumn : MatchType
	{
		private readonly MatchRules rules;

		public MatchTypeMergeColumn()
		{
			rules = new MatchRules(new List<UnitForm>{UnitForm.Column, UnitForm.TorL}, new List<UnitForm>{UnitForm.Column, UnitForm.TorL});
		}

		public Match FindMatch(MatchGrid grid, int posX, int posY, int latestActionColumn)
		{
			return MatchUtil.FindMerge(grid, posX, posY, rules);
		}

		public void OnMatch(Match match, Board.Board board)
		{
			Unit originUnit = board.GetUnit(match.origin);
			
			// If no unit is charging, the sum is 0 and the bonus is the negative of the origin's
			// strength; for example, origin 5 gives −5.
			int strengthBonus = MatchUtil.GetStrengthOfAttackingUnits(match, board) - originUnit.GetStrength();
			
			originUnit.AddStrength(strengthBonus);
			int delay = originUnit.unitState.stats.attackDelay;
			// Walks every coordinate, origin included, and keeps the lowest attackDelay.
			for (int i = 0; i < match.coordsInvolved.Count; i++)
			{
				delay = Mathf.Min(board.GetUnit(match.coordsInvolved[i]).unitState.stats.attackDelay, delay);
			}
			originUnit.unitState.stats.attackDelay = delay;

			MatchUtil.MergeToPointOfOrigin(match, board, Vector2.zero);
		}
		
		public void QuickMatch(Match match, MatchGrid grid)
		{
			MatchUtil.DeleteToPointOfOrigin(match, grid);
		}
	}
}
