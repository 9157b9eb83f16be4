/*
 * Base type for effects placed on a board slot. Each effect holds an id and its slot, reacts to
 * turn starts and units entering or leaving, reports when it is done, and can merge another effect
 * into itself.
 */
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;

namespace landetor.Game.Skills.TileEffects {
    public abstract class ITileEffect {
        public string id;
        public UnitGridSlot slot;

        public abstract void StepStartTurn();
        public abstract void OnUnitEnter(Unit unit);
        public abstract void OnUnitExit(Unit unit);
        public abstract bool IsDone();
        public abstract void StackEffects(ITileEffect tileEffect);
    }
}
