/*
 * Filters and limits for ExpandingCircleSkillTargeter; a radius of zero or less sets no maximum.
 */
namespace landetor.Game.Skills.SkillTargeter.Targeters {
	public class ExpandingCircleSkillTargeterDefinition : SkillTargeterDefinition {
		public bool onlySameElement;

		public bool excludeWalls;

		public bool canHitNothing;

		public float radius;

		public int offsetY;
	}
}
