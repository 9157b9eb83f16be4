/*
 * Width, unit-movement and empty-cell settings read by ProjectileSkillTargeter.
 */
namespace landetor.Game.Skills.SkillTargeter.Targeters
{
	public class ProjectileSkillTargeterDefinition : SkillTargeterDefinition {
		public bool inheritUnitWidth;

		public int fixedWidth;

		public bool moveUnit;

		public bool hitEmpty;
	}
}
