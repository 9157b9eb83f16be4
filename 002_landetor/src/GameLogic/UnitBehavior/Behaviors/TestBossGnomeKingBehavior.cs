/*
 * Runs the gnome king boss against the player's board. On each non-stunned turn from rank 1 up it
 * casts its wall skill on every player-type wall, and once the start delay has passed, every
 * petrifyEveryXTurns-th turn it casts its petrify skill on randomly chosen front-most eligible
 * units while the petrified count is below its cap. At rank 2 each non-stunned turn ends by
 * voiding one random cell of the player's first row. turnCounter, advanced only on non-stunned
 * turns, drives the timing, and the unit-killed subscription made in the constructor is removed in
 * Destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using landetor.Assets.Source.Common;
using landetor.Game;
using landetor.Game.Behavior;
using landetor.Game.Events;
using landetor.Game.Skills;
using landetor.Game.Skills.Logic;
using landetor.Game.Skills.Logic.SkillBehaviors;
using landetor.GameLogic.Attacks;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    using Unit = global::landetor.GameLogic.Board.Unit;
    public class TestBossGnomeKingBehavior : UnitBehavior
    {
        private TestBossGnomeKingBehaviorDefinition definition { get { return (TestBossGnomeKingBehaviorDefinition) baseDefinition; } }

        private readonly Board.Board playerBoard;
        private readonly GameEvents gameEvents;

        private int turnCounter;

        private int petrifyEveryXTurns;

        /// <summary>
        /// 0, 1 or 2, read from instance data; 1 enables wall destruction and 2 also enables void
        /// tiles.
        /// </summary>
        private int rank;

        /// <summary>
        /// Row-0 cells of the player board not yet turned to void; a cell leaves the list once
        /// voided.
        /// </summary>
        private List<Vector2i> voidTilesToSpawn;

        public TestBossGnomeKingBehavior(TestBossGnomeKingBehaviorDefinition definition, Unit.Unit unit, GameEvents gameEvents) : base(definition, unit)
        {
            this.gameEvents = gameEvents;

            // Values of zero or less become 1 so the modulo in StepStartTurn never divides by
            // zero.
            petrifyEveryXTurns = definition.petrifyEveryXTurns <= 0 ? 1 : definition.petrifyEveryXTurns;

            RegisterGameEvents();

            // Petrify, wall and void targets are all on this other board.
            playerBoard = unit.otherBoard;

            rank = GetRank();

            CreateVoidTilesToSpawn();
        }

        private int GetRank()
        {
            // Only the presence of a key counts; rank2 wins when both keys exist.
            int result = 0;

            result = parentUnit.instanceData.GetBools().ContainsKey("rank1") ? 1 : result;
            result = parentUnit.instanceData.GetBools().ContainsKey("rank2") ? 2 : result;

            return result;
        }

        private void CreateVoidTilesToSpawn()
        {
            voidTilesToSpawn = new List<Vector2i>();
            // The y < 1 bound limits void tiles to row 0.
            for (int y = 0; y < 1; y++)
            {
                for (int x = 0; x < playerBoard.unitGrid.size.x; x++)
                {
                    voidTilesToSpawn.Add(new Vector2i(x, y));
                }
            }
        }

        private void RegisterGameEvents()
        {
            gameEvents.onUnitKilled += OnUnitKilled;
        }

        public void OnUnitKilled(Unit.Unit unit)
        {

        }

        private void SetAttackDelay(int delay)
        {
            parentUnit.unitState.stats.attackDelay = delay;
            parentUnit.listener.OnSetNumTurnsUntilAttack(delay);
        }

        public override void OnSpawnedAndStill()
        {
            base.OnSpawnedAndStill();
        }

        private void DestroyWalls()
        {
            List<Unit.Unit> playerUnits = playerBoard.unitGrid.GetAllUnitsSnapshot();

            foreach (var unit in playerUnits)
            {
                // Each player wall gets its own wallAttack aimed at its position, with the wall's
                // strength as the second SkillProperties argument.
                if (unit.type.player && unit.unitState.form == UnitForm.Wall)
                {
                    SkillProperties sp = new SkillProperties(parentUnit, unit.GetStrength(),
                                                             parentUnit.GetSpellPower(), 0f, 0f);
                    SkillData sd = new SkillData(definition.wallAttack, 0);

                    sp.overrideTargets = new List<Vector2i>();
                    sp.overrideTargets.Add(unit.GetPosition());

                    parentUnit.board.skillHelper.CreateSkill(sd, sp);
                }
            }
        }

        public override void StepStartTurn()
        {
            // Stunned turns do nothing; StepEndTurn also leaves turnCounter unchanged while
            // stunned.
            if (parentUnit.IsStunned())
                return;

            if (rank >= 1)
            {
                DestroyWalls();
            }

            bool canPetrify = turnCounter >= definition.petrificationStartDelay; ;
            // With a start delay of 2 and petrifyEveryXTurns 3, petrification happens at
            // turnCounter 2, 5, 8 and so on.
            canPetrify &= (turnCounter - definition.petrificationStartDelay) % petrifyEveryXTurns == 0;

            if (canPetrify)
            {
                for (int i = 0; i < definition.nofPetrificationsPerTurn; i++)
                {
                    PetrifyUnit();
                }
            }
        }

        private bool IsInExcludeList(Unit.Unit unit)
        {
            // With a null or empty list nothing is excluded, walls included; otherwise walls are
            // excluded along with the listed types.
            if (definition.excludeUnitList != null && definition.excludeUnitList.Count > 0)
            {
                for (int i = 0; i < definition.excludeUnitList.Count; i++)
                {
                    if (unit.unitState.type == definition.excludeUnitList[i] || unit.unitState.form == UnitForm.Wall)
                        return true;
                }
            }

            return false;
        }

        private void PetrifyUnit()
        {
            // Each call recounts the petrified units first and does nothing at or above the cap.
            if (HasSpawnedMaxedNofUnits())
                return;

            Vector2i boardSize = playerBoard.unitGrid.size;

            List<Unit.Unit> columnRoots = new List<Unit.Unit>();

            for (int x = 0; x < boardSize.x; x++)
            {
                // Scans each column from row 0 downward; the break follows only an accepted unit,
                // so a wall, charging or excluded unit in front lets a deeper one in that column
                // be picked.
                for (int y = 0; y < boardSize.y; y++)
                {
                    Unit.Unit unit = playerBoard.GetUnit(x, y);

                    // Contains stops a unit found in several columns from being added twice.
                    if (unit != null && unit.unitState.form != UnitForm.Wall && !columnRoots.Contains(unit) && !unit.IsChargingAttack() && !IsInExcludeList(unit))
                    {
                        columnRoots.Add(unit);
                        break;
                    }
                }
            }

            if (columnRoots.Count > 0)
            {
                int index = playerBoard.GetGameRandom().Next(columnRoots.Count);

                Unit.Unit unit = columnRoots[index];

                // Cast with zero power, aimed only at the chosen unit's cell.
                SkillProperties sp = new SkillProperties(parentUnit, 0, 0, 0f, 0f);
                SkillData sd = new SkillData(definition.petrifyAttack, 0);

                sp.overrideTargets = new List<Vector2i>();
                sp.overrideTargets.Add(unit.GetPosition());

                parentUnit.board.skillHelper.CreateSkill(sd, sp);
            }
        }

        private bool HasSpawnedMaxedNofUnits()
        {
            List<Unit.Unit> playerUnits = playerBoard.unitGrid.GetAllUnitsSnapshot();

            int petrifiedUnits = 0;

            foreach (var unit in playerUnits)
            {
                if (unit.unitState.type == definition.petrifiedUnit)
                {
                    petrifiedUnits++;
                }
            }

            // With maxNofPetrifiedUnits 0 the cap is always reached, so nothing is petrified.
            if (petrifiedUnits < definition.maxNofPetrifiedUnits)
                return false;

            return true;
        }

        public override bool HandlesDamage()
        {
            return true;
        }

        public override AttackResult Damage(DamageProperties damageProperties, int source)
        {
            AttackResult result =
                AttackResult.BoardDamageAndDefaultTriggers(damageProperties, parentUnit, 1f, neutralizeDamage: true);

            return result;
        }

        public override void FixedUpdate()
        {
        }

        private void CreateVoidTile()
        {
            if (voidTilesToSpawn.Count == 0)
                return;

            int index = playerBoard.GetGameRandom().Next(0, voidTilesToSpawn.Count);

            // A unit charging its attack blocks the void this turn; the cell stays in the list and
            // can be drawn again later.
            var unit = playerBoard.GetUnit(voidTilesToSpawn[index]);

            //If there is an unit under the void tile kill it before creating the void

            if (unit != null && !unit.IsChargingAttack())
            {
                unit.Kill();
                playerBoard.RemoveUnit(unit);
                playerBoard.unitGrid[voidTilesToSpawn[index].x, voidTilesToSpawn[index].y].SetVoid(true);
                voidTilesToSpawn.RemoveAt(index);
            }
            else if (unit == null)
            {
                playerBoard.unitGrid[voidTilesToSpawn[index].x, voidTilesToSpawn[index].y].SetVoid(true);
                voidTilesToSpawn.RemoveAt(index);

            }
        }

        public override void StepEndTurn()
        {
            // Void tiles are made only at rank 2 and on non-stunned turns, at most one per turn.
            if (rank == 2 && !parentUnit.IsStunned())
            {
                CreateVoidTile();
            }

            if (!parentUnit.IsStunned())
                turnCounter++;
        }

        public override void Destroy()
        {
            // Removes the handler added in RegisterGameEvents so the event no longer calls into
            // this behavior after it is destroyed.
            gameEvents.onUnitKilled -= OnUnitKilled;

        }
    }
}
