/*
 * Drives a catapult unit that aims at random cells on the opposing board on a fixed cycle and
 * marks where the shot will land. Each unstunned turn start advances a counter. On the turn equal
 * to the unit's attack delay, it picks targets sized by the definition's area, rotates the model
 * toward their center and plays the turn sound. The next turn resets the cycle. FixedUpdate pushes
 * the chosen cells into the active skill as override targets and keeps one on-board marker in step
 * with them; Destroy removes the marker.
 */
using System.Collections.Generic;
using landetor.Game;
using landetor.Game.Behavior;
using landetor.Game.Skills.SkillTargeter.Targeters;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Sound;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    public class CatapultBehavior : UnitBehavior
    {
        private readonly CatapultBehaviorDefinition definition;
        private bool stunned;
        /// <summary>
        /// Read once from stats.attackDelay at construction, so later stat changes don't alter the
        /// cycle length.
        /// </summary>
        private readonly int numTurnsUntilAttack;
        private bool showTargetIndicators;
        private readonly Board.Board enemyBoard;
        private readonly Vector2i aoeSize;
        private List<Vector2i> currentTargets;
        /// <summary>
        /// Unstunned turn starts since the last reset; zeroed on the turn after the aiming turn.
        /// </summary>
        private int turn;
        private bool showingTarget;
        /// <summary>
        /// The cell last sent to the view as a marker; RemoveTarget removes the marker at this
        /// cell.
        /// </summary>
        private Vector2i currentTarget;

        public CatapultBehavior(CatapultBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
            this.definition = definition;

            numTurnsUntilAttack = unit.unitState.stats.attackDelay;
            enemyBoard = unit.otherBoard;
            aoeSize = definition.aoe;
            currentTargets = new List<Vector2i>();

            parentUnit.listener.OverrideResetRotation(true);
        }
        
        public override void StepStartTurn()
        {
            // A stunned turn start doesn't advance the counter, so a stun pushes the whole cycle
            // back.
            stunned = parentUnit.IsStunned();

            if (!stunned)
            {
                turn += 1;

                // Example: attackDelay 3 aims on the third unstunned turn start, and the fourth
                // resets turn to 0 and hides the indicators.
                if (turn == numTurnsUntilAttack)
                {
                    var targeterDefinition = UnityEngine.ScriptableObject.CreateInstance<RandomSkillTargeterDefinition>();
                    targeterDefinition.canHitBaseline = false;
                    targeterDefinition.canHitNothing = true;
                    targeterDefinition.random = true;
                    currentTargets = RandomSkillTargeter.GenerateTargets(targeterDefinition, aoeSize, enemyBoard, parentUnit.GetPosition(), parentUnit.GetSide(), null);
                    showTargetIndicators = true;

                    var unitPosition = CoordinateConverter.BoardToGame(parentUnit.GetPosition(), parentUnit.GetSide());
                    var targetCenter = RandomSkillTargeter.GetTargetCenter(currentTargets, enemyBoard.side);
                    // Board axes feed atan2 swapped: dx comes from y and dy from x. 57.29578
                    // converts radians to degrees, and adding 180 turns the heading around. Unit
                    // at (0,0), target at (0,5): atan2(0,-5) is pi, 180 degrees, plus 180 gives
                    // 360.
                    var dx = unitPosition.y - targetCenter.y;
                    var dy = targetCenter.x - unitPosition.x;
                    var rotation = (57.29578f * UnityEngine.Mathf.Atan2(dy, dx) + 180);
                    
                    parentUnit.listener.SetRotation(rotation);
                    
                    Globals.Get().soundManager.PlaySoundEvent(definition.turnSFX);
                }

                // Runs after the aiming check; the turn after aiming ends the cycle and hides the
                // indicators.
                if (turn == numTurnsUntilAttack + 1)
                {
                    turn = 0;
                    showTargetIndicators = false;
                }
            }
        }

        /// <summary>
        /// Sends the removal even when no marker is showing.
        /// </summary>
        public override void Destroy()
        {
            RemoveTarget();
        }

        public override void FixedUpdate()
        {
            // Reapplied every FixedUpdate, so whichever skill is active uses the catapult's cells.
            // Before the first aim the list is empty.
            if (parentUnit.GetActiveSkill() != null)
            {
                parentUnit.GetActiveSkill().SetOverrideTargets(currentTargets);
            }

            UpdateHint();
        }
        
        private void UpdateHint()
        {
            // The marker shows only while indicators are on, the unit isn't stunned and at least
            // one target exists; the first target cell anchors it with the area size.
            var show = showTargetIndicators && !parentUnit.IsStunned() && currentTargets.Count > 0;
            if (show)
            {
                var targetChanged = currentTarget != currentTargets[0];
                currentTarget = currentTargets[0];

                // A marker is added when none is showing or when the first target cell changed
                // since the last update.
                var newHint = !showingTarget || targetChanged;

                if (showingTarget && targetChanged)
                {
                    RemoveTarget();
                }

                if (newHint)
                {
                    showingTarget = true;
                    Game.Events.ViewEvents.AddTarget(Game.Board.TargetType.AttackTarget, currentTarget, aoeSize, enemyBoard.side);
                }
            }
            else if (showingTarget)
            {
                RemoveTarget();
            }
        }
        
        /// <summary>
        /// Clears the flag and asks the view to remove the marker at currentTarget on the enemy
        /// board's side.
        /// </summary>
        private void RemoveTarget()
        {
            showingTarget = false;
            Game.Events.ViewEvents.RemoveTarget(currentTarget, enemyBoard.side);
        }
    }
}
