/*
 * Toggles a unit between a petrified wall and a living column according to how many life bringers
 * are attached. AddLifeBringer and RemoveLifeBringer keep a count: the first add brings the unit
 * to life, and dropping to zero petrifies it. While petrified, each hit adds its damage to the
 * unit's strength before the normal damage handling. Bringing the unit to life keeps that strength
 * across the form change.
 */
using landetor.Game.Behavior;
using landetor.Game.Board;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.UnitBehavior.Behaviors;
using landetor.UserProgress;
using UnityEngine;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    public class GargoyleBehavior : UnitBehavior
    {
        private bool stunned;
        private int nofLifeBringers;
        private bool alive;

        public GargoyleBehavior(GargoyleBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
            // Pushes the starting strength to the unit's listener.
            parentUnit.listener.OnSetStrength(unit.GetStrength());
        }

        public override bool HandlesDamage()
        {
            return true;
        }

        public override AttackResult Damage(DamageProperties skillProperties, int source = 0)
        {
            if (!alive)
            {
                // Example: petrified at strength 5, a hit of 3 raises strength to 8, and
                // base.Damage then still processes the same hit.
                parentUnit.SetStrength(parentUnit.GetStrength() + skillProperties.damage);
            }

            return base.Damage(skillProperties, source);
        }

        public override void StepStartTurn()
        {
            stunned = parentUnit.IsStunned();
        }

        public override void FixedUpdate()
        {
        }

        public void AddLifeBringer()
        {
            // Adds while already alive only raise the count.
            nofLifeBringers++;
            if (!alive)
            {
                BringToLife();
            }
        }

        public void RemoveLifeBringer()
        {
            nofLifeBringers--;
            // Petrifies only on the removal that brings the count to exactly zero.
            if (nofLifeBringers == 0)
            {
                Petrify();
            }
        }

        public void BringToLife()
        {
            // Strength is read before SetForm and written back after it, so the column keeps the
            // value gathered while petrified.
            int strength = parentUnit.GetStrength();
            parentUnit.SetForm(UnitForm.Column, parentUnit.unitState.level, null, false, UnitElement.NONE);
            parentUnit.SetStrength(strength);
            // Exact type check: only a listener whose runtime type is UnitView, not a subclass,
            // gets the white effect.
            if (parentUnit.listener.GetType() == typeof(UnitView))
            {
                ((UnitView) parentUnit.listener).ToggleDebugEffect(true, Color.white);
            }

            alive = true;
        }

        public void Petrify()
        {
            parentUnit.SetForm(UnitForm.Wall, parentUnit.unitState.level, null, false, UnitElement.NONE);
            alive = false;
        }

        public override void StepEndTurn()
        {
            if (!stunned)
            {
            }
        }

        public override void Destroy()
        {
        }
    }
}
