using TeltaRex.Core.Logging;
using System.Collections.Generic;
using landetor.GameLogic.Match;
using landetor.GameLogic.Match.MatchTypes;
using System;
using landetor.GameLogic.Core;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Board;


namespace landetor.GameLogic.Replay
{
    /// <summary>
    /// Searches every swap and delete one or two steps ahead on a copied match grid and returns the
    /// sequence with the highest summed match score; the live board is never changed.
    /// </summary>
    public class ScoredMoveSetGenerator
	{
		private readonly Board.Board board;
		private readonly GameLogic gameLogic;
		
		private readonly bool allowReinforce;
        private readonly MatchGrid matchGridBase;
       	private readonly MatchFinder finder;

        /// <param name="board">The active board</param>
        /// <param name="gameLogic">The game logic to use for reinforcements. This will not be modified</param>
        /// <param name="onlyColumns">If true, only columns will be used as match criteria</param>
        /// <param name="allowReinforce">If true, reinforce will suggested as move. </param>
		public ScoredMoveSetGenerator(Board.Board board, GameLogic gameLogic, bool onlyColumns = false, bool allowReinforce = true)
		{
			this.board = board;
			this.gameLogic = gameLogic;
			this.allowReinforce = allowReinforce;

			// The base grid is built once and refreshed from the board on each call, so a
			// generator can be reused across turns.
			matchGridBase = new MatchGrid(board.unitGrid);

			// The planner counts the matches the game makes: it uses the game's own finder, whose match kinds follow
			// the player's unlocks, unless only column matches are to be used.
			if (onlyColumns)
			{
				finder = new MatchFinder();
				finder.AddMatchType(new MatchTypeColumn());
			}
			else
			{
				finder = gameLogic.GetMatcher().GetFinder();
			}
		}

		public ScoredMoveSet CalculateBestMoveSet(int maxMoves)
		{
			matchGridBase.Refresh(board.unitGrid);

			// Depth counts up to 1: starting at 0 gives two steps (a move plus a follow-up),
			// starting at 1 gives a single step when only one move is left.
			ScoredMoveSet bestMoveSet = FindBestMoveSet(matchGridBase, null, maxMoves > 1 ? 0 : 1);

            if (allowReinforce)
            {
                // A reinforce is only suggested when no move or delete scores anything; it
                // replaces any zero-score moves rather than being appended.
                if (bestMoveSet == null || bestMoveSet.score == 0)
                {
                    if (gameLogic.GetNumberOfReinforcements(board.side) > 0)
                    {
                        if (bestMoveSet == null)
                        {
                            bestMoveSet = new ScoredMoveSet();
                        }

                        bestMoveSet.moves.Clear();
                        bestMoveSet.moves.Add(PossibleMove.MakeReinforce());
                    }
                }
            }

			// Can be null when the grid offers no move, no delete and reinforcing is not allowed
			// or not available.
			return bestMoveSet;
		}

