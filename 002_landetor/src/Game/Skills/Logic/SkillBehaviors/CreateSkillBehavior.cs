/*
 * Spawns a child skill from the configured SkillDefinition at the parent's rank. The child
 * receives a copy of this instance's properties with spell power reduced by spellPowerReduction.
 * It fires once at start, per hit target at that target's position, or on the last hit. ShouldDoIt
 * gates every spawn on remaining spell power, strength, a spawn cap and, for onLastHit, whether
 * the skill can continue.
 */
using System.Collections.Generic;
using landetor.Assets.Source.Common;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor.Game.Skills.Logic.SkillBehaviors
{
    public class CreateSkillBehavior : SkillBehavior
    {
        /// <summary>
        /// Counts the children spawned so far from OnStart and OnHit together. It is compared with
        /// maxTimes.
        /// </summary>
        private int times;
        public CreateSkillBehavior(CreateSkillBehaviorDefinition definition, SkillInstance skill) : base(definition)
        {
            this.skill = skill;
        }

        private CreateSkillBehaviorDefinition definition { get { return (CreateSkillBehaviorDefinition)baseDefinition; } }

        public override void OnStart()
        {
            if (definition.onStart && ShouldDoIt())
            {
                SkillData sd = new SkillData(definition.skill, skill.definition.rank);

                SkillProperties sp = new SkillProperties(skill.properties);
                sp.spellPower -= definition.spellPowerReduction;

                // The start child keeps the copied start position, while hit children get the
                // target's position.
                skill.board.skillHelper.CreateSkill(sd, sp);
                times++;
            }
        }

        private bool ShouldDoIt()
        {
            bool shouldDoIt = true;

            // Example: spell power 5 with reduction 5 leaves 0, which blocks the spawn when
            // ifHasSpellPower is set. A maxTimes of 0 means no cap.
            if ((definition.ifHasSpellPower && skill.properties.spellPower - definition.spellPowerReduction <= 0) ||
                (definition.ifHasStrength && skill.properties.strength <= 0) ||
                (times >= definition.maxTimes && definition.maxTimes != 0))
                shouldDoIt = false;

            // With onLastHit, a spawn also needs canContinue to be false, and this applies
            // whichever trigger called ShouldDoIt.
            if (definition.onLastHit)
                shouldDoIt &= skill.properties.canContinue == false;

            return shouldDoIt;
        }

        public override void OnHit(List<Vector2i> targets, GameLogic.Board.Board board, HitResult hitResult)
        {
            // onLastHit alone is enough to enter the per-target loop.
            if (definition.onHit || definition.onLastHit)
            {
                foreach (Vector2i target in targets)
                {
                    // Checked again for every target, so maxTimes also caps a single hit. With
                    // maxTimes 2 and three targets, two children spawn.
                    if (ShouldDoIt())
                    {
                        // Targets on or past the enemy board's last row are skipped and don't
                        // count toward times.
                        if (definition.ifIsNotAtBaseline && target.y >= skill.enemyBoard.unitGrid.size.y - 1)
                            continue;

                        // The position is converted using the side of the board passed to OnHit.
                        Vector2 startPosition = CoordinateConverter.BoardToGame(target, board.side);

                        SkillData sd = new SkillData(definition.skill, skill.definition.rank);

                        SkillProperties sp = new SkillProperties(skill.properties);
                        sp.spellPower -= definition.spellPowerReduction;
                        sp.startPosition = startPosition;

                        skill.board.skillHelper.CreateSkill(sd, sp);
                        times++;
                    }
                }
            }
        }
    }

    public class CreateSkillBehaviorDefinition : SkillBehaviorDefinition
    {

        [Exposed]
        public SkillDefinition skill;
        [Exposed]
        public bool onStart;
        [Exposed]
        public bool onHit;
        [Exposed]
        public bool onLastHit;
        [Exposed]
        public bool ifHasSpellPower;
        [Exposed]
        public bool ifHasStrength;
        [Exposed]
        public bool ifIsNotAtBaseline;
        /// <summary>
        /// Subtracted from each child's spell power and also taken into account by the
        /// ifHasSpellPower check.
        /// </summary>
        [Exposed]
        public int spellPowerReduction;
        /// <summary>
        /// 0 means unlimited. Otherwise it is the total number of spawns from this behavior.
        /// </summary>
        [Exposed]
        public int maxTimes;
    }
}
