/*
 * Heals the units around it at the start of each turn. HealAdjacentUnits collects every unit in
 * the up-to-3x3 block around the healer, clipped to the grid and excluding the healer's own cell.
 * It adds healStrength to each collected unit that is not in wall form, capped at that unit's
 * stats strength.
 */
using System.Collections.Generic;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.UnitBehavior.Behaviors;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    public class HealerBehavior : UnitBehavior
    {
        private readonly Board.Board myBoard;
        private readonly HealerBehaviorDefinition definition;

        public HealerBehavior(HealerBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
            this.definition = definition;
            myBoard = unit.board;
        }

        public override void StepStartTurn()
        {
            HealAdjacentUnits();
        }

        public override void FixedUpdate()
        {
        }

        private bool HealAdjacentUnits()
        {
            List<Unit> list = new List<Unit>();
            Vector2i position = parentUnit.GetPosition();
            Vector2i size = myBoard.unitGrid.size;
            // Bounds are clamped to the grid. Example: a healer at (0,0) on a 5x5 grid scans x
            // 0..1 and y 0..1.
            int minX = position.x - 1 >= 0 ? position.x - 1 : 0;
            int maxX = position.x + 1 < size.x ? position.x + 1 : position.x;
            int minY = position.y - 1 >= 0 ? position.y - 1 : 0;
            int maxY = position.y + 1 < size.y ? position.y + 1 : position.y;

            for (int i = minX; i <= maxX; i++)
            {
                for (int j = minY; j <= maxY; j++)
                {
                    Unit unit = myBoard.GetUnit(new Vector2i(i, j));
                    if (unit != null && new Vector2i(i, j) != position)
                    {
                        list.Add(unit);
                    }
                }
            }

            for (int k = 0; k < list.Count; k++)
            {
                if (list[k].unitState.form != UnitForm.Wall)
                {
                    int maxStrength = list[k].GetUnitStats().strength;
                    int currentStrength = list[k].GetStrength();
                    int healAmount = definition.healStrength;
                    // Example: max 10, current 8 and heal 5 gives a heal of 2. If current already
                    // exceeds max, the amount becomes negative.
                    if (definition.healStrength + currentStrength > maxStrength)
                    {
                        healAmount = maxStrength - currentStrength;
                    }

                    list[k].AddStrength(healAmount);
                }
            }

            // Always false, and StepStartTurn ignores the result.
            return false;
        }

        public override void StepEndTurn()
        {
        }

        public override void Destroy()
        {
        }
    }
}
