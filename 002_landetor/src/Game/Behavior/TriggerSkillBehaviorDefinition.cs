/*
 * Settings for TriggerSkillBehavior: which skill to create, what triggers it (damage, an event, or
 * a change to chosen unit forms), optional rank filters, and where rank, strength, spell power and
 * crit values come from.
 */
using System;
using System.Collections.Generic;
using landetor.Game.Skills;
using landetor.Assets.Source.Common;
using UnityEngine;

namespace landetor.Game.Behavior
{

    [Serializable]
    public class TriggerSkillBehaviorDefinition : UnitBehaviorDefinition
    {
        [Exposed]
        public SkillDefinition skill;
        /// <summary>
        /// An empty list lets every rank trigger; otherwise the unit's current rank must equal one
        /// entry.
        /// </summary>
        [Exposed]
        public List<int> triggerOnlyOnRanks;
        [Exposed]
        public bool triggerOnDamage;
        [Exposed]
        public string triggerEvent;
        [Exposed]
        public bool overrideStats;
        [Exposed]
        public bool useUnitRank;
        [Exposed]
        public bool useUnitSpellPower;
        [Exposed]
        public bool useUnitStrength;
        [Exposed]
        public bool useUnitCrit;
        [Exposed]
        public bool useUnitCritMultiplier;
        [Exposed]
        public bool setDamageAsStrength;
        [Exposed]
        public bool setDamageAsSpellpower;
        [Exposed]
        public bool onlyWhenMatched;
        [Exposed]
        public bool triggerOnUnitForm;
        [Exposed]
        public bool wallForm;
        [Exposed]
        public bool columnForm;
        [Exposed]
        public bool TorLForm;
        [Exposed]
        public bool Large2x2Form;
        /// <summary>
        /// For rank, spellpower, strength and both crit values, a negative value means no fixed
        /// value, leaving 0 unless a matching useUnit flag supplies one.
        /// </summary>
        [Exposed]
        public int rank = -1;
        [Exposed]
        public int spellpower = -1;
        [Exposed]
        public int strength = -1;

        [Exposed]
        public float critChance = -1;
        [Exposed]
        public float critMultiplier = -1;

    }
}
