/*
 * Cloner settings; attackUnit is the unit type the cloner spawns beside itself after attacking.
 */
using landetor.GameLogic.Board.Unit;

namespace landetor.Game.Behavior
{
    public class ClonerBehaviorDefinition : UnitBehaviorDefinition
    {
        public int teleportInterval;
        public int attackInterval;
        public UnitType attackUnit;
    }
}
