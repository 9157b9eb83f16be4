/*
 * Settingless definition that the stun-when-hit behavior's constructor takes.
 */
using landetor.Assets.Source.Common;
using landetor.GameLogic.Core;

namespace landetor.Game.Behavior
{
    public class StunnedWhenHitBehaviorDefinition : UnitBehaviorDefinition
    {
    }
         
}
