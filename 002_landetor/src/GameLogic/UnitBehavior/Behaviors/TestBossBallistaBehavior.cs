/*
 * Ties a ballista boss unit's strength to its board's HP. The constructor sets strength to the
 * board HP, and every hit on the unit is turned into board damage, after which strength is set to
 * the new HP so it keeps showing what remains. The turn and update hooks do nothing.
 */
using landetor.Game;
using landetor.Game.Behavior;
using landetor.Game.Skills;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Core;
using landetor.Game.Events;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Board.Unit;

using System;
using landetor.Game.Skills.Logic;
using landetor.Game.Skills.Logic.SkillBehaviors;
using UnityEngine;
using Object = UnityEngine.Object;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    public class TestBossBallistaBehavior : UnitBehavior
    {
        private readonly Board.Board myBoard;

        public TestBossBallistaBehavior(TestBossBallistaBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
            myBoard = unit.board;
            // Strength starts equal to the board HP so the two match before any hit.
            parentUnit.SetStrength(myBoard.GetHp());
        }

        private TestBossBallistaBehaviorDefinition definition
        {
            get { return (TestBossBallistaBehaviorDefinition) baseDefinition; }
        }
        public override void StepStartTurn()
        {}

        /// <summary>
        /// Returning true routes hits through Damage below.
        /// </summary>
        public override bool HandlesDamage()
        {
            return true;
        }

        //We ignore the crit damage and the source for damage dealt to the board
        public override AttackResult Damage(DamageProperties damageProperties, int source)
        {
            // Board damage is applied first, so the following GetHp reads the HP after the hit.
            AttackResult result = AttackResult.BoardDamageAndDefaultTriggers(damageProperties, parentUnit, 1f, true, true);
            parentUnit.SetStrength(myBoard.GetHp());
            return result;
        }

        /// <summary>
        /// Returns the damage unchanged; critDamage is not added.
        /// </summary>
        public override int GetDamageToBaseline(int damage, int critDamage)
        {
            return damage;
        }

        public override void FixedUpdate()
        {}

        public override void StepEndTurn()
        {}

        public override void Destroy()
        {}
    }
}
