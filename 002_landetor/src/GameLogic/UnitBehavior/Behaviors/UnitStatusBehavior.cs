/*
 * Sets the display mode of the unit's status indicator through its listener, either once at
 * construction when setFromStart is on or again each time the set event arrives; the mode is fixed
 * by the definition's flags.
 */
using System;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Unit;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.Game.Board;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    using Unit = global::landetor.GameLogic.Board.Unit;
    [Serializable]
    public class UnitStatusBehavior : UnitBehavior
    {
        private readonly UnitStatusBehaviorDefinition definition;

        public UnitStatusBehavior(UnitStatusBehaviorDefinition definition, Unit.Unit unit) : base(definition, unit)
        {
            this.definition = definition;
            // Applying in the constructor puts the mode in place before any event is delivered.
            if (definition.setFromStart)
            {
                SetBackground();
            }
        }

        public override void FixedUpdate()
        {
        }

        private void SetBackground()
        {
            // Flags are tested in priority order, so only the first set one wins: with multiplier
            // and strength both on, Multiplier is shown, and with none set the mode is left
            // unchanged.
            if (definition.multiplier)
            {
                parentUnit.listener.SetUnitStatusMode(UnitStatus.DisplayMode.Multiplier);
            }
            else if(definition.spellpower)
            {
                parentUnit.listener.SetUnitStatusMode(UnitStatus.DisplayMode.SpellPower);
            }
            else if(definition.spellpowerBig)
            {
                parentUnit.listener.SetUnitStatusMode(UnitStatus.DisplayMode.SpellPowerBig);
            }
            else if(definition.strength)
            {
                parentUnit.listener.SetUnitStatusMode(UnitStatus.DisplayMode.Strength);
            }
        }

        private void ResetBackground()
        {
        }

        public override void OnEvent(string eventName)
        {
            if (eventName == definition.setBackgroundEvent)
            {
                SetBackground();
            }
            if (eventName == definition.resetBackgroundEvent)
            {
                ResetBackground();
            }
        }
    }
}
