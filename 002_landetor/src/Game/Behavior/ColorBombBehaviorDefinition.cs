/*
 * Empty settings type; ColorBombBehavior only hands it to its base constructor.
 */
namespace landetor.Game.Behavior
{
    public class ColorBombBehaviorDefinition : UnitBehaviorDefinition
    {
    }
}
