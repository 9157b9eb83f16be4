/*
 * Settingless definition type that the block-all-damage behavior's constructor takes.
 */
namespace landetor.Game.Behavior
{
    public class BlockAllDamageBehaviorDefinition : UnitBehaviorDefinition
    {
    }
}
