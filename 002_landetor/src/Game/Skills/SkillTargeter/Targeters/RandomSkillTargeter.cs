/*
 * Chooses the board squares a skill hits and moves the skill toward them. Targets come from the
 * skill's override list, from a random roll, or from a search for the nearest reachable unit. They
 * are expanded to an area of the configured size, and their centre becomes targetPosition. After
 * OnStart, fraction climbs from 0 to 1 in FixedUpdate, or starts at 1 for speed 10 and above. It
 * sends about-to-hit warnings past 0.8 and calls the skill's OnHit at 1. Target selection may add
 * the chosen unit to the skill's previouslyTargetedUnits list, which later selections read.
 */
using System.Collections.Generic;
using landetor.GameLogic;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Game.Events;
using landetor.Game.Skills.Logic;
using landetor.Game.Skills.SkillTargeter;
using UnityEngine;

namespace landetor.Game.Skills.SkillTargeter.Targeters {
    public class RandomSkillTargeter : ISkillTargeter {
        readonly RandomSkillTargeterDefinition definition;
        readonly GameEvents gameEvents;

        /// <summary>
        /// Set by OnStart. Until then FixedUpdate does nothing and IsDone returns false.
        /// </summary>
        public bool isStarted;

        public Vector2i startCoords;
        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event VoidFunction onHit = delegate {
        };
        public event VoidFunction onDone = delegate {
        };

        /// <summary>
        /// Squares to hit. This may be the very list held in the skill's overrideTargets.
        /// </summary>
        List<Vector2i> targets = new List<Vector2i>();
        public Vector2i size = Vector2i.One;
        public Side startSide;
        readonly GameLogic.Board.Board targetBoard;
        /// <summary>
        /// Travel progress from 0 (at the start point) to 1 (hit). GetPosition interpolates with
        /// it.
        /// </summary>
        float fraction;
        readonly Vector2 startGamePosition;
        Vector2 targetPosition;
        /// <summary>
        /// Keeps SendFaceWarning to a single round of warnings per targeter.
        /// </summary>
        bool hasSentFaceWarning;

        public RandomSkillTargeter(RandomSkillTargeterDefinition definition, SkillInstance skill, GameEvents gameEvents) {
            this.definition = definition;
            this.gameEvents = gameEvents;
            this.skill = skill;
            startCoords = CoordinateConverter.GameToBoard(skill.properties.startPosition);
            startSide = CoordinateConverter.GameToSide(skill.properties.startPosition);
            startGamePosition = skill.properties.startPosition;

            // targetFriends aims at the caster's own board; otherwise the opposing board is
            // targeted.
            targetBoard = definition.targetFriends ? skill.board : skill.enemyBoard;
            // Speeds of 10 or more hit during OnStart. Slower skills start at 0 and advance over
            // fixed steps.
            fraction = skill.definition.speed < 10 ? 0 : 1;

            // The area copies the damage source unit's width and height unless the inherit flags
            // are off, in which case the fixed values are used.
            size.x = definition.inheritUnitWidth ? skill.properties.damageSource.size.x : definition.fixedWidth;
            size.y = definition.inheritUnitHeight ? skill.properties.damageSource.size.y : definition.fixedHeight;
        }

        /// <summary>
        /// Scratch list of units already covered by an area. It is shared by every instance and
        /// cleared at the start of each ExpandTarget call.
        /// </summary>
        static readonly List<Unit> worker = new List<Unit>();

        public Vector2 GetPosition() {
            // Linear interpolation: fraction 0.5 gives the midpoint between the start and the
            // target centre.
            return startGamePosition + (targetPosition - startGamePosition) * fraction;
        }

        public Vector2 GetOrigin() {
            return startGamePosition;
        }

        public Vector2 GetTarget() {
            return targetPosition;
        }

        public float GetAngle() {
            Vector2 targetVector = targetPosition - startGamePosition;
            // Atan2(x, y) measures from the +y axis. A target straight below gives 0, one to the
            // right gives 90, and one straight above gives 180.
            return 180 - Mathf.Rad2Deg * Mathf.Atan2(targetVector.x, targetVector.y);
        }

        public override void OnStart() {
            isStarted = true;
            GenerateTargets();
            // Instant skills (fraction already 1) warn and hit here when any target was found.
            // Slower ones are driven by FixedUpdate.
            if (targets.Count > 0 && fraction >= 1) {
                SendFaceWarning();
                Hit();
            }
        }

