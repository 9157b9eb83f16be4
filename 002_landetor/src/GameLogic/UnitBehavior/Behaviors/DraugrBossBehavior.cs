/*
 * Drives a Draugr boss that teleports around its own board and, on a repeating attack turn, spawns
 * ice walls and wakes inactive spawn points. The constructor reads rank and optional jump bounds
 * from the unit's instance data, picks the first teleport target and records every spawner slot
 * that is inactive at that moment. Each end of turn, unless the unit was stunned at turn start, it
 * advances a teleport count and an attack cycle. FixedUpdate keeps the move-target hint in step
 * with the next teleport position. When the player board's HP reaches zero it clears the hint and
 * kills itself; Destroy unhooks that event.
 */
using System.Collections.Generic;
using landetor.Game;
using landetor.Game.Behavior;
using landetor.Game.Board;
using landetor.Game.Events;
using landetor.Game.Skills;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Core;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Board.Unit;

using System;
using landetor.Game.Skills.Logic;
using landetor.Game.Skills.Logic.SkillBehaviors;
using UnityEngine;
using Object = UnityEngine.Object;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    public class DraugrBossBehavior : UnitBehavior
    {
        private readonly Unit unit;
        private readonly GameEvents gameEvents;
        private readonly Board.Board myBoard;

        private Vector2i nextTeleport;
        /// <summary>
        /// Keys read here are "rank", "moveMinX", "moveMinY", "moveMaxX" and "moveMaxY"; each is
        /// optional.
        /// </summary>
        private Dictionary<string, int> instanceDataInts;

        /// <summary>
        /// Counts end turns that were not skipped by a stun; a teleport happens whenever it is a
        /// multiple of teleportInterval.
        /// </summary>
        private int teleportTurn;
        /// <summary>
        /// Cycles from 0 up to attackInterval - 1; the attack runs when it is 0, so the first
        /// unstunned end turn already attacks.
        /// </summary>
        private int attackTurn;

        /// <summary>
        /// Snapshot taken at turn start, so a stun applied later in the same turn does not skip
        /// this turn's end step.
        /// </summary>
        private bool stunned;
        private Vector2i moveMin;
        private Vector2i moveMax;
        private int rank;
        private Vector2i unitSize;
        /// <summary>
        /// Slots are removed as they are enabled, so each spawner is woken at most once.
        /// </summary>
        private List<Vector2i> spawners;
        /// <summary>
        /// The position whose hint is on screen; UpdateHint compares it against nextTeleport to
        /// decide when to redraw.
        /// </summary>
        private Vector2i previousTeleport = new Vector2i();
        private bool showingTarget;

        public DraugrBossBehavior(DraugrBossBehaviorDefinition definition, Unit unit, GameEvents gameEvents) : base(definition, unit)
        {
            this.unit = unit;
            this.gameEvents = gameEvents;
            unitSize = unit.size;
            myBoard = unit.board;

            instanceDataInts = parentUnit.instanceData.GetInts();
            // A missing key gives rank 0; StepEndTurn treats ranks 0, 1 and 2 differently.
            rank = instanceDataInts.ContainsKey("rank") ? instanceDataInts["rank"] : 0;

            spawners = new List<Vector2i>();
            moveMin = new Vector2i(0, 0);
            // Default jump range is every spot where the whole unit fits on the grid; instance data can narrow each bound.
            moveMax = new Vector2i(myBoard.unitGrid.size.x - unitSize.x, myBoard.unitGrid.size.y - unitSize.y);
            // Bounds must be set before GenerateTeleportPos draws from them, and AddSpawners must
            // run before any attack turn reads the list.
            GetOptionalJumpConstraints();
            GenerateTeleportPos();
            AddSpawners();

            gameEvents.onBoardHpZero += OnBoardHpZero;
            parentUnit.listener.SetUnitStatusMode(Game.Board.UnitStatus.DisplayMode.SpellPower);
        }
        /// <summary>
        /// Trigger hash fired when the boss appears and when rank 2 wakes at least one spawn point.
        /// </summary>
        private static readonly int summon = Animator.StringToHash("Custom1");

        private DraugrBossBehaviorDefinition definition
        {
            get { return (DraugrBossBehaviorDefinition) baseDefinition; }
        }
        public override void OnSpawnedAndStill()
        {
            parentUnit.listener.Trigger(summon);
        }
        /// <summary>
        /// Only the player board's HP reaching zero ends the boss; the hint is removed first so no
        /// marker outlives it.
        /// </summary>
        private void OnBoardHpZero(Board.Board board)
        {
            if (board.side == Side.Player)
            {
                RemoveTarget();
                unit.Kill();
            }
        }

        /// <summary>
        /// Scans the whole grid for slots whose definition marks them as spawners and whose spawner
        /// is currently inactive.
        /// </summary>
        private void AddSpawners()
        {
            for (int i = 0; i < myBoard.unitGrid.size.x; i++)
            {
                for (int j = 0; j < myBoard.unitGrid.size.y; j++)
                {
                    var slot = myBoard.unitGrid[i, j];
                    if (slot.definition.spawner.IsSpawner() && !slot.spawner.spawnerState.active) {
                        spawners.Add(new Vector2i(i, j));
                    }
                }
            }
        }
        public override void Destroy()
        {
            gameEvents.onBoardHpZero -= OnBoardHpZero;
        }

        /// <summary>
        /// Each key overrides one bound independently. Bounds are inclusive, since
        /// GenerateTeleportPos adds 1 to the maximum; e.g. grid width 8 and unit width 2 give
        /// default x from 0 to 6.
        /// </summary>
        private void GetOptionalJumpConstraints()
        {
            if (instanceDataInts.ContainsKey("moveMinX"))
            {
                moveMin.x = instanceDataInts["moveMinX"];
            }
            if (instanceDataInts.ContainsKey("moveMinY"))
            {
                moveMin.y = instanceDataInts["moveMinY"];
            }
            if (instanceDataInts.ContainsKey("moveMaxX"))
            {
                moveMax.x = instanceDataInts["moveMaxX"];
            }
            if (instanceDataInts.ContainsKey("moveMaxY"))
            {
                moveMax.y = instanceDataInts["moveMaxY"];
            }
        }

        public override void StepStartTurn()
        {
            stunned = parentUnit.IsStunned();
        }
        public override void FixedUpdate()
        {
            UpdateHint();
        }

        /// <summary>
        /// Redraws only when the target changed; the old marker is removed while previousTeleport
        /// still holds its position.
        /// </summary>
        private void UpdateHint()
        {
            if (previousTeleport != nextTeleport) {
                if (showingTarget) {
                    RemoveTarget();
                }

                previousTeleport = nextTeleport;
                showingTarget = true;
                ViewEvents.AddTarget(TargetType.MoveTarget, nextTeleport, unitSize, myBoard.side);
            }
        }

        /// <summary>
        /// Removes the marker at previousTeleport, which is the position last shown, not
        /// necessarily nextTeleport.
        /// </summary>
        private void RemoveTarget()
        {
            showingTarget = false;
            ViewEvents.RemoveTarget(previousTeleport, myBoard.side);
        }


        /// <summary>
        /// A stun skips the whole step, so neither the teleport count nor the attack cycle
        /// advances.
        /// </summary>
        public override void StepEndTurn()
        {
            if (stunned)
            {
                return;
            }

            teleportTurn++;
            // With teleportInterval 3, teleports happen on the 3rd, 6th, 9th... unstunned end
            // turns.
            if (teleportTurn % definition.teleportInterval == 0)
            {
                // A new target is drawn right after the move; FixedUpdate then moves the hint to
                // it.
                parentUnit.board.MoveUnit(parentUnit.GetPosition(), nextTeleport);
                GenerateTeleportPos();
            }

            // With attackInterval 3 the cycle runs 0, 1, 2, 0, so attacks happen on the 1st, 4th,
            // 7th... unstunned end turns; with 1 it attacks every turn.
            if (attackTurn == 0)
            {
                // Spawn unit
                if (definition.attackUnit != null)
                {
                    // Ranks 1 and 2 place up to two ice walls on the row below the boss, at its x
                    // and x + 1, each only where no unit stands.
                    if (rank == 1 || rank == 2)
                    {
                        // Example with default values: rank 1 on a non-Easy level gives 1 + 2 = 3;
                        // rank 2 on Easy gives 3.
                        int strengthBonus = (rank == 1) ? definition.rank2IceWallStrength : definition.rank3IceWallStrength;
                        strengthBonus = (myBoard.GetDifficulty() != Difficulty.Easy) ? strengthBonus + definition.hardLevelIceWallBonus : strengthBonus;
                        var pos = parentUnit.GetPosition();
                        pos.y--;
                        if (myBoard.GetUnit(pos) == null)
                        {
                            Unit unit = myBoard.SpawnUnit(pos, definition.attackUnit, parentUnit.unitState.level);
                            unit.SetStrength(strengthBonus);
                        }

                        pos.x++;
                        if (myBoard.GetUnit(pos) == null)
                        {
                            Unit unit = myBoard.SpawnUnit(pos, definition.attackUnit, parentUnit.unitState.level);
                            unit.SetStrength(strengthBonus);
                        }
                    }
                }


                // Ranks 0 and 1 wake every remaining spawner on the first attack turn; the list is
                // then empty, so later attacks change nothing here.
                if (rank == 0 || rank == 1)
                {
                    EnableAllSpawnPoints();
                }

                if (rank == 2)
                {
                    bool anyEnabled = false;
                    // Up to nofSpawnPointsToEnable spawn points are enabled per attack turn.
                    for (int i = 0; i < definition.nofSpawnPointsToEnable; i++)
                    {
                        // The call comes before || so it runs on every pass; reversing the
                        // operands would stop enabling after the first success.
                        anyEnabled = EnableRandomSpawnPoint() || anyEnabled;
                    }

                    // The summon animation plays only if at least one spawner was actually woken.
                    if (anyEnabled)
                    {
                        parentUnit.listener.Trigger(summon);
                    }
                }
            }

            attackTurn++;
            if (attackTurn == definition.attackInterval) {
                attackTurn = 0;
            }
        }

        private void EnableAllSpawnPoints()
        {
            if (spawners.Count == 0)
            {
                return;
            }

            // Walking backwards lets RemoveAt drop entries without shifting those not yet visited.
            for (int i = spawners.Count - 1; i >= 0; i--) {
                var pos = spawners[i];
                var slot = myBoard.unitGrid[pos.x, pos.y];
                slot.spawner.spawnerState.active = true;
                spawners.RemoveAt(i);
            }
        }
        private bool EnableRandomSpawnPoint()
        {
            if(spawners.Count == 0) {
                return false;
            }

            // The chosen slot is removed from the list so it can't be picked again.
            var index = myBoard.GetGameRandom().Next(spawners.Count);
            var pos = spawners[index];
            var slot = myBoard.unitGrid[pos.x, pos.y];
            slot.spawner.spawnerState.active = true;
            spawners.RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Redraws the target until its x is at least two columns from the current x; y is not
        /// constrained. Example: current x 3 rejects x values 2, 3 and 4.
        /// </summary>
        private void GenerateTeleportPos()
        {
            Vector2i unitPos;
            int width;
            
            do {
                nextTeleport = new Vector2i(parentUnit.GetGameRandom().Next(moveMin.x, moveMax.x + 1),
                    parentUnit.GetGameRandom().Next(moveMin.y, moveMax.y + 1));

                width = nextTeleport.x;
                unitPos = parentUnit.GetPosition();
            } while (Math.Abs(width - unitPos.x) < 2);
        }
    }
}
