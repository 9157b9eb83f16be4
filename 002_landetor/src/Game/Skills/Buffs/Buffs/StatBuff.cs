/*
 * Adds a set of stat bonuses (spell power, strength, crit chance and block chance) to a target
 * unit while it is charging an attack or attacking, and subtracts the same amounts when the buff
 * is removed. If the unit is in neither state when the bonus is due, the buff marks itself dormant
 * and applies the bonus with multiplier 1 on the unit's next form change. StepStartTurn counts
 * turns, and the buff removes itself from the target once the turn count reaches a positive
 * duration.
 */
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;

namespace landetor.Game.Skills.Buffs.Buffs
{
    public class StatBuff : IBuff
    {
        private readonly StatBuffDefinition definition;
        /// <summary>
        /// Counts StepStartTurn calls since the buff was created. Both expiry and Compare read it.
        /// </summary>
        private int turn = 0;

        /// <summary>
        /// Set when AddStats runs while the target is neither charging nor attacking, which means
        /// nothing was added or subtracted. OnTargetChangeForm clears it.
        /// </summary>
        private bool dormant = false;

        public StatBuff(StatBuffDefinition definition, Unit target, SkillProperties skillProperties)
        {
            this.definition = definition;
            this.skillProperties = skillProperties;
            this.target = target;
            id = definition.id;
        }

        /// <summary>
        /// Applies the deferred bonus with multiplier 1, not definition.multiplier. If the target
        /// still isn't charging or attacking, AddStats sets dormant again.
        /// </summary>
        public override void OnTargetChangeForm()
        {
            if (dormant)
            {
                dormant = false;
                AddStats(1);
            }
        }

        /// <summary>
        /// Example: fixedSpellPower 2, spellPowerToSpellPower set, skill spellPower 5 and
        /// multiplier 1 give +7 spell power, and multiplier -1 gives -7. With
        /// addSpellPowerPercentToCrit, spell power 5 adds 0.05 crit chance per unit of multiplier.
        /// </summary>
        private void AddStats(int multiplier)
        {
            if (target.IsChargingAttack() || target.state == Unit.State.Attacking)
            {
                target.unitState.stats.spellPower += multiplier * (definition.fixedSpellPower + (definition.spellPowerToSpellPower ? skillProperties.spellPower : 0));
                // Strength is scaled by the multiplier, like the other stats.
                target.AddStrength(multiplier * (definition.fixedStrength + (definition.spellPowerToStrength ? skillProperties.spellPower : 0)));
                target.unitState.stats.critChance += multiplier * (definition.fixedCritChance + (definition.addSpellPowerPercentToCrit ? skillProperties.spellPower * 0.01f : 0));
                target.unitState.stats.blockChance += multiplier * definition.fixedBlockChance;
            }
            else
            {
                dormant = true;
            }
        }

        public override void StepStartTurn()
        {
            turn++;

            // With duration 3, the buff removes itself on the third call. With a duration of 0 or
            // less, it never expires here.
            if (definition.duration > 0 && turn >= definition.duration)
            {
                target.RemoveBuff(this);
            }
        }

        public override void OnAdded(Unit unit)
        {
            // Target is assigned before AddStats because AddStats reads the target's attack state.
            target = unit;
            AddStats(definition.multiplier);
            OnTransferred();
        }

        public override void OnRemoved()
        {
            // If the target isn't charging or attacking at removal time, nothing is subtracted and
            // the buff only becomes dormant.
            AddStats(-definition.multiplier);
        }

        public override bool Compare(IBuff other)
        {
            // Returns true when this buff has run fewer turns than the other buff. It throws
            // InvalidCastException if the other buff isn't a StatBuff.
            return turn < ((StatBuff)other).turn;
        }

        public override bool IsDone()
        {
            return definition.duration > 0 && turn >= definition.duration;
        }
    }

    public class StatBuffDefinition : BuffDefinition
    {
        public int duration = 0;

        public int fixedStrength = 0;
        public bool spellPowerToStrength = false;

        public int fixedSpellPower = 0;
        public bool spellPowerToSpellPower = false;

        public float fixedBlockChance = 0f;
        public float fixedCritChance = 0f;
        public bool addSpellPowerPercentToCrit = false;

        /// <summary>
        /// Scales the bonus in OnAdded and OnRemoved. Dormant re-application ignores it.
        /// </summary>
        public int multiplier = 1;
    }
}
