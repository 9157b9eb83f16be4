/*
 * Settings for AddStrengthOnEnemyKilledBehavior: the strength granted per kill and which damage
 * stats it also raises.
 */
namespace landetor.Game.Skills.Logic.SkillBehaviors
{
    public class AddStrengthOnEnemyKilledBehaviorDefinition : SkillBehaviorDefinition
    {
        public int fixedStrength = 0;
        public bool addToDamage = false;
        public bool spellPower = false;
        public bool strength = false;
        public bool addSpellpowerToStrength = false;
    }
}
