/*
 * Moves a projectile along the source's column toward the enemy board, at most one row per step
 * once OnStart is called. Each step TryHit runs twice. The first pass probes half a row ahead and
 * tracks aheadY, but only updates the warning flag. The second pass uses the real position and
 * tracks y; on each new row it gathers targets with PopulateTargets, hits them and raises onHit.
 * Passing the baseline from the last row, or losing canContinue after a hit, calls FinalHit, which
 * sets done and raises onDone. GetTarget predicts where the projectile will stop.
 */
using System;
using System.Collections.Generic;
using landetor.GameLogic;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Game.Events;
using landetor.Game.Skills.Logic;
using UnityEngine;

namespace landetor.Game.Skills.SkillTargeter.Targeters {
	public class ProjectileSkillTargeter : ISkillTargeter {
		public event BoolFunction onDone = delegate { };
		public event Vector3BoolFunction onHit = delegate { };

		readonly ProjectileSkillTargeterDefinition definition;
		readonly GameEvents gameEvents;

		bool done;

		readonly CoordinateConverter coordinateConverter;

		readonly List<Vector2i> attackTargets = new List<Vector2i>();

		readonly List<Unit> attackTargetUnits = new List<Unit>();

		readonly SkillProperties skillProperties;

		int y;
		int aheadY;
		public int width;
		Vector2 position;
		readonly float direction;
		readonly float angle;

		readonly Vector2 startGamePosition;

		public bool isStarted;

		readonly float leadDistance = 0.5f;

		bool didWarn;

		public ProjectileSkillTargeter(ProjectileSkillTargeterDefinition definition, SkillInstance skill, GameEvents gameEvents) {
			this.definition = definition;
			this.gameEvents = gameEvents;

			this.skill = skill;

			done = false;

			skillProperties = skill.properties;
			position = skillProperties.startPosition;

			startGamePosition = skill.properties.startPosition;

			direction = ((skillProperties.source.GetSide() == Side.Player) ? -1f : 1f);
			angle = ((skillProperties.source.GetSide() == Side.Player) ? 0.0f : 180.0f);

			bool isPlayer = skill.board.side == Side.Player;

			coordinateConverter = new CoordinateConverter(isPlayer ? skill.board : skill.enemyBoard, isPlayer ? skill.enemyBoard : skill.board);

			width = definition.inheritUnitWidth ? skillProperties.damageSource.size.x : definition.fixedWidth;

			y = CoordinateConverter.GameToBoard(position, skill.enemyBoard.side).y;
		}

		public override void OnStart() {
			isStarted = true;
		}

		public override bool MarkTargets() {
			return true;
		}

		public Vector2 GetPosition() {
			return position;
		}

		public float GetAngle() {
			return angle;
		}

		public override void FixedUpdate() {
			if (!isStarted || done) {
				return;
			}

			// Speed is defined per 1/60 s, e.g. 0.1 with a 0.02 s step gives 0.12 per step.
			float speed = skill.definition.speed * direction * Time.fixedDeltaTime * 60;
			// Limits the step to at most one row in either direction.
			speed = Math.Max(-1f, Math.Min(1f, speed));

			if (definition.moveUnit) {
				// Uses the position from before this step's move.
				skill.properties.source.renderOffset.y = position.y - skillProperties.startPosition.y;
			}

			// Both passes test the position from before the move below.
			TryHit(true, speed);

			TryHit(false, speed);

			position.y += speed;
		}

