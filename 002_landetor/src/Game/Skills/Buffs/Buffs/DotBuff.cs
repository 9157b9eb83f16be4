/*
 * Damage-over-time buff. At the start of each of its target's turns it deals the definition's base
 * damage, plus the skill's spell power when that option is enabled, then counts the turn. It is
 * done once the count reaches the definition's duration.
 */
namespace landetor.Game.Skills.Buffs.Buffs {
    using landetor.GameLogic.Attacks;
    using landetor.GameLogic.Board.Unit;
    using landetor.Game.Skills.Logic.SkillBehaviors;

    public class DotBuff : IBuff {
        private readonly DotBuffDefinition definition;

        private int turn;

        public DotBuff(DotBuffDefinition definition, Unit target, SkillProperties skillProperties) {            
            this.definition = definition;
            this.skillProperties = skillProperties;
            this.target = target;
            id = definition.id;
        }

        public override void StepStartTurn() {
            // For example, base damage 5 with skill spell power 12 deals 17 when the spellPower
            // flag is set, and 5 when it is not.
            int totalDamage = definition.baseDamage + (definition.spellPower ? 1 : 0) * skillProperties.spellPower;

            DamageProperties properties = new DamageProperties(totalDamage, 0, skillProperties.damageSource, target.GetPosition());
            
            target.Damage(properties);

            turn++;
        }

        public override void OnAdded(Unit target) {
            this.target = target;

            OnTransferred();
        }
        
        public override bool Compare(IBuff other) {
            // True when this buff has ticked fewer turns than the other; the cast throws if the
            // other buff is not a DotBuff.
            return turn < ((DotBuff) other).turn;
        }

        public override bool IsDone() {
            return turn >= definition.duration;
        }
    }
}
