/*
 * Rewards the caster when a critical hit kills. If the hit is marked crit and the source unit has
 * positive strength, each hit unit that is dying or dead gives the source fixedStrength, plus the
 * spell power recorded at construction if addSpellpowerToStrength is set. It can also raise this
 * instance's spell power or strength by fixedStrength for later hits.
 */
using System.Collections.Generic;

namespace landetor.Game.Skills.Logic.SkillBehaviors
{
    public class AddStrengthOnEnemyCritBehavior : SkillBehavior
    {
        /// <summary>
        /// Recorded when the behavior is built, not at hit time, so later changes to spell power
        /// don't affect the grant.
        /// </summary>
        private int initialSpellPower;

        public AddStrengthOnEnemyCritBehavior(AddStrengthOnEnemyCritBehaviorDefinition definition, SkillInstance skill) : base(definition)
        {
            this.skill = skill;
            initialSpellPower = skill.properties.source.GetSpellPower();
        }

        AddStrengthOnEnemyCritBehaviorDefinition definition { get { return (AddStrengthOnEnemyCritBehaviorDefinition)baseDefinition; } }

        public override void OnStart()
        {
        }

        public override void OnHit(List<GameLogic.Core.Vector2i> targets, GameLogic.Board.Board board, HitResult hitResult)
        {
            // crit must already have been set by an earlier behavior in the same OnHit pass.
            if (hitResult.crit && skill.properties.source.GetStrength() > 0)
            {
                foreach (GameLogic.Core.Vector2i target in targets)
                {
                    GameLogic.Board.Unit.Unit targetUnit = board.GetUnit(target);

                    // If we did hit something
                    if (targetUnit)
                    {
                        // If the target is removed from the board (killed)
                        if (targetUnit.IsDying() || targetUnit.IsDead())
                        {
                            // Granted per killed target. With fixedStrength 2, two dying targets
                            // give +4.
                            skill.properties.source.AddStrength(definition.fixedStrength);

                            if (definition.addSpellpowerToStrength)
                                skill.properties.source.AddStrength(initialSpellPower);

                            if (definition.addToDamage)
                            {
                                // The two flags are independent. Both add fixedStrength, not spell
                                // power.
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
