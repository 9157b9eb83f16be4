/*
 * Empty settings type; TreasureRoomGemBehavior takes it only to pass to its base.
 */
using landetor.GameLogic.UnitBehavior;
using landetor.GameLogic.UnitBehavior.Behaviors;
namespace landetor.Game.Behavior
{
    public class TreasureRoomGemBehaviorDefinition : UnitBehaviorDefinition
    {
    }
}
