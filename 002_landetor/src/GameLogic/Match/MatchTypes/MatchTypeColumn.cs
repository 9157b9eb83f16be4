/*
 * Detects a vertical run of matching Base units that starts at a given cell and turns it into one
 * Column unit. FindMatch walks upward from the start cell and records coordinates in a reused
 * worker list. OnMatch applies the match to the live Board with a bonus based on run length.
 * QuickMatch applies the same result to a MatchGrid, where there are no Board units.
 */
using System.Collections.Generic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using UnityEngine;
using landetor.GameLogic.Core;

namespace landetor.GameLogic.Match.MatchTypes
{
    internal class MatchTypeColumn : MatchType
    {
        private readonly MatchRules rules = new MatchRules(UnitForm.Base, UnitForm.Base, true);
    
        private readonly List<Vector2i> coordsInvolvedWorker = new List<Vector2i>();

        public Match FindMatch(MatchGrid grid, int posX, int posY, int latestActionColumn)
        {
            // The worker list is reused across calls on this instance, so it is emptied first.
            coordsInvolvedWorker.Clear();
        
            var currentUnit = grid.GetUnit(posX, posY);
            // The scan starts at posY itself, so the start cell is compared with itself and
            // counted. It stops at the first cell that fails the rules.
            for (; posY< grid.paddedSizeY; posY++)
            {
                var coord = new Vector2i(posX, posY);
                var compareUnit = grid.GetUnit(coord.x, coord.y);
                if (rules.CanMatch(currentUnit, compareUnit))
                {
                    coordsInvolvedWorker.Add(coord);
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
                // The bottom cell of the run, where the scan began, becomes the origin.
                match.origin = match.coordsInvolved[0];
                return match;
            }
        
            return null;
        }

        public void OnMatch(Match match, Board.Board board)
        {
            Unit originUnit = board.GetUnit(match.origin);
            // Each cell beyond three adds the origin's base stat strength once: a run of 5 with
            // stat strength 2 gives (5 − 3) × 2 = 4.
            int strengthBonus = (match.coordsInvolved.Count - 3) * originUnit.GetUnitStats().strength;
            MatchUtil.MergeToPointOfOrigin(match, board, Vector2.zero, UnitForm.Column, strengthBonus);
        }

        public void QuickMatch(Match match, MatchGrid grid)
        {
            MatchUtil.DeleteToPointOfOrigin(match, grid, UnitForm.Column);
        }
    }
}
