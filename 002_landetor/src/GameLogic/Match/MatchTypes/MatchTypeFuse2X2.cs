/*
 * Checks whether a Large2x2 unit has two matching Base units side by side directly on top of it
 * and, if so, fuses them into it. FindMatch treats the start cell as the bottom-left of the 2x2
 * unit and looks at row posY + 2, the first row above its two-cell height. OnMatch and QuickMatch
 * pass the result to the shared MatchUtil helpers, one for the Board and one for the MatchGrid.
 */
using System.Collections.Generic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor.GameLogic.Match.MatchTypes
{
    internal class MatchTypeFuse2X2 : MatchType
    {
        private readonly MatchRules rules = new MatchRules(UnitForm.Large2x2, UnitForm.Base, true);
        private readonly List<Vector2i> coordsInvolvedWorker = new List<Vector2i>();

        public Match FindMatch(MatchGrid grid, int posX, int posY, int latestActionColumn)
        {
            coordsInvolvedWorker.Clear();
            
            MatchUnit currentUnit = grid.GetUnit(posX, posY);
            // The large unit's own cell goes in first, so it sits at index 0 and becomes the
            // origin.
            coordsInvolvedWorker.Add(new Vector2i(posX, posY));

            //scan above
            Vector2i topLeft = new Vector2i(posX, posY+2);
            // Checks columns posX and posX + 1. A failure at the left cell ends the scan, so the
            // right cell is never tried.
            for (int i = 0; i < 2; i++)
            {
                Vector2i coord = new Vector2i(topLeft.x+i, topLeft.y);
                MatchUnit compareUnit = grid.GetUnit(coord);
                if (rules.CanMatch(currentUnit, compareUnit))
                {
                    coordsInvolvedWorker.Add(coord);
                }
                else
                {
                    break;
                }
            }
        
            // Exactly 3 means the 2x2 cell and both cells above it matched. If only the left cell
            // matches, the count is 2 and there is no result.
            if (coordsInvolvedWorker.Count == 3) 
            {
                Match match = new Match();
                Util.CopyList(coordsInvolvedWorker, match.coordsInvolved);
                match.origin = match.coordsInvolved[0];
                return match;
            }
        
            return null;
        }

        public void OnMatch(Match match, Board.Board board)
        {
            MatchUtil.Fuse(match, board);
        }

        public void QuickMatch(Match match, MatchGrid grid)
        {
            MatchUtil.DeleteToPointOfOrigin(match, grid);
        }
    }
}
