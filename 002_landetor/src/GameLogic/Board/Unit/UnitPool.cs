/*
 * Recycles unit objects for one pair of boards. GetUnit returns the first inactive unit, or builds
 * a new one from the pool's shared board, behaviour, event and tweak references, and stamps a
 * fresh id on it each time. The pool only grows. FixedUpdate ticks only active units, and
 * GetActiveUnit finds a unit by id while it is still active.
 */
using System.Collections.Generic;
using landetor.Game;
using landetor.Game.Events;
using landetor.GameLogic.UnitBehavior;

namespace landetor.GameLogic.Board.Unit
{
    public class UnitPool
    {
        private readonly Board board;
        private readonly Board otherBoard;
        private readonly BehaviorFactory behaviorFactory;
        private readonly GameEvents gameEvents;
        private readonly List<landetor.GameLogic.Board.Unit.Unit> pool = new List<landetor.GameLogic.Board.Unit.Unit>();
        private readonly TweakValues tweakValues;

        public UnitPool(Board board, Board otherBoard, BehaviorFactory behaviorFactory, GameEvents gameEvents, TweakValues tweakValues)
        {
            this.tweakValues = tweakValues;
            this.board = board;
            this.otherBoard = otherBoard;
            this.behaviorFactory = behaviorFactory;
            this.gameEvents = gameEvents;
        }

        public void FixedUpdate()
        {
            for (int i = 0; i < pool.Count; i++)
            {
                if (pool[i].active)
                {
                    pool[i].FixedUpdate();
                }
            }
        }

        /// <summary>
        /// Starts at zero and increases on every GetUnit call, so a reused unit gets a new id and
        /// lookups by its earlier id no longer match.
        /// </summary>
        private int unitIdCounter;

        /// <summary>
        /// Nothing here sets active, so a reused unit that its caller leaves inactive is returned
        /// again by the next call.
        /// </summary>
        public landetor.GameLogic.Board.Unit.Unit GetUnit()
        {
            for (int i = 0; i < pool.Count; i++)
            {
                if (!pool[i].active)
                {
                    pool[i].id = unitIdCounter++;
                    return pool[i];
                }
            }

            var u = new landetor.GameLogic.Board.Unit.Unit(board, otherBoard, behaviorFactory, gameEvents, tweakValues);
            pool.Add(u);
            u.id = unitIdCounter++;
            return u;
        }

        public landetor.GameLogic.Board.Unit.Unit GetActiveUnit(int itemId)
        {
            for (int i = 0; i < pool.Count; i++)
            {
                if (pool[i].id != itemId)
                {
                    continue;
                }
                if (pool[i].active)
                {
                    return pool[i];
                }
                // Ids from the counter never repeat, so the first match is the only one, and an
                // inactive match yields null.
                break;
            }

            return null;
        }
    }
}