        public override bool MarkTargets() {
            // This replaces targets and targetPosition. A random roll here consumes game random
            // numbers and may record a unit as previously targeted.
            GenerateTargets();
            return targets.Count > 0;
        }

        void SendFaceWarning() {
            if (!hasSentFaceWarning) {
                bool hitPlayer = false;

                hasSentFaceWarning = true;
                foreach (Vector2i target in targets) {
                    // The 0.2 of progress left after the 0.8 threshold is divided by the per-step
                    // gain speed*0.1 to give steps, then multiplied by Time.deltaTime. For
                    // example, speed 4 gives half a frame's time.
                    float timeUntilHit = 0.2f / (skill.definition.speed * 0.1f) * Time.deltaTime;
                    // Rows at or past the grid height are the baseline. They send one warning with
                    // no unit, however many baseline squares are targeted.
                    if (target.y >= targetBoard.unitGrid.size.y) {
                        if (!hitPlayer) {
                            gameEvents.SkillAboutToHit(skill, null, timeUntilHit, GetPosition());
                            hitPlayer = true;
                        }
                    } else {
                        Unit unitSlot = targetBoard.GetUnit(target);
                        // Only non-ethereal units standing on a target square are warned.
                        if (unitSlot != null && !unitSlot.IsEthereal()) {
                            gameEvents.SkillAboutToHit(skill, unitSlot, timeUntilHit, GetPosition());
                        }
                    }
                }
            }
        }

        public override void FixedUpdate() {
            // onDone is raised on every step in which IsDone holds, not just the first.
            if (IsDone()) {
                onDone();
            }

            if (isStarted && targets.Count > 0 && fraction < 1) {
                // Speed 3 adds 0.3 per step: 0.3, 0.6, 0.9 (warnings sent), then 1.0 and the hit.
                // The hit lands in the same step that fraction reaches 1, and onDone follows on
                // the next step.
                fraction = Mathf.Min(1, fraction + skill.definition.speed * 0.1f);
                if (fraction > 0.8f) {
                    SendFaceWarning();
                }

                if (fraction >= 1) {
                    Hit();
                }
            }
        }

        void Hit() {
            skill.OnHit(targets, targetBoard);
            onHit();
        }

        void GenerateTargets() {
            // After the first call with an override set, targets is the skill's overrideTargets
            // list. The guard keeps later calls from emptying that list.
            if (targets != skill.properties.overrideTargets) {
                targets.Clear();
            }
            targets = skill.properties.overrideTargets != null
                ? skill.properties.overrideTargets
                : GenerateTargets(definition, size, targetBoard, startCoords, startSide, skill.skill.previouslyTargetedUnits);
            // targetPosition is the centre of the chosen squares in game space on the target
            // board's side.
            targetPosition = GetTargetCenter(targets, targetBoard.side);
        }

        /// <summary>
        /// Averages the game positions of the squares, so squares at game x 1 and 3 give x 2. An
        /// empty list gives the zero vector.
        /// </summary>
        public static Vector2 GetTargetCenter(List<Vector2i> targets, Side targetSide) {
            Vector2 center = new Vector2();
            if (targets.Count > 0) {
                foreach (Vector2i target in targets) {
                    Vector2 targetPos = CoordinateConverter.BoardToGame(target, targetSide);
                    center.x += targetPos.x;
                    center.y += targetPos.y;
                }

                center.x /= targets.Count;
                center.y /= targets.Count;
            }

            return center;
        }

        public static List<Vector2i> GenerateTargets(RandomSkillTargeterDefinition definition, Vector2i size, GameLogic.Board.Board targetBoard, Vector2i startCoords, Side originSide,
            List<Unit> previouslyTargeted) {
            // random picks a roll over the board. Otherwise the search looks for the nearest
            // reachable target.
            return definition.random
                ? GenerateRandomPosition(definition, startCoords, targetBoard, size, originSide, previouslyTargeted)
                : GenerateTargetPosition(definition, startCoords, targetBoard, size, originSide, previouslyTargeted);
        }

