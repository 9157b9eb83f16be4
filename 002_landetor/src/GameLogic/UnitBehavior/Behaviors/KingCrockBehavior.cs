/*
 * Teleports a unit each turn along a keypad-style move pattern and shows the next destination on
 * the board. The constructor reads the unit's instance-data ints as keypad digits, converts them
 * into offsets scaled by the unit's size, and picks the first destination. StepEndTurn moves the
 * unit there once StepStartTurn has allowed it, then picks the next destination relative to the
 * new position, cycling through the pattern. FixedUpdate shows a move target whenever the
 * destination changes, removing the previous one first.
 */
using System;
using System.Collections.Generic;
using landetor.Game.Behavior;
using landetor.Game.Board;
using landetor.Game.Events;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.GameLogic.UnitBehavior.Behaviors;
using UnityEngine;

namespace landetor.GameLogic.UnitBehavior.Behaviors
{
    [Serializable]
    public class KingCrockBehavior : UnitBehavior
    {
        /// <summary>
        /// UpdateHint compares this with nextTeleport. While the destination equals it, no new
        /// target is shown, and that includes a first destination equal to the default Vector2i.
        /// </summary>
        private Vector2i previousTeleport = new Vector2i();
        public int teleportInterval;
        public List<Vector2i> movepattern = new List<Vector2i>();

        private readonly Board.Board myBoard;
        private Vector2i nextTeleport;
        private int teleportTurn;
        private bool canMove;
        private Dictionary<string, int> instanceDataInts;
        private int currentMoveIndex;
        private bool showingTarget;

        public KingCrockBehavior(KingCrockBehaviorDefinition definition, Unit unit) : base(definition, unit)
        {
            myBoard = unit.board;
            instanceDataInts = parentUnit.instanceData.GetInts();
            if (teleportInterval == 0)
            {
                teleportInterval = 1;
            }

            if (instanceDataInts.Count > 0)
            {
                CreateMoves();
            }

            GenerateTeleportPos();
        }

        private void CreateMoves()
        {
            List<int> list = new List<int>();
            // The pattern follows the dictionary's enumeration order, which Dictionary does not
            // guarantee to match key order.
            foreach (KeyValuePair<string, int> dictionaryEntry in instanceDataInts)
            {
                list.Add(dictionaryEntry.Value);
            }

            if (list.Count > 0)
            {
                ConvertToMoves(list);
            }
        }

        private void ConvertToMoves(List<int> sequence)
        {
            movepattern.Clear();
            foreach (int i in sequence)
            {
                movepattern.Add(KeypadDigitToOffset(i));
            }
        }

        /// <summary>
        /// Keypad layout with 5 at the centre: 1-3 give y +1, 4-6 give y 0 and 7-9 give y -1, and
        /// within each group x runs -1, 0, +1. Large2x2 units move two cells per step; example: 6
        /// on a 2x2 unit gives (2,0). Digits outside 0..9 give no move.
        /// </summary>
        private Vector2i KeypadDigitToOffset(int number)
        {
            int unitSize = parentUnit.unitState.form == UnitForm.Large2x2 ? 2 : 1;
            switch (number)
            {
                    case 0:
                        return new Vector2i();
                    case 1:
                        return new Vector2i(-1, 1) * unitSize;
                    case 2:
                        return new Vector2i(0, 1) * unitSize;
                    case 3:
                        return new Vector2i(1, 1) * unitSize;
                    case 4:
                        return new Vector2i(-1, 0) * unitSize;
                    case 5:
                        return new Vector2i(0, 0) * unitSize;
                    case 6:
                        return new Vector2i(1, 0) * unitSize;
                    case 7:
                        return new Vector2i(-1, -1) * unitSize;
                    case 8:
                        return new Vector2i(0, -1) * unitSize;
                    case 9:
                        return new Vector2i(1, -1) * unitSize;
            }

            return new Vector2i();
        }

        public override void StepStartTurn()
        {
            // Allows the teleport at StepEndTurn; nothing in the code shown here sets it back to
            // false.
            canMove = true;
        }

        public override void FixedUpdate()
        {
            UpdateHint();
        }

        private void UpdateHint()
        {
            if (previousTeleport != nextTeleport)
            {
                // The old target is removed before the new one is added, so each unit shows a
                // single move target.
                if (showingTarget)
                {
                    RemoveTarget();
                }

                previousTeleport = nextTeleport;
                showingTarget = true;
                ViewEvents.AddTarget(TargetType.MoveTarget, nextTeleport, parentUnit.size, myBoard.side);
            }
        }

        private void RemoveTarget()
        {
            showingTarget = false;
            ViewEvents.RemoveTarget(previousTeleport, myBoard.side);
        }

        public override void StepEndTurn()
        {
            if (canMove)
            {
                teleportTurn = 0;
                parentUnit.board.MoveUnit(parentUnit.GetPosition(), nextTeleport, false);
                // The next destination is computed from the position after MoveUnit, so offsets
                // accumulate. Example: the pattern 6, 6 starting at x 1 goes to x 2, then x 3.
                GenerateTeleportPos();
                teleportTurn++;
            }
        }

        public override void Destroy()
        {
            // RemoveTarget uses previousTeleport, the last cell where a target was added.
            RemoveTarget();
        }

        private void GenerateTeleportPos()
        {
            if (movepattern.Count == 0)
            {
                // With an empty pattern the destination stays on the current cell, and StepEndTurn
                // still calls MoveUnit with the same from and to.
                nextTeleport = parentUnit.GetPosition();
            }
            else
            {
                // Wraps to the start; example: a pattern of 3 uses indices 0, 1, 2, 0.
                if (currentMoveIndex >= movepattern.Count)
                {
                    currentMoveIndex = 0;
                }

                nextTeleport = parentUnit.GetPosition() + movepattern[currentMoveIndex];
                currentMoveIndex++;
            }
        }
    }
}
