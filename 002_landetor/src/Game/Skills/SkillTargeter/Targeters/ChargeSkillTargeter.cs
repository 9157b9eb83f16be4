/*
 * Drives a charge skill: the source unit runs up its own column toward the enemy board, speeding
 * up along a curve, and each enemy row it reaches becomes a hit, a final attack or a baseline
 * attack. FixedUpdate works as a state machine with the states in State. Charging goes to Hitting
 * when the row's strongest target is weaker than the charge, to FinalAttack when it is at least as
 * strong or cannot be damaged, to FinalAttackBaseline past the enemy baseline, and to Jumping near
 * a wall. UpdateAttackingState plays each attack or jump curve, calls Hit at the configured delay,
 * then returns to Charging or Done. The unit stays in WaitingToStart until OnStart is called.
 */
using System;
using System.Collections.Generic;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Game.Events;
using landetor.Game.Skills.Logic;
using TeltaRex.Core.Logging;
using UnityEngine;
using landetor.GameLogic;

namespace landetor.Game.Skills.SkillTargeter.Targeters {
	public class ChargeSkillTargeter : ISkillTargeter {
		/// <summary>
		/// Current phase. It is changed only through SetState, which also resets stateTime and
		/// didHit.
		/// </summary>
		State state;


		readonly GameEvents gameEvents;

		readonly ChargeSkillTargeterDefinition definition;

		/// <summary>
		/// False when an attack state is entered and true once Hit has run, so each attack applies
		/// damage at most once.
		/// </summary>
		bool didHit;
		readonly Unit unit;

		readonly CoordinateConverter coordinateConverter;

		/// <summary>
		/// Last enemy row already handled. It starts at -1 so that reaching row 0 counts as a new
		/// row.
		/// </summary>
		int y;

		/// <summary>
		/// Remaining game distance to a wall in row 0 of the unit's column. -10 means no wall was
		/// found; the value is set to -1 after the jump so it cannot fire again.
		/// </summary>
		float distanceToWall = -10;
		Vector2 position;
		/// <summary>
		/// Sign of movement along game y: -1 for the Player side, 1 otherwise.
		/// </summary>
		readonly float direction;
		readonly Vector2 startPoint;
		float stateTime;
		float speed;

		List<Unit> enemyUnitsWorker = new List<Unit>();
		List<Vector2i> targets = new List<Vector2i>();
		/// <summary>
		/// Unlike stateTime, SetState never resets this, so acceleration carries on through attack
		/// states.
		/// </summary>
		float accelerationTime;

		public delegate void OnStateChange(State newState);

		public event OnStateChange onStateChange = delegate { };
		public event BoolFunction onImpact = delegate { };

		Vector2i size;

		public ChargeSkillTargeter(ChargeSkillTargeterDefinition definition, SkillInstance skill, GameEvents gameEvents) {
			this.gameEvents = gameEvents;
			this.skill = skill;
			y = -1;
			speed = 0;

			unit = skill.properties.source;
			position = CoordinateConverter.BoardToGame(unit.GetPosition(), unit.GetSide());
			startPoint = new Vector2(position.x, position.y);

			direction = unit.GetSide() == Side.Player ? -1f : 1f;
			this.definition = definition;

			// The converter always receives the Player-side board first and the other board
			// second, whichever side owns the skill.
			coordinateConverter = new CoordinateConverter(skill.board.side == Side.Player ? skill.board : skill.enemyBoard, skill.board.side == Side.Player ? skill.enemyBoard : skill.board);
			state = State.WaitingToStart;

			Vector2i unitPos = unit.GetPosition();

			// A unit already in row 0 never gets a jump. Otherwise its row index becomes the
			// distance, e.g. a unit in row 3 starts 3 units from the wall.
			if (unitPos.y > 0) {
					Unit maybeWall = unit.board.GetUnit(unitPos.x, 0);
					if (maybeWall && maybeWall.IsWall()) {
						distanceToWall = unitPos.y;
					}	
			}

			size = unit.size;

			// The targeter still runs when the definition does not kill the unit after use; only
			// an error is logged.
			if (!skill.definition.unitDiesAfterUse) {
				SPLogger.LogError(skill.definition.id + " chargeattack is NOT die after attack, what is the intention here? please poke Sam");
			}
		}


		/// <summary>
		/// Animator hashes are computed once and shared by all instances.
		/// </summary>
		private static readonly int attackMeleeJump = Animator.StringToHash("AttackMeleeJump");
		private static readonly int attackMeleeHit = Animator.StringToHash("AttackMeleeHit");

		private static readonly int attackMeleeBaselineHitTriggerId = Animator.StringToHash("AttackMeleeBaselineHit");
		private static readonly int attackMeleeFinalHitTriggerId = Animator.StringToHash("AttackMeleeFinalHit");

		private static readonly int runSpeedFraction = Animator.StringToHash("RunSpeedFraction");
		private static readonly int resume = Animator.StringToHash("Resume");

		

			public override void OnStart() {
			SetState(State.Charging);
		}

