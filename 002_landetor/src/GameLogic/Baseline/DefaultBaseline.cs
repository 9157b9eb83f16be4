/*
 * Forwards hits to the board's own damage while takesDamage is set. A null unit state means no
 * block or strength cap is applied, and the hit column is passed on to DealDamage.
 */
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;

namespace landetor.GameLogic.Baseline {
    public class DefaultBaseline : Baseline {

        public DefaultBaseline(Board.Board board) : base(board) {}

		public override void OnHit(int column, DamageProperties damageProperties)
        {
            if (takesDamage)
            {
                AttackResult result = new AttackResult(damageProperties, null, board.GetGameRandom());
                this.board.DealDamage(result.damage, result.isCrit, column);
            }
        }
    }
}
