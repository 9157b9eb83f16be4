/*
 * Replaces its unit with another unit type after a set number of turns. After the first turn
 * start, each turn end advances a counter, and once the counter exceeds the delay a flag is
 * raised. The next FixedUpdate then removes the unit and spawns the configured type at the same
 * position and level with the old strength. Remaining turns go to the countdown display at settle
 * and, if enabled, at each turn end.
 */
using landetor.Game.Behavior;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    public class SwitchUnitBehavior : UnitBehavior
    {
        private readonly SwitchUnitBehaviorDefinition definition;
        private int turn;
        private bool active;
        private bool doSwitch;

        public SwitchUnitBehavior(SwitchUnitBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
            this.definition = definition;
        }

        public override void StepStartTurn()
        {
            active = true;
        }
        
        public override void FixedUpdate()
        {
            if (doSwitch)
            {
                // The flag is cleared before Switch, because Switch removes the unit that owns
                // this behavior.
                doSwitch = false;
                Switch();
            }
        }

        private void Switch()
        {
            var unit = parentUnit;
            var position = unit.GetPosition();
            var strength = parentUnit.GetStrength();
            var level = unit.unitState.level;
            var board = unit.board;
            
            board.RemoveUnit(unit, false);
            var newUnit = board.SpawnUnit(position, definition.switchTo, level);
            
            newUnit.SetStrength(strength);
        }

        public override void OnSpawnedAndStill()
        {
            parentUnit.listener.OnSetNumTurnsUntilAttack(definition.delay - turn);
        }

        public override void StepEndTurn()
        {
            if (active)
            {
                turn++;
                // Example: delay 2 counts 1, 2, 3 and switches after the third turn end; the
                // display shows 2 at settle, then 1, 0, -1.
                if (turn > definition.delay)
                {
                    doSwitch = true;
                }
            }
            
            if (definition.overrideCountDown)
            {
                parentUnit.listener.OnSetNumTurnsUntilAttack(definition.delay - turn);
            }
        }
        
        public override void Destroy()
        {
        }
    }
}
