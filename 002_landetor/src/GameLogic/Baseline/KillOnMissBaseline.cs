/*
 * Makes enemy attackers that find no defender in their columns vanish once they have advanced far
 * enough into this board. Hits on this baseline do nothing; the check runs each FixedUpdate by
 * scanning every unit on the enemy board.
 */
using landetor.Game;
using landetor.Game.Baseline;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

using UnityEngine;

namespace landetor.GameLogic.Baseline
{
    public class KillOnMissBaseline : Baseline
    {
        private readonly Board.Board enemyBoard;
        private readonly KillOnMissBaselineDefinition definition;

        public KillOnMissBaseline(Board.Board board, Board.Board enemyBoard, KillOnMissBaselineDefinition definition) : base(board)
        {
            this.enemyBoard = enemyBoard;
            this.definition = definition;
        }

        public override void OnHit(int column, DamageProperties damageProperties)
        {
        }

        public override void FixedUpdate()
        {
            // A unit spans columns x to x + size.x - 1. It counts as missing only if every one of
            // those columns is empty on this board.
            foreach (Unit unit in enemyBoard.unitGrid.GetAllUnits())
            {
                int x = unit.GetPosition().x;
                if (unit.state == Unit.State.Attacking)
                {
                    bool missedAttack = true;
                    for (int i = 0; i < unit.size.x; i++)
                    {
                        Unit unitInColumn = board.GetFirstUnitInColumn(x + i);
                        if (unitInColumn != null)
                        {
                            missedAttack = false;
                        }
                    }
                    if (missedAttack)
                    {
                        // Adds the unit's render offset in game space before converting into this
                        // board's coordinates. The resulting y reflects how far the drawn unit has
                        // advanced. At killOffset or beyond, the unit vanishes.
                        Vector2 position = CoordinateConverter.BoardToGame(unit.GetPosition(), unit.GetSide());
                        Vector2i attackTargetPosition = CoordinateConverter.GameToBoard(position + unit.renderOffset, board.side);
                        if (attackTargetPosition.y >= definition.killOffset)
                        {
                            unit.Vanish();
                        }
                    }
                }
            }
        }
    }
}
