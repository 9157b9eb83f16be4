/*
 * Switch settings: the unit type to become, the turn delay before switching, and whether turn ends
 * update the countdown display.
 */
using landetor.GameLogic.Board.Unit;

namespace landetor.Game.Behavior
{
    public class SwitchUnitBehaviorDefinition : UnitBehaviorDefinition
    {
        public bool overrideCountDown;
        public UnitType switchTo;
        public int delay;
       
    }
}
