/*
 * Describes candidate bot moves and scored sequences of them. The factory methods make a
 * PossibleMove that is a move from pos to target, a delete at pos, or a reinforce. ScoredMoveSet
 * pairs a list of these with a score and can start as a copy of another set.
 */
using System.Collections.Generic;
using UnityEngine;

using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.Replay;

using landetor.GameLogic.Match;
using landetor.GameLogic.Match.MatchTypes;

using landetor.Game.Tutorial;
using landetor.Game;
using landetor.UserProgress;

namespace landetor.GameLogic.Replay
{
    public class PossibleMove
    {
        public Vector2i pos;
        public Vector2i target;
        public bool delete;
        public bool reinforce;

        public PossibleMove()
        {
        }

        public static PossibleMove MakeMove(Vector2i pos, Vector2i target)
        {
            return new PossibleMove() { pos = pos, target = target };
        }

        public static PossibleMove MakeDelete(Vector2i pos)
        {
            return new PossibleMove() { delete = true, pos = pos };
        }

        public static PossibleMove MakeReinforce()
        {
            return new PossibleMove() { reinforce = true };
        }
    }

    public class ScoredMoveSet
    {
        public List<PossibleMove> moves;
        public int score;

        /// <summary>
        /// Copying makes a new list, so appending to the copy leaves old.moves unchanged, but both
        /// lists share the same PossibleMove objects.
        /// </summary>
        public ScoredMoveSet(ScoredMoveSet old = null)
        {
            if (old != null)
            {
                score = old.score;
                moves = new List<PossibleMove>(old.moves);
            }
            else
            {
                moves = new List<PossibleMove>();
            }
        }
    }
}
