/*
 * Plays one board side by choosing actions partly at random. Each call to GetNextAction first
 * rescans the board. It tries random selectable top units against every other column and stops at
 * the first move the matcher says will match. Only when none is found does it look for one
 * deletable unit whose removal will match. DecideAction then prefers a matching move, then a
 * matching delete, then a reinforce when at least three are available, then any random move, then
 * any reinforce. A move takes two calls, a Select then a Drop, carried across calls by currentMove
 * and didPickup.
 */
using TeltaRex.Core.Logging;
using System.Collections.Generic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.Match;
using UnityEngine;
using landetor.Game.Tutorial;

namespace landetor.GameLogic.Replay
{
    public class TestBot : Bot
    {
        private readonly Board.Board board;
        private readonly MatchGrid matchGrid;

        private readonly List<PossibleMove> possibleMoves = new List<PossibleMove>();
        private readonly List<PossibleMove> matchingMoves = new List<PossibleMove>();
        private readonly List<Unit> matchingDeletes = new List<Unit>();
        private readonly Matcher matcher;
        private readonly GameLogic gameLogic;
        private PossibleMove currentMove;
        private bool didPickup = false;

        public TestBot(Board.Board board, Matcher matcher, GameLogic gameLogic)
        {
            this.board = board;
            matchGrid = new MatchGrid(board.unitGrid);
            this.matcher = matcher;
            this.gameLogic = gameLogic;
        }

        public GameAction GetNextAction()
        {
            FindPossibleMoves();

            GameAction action = DecideAction();
            return action;
        }

        private GameAction DecideAction()
        {

            // A move chosen on the previous call is kept, so the fresh scan is ignored until that
            // move's Drop has been returned.
            if (currentMove == null)
            {
                if (matchingMoves.Count > 0)
                {
                    int pick = UnityEngine.Random.Range(0, matchingMoves.Count);
                    currentMove = matchingMoves[pick];
                }
                else
                {
                    if (matchingDeletes.Count > 0)
                    {
                        int pick = UnityEngine.Random.Range(0, matchingDeletes.Count);

                        // A delete finishes in one call and leaves currentMove null.
                        GameAction action = new GameAction(
                            board.side,
                            GameActionType.Delete,
                            matchingDeletes[pick].GetPosition(),
                            matchingDeletes[pick].id);
                        return action;
                    }

                    // Reinforcing beats a non-matching move only with three or more
                    // reinforcements; with one or two it is used only when no move exists at all.
                    if (gameLogic.GetNumberOfReinforcements(board.side) >= 3)
                    {
                        return new GameAction(board.side, GameActionType.Reinforce, Vector2i.Zero);
                    }

                    if (possibleMoves.Count > 0)
                    {
                        int pick = UnityEngine.Random.Range(0, possibleMoves.Count);

                        currentMove = possibleMoves[pick];
                    }
                }
            }

            if (currentMove != null)
            {
                if (!didPickup)
                {
                    didPickup = true;
                    GameAction action = new GameAction(
                        board.side,
                        GameActionType.Select,
                        currentMove.unit.GetPosition(),
                        currentMove.unit.id);
                    return action;
                }
                else
                {
                    GameAction action = new GameAction(
                        board.side,
                        GameActionType.Drop,
                        currentMove.target);
                    // Clearing both fields lets the next call choose a new action.
                    didPickup = false;
                    currentMove = null;
                    return action;
                }
            }

            if (gameLogic.GetNumberOfReinforcements(board.side) > 0)
            {
                return new GameAction(
                   board.side,
                    GameActionType.Reinforce,
                   Vector2i.Zero);
            }

            // Reached when there is no move, delete or reinforce; the caller gets null.
            SPLogger.LogError("WHAT, no possible moves? BOT FAILING, ARRGHT VRRSZPLSRRSZZZzzzt..!");
            return null;
        }

        private void FindPossibleMoves()
        {
            bool found = false;
            // Candidates are the last unit in each column, kept only when it is selectable.
            int col = board.unitGrid.size.x;
            List<Unit> units = new List<Unit>();
            for (int x = 0; x < col; ++x)
            {
                Unit u = board.GetLastUnitInColumn(x);
                if (u && u.IsSelectable())
                { 
                    units.Add(u);
                }
            }

            possibleMoves.Clear();
            matchingMoves.Clear();
            matchGrid.Refresh(board.unitGrid);
            // Units are drawn in random order without repeats. possibleMoves holds only the moves
            // gathered before the first matching move, which ends both loops.
            while (units.Count > 0 && !found)
            {
                int pick = UnityEngine.Random.Range(0, units.Count);
                Unit random = units[pick];
                units.RemoveAt(pick);
                for (int x = 0; x < col; ++x)
                {
                    // Dropping a unit back into its own column is never tried.
                    if (x == random.GetPosition().x) continue;
                    Vector2i slot;
                    bool success = board.GetFirstEmptySlotInColumnThatCanFitUnit(x, random, false, out slot);
                      
                    if (success)
                    {
                        PossibleMove possibleMove = new PossibleMove(random, slot);
                        possibleMoves.Add(possibleMove);
                        if (matcher.WillMatchAfterMove(matchGrid, random.GetPosition(), slot))
                        {
                            matchingMoves.Add(possibleMove);
                            found = true;
                            break;
                        }
                    }
                }
            }

            // When a matching move exists, matchingDeletes keeps its earlier contents;
            // DecideAction does not read it in that case.
            if (matchingMoves.Count > 0)
            {
                return;
            }

            matchingDeletes.Clear();
            List<Unit> allUnits = board.unitGrid.GetAllUnitsSnapshot();
            
            while (allUnits.Count > 0)
            {
                int pick = UnityEngine.Random.Range(0, allUnits.Count);
                Unit u = allUnits[pick];
                allUnits.RemoveAt(pick);
                // At most one delete is collected: the first random unit that will match and can
                // be deleted.
                if (matcher.WillMatchAfterDelete(matchGrid, u.GetPosition()) && u.CanBeDeleted())
                {
                    matchingDeletes.Add(u);
                    break;
                }
                // The grid is refreshed from the board after each rejected candidate, before the
                // next one is checked.
                matchGrid.Refresh(board.unitGrid);
            }
        }

        /// <summary>
        /// A unit and the slot it would be dropped into, as found by
        /// GetFirstEmptySlotInColumnThatCanFitUnit.
        /// </summary>
        internal class PossibleMove
        {
            public Unit unit;
            public Vector2i target;

            public PossibleMove(Unit unit, Vector2i target)
            {
                this.unit = unit;
                this.target = target;
            }
        }
    }
}
