/*
 * Builds a lookup from each attack trigger to the skill data a unit fires on it. The constructor
 * registers the type's attack skill, its spell skill from unit rank 1 upward, and a kamikaze skill
 * under its own trigger. AddSkill picks the rank entry, and AddTriggers maps each trigger flag of
 * that entry to trigger keys. SetSkill replaces everything with a single skill, and GetSkill reads
 * the map.
 */
using System;
using System.Collections.Generic;
using landetor.Game;
using landetor.Game.Skills;
using landetor.Game.Skills.Logic;
using landetor.UserProgress;

namespace landetor.GameLogic.Board.Unit
{
    public class UnitSkills
    {
        /// <summary>
        /// Holds one skill per trigger. Dictionary.Add throws if a second skill claims a trigger
        /// already present, for example an attack rank and a spell rank that both set
        /// afterAttackDelay.
        /// </summary>
        private readonly Dictionary<AttackTrigger, SkillData> triggeredSkills = new Dictionary<AttackTrigger, SkillData>();
        
        public UnitSkills(UnitType type, int unitRank)
        {
            SkillDefinition attackSkill = type.attack;
            if (attackSkill != null)
            {
                AddSkill(attackSkill, UnitCalculator.GetAttackRank(unitRank, attackSkill));
            }

            SkillDefinition spellSkill = type.spell;
            if (spellSkill != null && unitRank >= 1)
            {
                AddSkill(spellSkill, UnitCalculator.GetSpellRank(unitRank, spellSkill));
            }
            
            SkillDefinition kamikaze = type.kamikaze;
            if (kamikaze != null)
            {
                // The kamikaze rank rises once every two unit ranks and is capped at the last
                // defined rank. Unit rank 5 with three defined ranks gives Min(2, 2) = 2.
                int skillRank = Math.Min(unitRank / 2, kamikaze.skillRanks.Count - 1);
                SkillData kamikazeSkillData = new SkillData(kamikaze, skillRank);
                triggeredSkills.Add(AttackTrigger.Kamikaze, kamikazeSkillData);
            }
        }

        private void AddSkill(SkillDefinition def, int skillRank)
        {
            SkillData data = new SkillData(def, skillRank);
            // skillRank must be a valid index into skillRanks. The triggers of that rank entry
            // decide which keys the skill is stored under.
            SkillRank rank = def.skillRanks[skillRank];
            AddTriggers(rank.triggers, data);
        }

        private void AddTriggers(SkillTriggers triggers, SkillData data)
        {
            if (triggers.afterAttackDelay)
            {
                triggeredSkills.Add(AttackTrigger.NormalAttack, data);
                triggeredSkills.Add(AttackTrigger.Square2x2Attack, data);
            }

            if (triggers.onAttackUnitFormed)
            {
                triggeredSkills.Add(AttackTrigger.OnColumnForm, data);
                triggeredSkills.Add(AttackTrigger.OnSquareForm, data);
                triggeredSkills.Add(AttackTrigger.OnTLForm, data);
            }

            if (triggers.onFuse)
            {
                triggeredSkills.Add(AttackTrigger.OnFuse, data);
            }

            if (triggers.onWallUnitFormed)
            {
                triggeredSkills.Add(AttackTrigger.OnWallForm, data);
            }

            if (triggers.onDeath)
            {
                triggeredSkills.Add(AttackTrigger.OnDeath, data);
            }
        }
        
        public SkillData GetSkill(AttackTrigger trigger)
        {
            // Returns the default value when no skill is registered for the trigger.
            SkillData skillData;
            triggeredSkills.TryGetValue(trigger, out skillData);
            return skillData;
        }

        public void SetSkill(SkillDefinition definition, int unitRank)
        {
            // Clearing first drops the attack, spell and kamikaze entries, so the unit ends up
            // with at most this one skill.
            triggeredSkills.Clear();
            if (definition)
            {
                int skillRank = Math.Min(unitRank / 2, definition.skillRanks.Count - 1);
                AddSkill(definition, skillRank);
            }
        }
    }
}