        /// <summary>
        /// Walks the size rectangle row by row from the top-left anchor target. Squares whose unit
        /// is already in the area are skipped unless multiple hits per unit are allowed.
        /// </summary>
        private static List<Vector2i> ExpandTarget(Vector2i target, Vector2i size, GameLogic.Board.Board targetBoard, bool allowMultipleTargetsOnSingleUnit) {
            List<Vector2i> targetSquares = new List<Vector2i>();
            worker.Clear();
            bool hasTargetedUnderground = false;
            for (int y = 0; y < size.y; y++) {
                for (int x = 0; x < size.x; x++) {
                    Vector2i pos = new Vector2i(target.x + x, target.y + y);
                    Unit unit = targetBoard.GetUnit(pos);
                    // With size.x 2 and a 2-wide unit at (3,0) and (4,0) returned for both
                    // squares, only (3,0) is kept unless allowMultipleTargetsOnSingleUnit is set.
                    if ((unit == null || !worker.Contains(unit) || allowMultipleTargetsOnSingleUnit) && !hasTargetedUnderground) {
                        targetSquares.Add(pos);
                        if (unit != null) {
                            worker.Add(unit);
                        }

                        // Once a square at or past the grid height is added, no further squares
                        // are taken. With grid height 5, size 2x1 and anchor (2,5), only (2,5) is
                        // returned.
                        if (target.y + y >= targetBoard.unitGrid.size.y) {
                            hasTargetedUnderground = true;
                        }
                    }
                }
            }

            return targetSquares;
        }

        /// <summary>
        /// Keeps the index of the highest GetStrength, with ties going to the earliest unit. The
        /// list must not be empty; it is only called when Count &gt; 0.
        /// </summary>
        private static Unit GetStrongestUnit(List<Unit> units) {
            int highestHp = 0;
            for (int i = 0; i < units.Count; i++) {
                if (units[i].GetStrength() > units[highestHp].GetStrength()) {
                    highestHp = i;
                }
            }

            return units[highestHp];
        }

