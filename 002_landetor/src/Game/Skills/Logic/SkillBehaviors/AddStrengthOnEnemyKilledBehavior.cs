/*
 * Rewards the caster for kills without any crit condition. While the source unit has positive
 * strength, each hit unit that is dying or dead gives the source fixedStrength, plus the spell
 * power recorded at construction if addSpellpowerToStrength is set. It can also raise this
 * instance's spell power or strength by fixedStrength, which affects that instance's later hits.
 */
using System.Collections.Generic;
using System.Linq;
using landetor.Game.Skills.Logic;
using landetor.GameLogic.Core;

namespace landetor.Game.Skills.Logic.SkillBehaviors
{
    public class AddStrengthOnEnemyKilledBehavior : SkillBehavior
    {
        /// <summary>
        /// Recorded at construction, so spell power gained after the behavior is built is not
        /// granted.
        /// </summary>
        private int initialSpellPower;

        public AddStrengthOnEnemyKilledBehavior(AddStrengthOnEnemyKilledBehaviorDefinition definition, SkillInstance skill) : base(definition)
        {
            this.skill = skill;
            initialSpellPower = skill.properties.source.GetSpellPower();
        }

        AddStrengthOnEnemyKilledBehaviorDefinition definition { get { return (AddStrengthOnEnemyKilledBehaviorDefinition)baseDefinition; } }

        public override void OnStart()
        {
        }

        public override void OnHit(List<Vector2i> targets, GameLogic.Board.Board board, HitResult hitResult)
        {
            // The strength check runs once per hit, before any grant. Grants made inside the loop
            // can't turn it off partway through.
            if (skill.properties.source.GetStrength() > 0)
            {
                foreach (Vector2i target in targets)
                {
                    GameLogic.Board.Unit.Unit targetUnit = board.GetUnit(target);

                    // If we did hit something
                    if (targetUnit)
                    {
                        // If the target is removed from the board (killed)
                        if (targetUnit.IsDying() || targetUnit.IsDead())
                        {
                            // Granted once per dying or dead target. With fixedStrength 3 and one
                            // kill, the source gets +3.
                            skill.properties.source.AddStrength(definition.fixedStrength);

                            if (definition.addSpellpowerToStrength)
                                skill.properties.source.AddStrength(initialSpellPower);

                            if (definition.addToDamage)
                            {
                                // These lines change only this instance's properties. Other split
                                // instances are unaffected.
                                if (definition.spellPower)
                                    skill.properties.spellPower += definition.fixedStrength;
                                if (definition.strength)
                                    skill.properties.strength += definition.fixedStrength;
                            }
                        }
                    }
                }
            }
        }
    }
}
