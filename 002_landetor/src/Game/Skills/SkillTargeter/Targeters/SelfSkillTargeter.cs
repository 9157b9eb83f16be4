/*
 * Hits the single board square under the skill's start position. A start y of 0 or more lies on
 * the player board, and a negative y lies on the enemy board. The constructor picks the matching
 * board and converts the position to its coordinates. Once OnStart has run, FixedUpdate calls
 * OnHit on that square and marks the targeter done.
 */
using System.Collections.Generic;
using landetor.GameLogic;
using landetor.GameLogic.Core;
using landetor.Game.Skills.Logic;
using landetor.Game.Skills.SkillTargeter;

namespace landetor.Game.Skills.SkillTargeter.Targeters {
    public class SelfSkillTargeter : ISkillTargeter {
        bool started;
        bool done;
        GameLogic.Board.Board targetBoard;
        readonly List<Vector2i> targets = new List<Vector2i>();

        public SelfSkillTargeter(SelfSkillTargeterDefinition definition, SkillInstance skill) {
            this.skill = skill;

            if (skill.board.side == Side.Player && skill.properties.startPosition.y >= 0 || skill.board.side == Side.Enemy && skill.properties.startPosition.y < 0) {
                targetBoard = skill.board;
            } else {
                targetBoard = skill.enemyBoard;
            }

            targets.Add(CoordinateConverter.GameToBoard(skill.properties.startPosition, targetBoard.side));
        }

        public override void OnStart() {
            started = true;
        }

        public override bool MarkTargets() {
            // The square under the start position always exists, so there is always a target to
            // mark.
            return true;
        }

        public override void FixedUpdate() {
            if (started) {
                skill.OnHit(targets, targetBoard);
                done = true;
            }
        }

        public override bool IsDone() {
            return done;
        }
    }
}