		void TryHit(bool lookAhead, float speed) {
			Vector2 usePosition = position;

			usePosition.y += lookAhead ? direction * leadDistance : 0f;

			int gameToBoard = CoordinateConverter.GameToBoard(usePosition, skill.enemyBoard.side).y;

			// Baseline requires the real row y, even on the look-ahead pass, to be at or past the
			// last row.
			if (coordinateConverter.IsPastBaseLine(usePosition, skill.enemyBoard.side) && y >= skill.enemyBoard.unitGrid.size.y - 1) {
				if (lookAhead) {
					if (!didWarn) {
						didWarn = true;
					}
				} else {
					gameEvents.SkillAboutToHit(skill, null, 0.2f, usePosition);
					skill.OnBaselineHit((int)usePosition.x);
					FinalHit(true);
				}
			} else if (lookAhead && gameToBoard > aheadY || !lookAhead && gameToBoard > y) {
				if (lookAhead) {
					aheadY = gameToBoard;
				} else {
					y = gameToBoard;
				}
				if (gameToBoard < skill.enemyBoard.unitGrid.size.y) {
					// 0.5 for even widths and 0 for odd ones, e.g. width 2 gives 0.5 and width 3
					// gives 0.
					float projectileEffectStartingOffset = (width + 1) % 2 * 0.5f;

					PopulateTargets(lookAhead);

					if (lookAhead) {
						if (!didWarn) {
							for (int i = 0; i < attackTargetUnits.Count; i++) {

								didWarn = true;
							}
						}
					} else {
						for (int i = 0; i < attackTargetUnits.Count; i++) {
							gameEvents.SkillAboutToHit(skill, attackTargetUnits[i], 0.2f, usePosition);
							didWarn = true;
						}

						if (attackTargets.Count > 0) {
							// Reset after a real hit so the next row can warn again.
							didWarn = false;
							skill.OnHit(attackTargets, skill.enemyBoard);
						}

						foreach (Vector2i v in attackTargets) {
							// Each target's horizontal world offset from the probe is passed with
							// a flag that is true when this is the last hit.
							onHit(CoordinateConverter.GameDistanceToWorld(new Vector2(v.x - usePosition.x - projectileEffectStartingOffset, 0f)), !skillProperties.canContinue);
						}

						if (!skillProperties.canContinue) {
							FinalHit();
						}
					}
				}
			}
		}

		void PopulateTargets(bool lookAhead) {
			int usedIndex = lookAhead ? aheadY : y;

			attackTargets.Clear();
			attackTargetUnits.Clear();

			// Spreads width around the column, left-biased for even widths: width 1 covers 0,
			// width 2 covers 0..1, width 3 covers -1..1, width 4 covers -1..2.
			int halfDown = width / 2 - 1 + width % 2;

			attackTargets.Clear();

			for (int sizeX = -halfDown; sizeX < width - halfDown; sizeX++) {
				if (position.x + sizeX < 0)
					continue;
				Unit u = skill.enemyBoard.GetUnit(((int)position.x) + sizeX, usedIndex);
				// With hitEmpty every cell in range is added, whether empty, dying or already
				// listed.
				if ((!attackTargetUnits.Contains(u) && u != null && !u.IsDying() && !u.IsEthereal()) || definition.hitEmpty) {
					attackTargets.Add(new Vector2i(((int)position.x) + sizeX, usedIndex));

					if (u) {
						attackTargetUnits.Add(u);
					}
				}
			}
		}

		public override bool IsDone() {
			return done;
		}

		void FinalHit(bool face = false) {
			done = true;
			onDone(face);
		}

		public Vector2 GetOrigin() {
			return startGamePosition;
		}

		/// <summary>
		/// Once done, this is the stop position. Otherwise it is the first live, non-ethereal unit
		/// in the starting column from row 0 upward, or the baseline at the starting x.
		/// </summary>
		public Vector2 GetTarget() {
			if (done) {
				return position;
			}

			for (int row = 0; row < skill.enemyBoard.unitGrid.size.y; row++) {
				var maybeTarget = new Vector2i((int)startGamePosition.x, row);
				var maybeTargetUnit = skill.enemyBoard.GetUnit(maybeTarget);

				if (maybeTargetUnit != null && !maybeTargetUnit.IsDead() && !maybeTargetUnit.IsDying() && !maybeTargetUnit.IsEthereal()) {
					return CoordinateConverter.BoardToGame(maybeTarget, skill.enemyBoard.side);
				}
			}

			Vector2 returnPos = coordinateConverter.GetBaseLinePosition(skill.enemyBoard.side);
			returnPos.x = startGamePosition.x;

			return returnPos;
		}
	}
}
