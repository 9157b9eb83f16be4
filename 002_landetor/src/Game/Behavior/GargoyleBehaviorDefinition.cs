/*
 * Settings for GargoyleBehavior; the GargoyleBehavior shown here reads none of these three fields.
 */
using System.Collections.Generic;
using landetor.Game.Behavior;
using landetor.GameLogic.Board.Unit;

namespace landetor.Game.Behavior
{
    public class GargoyleBehaviorDefinition : UnitBehaviorDefinition
    {
        public List<UnitType> transformUnits;

        public int attackInterval = 1;
        public int wallInterval = 1;
    }
}
