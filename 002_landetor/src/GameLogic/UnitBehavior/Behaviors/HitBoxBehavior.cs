/*
 * Forwards damage taken by this unit to another behavior. SetTarget must be called before any hit,
 * because Damage calls the target directly. The forwarded hit carries the hash stored by
 * SetSourceName, which is 0 until set, in place of the caller's source.
 */
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.UnitBehavior.Behaviors;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
	public class HitBoxBehavior : UnitBehavior
	{
		private UnitBehavior hitTarget;
		private int sourceName;

		public HitBoxBehavior(HitBoxBehaviorDefinition definition, Unit unit) : base(definition, unit)
		{
		}

		public void SetTarget(UnitBehavior hitTarget)
		{
			this.hitTarget = hitTarget;
		}

		public override void StepStartTurn()
		{
		}

		public override void FixedUpdate()
        {
        }

        public override void StepEndTurn()
        {
        }

        public override void Destroy()
        {
        }

        public override bool HandlesDamage()
        {
            return true;
        }

        public override AttackResult Damage(DamageProperties damageProperties, int source)
        {
            return hitTarget.Damage(damageProperties, sourceName);
        }

        public void SetSourceName(int hash)
        {
            sourceName = hash;
        }

        public int GetSourceName()
        {
            return sourceName;
        }
    }
}
