/*
 * Plays one board side by following a plan from ScoredMoveSetGenerator, one action per call to
 * GetNextAction. A plan is requested when none is held, using the number of moves left. Its steps
 * are consumed from the front: reinforce and delete steps take one call each. A swap takes two
 * calls, a Select and then a Drop, tracked by didPickup. When the plan runs out it is dropped, so
 * the next call plans again from the current board.
 */
using landetor.Game.Tutorial;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using TeltaRex.Core.Logging;
using landetor.GameLogic.Core;


namespace landetor.GameLogic.Replay
{
    public class TwoStepBot : Bot
    {
        private readonly Board.Board board;
        
        private readonly GameLogic gameLogic;

        private ScoredMoveSet currentMoves;

        private ScoredMoveSetGenerator moveSetGenerator;

        private bool didPickup = false;

        public TwoStepBot(Board.Board board, GameLogic gameLogic)
        {
            this.board = board;
            this.gameLogic = gameLogic;
            moveSetGenerator = new ScoredMoveSetGenerator(board, gameLogic);
        }

        public GameAction GetNextAction()
        {
            if (currentMoves == null)
            {
                 // With more than one move left, the generator searches two steps ahead; otherwise
                 // it searches one.
                 currentMoves = moveSetGenerator.CalculateBestMoveSet(gameLogic.GetNumMovesLeft());
            }

            if (currentMoves != null)
            {
                GameAction action = null;

                PossibleMove nextMove = currentMoves.moves[0];

                if (nextMove.reinforce)
                {
                    action = new GameAction(board.side, GameActionType.Reinforce, Vector2i.Zero);
                }
                else if (nextMove.delete)
                {
                    Unit u = board.GetUnit(currentMoves.moves[0].pos);
                    // A planned unit may be gone by the time its step is played; dropping the plan
                    // forces a fresh search in this call.
                    if(u == null)
                    {
                        currentMoves = null;
                        return GetNextAction();
                    }
                    action = new GameAction(
                        board.side,
                        GameActionType.Delete,
                        currentMoves.moves[0].pos,
                        u.id);
                }
                else
                {                    
                    // The Select returns early without removing the step, so the same step
                    // supplies the Drop target on the next call.
                    if (!didPickup)
                    {
                        Unit u = board.GetUnit(currentMoves.moves[0].pos);
                        if(u == null)
                        {
                            currentMoves = null;
                            return GetNextAction();
                        }
                        didPickup = true;
                        return new GameAction(
                            board.side,
                            GameActionType.Select,
                            currentMoves.moves[0].pos,
                            u.id);
                    }
                    else
                    {                        
                        action = new GameAction(
                            board.side,
                            GameActionType.Drop,
                            currentMoves.moves[0].target);
                        
                        didPickup = false;
                    }
                }

                // Only reinforce, delete and Drop reach here, so each planned step is removed once
                // it is fully played.
                currentMoves.moves.RemoveAt(0);
                if (currentMoves.moves.Count == 0)
                {
                    currentMoves = null;
                }

                return action;
            }

            // Reached when the generator finds no plan; the caller gets null.
            SPLogger.LogError("WHAT, no possible moves? BOT FAILING, ARRGHT VRRSZPLSRRSZZZzzzt..!");
            return null;
        }
    }
}
