/*
 * Finds two Base units stacked directly above a Column or TorL unit and fuses them into it.
 * FindMatch always records the start cell. It then scans upward one cell at a time until it has
 * three coordinates, hits a non-matching cell, or reaches grid.size.y. OnMatch fuses on the Board
 * through MatchUtil.Fuse, and QuickMatch removes the consumed cells from the MatchGrid.
 */
using System.Collections.Generic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor.GameLogic.Match.MatchTypes
{
    internal class MatchTypeFuseColumn : MatchType
    {
        private readonly MatchRules rules;
        private readonly List<Vector2i> coordsInvolvedWorker;

        public MatchTypeFuseColumn()
        {
            // Column and TorL share one rule set, with Base in the other form list.
            rules = new MatchRules(new List<UnitForm>{UnitForm.Column, UnitForm.TorL}, new List<UnitForm>{UnitForm.Base}, true);
            coordsInvolvedWorker = new List<Vector2i>();
        }

        public Match FindMatch(MatchGrid grid, int posX, int posY, int latestActionColumn)
        {
            coordsInvolvedWorker.Clear();
        
            MatchUnit currentUnit = grid.GetUnit(posX, posY);
            // The start cell is added without a rules check; only the cells above it are tested.
            coordsInvolvedWorker.Add(new Vector2i(posX, posY));

            //scan above
            int currentScanPosition = posY + 1;
            // The Count < 3 bound stops the scan after two matches, so a taller stack of Base
            // units contributes only its lowest two.
            while(currentScanPosition < grid.size.y && coordsInvolvedWorker.Count < 3)
            {
                MatchUnit compareUnit = grid.GetUnit(posX, currentScanPosition);
                if (rules.CanMatch(currentUnit, compareUnit))
                {
                    coordsInvolvedWorker.Add(new Vector2i(posX, currentScanPosition));
                }
                else
                {
                    break;
                }
                currentScanPosition++;
            }
        
            // Count is 1 when nothing matched above and 2 when only one cell did; both cases
            // return null.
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
