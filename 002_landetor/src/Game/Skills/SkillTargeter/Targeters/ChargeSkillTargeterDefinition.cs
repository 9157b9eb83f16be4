/*
 * Tuning read by ChargeSkillTargeter. Each curve is sampled by time since its state began, and its
 * last key's time ends that state. The distances are in game units along the charge direction.
 */
using landetor.Assets.Source.Common;
using UnityEngine;

namespace landetor.Game.Skills.SkillTargeter.Targeters
{
	public class ChargeSkillTargeterDefinition : SkillTargeterDefinition {
		[Exposed]
		public AnimationCurve accelerationCurve;

		[Exposed]
		public float jumpDistance;
		[Exposed]
		public AnimationCurve jumpMovementCurve;


		[Exposed]
		public float attackDistance;
		[Exposed]
		public float hitDelay;
		[Exposed]
		public AnimationCurve attackMovementCurve;


		[Exposed]
		public float finalHitDelay;
		[Exposed]
		public AnimationCurve finalAttackMovementCurve;

		[Exposed]
		public float baselineAttackDistance;
		[Exposed]
		public AnimationCurve baselineAttackMovementCurve;
	}
}
