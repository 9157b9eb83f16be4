/*
 * Detects a horizontal run of five or more Base units and replaces it with one unit of the type
 * passed to the constructor. FindMatch is the row scan with a higher threshold and picks the
 * origin from the latest action's column. OnMatch merges the whole run into the origin, removes
 * that unit and spawns the new type at its cell. QuickMatch mirrors the result in the MatchGrid.
 */
using System.Collections.Generic;
using landetor.Game;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.UserProgress;
using UnityEngine;

namespace landetor.GameLogic.Match.MatchTypes
{
	internal class MatchTypeRow5 : MatchType
	{
		private readonly UnitType matchFiveUnit;
		private readonly MatchRules rules = new MatchRules(UnitForm.Base, UnitForm.Base, true);
		
		private List<Vector2i> coordsInvolvedWorker = new List<Vector2i>();
		public MatchTypeRow5(UnitType matchFiveUnit)
		{
			this.matchFiveUnit = matchFiveUnit;
		}

		public Match FindMatch(MatchGrid grid, int posX, int posY, int latestActionColumn)
		{
			coordsInvolvedWorker.Clear();
			
			MatchUnit currentUnit = grid.GetUnit(posX, posY);
			for (int i = posX; i < grid.size.x; i++)
			{
				MatchUnit compareUnit = grid.GetUnit(i, posY);
				if (rules.CanMatch(currentUnit, compareUnit))
				{
					coordsInvolvedWorker.Add(new Vector2i(i, posY));
				}
				else
				{
					break;
				}
			}

			// Runs of three or four return null here.
			if (coordsInvolvedWorker.Count >= 5)
			{
				Match match = new Match();
				Util.CopyList(coordsInvolvedWorker, match.coordsInvolved);

				int actionIndexInMatch = MatchUtil.GetIndexOfLatestAction(match.coordsInvolved, latestActionColumn);
				match.origin = match.coordsInvolved[actionIndexInMatch];
				
				return match;
			}
			
			return null;
		}

		public void OnMatch(Match match, Board.Board board)
		{
			Unit originalUnit = board.GetUnit(match.origin);
			// The level is read before merging and removal so that the spawned unit keeps it.
			int originalLevel = originalUnit.unitState.level;

			// Because replace is true, the origin also goes through MergeInto rather than
			// MatchInto or FuseInto.
			MatchUtil.MergeToPointOfOrigin(match, board, Vector2.zero, UnitForm.Invalid, 0, true);

			// The origin is removed after the merge and before spawning, which frees its cell for
			// the new unit.
			board.RemoveUnit(originalUnit, false);
			board.SpawnUnit(match.origin, matchFiveUnit, originalLevel, matchIntoWall:true);
		}

		public void QuickMatch(Match match, MatchGrid grid)
		{
			MatchUtil.DeleteToPointOfOrigin(match, grid);
			// DeleteToPointOfOrigin is called without a form, so the origin's form stays as it
			// was. Only its sort order is recomputed from its row, with both flags false, and its
			// element is cleared.
			grid.matchUnits[match.origin.x, match.origin.y].sortOrder = UnitCalculator.GetSortOrder(false, false, match.origin.y);
			grid.matchUnits[match.origin.x, match.origin.y].element = UnitElement.NONE;
		}
	}
}