        private static List<Vector2i> GenerateRandomPosition(RandomSkillTargeterDefinition definition, Vector2i startCoords, GameLogic.Board.Board targetBoard, Vector2i size, Side originSide,
            List<Unit> previouslyTargeted) {
            // An x of -1 means no target was chosen, and the method returns an empty list.
            Vector2i newTarget = new Vector2i(-1, -1);
            // Picks any square that keeps the size inside the grid, and may include the baseline
            // row. It rerolls only when canHitStartPoint is not set and the roll lands on the
            // caster's own square.
            if (definition.canHitNothing) {
                do {
                    // With width 5 and size.x 2, Next(4) gives columns 0–3. With height 5, size.y
                    // 1 and baseline allowed, Next(6) gives rows 0–5, where row 5 is the baseline.
                    newTarget = new Vector2i(definition.sameColumnOnly ? startCoords.x : targetBoard.GetGameRandom().Next(targetBoard.unitGrid.size.x - size.x + 1),
                        targetBoard.GetGameRandom().Next(targetBoard.unitGrid.size.y + (definition.canHitBaseline ? 1 : 0) - size.y + 1));
                } while (!definition.canHitStartPoint && originSide == targetBoard.side && newTarget == startCoords);
            } else {
                List<Unit> units = targetBoard.unitGrid.GetAllUnitsSnapshot();
                // Lets each later restore step put back the full unit list when a filter has
                // removed every unit.
                bool boardHadUnits = units.Count > 0;
                if (definition.mustHitStunnable) {
                    // Each removal is followed by i-- so the unit shifted into slot i is checked
                    // too.
                    for (int i = 0; i < units.Count; i++) {
                        if (!units[i].IsStunnable()) {
                            units.RemoveAt(i);
                            i--;
                        }
                    }
                }

                if (definition.mustHitAttacking) {
                    for (int i = 0; i < units.Count; i++) {
                        if (!units[i].IsChargingAttack()) {
                            units.RemoveAt(i);
                            i--;
                        }
                    }
                }

                // A restore takes a fresh snapshot, which undoes every earlier filter, not only
                // the last one.
                if (boardHadUnits && units.Count == 0) {
                    units = targetBoard.unitGrid.GetAllUnitsSnapshot();
                }

                if (definition.uniqueTargets && previouslyTargeted != null) {
                    for (int i = 0; i < units.Count; i++) {
                        if (previouslyTargeted.Contains(units[i])) {
                            units.RemoveAt(i);
                            i--;
                        }
                    }
                }

                if (boardHadUnits && units.Count == 0) {
                    units = targetBoard.unitGrid.GetAllUnitsSnapshot();
                }

                // Do not target dummy (target dummy takes no damage)
                for (int i = 0; i < units.Count; i++) {
                    if (units[i].unitState.doesNotTakeDamage) {
                        units.RemoveAt(i);
                        i--;
                    }
                }

                if (boardHadUnits && units.Count == 0) {
                    units = targetBoard.unitGrid.GetAllUnitsSnapshot();
                }

                // Remove caster
                if (!definition.canHitStartPoint) {
                    for (int i = 0; i < units.Count; i++) {
                        if (originSide == units[i].board.side && units[i].GetPosition() == startCoords) {
                            units.RemoveAt(i);
                            i--;
                        }
                    }
                }

                // The caster, column and dying filters below have no restore step, so the list can
                // end up empty.
                if (definition.sameColumnOnly) {
                    for (int i = 0; i < units.Count; i++) {
                        if (units[i].GetPosition().x != startCoords.x) {
                            units.RemoveAt(i);
                            i--;
                        }
                    }
                }


                // Do not target dying and dead units
                for (int i = 0; i < units.Count; i++) {
                    if (units[i].IsDying() || units[i].IsDead()) {
                        units.RemoveAt(i);
                        i--;
                    }
                }

                if (units.Count > 0) {
                    // The roll is drawn even when targetStrongest overrides it, so the game random
                    // advances the same way in both cases.
                    int random = targetBoard.GetGameRandom().Next(units.Count);
                    Unit unit = units[random];

                    if (definition.targetStrongest) {
                        unit = GetStrongestUnit(units);
                    }

                    newTarget = unit.GetPosition();
                    // Integer division aims at the middle column. A unit 3 wide at x 1 gives
                    // anchor 2, while a unit 2 wide keeps its x.
                    newTarget.x += (unit.size.x - 1) / 2;
                    // Shifts the area left when it would pass the right edge. With width 5, anchor
                    // 4 and size.x 2, the anchor becomes 3.
                    if (newTarget.x + size.x > targetBoard.unitGrid.size.x) {
                        newTarget.x -= size.x - 1;
                    }

                    // With the baseline allowed, there is a 1 in 5 chance of moving to the
                    // baseline row. With height 5 this is row 5 for size.y 1, or row 4 for size.y
                    // 2. The unit is cleared so it is not recorded.
                    if (definition.canHitBaseline && targetBoard.GetGameRandom().Next(5) == 0) {
                        unit = null;
                        newTarget.y = targetBoard.unitGrid.size.y - size.y + 1;
                    }

                    // Add target unit to previously targeted list
                    if (unit != null && previouslyTargeted != null) {
                        previouslyTargeted.Add(unit);
                    }
                } else if (definition.canHitBaseline) {
                    newTarget.y = targetBoard.unitGrid.size.y - size.y + 1;
                    newTarget.x = targetBoard.GetGameRandom().Next(targetBoard.unitGrid.size.x - size.x + 1);
                }
            }

            return newTarget.x >= 0 ? ExpandTarget(newTarget, size, targetBoard, definition.allowMultipleTargetsOnSingleUnit) : new List<Vector2i>();
        }

        /// <summary>
        /// Looks for the nearest squares with a reachable unit or the baseline. If a stunnable-only
        /// search finds nothing, it retries without that rule. It then picks one of the tied
        /// squares at random and expands it to the area.
        /// </summary>
        private static List<Vector2i> GenerateTargetPosition(RandomSkillTargeterDefinition definition, Vector2i startCoords, GameLogic.Board.Board targetBoard, Vector2i size, Side originSide,
            List<Unit> previouslyTargeted) {
            List<Vector2i> potentialTargets = new List<Vector2i>();
            bool hasToBeStunnable = definition.mustHitStunnable;

            GeneratePotentialTargets(ref potentialTargets, hasToBeStunnable, definition, startCoords, targetBoard, size, originSide, previouslyTargeted);
            if (potentialTargets.Count == 0) {
                if (hasToBeStunnable) {
                    GeneratePotentialTargets(ref potentialTargets, false, definition, startCoords, targetBoard, size, originSide, previouslyTargeted);
                }

                if (potentialTargets.Count == 0) {
                    return new List<Vector2i>();
                }
            }

            int targetIndex = 0;
            if (potentialTargets.Count > 1) {
                targetIndex = targetBoard.GetGameRandom().Next(0, potentialTargets.Count);
            }

            // Only the unit on the anchor square is recorded. Here previouslyTargeted excludes
            // units whenever it is non-null, whether or not uniqueTargets is set.
            Unit targetUnit = targetBoard.GetUnit(potentialTargets[targetIndex]);
            if (previouslyTargeted != null && targetUnit) {
                previouslyTargeted.Add(targetUnit);
            }

            return ExpandTarget(potentialTargets[targetIndex], size, targetBoard, definition.allowMultipleTargetsOnSingleUnit);
        }

