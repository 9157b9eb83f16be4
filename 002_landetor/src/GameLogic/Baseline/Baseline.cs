/*
 * Base for the line behind a board that reacts when attacks reach it. Subclasses implement OnHit
 * and may override OnGameEnded and FixedUpdate, whose defaults do nothing.
 */
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;

namespace landetor.GameLogic.Baseline {
    public abstract class Baseline {

        public bool takesDamage;
        protected readonly Board.Board board;

        public abstract void OnHit(int column, DamageProperties damageProperties);

        protected Baseline(Board.Board board) {
            this.board = board;
        }

        public virtual void OnGameEnded() {}

        public virtual void FixedUpdate()
        {
        }
    }
}
