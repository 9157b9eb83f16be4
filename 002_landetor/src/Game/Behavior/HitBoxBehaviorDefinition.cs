/*
 * Empty settings type passed to HitBoxBehavior's base constructor.
 */
using landetor.Game.Behavior;

namespace landetor.Game.Behavior
{
	public class HitBoxBehaviorDefinition : UnitBehaviorDefinition
	{
	}
}
