/*
 * Grows a circle on one board by a fixed speed each step after OnStart and hits each unit whose
 * cell center first falls inside the circle. flagged makes each cell be tested only once, and
 * usedUnits keeps multi-cell units from being hit twice. Each step's new targets are announced
 * through SkillAboutToHit and passed together to skill.OnHit.
 */
using System;
using System.Collections.Generic;
using landetor.GameLogic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Game.Events;
using landetor.Game.Skills.Logic;
using UnityEngine;

namespace landetor.Game.Skills.SkillTargeter.Targeters {
	using Board = global::landetor.GameLogic.Board.Board;
	public class ExpandingCircleSkillTargeter : ISkillTargeter {
		readonly ExpandingCircleSkillTargeterDefinition definition;
		readonly List<Unit> usedUnits = new List<Unit>();
		readonly List<Vector2i> targets = new List<Vector2i>();
		readonly GameEvents gameEvents;

		float radius;

		readonly float speed;

		readonly Vector2i targetPos;
		readonly Vector2 startPos;

		readonly bool[] flagged;

		readonly Vector2i gridSize;
		readonly Board board;
		bool isStarted;

		Board targetBoard;

		public ExpandingCircleSkillTargeter(ExpandingCircleSkillTargeterDefinition definition, SkillInstance skill, GameEvents gameEvents) {

			this.skill = skill;

			// Uses the skill's own board when the start position's y sign matches its side (Player
			// with y ≥ 0, Enemy with y < 0); otherwise uses the enemy board.
			targetBoard = skill.board.side == Side.Player && skill.properties.startPosition.y >= 0 || skill.board.side == Side.Enemy && skill.properties.startPosition.y < 0 ? skill.board : skill.enemyBoard;
			// A speed of zero or less falls back to 0.1 per step.
			speed = skill.definition.speed > 0 ? skill.definition.speed : 0.1f;
			this.definition = definition;
			this.gameEvents = gameEvents;
			this.skill = skill;

			Unit a = skill.properties.source;

			targetPos = CoordinateConverter.GameToBoard(skill.properties.startPosition, targetBoard.side);
			startPos = new Vector2(targetPos.x, targetPos.y);

			Vector2i unitSize = a.size;

			// Centers the circle on the source's footprint, e.g. width 2 at column 3 gives x 3.5.
			// offsetY shifts it in rows.
			startPos.x = targetPos.x + (unitSize.x - 1) / 2f;
			startPos.y = targetPos.y + definition.offsetY + (unitSize.y - 1) / 2f;
			gridSize = targetBoard.unitGrid.size;

			board = targetBoard;
			// Row-major: cell (x, y) is at y * width + x.
			flagged = new bool[board.unitGrid.size.x * board.unitGrid.size.y];
		}

		public override void OnStart() {
			isStarted = true;
			
		}

		public override bool MarkTargets() {
			return true;
		}

		public override void FixedUpdate() {
			//Check around us for hit
			if (!isStarted)
				return;

			// The radius grows per fixed step, not per second.
			radius += speed;
			targets.Clear();
			for (int x = 0; x < gridSize.x; x++) {
				double xdist = startPos.x - x;
				for (int y = 0; y < gridSize.y; y++) {
					// Flagged cells are skipped, including units that failed the filters below, so
					// those are never tested again.
					if (flagged[(y * gridSize.x) + x]) continue;
					double ydist = startPos.y - y;
					double length = Math.Sqrt(xdist * xdist + ydist * ydist);

					// Strict comparison: a cell exactly on the radius waits for the next step.
					if (length < radius) {
						flagged[(y * gridSize.x) + x] = true;
						Unit u = board.GetUnit(x, y);
						if (u && u != skill.properties.source && !usedUnits.Contains(u)) {
							if ((!definition.onlySameElement || u.unitState.element == skill.properties.damageSource.unitElement || skill.properties.damageSource.unitElement == UnitElement.ALL)) {
								if (!definition.excludeWalls || !u.IsWall()) {
									targets.Add(new Vector2i(x, y));
									usedUnits.Add(u);
								}
							}
						} else {
							// Reached for empty cells, the source or an already-hit unit; only
							// empty cells are added here.
							if (definition.canHitNothing && u == null) {
								targets.Add(new Vector2i(x, y));
							}
						}
					}
				}
			}

			if (targets.Count > 0) {
				foreach (Vector2i v2i in targets) {
					Unit u = board.GetUnit(v2i);
					if (u != null)
						gameEvents.SkillAboutToHit(skill, u, 0.2f, CoordinateConverter.BoardToGame(v2i, board.side));
				}
				skill.OnHit(targets, targetBoard);
			}
		}

		public override bool IsDone() {
			// Ends when canContinue is lost, a positive configured radius is reached, or all four
			// corner cells are flagged. Since the circle is convex, covering all four corners
			// means it covers the whole grid.
			return !skill.properties.canContinue || ((definition.radius > 0 && radius >= definition.radius) || (flagged[0] && flagged[gridSize.x - 1] && flagged[(gridSize.y - 1) * gridSize.x] && flagged[(gridSize.y - 1) * gridSize.x + (gridSize.x - 1)]));
		}
	}
}