		public override bool MarkTargets() {
			return true;
		}

		public override void FixedUpdate() {
			stateTime += Time.fixedDeltaTime;

			// Losing canContinue forces Done even during an attack, and the return just below then
			// stops all further movement.
			if (!skill.properties.canContinue) {
				SetState(State.Done);
			}
			if ((state == State.WaitingToStart) || (state == State.Done)) {
				return;
			}

			accelerationTime += Time.fixedDeltaTime;
			// Past the curve's last key the fraction is held at 1, so the unit keeps its top speed
			// however long it runs.
			var accelerationFraction = accelerationTime >= definition.accelerationCurve[definition.accelerationCurve.length - 1].time ? 1f : definition.accelerationCurve.Evaluate(accelerationTime);
			speed = accelerationFraction * skill.definition.speed;
			unit.listener.SetFloat(runSpeedFraction, speed);

			// Scales the speed to game distance per step, e.g. fraction 1 and skill speed 2 give
			// 0.2 per step. The unscaled value went to the animator above.
			speed *= 0.1f;
			// In attack and jump states the movement comes from the state's curve, not from the
			// run speed.
			if (state == State.Hitting) {
				speed = UpdateAttackingState(definition.hitDelay, definition.attackMovementCurve);
			} else if (state == State.FinalAttack) {
				speed = UpdateAttackingState(definition.finalHitDelay, definition.finalAttackMovementCurve);
			} else if (state == State.FinalAttackBaseline) {
				speed = UpdateAttackingState(definition.finalHitDelay, definition.baselineAttackMovementCurve);
			} else if (state == State.Jumping) {
				didHit = true;	// Jumping should never trigger a "backup hit"
				speed = UpdateAttackingState(0f, definition.jumpMovementCurve);
			}

			// UpdateAttackingState may have just ended the skill.
			if (state == State.Done)
				return;

			// Example: distance 3, speed 0.2 and jumpDistance 1 jump on the 11th step, when 0.8 is
			// left.
			if (distanceToWall >= 0) {
				distanceToWall -= speed;
				if (distanceToWall < definition.jumpDistance) {
					distanceToWall = -1;

					unit.listener.Trigger(attackMeleeJump);
					SetState(State.Jumping);
				}
			}

			//Check around us for hit
			position.y += speed * direction;

			// Only the drawn offset moves; the unit's board cell stays where it started.
			unit.renderOffset.y = position.y - startPoint.y;

			// Probes ahead of the unit. The regular probe's board row decides when a new row is
			// engaged; the baseline probe decides when the baseline is reached.
			Vector2 attackPosition = new Vector2(position.x, position.y + definition.attackDistance * direction);
			Vector2 baselineAttackPosition = new Vector2(position.x, position.y + definition.baselineAttackDistance * direction);

			int attackRow = CoordinateConverter.GameToBoard(attackPosition, skill.enemyBoard.side).y;

			//setup of intermediate attacks
			bool anyEnemyUnitBehindAttackRange = false;
			// Looks at the enemy board's last row under each column the unit covers. Any living,
			// non-ethereal unit there with strength above 0 blocks the baseline attack.
			for (int sizeX = 0; sizeX < size.x; sizeX++) {
				Unit u = skill.enemyBoard.GetUnit(((int)position.x) + sizeX, skill.enemyBoard.unitGrid.size.y - 1);
				if (u && !u.IsDead() && !u.IsDying() && u.GetStrength() > 0 && !u.IsEthereal()) {
					anyEnemyUnitBehindAttackRange = true;
				}
			}
			bool isAtEnemyBaseline = coordinateConverter.IsPastBaseLine(baselineAttackPosition, skill.enemyBoard.side);
			// The baseline attack starts only when no final attack is already running and nothing
			// blocks the last row.
			if (isAtEnemyBaseline && state != State.FinalAttack && !anyEnemyUnitBehindAttackRange) {
				// A Hitting state whose delay has not yet passed is hit now, before the baseline
				// attack replaces it.
				if (!didHit && state == State.Hitting) {
					SPLogger.LogWarning("Had to backup hit from charging attack because \"hit\" wasnt triggered and its potentially already time to attack again");
					Hit();
				}

				// On later steps in FinalAttackBaseline the attack is not restarted.
				if (state != State.FinalAttackBaseline) {
					gameEvents.SkillAboutToHit(skill, null, definition.finalHitDelay, position);
					FinalAttack(true);
				}
			} else if (attackRow > y) {
				if (!didHit) {
					if (state == State.Hitting || state == State.FinalAttack || state == State.FinalAttackBaseline) {
						SPLogger.LogWarning("Had to backup hit from charging attack because \"hit\" wasnt triggered and its potentially already time to attack again");
						Hit();
					}
				}
				y = attackRow;
				// Rows past the grid's end are ignored; the baseline branch handles that area.
				if (y >= skill.enemyBoard.unitGrid.size.y) {
					return;
				}

				// Collects the distinct non-ethereal units on the row across the unit's width,
				// with their highest strength.
				int targetMaxStrength = 0;
				bool targetIsImmortalOrIndestructible = false;
				enemyUnitsWorker.Clear();
				for (int sizeX = 0; sizeX < size.x; sizeX++) {
					Unit u = skill.enemyBoard.GetUnit(((int)position.x) + sizeX, y);
					if (u && !u.IsEthereal()) {
						targetMaxStrength = Math.Max(targetMaxStrength, u.GetStrength());
						targetIsImmortalOrIndestructible |= u.type.data.immortal || u.type.data.doesNotTakeDamage;
						if (!enemyUnitsWorker.Contains(u)) {
							enemyUnitsWorker.Add(u);
						}
					}
				}

				float hitTime = 0;
				// Example with charge strength 5: a target of strength 5 gives FinalAttack, 3
				// gives Hitting, and an empty row keeps Charging with hitTime 0.
				if (targetMaxStrength >= skill.properties.strength || targetIsImmortalOrIndestructible) {
					FinalAttack();
					hitTime = definition.finalHitDelay;
				} else if (targetMaxStrength > 0) {
					hitTime = definition.hitDelay;
					SetState(State.Hitting);
					unit.listener.Trigger(attackMeleeHit);
				}

				for (int i = 0; i < enemyUnitsWorker.Count; i++) {
					gameEvents.SkillAboutToHit(skill, enemyUnitsWorker[i], hitTime, position);
				}
			}
		}