        static void GeneratePotentialTargets(ref List<Vector2i> potentialTargets, bool hasToBeStunnable, RandomSkillTargeterDefinition definition, Vector2i startCoords,
            GameLogic.Board.Board targetBoard, Vector2i size, Side originSide, List<Unit> previouslyTargeted) {
            Vector2i dDistance = new Vector2i();
            Vector2i boardCoords = startCoords;
            // When aiming at the other board, the origin sits at row -1, just before row 0, so
            // distances are measured from that edge.
            boardCoords.y = targetBoard.side == originSide ? boardCoords.y : -1;
            for (int x = 0; x < targetBoard.unitGrid.size.x; x++) {
                if (definition.sameColumnOnly && x != startCoords.x) {
                    continue;
                }

                dDistance.x = System.Math.Abs(x - boardCoords.x);

                // The row range matches the random roll: rows 0 up to height - size.y, plus one
                // more row when the baseline is allowed.
                for (int y = definition.cantGoBack ? boardCoords.y : 0; y < targetBoard.unitGrid.size.y + (definition.canHitBaseline ? 1 : 0) - size.y + 1; y++) {
                    dDistance.y = System.Math.Abs(y - boardCoords.y);

                    // The origin square itself is never a candidate.
                    if (dDistance.x == 0 && dDistance.y == 0) {
                        continue;
                    }

                    if (definition.canHitNothing) {
                        // canHitNothing accepts every square within one column and one row of the
                        // origin, diagonals included, without looking for units or applying the
                        // nearest-distance filter.
                        if (dDistance.x <= 1 && dDistance.y <= 1) {
                            potentialTargets.Add(new Vector2i(x, y));
                        }
                    } else {
                        // Scans the size.x columns from x in row y. The first unit that is not
                        // excluded makes (x, y) a candidate.
                        for (int c = 0; c < size.x; ++c) {
                            Unit unit = targetBoard.GetUnit(x + c, y);
                            if (unit != null && (previouslyTargeted == null || !previouslyTargeted.Contains(unit))) {
                                // An ethereal unit, or a non-stunnable one when stunnability is
                                // required, is passed over. continue also skips the baseline test
                                // for that column.
                                if (unit.IsEthereal() || (hasToBeStunnable && !unit.IsStunnable())) {
                                    continue;
                                }

                                AddIfShortestDistance(ref potentialTargets, x, y, boardCoords);
                                break;
                            }

                            // An area whose bottom row reaches the baseline is a candidate even
                            // with no unit in it.
                            if (y + size.y - 1 >= targetBoard.unitGrid.size.y) {
                                AddIfShortestDistance(ref potentialTargets, x, y, boardCoords);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the squares at the smallest Manhattan distance from origin. Every kept entry
        /// shares that distance, so checking the first entry is enough. From origin (2,-1), a
        /// stored (1,0) at distance 2 is replaced by (2,0) at distance 1, and a later (3,0) at
        /// distance 2 is ignored.
        /// </summary>
        private static void AddIfShortestDistance(ref List<Vector2i> potentialTargets, int x, int y, Vector2i origin) {
            if (potentialTargets.Count > 0) {
                int boundsShortestDistance = System.Math.Abs(potentialTargets[0].x - origin.x) + System.Math.Abs(potentialTargets[0].y - origin.y);
                int currentDistance = System.Math.Abs(x - origin.x) + System.Math.Abs(y - origin.y);

                if (currentDistance < boundsShortestDistance) {
                    potentialTargets.Clear();
                    potentialTargets.Add(new Vector2i(x, y));
                } else if (currentDistance == boundsShortestDistance) {
                    potentialTargets.Add(new Vector2i(x, y));
                }
            } else {
                potentialTargets.Add(new Vector2i(x, y));
            }
        }

        public override bool IsDone() {
            // Finished once started and either the hit has happened or no targets were found.
            return isStarted && (fraction >= 1 || targets.Count == 0);
        }
    }
}
