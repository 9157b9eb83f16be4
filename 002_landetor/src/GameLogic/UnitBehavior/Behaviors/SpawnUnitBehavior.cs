/*
 * Spawns one configured unit at a fixed offset from the parent each time the spawn event arrives;
 * nothing else in the unit's lifecycle is handled.
 */
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Game.Behavior;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    using Unit = global::landetor.GameLogic.Board.Unit;
    public class SpawnUnitBehavior : UnitBehavior
    {
        private readonly SpawnUnitBehaviorDefinition definition;
        private Board.Board myBoard;

        public SpawnUnitBehavior(SpawnUnitBehaviorDefinition definition, Unit.Unit unit) : base(definition, unit)
        {
            this.definition = definition;
            myBoard = parentUnit.board;
        }

        /// <summary>
        /// The parent's position is read on each call, so the spawn point follows the parent as it
        /// moves.
        /// </summary>
        private void Spawn()
        {
            Vector2i parent = parentUnit.GetPosition();
            Vector2i spawn = new Vector2i(parent.x + definition.offsetX, parent.y + definition.offsetY);
            // An occupied cell skips the spawn rather than replacing or stacking units.
            if (myBoard.GetUnit(spawn) == null)
            {
                myBoard.SpawnUnit(spawn, definition.unit, UnitForm.Invalid, null);
            }
        }

        public override void OnEvent(string eventName)
        {
            if (eventName == definition.spawnEvent)
            {
                Spawn();
            }
        }
    }
}
