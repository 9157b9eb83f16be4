/*
 * Gives a unit a separate hitbox: on construction it spawns the configured box unit next to the
 * parent and hands that box's HitBoxBehavior a source hash and this behavior as its target. Damage
 * then reaches the parent only when it carries that same source hash, and each such hit also sends
 * the configured event. The turn and update hooks do nothing.
 */
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.UserProgress;
using UnityEngine;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    using Unit = global::landetor.GameLogic.Board.Unit;
    public class SpawnHitBoxBehavior : UnitBehavior
    {
        private readonly SpawnHitBoxBehaviorDefinition definition;
        private Board.Board myBoard;
        private int sourceName;

        public SpawnHitBoxBehavior(SpawnHitBoxBehaviorDefinition definition, Unit.Unit unit) : base(definition, unit)
        {
            this.definition = definition;
            myBoard = parentUnit.board;
            // The id string is hashed so Damage can match sources with an int compare.
            sourceName = Animator.StringToHash(definition.id);
            Vector2i spawnPoint = parentUnit.GetPosition() + new Vector2i(definition.offsetX, definition.offsetY);
            Unit.Unit newUnit = myBoard.SpawnUnit(spawnPoint, definition.box, unit.unitState.level, null, false, true, 0.0f, UnitForm.Invalid, null);
            newUnit.GetBehavior<HitBoxBehavior>().SetSourceName(sourceName);
            newUnit.GetBehavior<HitBoxBehavior>().SetTarget(this);
        }


        public override void StepStartTurn()
        {
        }

        public override void FixedUpdate()
        {
        }

        public override void StepEndTurn()
        {
        }

        public override void Destroy()
        {

        }

        public override bool HandlesDamage()
        {
            return true;
        }

        public override AttackResult Damage(DamageProperties damageProperties, int source)
        {
            // Hits from other sources are not applied to the parent but still yield an
            // AttackResult.
            if (source == sourceName)
            {
                parentUnit.Damage(damageProperties);
                parentUnit.SendEvent(definition.onHitboxHitEvent);
            }
            AttackResult attack = new AttackResult(damageProperties, null, myBoard.GetGameRandom());
            return attack;
        }

        /// <summary>
        /// Replaces the hash derived from the id; the box already spawned keeps the int it was
        /// given.
        /// </summary>
        public void SetSourceName(int hash)
        {
            sourceName = hash;
        }

        public int GetSourceName()
        {
            return sourceName;
        }
    }
}
