/*
 * Debuff that can turn a hit on its target into a critical hit that doubles the damage. The chance
 * is either fixed by the definition or derived from the caster's spell power. It counts the
 * target's turn starts to know when it expires.
 */
namespace landetor.Game.Skills.Buffs.Buffs {

    using landetor.GameLogic.Attacks;
    using landetor.GameLogic.Board.Unit;
    using landetor.Game.Skills.Logic.SkillBehaviors;

    public class CritDebuff : IBuff {
        private readonly CritDebuffDefinition definition;

        private int turn;

        private int sourceSpellPower;

        public CritDebuff(CritDebuffDefinition definition, Unit target, SkillProperties skillProperties) {                       
            this.definition = definition;
            this.skillProperties = skillProperties;
            this.target = target;
            id = definition.id;            

            // Spell power is read once here, so later changes to the caster do not affect the
            // chance.
            this.sourceSpellPower = skillProperties.source.GetSpellPower();
        }

        public override void StepStartTurn() {
            turn++;
        }

        public override void OnAdded(Unit target) {
            this.target = target;

            OnTransferred();
        }

        public override void OnDamage(DamageProperties properties)
        {
            // Hits that already carry crit damage are left alone.
            if(properties.critDamage <= 0)
            {
                float critChance = 0f;
                if (definition.fixedCritChance > 0f)
                {
                    critChance = definition.fixedCritChance;
                }
                else if (definition.spellPowerToCrit)
                {
                    // A positive fixed chance takes priority. Otherwise, with spell power 50 and
                    // multiplier 2, the chance is 50 × 0.01 × 2 = 1.0, so every roll succeeds.
                    critChance = sourceSpellPower * 0.01f * definition.critMultiplier;
                }
                                
                if (target.GetGameRandom().NextFloat() <= critChance)
                {
                    // Crit damage equals the base damage and is then added to it, so a 30-damage
                    // hit becomes 60.
                    properties.critDamage = properties.damage;
                    properties.damage += properties.critDamage;
                }
            }                        
        }

        public override bool Compare(IBuff other) {
            // True when this debuff has run fewer turns than the other; the cast throws if the
            // other buff is not a CritDebuff.
            return turn < ((CritDebuff)other).turn;
        }

        public override bool IsDone() {
            // A duration of zero or less means the debuff never expires.
            return turn >= definition.duration && definition.duration > 0;
        }
    }
}