		/// <summary>
		/// Hit fires on the first step where stateTime reaches hitTime. The value returned is the
		/// curve's change over the last step, which the caller uses as movement. After the curve's
		/// last key the unit goes back to Charging if it still has a state and strength above 0;
		/// otherwise the skill is Done.
		/// </summary>
		float UpdateAttackingState(float hitTime, AnimationCurve attackCurve) {
			if (!didHit && stateTime >= hitTime) {
				Hit();
			}

			float step = attackCurve.Evaluate(stateTime) - attackCurve.Evaluate(stateTime - Time.fixedDeltaTime);
			float maxTime = attackCurve[attackCurve.length - 1].time;
			if (stateTime >= maxTime) {
				var s = unit.unitState != null && unit.GetStrength() > 0 ? State.Charging : State.Done;
				SetState(s);
			}
			return step;
		}

		public override bool IsDone() {
			// Also ends when the unit has been removed, deactivated or has lost its type or state.
			return (state == State.Done || unit == null || unit.type == null || !unit.active || unit.unitState == null);
		}

		/// <summary>
		/// onImpact gets true for final attacks. A regular or final attack hits every cell of row y
		/// across the unit's width, skips dying units and a cell holding the same unit as the last
		/// added cell, then sets the unit's strength to the skill's current strength. A baseline
		/// attack hits the starting column and sets strength to 0.
		/// </summary>
		void Hit() {
			if (didHit) return;

			onImpact(state == State.FinalAttack || state == State.FinalAttackBaseline);
			didHit = true;

			if (state == State.Hitting || state == State.FinalAttack) {
				Vector2i unitSize = unit.size;
				Unit previousUnit = null;
				targets.Clear();
				for (int sizeX = 0; sizeX < unitSize.x; sizeX++) {
					Unit u = skill.enemyBoard.GetUnit(((int)position.x) + sizeX, y);
					if (!ReferenceEquals(previousUnit, u) && u != null && !u.IsDying()) {
						previousUnit = u;
						targets.Add(new Vector2i(((int)position.x) + sizeX, y));
					}
				}

				skill.OnHit(targets, skill.enemyBoard);
				unit.SetStrength(skill.properties.strength);
			} else if (state == State.FinalAttackBaseline) {
				skill.OnBaselineHit((int)startPoint.x);
				unit.SetStrength(0);
			}
		}

		void FinalAttack(bool baseline = false) {
			SetState(baseline ? State.FinalAttackBaseline : State.FinalAttack);
			if (baseline) {
				unit.listener.Trigger(attackMeleeBaselineHitTriggerId);
			} else {
				unit.listener.Trigger(attackMeleeFinalHitTriggerId);
			}
		}

		/// <summary>
		/// WaitingToStart lasts until OnStart; Done is final.
		/// </summary>
		public enum State {
			WaitingToStart,
			Charging,
			Jumping,
			Hitting,
			FinalAttack,
			FinalAttackBaseline,
			Done
		}

		/// <summary>
		/// Listeners hear the new state before it is stored. Re-entering an attack state also
		/// resets didHit and stateTime.
		/// </summary>
		void SetState(State state) {
			onStateChange.Invoke(state);
			if (state == State.FinalAttack || state == State.FinalAttackBaseline || state == State.Hitting) {
				didHit = false;
			}

			// Resume fires only when a final attack hands control back to Charging.
			if (state == State.Charging && (this.state == State.FinalAttack || this.state == State.FinalAttackBaseline)) {
				unit.listener.Trigger(resume);
			}

			this.state = state;
			stateTime = 0;
		}

	}
}
