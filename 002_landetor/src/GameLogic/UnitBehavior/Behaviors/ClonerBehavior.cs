/*
 * Makes a unit spawn copies of a configured type beside itself after it attacks. At its first turn
 * start after settling, and after each attack, it picks a random free, non-void neighbouring cell,
 * reserves it in a point list kept in the board's custom data, and shows a move marker there. At
 * turn end, if the unit attacked while not stunned, it spawns the configured unit in that cell
 * with the cloner's level, config and strength, picking again if the cell is now taken. It then
 * releases the reservation. FixedUpdate keeps the marker in step with the chosen cell and stun
 * state.
 */
using System;
using System.Collections.Generic;
using landetor.Game;
using landetor.Game.Behavior;
using landetor.Game.Skills.Logic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.UserProgress;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    public class ClonerBehavior : UnitBehavior
    {
        private readonly Board.Board myBoard;
        /// <summary>
        /// (-1,-1) means no slot is chosen; the marker code tests x &gt;= 0.
        /// </summary>
        private Vector2i mySpawnSlot = new Vector2i(-1, -1);
        /// <summary>
        /// Cell the marker was last drawn for; it starts at (0,0), so it differs from the unset
        /// (-1,-1) slot on the first update.
        /// </summary>
        private Vector2i previousSpawnSlot = new Vector2i();
        private bool foundSlotToSpawn;
        /// <summary>
        /// Set once the unit has spawned and stopped, so the first slot is chosen at the next turn
        /// start.
        /// </summary>
        private bool startTurn;
        /// <summary>
        /// Fetched by a fixed key from the board's custom data, so cloners on the same board read
        /// and write one reservation list and avoid picking the same cell.
        /// </summary>
        private List<Vector2i> usedPositions;
        private bool stunned;
        private bool attackedLastTurn;
        private readonly ClonerBehaviorDefinition definition;
        private bool showingTarget;

        public ClonerBehavior(ClonerBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
            this.definition = definition;
            myBoard = unit.board;
            usedPositions = myBoard.customData.GetOrCreatePointList("PointsAboutToBeOccupied");
        }

        public override void OnSpawnedAndStill()
        {
            startTurn = true;
        }

        public override void StepStartTurn()
        {
            // A slot is picked only on the first turn or after an attack, so a waiting unit keeps
            // its reservation across turns.
            if (attackedLastTurn || startTurn)
            {
                var position = new Vector2i(-1, -1);
                if (FindFreeAdjacentSlot(ref position))
                {
                    mySpawnSlot = position;
                    // Reserved at once, so a cloner choosing later this turn skips the cell.
                    usedPositions.Add(mySpawnSlot);
                    foundSlotToSpawn = true;
                }
                else
                {
                    // On failure the search has set position to (-1,-1) and cleared
                    // foundSlotToSpawn, so no spawn is pending and the marker hides.
                    mySpawnSlot = position;
                }

                attackedLastTurn = false;
                startTurn = false;
            }
        }

        public override void OnAttackDone(Skill skill)
        {
            attackedLastTurn = true;
        }

        public override void FixedUpdate()
        {
            UpdateHint();
        }
        
        private void UpdateHint()
        {
            // A changed slot replaces the marker: it removes the one at previousSpawnSlot, then
            // draws the new one only if the slot is valid.
            if (previousSpawnSlot != mySpawnSlot)
            {
                if (showingTarget)
                {
                    RemoveTarget();
                }

                previousSpawnSlot = mySpawnSlot;

                var show = mySpawnSlot.x >= 0;
                if (show)
                {
                    showingTarget = true;
                    Game.Events.ViewEvents.AddTarget(Game.Board.TargetType.MoveTarget, mySpawnSlot, parentUnit.size, myBoard.side);
                }
            }
            else if (showingTarget && parentUnit.IsStunned())
            {
                // While the unit is stunned the marker is hidden, but the slot stays reserved;
                // stunned records that the marker must come back.
                stunned = true;
                RemoveTarget();
            }
            else if (stunned && !parentUnit.IsStunned())
            {
                // When the stun ends, the marker for the unchanged slot is restored.
                stunned = false;

                if (mySpawnSlot.x >= 0)
                {
                    showingTarget = true;
                    Game.Events.ViewEvents.AddTarget(Game.Board.TargetType.MoveTarget, mySpawnSlot, parentUnit.size, myBoard.side);
                }
            }
        }
        
        private void RemoveTarget()
        {
            showingTarget = false;
            Game.Events.ViewEvents.RemoveTarget(previousSpawnSlot, myBoard.side);
        }

        /// <summary>
        /// Scans the 3x3 block around the unit, clipped to the board edges. It keeps cells with no
        /// unit that aren't void, aren't the unit's own cell and aren't reserved, then picks one
        /// with the game random. Example: a unit at (0,2) on a 5x5 board scans x 0..1 and y 1..3,
        /// six cells including its own.
        /// </summary>
        private bool FindFreeAdjacentSlot(ref Vector2i point)
        {
            var availableOffsets = new List<Vector2i>();
            var currentPosition = parentUnit.GetPosition();
            var boardSize = myBoard.unitGrid.size;
            
            int startX = Math.Max(0, currentPosition.x - 1);
            int endX = Math.Min(boardSize.x - 1, currentPosition.x + 1);
            int startY = Math.Max(0, currentPosition.y - 1);
            int endY = Math.Min(boardSize.y - 1, currentPosition.y + 1);
            
            for (int x = startX; x <= endX; x++)
            {
                for (int y = startY; y <= endY; y++)
                {
                    var unitInSlot = myBoard.GetUnit(new Vector2i(x, y));
                    var slot = myBoard.unitGrid[x, y];
                    if (unitInSlot == null && !slot.IsVoid() && new Vector2i(x, y) != currentPosition && !usedPositions.Contains(new Vector2i(x, y)))
                    {
                        availableOffsets.Add(new Vector2i(x, y));
                    }
                }
            }
            
            if (availableOffsets.Count > 0)
            {
                var random = parentUnit.GetGameRandom();
                // The modulo maps the random number onto an index in the candidate list.
                point = availableOffsets[random.Next() % availableOffsets.Count];
                return true;
            }
            
            // A failed search also clears foundSlotToSpawn, which cancels any pending spawn.
            foundSlotToSpawn = false;
            point = new Vector2i(-1, -1);
            return  false;
        }

        public override void StepEndTurn()
        {
            // Spawning needs all three: the unit isn't stunned, it attacked this turn, and a slot
            // was found.
            if (!parentUnit.IsStunned() && parentUnit.AttackedThisTurn() && foundSlotToSpawn)
            {
                var unit = myBoard.GetUnit(mySpawnSlot); 
                // If another unit entered the reserved cell, a fresh neighbour is searched; the
                // spawn is abandoned when none is free.
                if (unit != null)
                {
                    var foundSlot = FindFreeAdjacentSlot(ref mySpawnSlot); 
                    
                    if (!foundSlot)
                    {
                        mySpawnSlot = new Vector2i(-1, -1);
                        foundSlotToSpawn = false;
                        return;
                    }
                }

                // The copy gets the cloner's level, unit config and current strength, and its view
                // is told the strength.
                var spawnedUnit = myBoard.SpawnUnit(mySpawnSlot, definition.attackUnit, parentUnit.unitState.level, parentUnit.unitConfig, false);
                spawnedUnit.SetStrength(parentUnit.GetStrength());
                spawnedUnit.listener.OnSetStrength(spawnedUnit.GetStrength());
                // Releases the reservation and clears the slot; OnAttackDone set attackedLastTurn,
                // so the next turn start picks again.
                usedPositions.Remove(mySpawnSlot);
                mySpawnSlot = new Vector2i(-1, -1);
                foundSlotToSpawn = false;
            }
        }

        /// <summary>
        /// Removes the marker and frees this unit's reservation, so other cloners can use the cell.
        /// </summary>
        public override void Destroy()
        {
            RemoveTarget();
            if (usedPositions.Contains(mySpawnSlot))
            {
                usedPositions.Remove(mySpawnSlot);
            }
        }
    }
}
