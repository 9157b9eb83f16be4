/*
 * Detects a horizontal run of three or more Base units and turns every unit in it into a Wall.
 * FindMatch scans right from the start cell. The origin is the cell in the latest action's column,
 * or the middle cell if the run does not cover that column. OnMatch changes forms on the Board,
 * and QuickMatch keeps only the origin in the MatchGrid, as a Wall.
 */
using System.Collections.Generic;
using UnityEngine;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.GameLogic.Match.MatchTypes
{
	internal class MatchTypeRow : MatchType
	{
		private readonly MatchRules rules = new MatchRules(UnitForm.Base, UnitForm.Base, true);
		
		private List<Vector2i> coordsInvolvedWorker = new List<Vector2i>();

		public Match FindMatch(MatchGrid grid, int posX, int posY, int latestActionColumn)
		{
			coordsInvolvedWorker.Clear();
			
			MatchUnit currentUnit = grid.GetUnit(posX, posY);
			// Starts at posX, so the start cell is counted. Stops at the first cell failing the
			// rules or at the right edge.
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

			if (coordsInvolvedWorker.Count >= 3)
			{
				Match match = new Match();
				Util.CopyList(coordsInvolvedWorker, match.coordsInvolved);

				// For cells x = 2..5 and latestActionColumn 7, no cell lies in that column, so the
				// index is 4 / 2 = 2, the cell at x = 4.
				int actionIndexInMatch = MatchUtil.GetIndexOfLatestAction(match.coordsInvolved, latestActionColumn);
				match.origin = match.coordsInvolved[actionIndexInMatch];
				
				return match;
			}
			
			return null;
		}

		public void OnMatch(Match match, Board.Board board)
		{
			// Every unit in the run, not just the origin, becomes a Wall.
			MatchUtil.ChangeToForm(match, board, UnitForm.Wall);
		}

		public void QuickMatch(Match match, MatchGrid grid)
		{
			MatchUtil.DeleteToPointOfOrigin(match, grid, UnitForm.Wall);
		}
	}
}