		/// <summary>
		/// Returns null when there are no moves and no deletables; otherwise the best set built on
		/// top of baseMoveset.
		/// </summary>
		private ScoredMoveSet FindBestMoveSet(MatchGrid baseGrid, ScoredMoveSet baseMoveset, int depth)
		{
            MatchGrid workGrid = new MatchGrid(baseGrid);                                   //Copy our base grid to start testing on

            List<Vector2i> possibleMoves = new List<Vector2i>();
            List<Vector2i> possibleTargets = new List<Vector2i>();
            workGrid.GetAllPossibleMoves(ref possibleMoves, ref possibleTargets);           //Fill lists with all possible moves and targets on it

            // A delete is planned only once the player may delete, as GameLogic.DeleteUnit allows it.
            List<Vector2i> deletables = gameLogic.CanPlayerDeleteUnit() ? workGrid.GetDeletables() : new List<Vector2i>();       //Find possible deletables for the current board setup

			ScoredMoveSet bestOfLot = null;

			for (int i = 0; i < possibleMoves.Count; ++i) {
				for (int j = 0; j < possibleTargets.Count; ++j) {
					// Each candidate must start from the unchanged parent grid, since Swap and
					// Resolve mutate workGrid.
					workGrid.Refresh(baseGrid);                                             //Restart from the base grid on each step, erasing the swap done before

					Vector2i drop = possibleTargets[j];
					Vector2i pickup = possibleMoves[i];

					// A unit dropped back into its own column is not a move.
					if (drop.x == pickup.x) continue;

					ScoredMoveSet currentMoveSet = new ScoredMoveSet(baseMoveset);          //Score for this move ("alt-version")
					PossibleMove possibleMove = PossibleMove.MakeMove(pickup, drop);

					workGrid.Swap(pickup, drop);                                                    //Do the swap request
					int thisScore = Resolve(workGrid, drop.x);
					currentMoveSet.score += thisScore;
					currentMoveSet.moves.Add(possibleMove);

					// Continue recursion until our desired depth..
					if (depth < 1)
					{
						ScoredMoveSet followUpMoveSet = FindBestMoveSet(workGrid, currentMoveSet, depth + 1);
						// Keeps the one-step set if the follow-up adds nothing, because PickBest
						// prefers fewer moves on a tie.
						currentMoveSet = PickBest(followUpMoveSet, currentMoveSet);
					}

					bestOfLot = PickBest(bestOfLot, currentMoveSet);
				}
			}

			for (int i = 0; i < deletables.Count; ++i) {
				workGrid.Refresh(baseGrid);

				Vector2i deletePosition = deletables[i];

				ScoredMoveSet currentMoveSet = new ScoredMoveSet(baseMoveset);
				PossibleMove possibleMove = PossibleMove.MakeDelete(deletePosition);
				workGrid.Remove(deletePosition);

				int thisScore = Resolve(workGrid, deletePosition.x);
				currentMoveSet.score += thisScore;
				currentMoveSet.moves.Add(possibleMove);

				if (depth < 1)
				{
					ScoredMoveSet followUpMoveSet = FindBestMoveSet(workGrid, currentMoveSet, depth + 1);
					currentMoveSet = PickBest(followUpMoveSet, currentMoveSet);
				}

				bestOfLot = PickBest(bestOfLot, currentMoveSet);
			}

			return bestOfLot;
		}

		private ScoredMoveSet PickBest(ScoredMoveSet a, ScoredMoveSet b)
		{
			if (a == null) return b;
			if (b == null) return a;

			// For example, scores 4 and 4 with 2 and 1 moves pick the 1-move set; equal score and
			// length keep a, the earlier candidate.
			if (a.score < b.score ||
                //In case of tie, the set with fewer moves wins.
				(a.score == b.score && b.moves.Count < a.moves.Count))
			{
				return b;
			}

			return a;
		}

        /// <summary>
        /// Repeats find, clear and settle until no match remains, so cascades add to the score;
        /// each pass checks only actionColumn.
        /// </summary>
        private int Resolve(MatchGrid grid, int actionColumn)
		{
			bool hadMatches = false;
			int score = 0;

			do
			{
				List<Match.Match> matches = finder.FindMatches(grid, actionColumn);
                
				hadMatches = matches.Count > 0;

				if (hadMatches)
				{
					score += ScoreMatches(matches);

					for (int i = 0; i < matches.Count; ++i)
					{
						matches[i].matchType.QuickMatch(matches[i], grid);
					}
					// Sorting settles units after the matched ones are cleared, which can expose
					// new matches for the next pass.
					grid.Sort();
				}

			} while (hadMatches);

			return score;
		}

		/// <summary>
		/// Weights: 2x2, TL and Fuse2X2 score 3, plain rows 1, all other types 2. For example a 2x2
		/// plus a row gives 4.
		/// </summary>
		private int ScoreMatches(List<Match.Match> matches)
		{
			int score = 0;
			for (int i = 0; i < matches.Count; ++i)
			{
				MatchType mt = matches[i].matchType;

				if (mt.GetType() == typeof(MatchType2x2))
				{
					score += 3;
				}
				else if (mt.GetType() == typeof(MatchTypeTL))
				{
					score += 3;
				}
				else if (mt.GetType() == typeof(MatchTypeFuse2X2))
				{
					score += 3;
				}
				else if (mt.GetType() == typeof(MatchTypeRow))
				{
					score += 1;
				}
				else
				{
					score += 2;
				}
			}

			return score;
		}
	}
}
