/*
 * Abstract base for targeters built by SkillTargeterFactory. Each one is ticked through
 * FixedUpdate and reports when it has finished through IsDone.
 */
using landetor.Game.Skills.Logic;

namespace landetor.Game.Skills.SkillTargeter
{
	public abstract class ISkillTargeter
	{
		protected SkillInstance skill;

		public abstract void FixedUpdate();

		public abstract bool IsDone();

		public abstract void OnStart();

		public abstract bool MarkTargets();
	}
}
