/*
 * Turns arrow keys, a gamepad d-pad and a few keys into a cursor over the player board that picks
 * up, drops, reinforces and deletes units through the GameCommander. Update runs PadControl each
 * frame unless the level editor is on, and PadControl handles at most one input per frame, with
 * movement checked before the action keys. The cursor lives in selectedColumn and selectedRow, and
 * the selected flag switches between choosing a unit to lift and choosing a column to drop it in.
 * Each cursor change is pushed to GameLogic through SetPickupColumn, SetPickupRow or
 * UpdateSelectionTarget.
 */
using System;
using landetor.GameLogic;
using landetor.GameLogic.Core;
using UnityEngine;

namespace landetor.Controls
{
    public class DPadInput
    {
        private readonly landetor.GameLogic.GameLogic gameLogic;
        /// <summary>
        /// Cursor column, kept between 0 and the board width minus one by SelectColumn.
        /// </summary>
        private int selectedColumn;
        private int selectedRow;
        /// <summary>
        /// True while a unit has been picked and the cursor chooses a drop column; flipped on each
        /// Enter or L press.
        /// </summary>
        private bool selected;
        /// <summary>
        /// Latch for the analog d-pad axes: each move clears it, and it is set again only when both
        /// axes read exactly zero, so holding a direction moves one step rather than one per frame.
        /// Arrow keys use GetKeyDown and do not depend on it.
        /// </summary>
        private bool flag = true;
        private readonly landetor.GameLogic.GameCommander commander;

        public DPadInput(GameCommander commander, landetor.GameLogic.GameLogic gameLogic)
        {
            this.commander = commander;
            this.gameLogic = gameLogic;
        }

        public void Update()
        {
            // Arrow keys belong to the level editor while it is on, so pad handling stops here.
            if (gameLogic.levelEditorState.enabled)
                return;

            PadControl();
        }

        private void PadControl()
        {
            //PC PAD INPUT
            if (UnityEngine.Input.GetAxis("DpadX") == 0 && UnityEngine.Input.GetAxis("DpadY") == 0)
            {
                flag = true;
            }
            // A negative DpadY counts as Up. Because of the else-if chain, Up wins over Down, Left
            // and Right when several are active in one frame.
            if (UnityEngine.Input.GetKeyDown(KeyCode.UpArrow) || ((UnityEngine.Input.GetAxis("DpadY") < 0) && flag))
            {
                DpadControl(Dpad.Up);
            }
            else if (UnityEngine.Input.GetKeyDown(KeyCode.DownArrow) || ((UnityEngine.Input.GetAxis("DpadY") > 0) && flag))
            {
                DpadControl(Dpad.Down);
            }
            else if (UnityEngine.Input.GetKeyDown(KeyCode.LeftArrow) || ((UnityEngine.Input.GetAxis("DpadX") < 0) && flag))
            {
                DpadControl(Dpad.Left);
            }
            else if (UnityEngine.Input.GetKeyDown(KeyCode.RightArrow) || ((UnityEngine.Input.GetAxis("DpadX") > 0) && flag))
            {
                DpadControl(Dpad.Right);
            }
            else if (UnityEngine.Input.GetKeyDown(KeyCode.KeypadEnter) || UnityEngine.Input.GetKeyDown(KeyCode.L))
            {
                // Dropping: the unit goes to the first empty slot in the cursor column that can
                // fit it. If there is none, no drop is sent, but the state still switches back to
                // picking below.
                if (selected)
                {
                    Vector2i pos;
                    if (gameLogic.playerBoard.GetFirstEmptySlotInColumnThatCanFitUnit(selectedColumn,
                        gameLogic.playerBoard.selection.selectedUnit, false, out pos))
                    {
                        commander.DropUnit(pos, Side.Player);
                    }
                    selectedRow = gameLogic.GetFirstSelectableRow(gameLogic.playerBoard, selectedColumn);
                    gameLogic.SetPickupRow(selectedRow);
                }
                else 
                {
                    // Picking: the unit under the cursor is selected if there is one, and the row
                    // is set to -1 either way.
                    var unit = gameLogic.playerBoard.GetUnit(new Vector2i(selectedColumn, selectedRow));

                    if (unit)
                    {
                        commander.Select(unit.id, Side.Player);
                    }

                    selectedRow = -1;
                    gameLogic.SetPickupRow(selectedRow);
                }
                // The mode flips whichever branch ran above.
                selected = !selected;
            }
            else if (UnityEngine.Input.GetKeyDown(KeyCode.KeypadPlus) || UnityEngine.Input.GetKeyDown(KeyCode.K))
            {
                commander.Reinforce(Side.Player);
                // Reinforce and delete change what is on the board, so the row is recomputed for
                // the same column.
                selectedRow = gameLogic.GetFirstSelectableRow(gameLogic.playerBoard, selectedColumn);
                gameLogic.SetPickupRow(selectedRow);
            }
            else if (UnityEngine.Input.GetKeyDown(KeyCode.KeypadMinus) || UnityEngine.Input.GetKeyDown(KeyCode.J))
            {
                var unitToDelete = gameLogic.playerBoard.GetUnit(new Vector2i(selectedColumn, selectedRow));
                if (unitToDelete)
                {
                    commander.Delete(unitToDelete.id, Side.Player);
                }
                selectedRow = gameLogic.GetFirstSelectableRow(gameLogic.playerBoard, selectedColumn);
                gameLogic.SetPickupRow(selectedRow);
            }
        }
        private void DpadControl(Dpad value)
        {
            flag = false;
            if (value == Dpad.Right)
            {
                
                SelectColumn(1);
            }
            if (value == Dpad.Left)
            {
                
                SelectColumn(-1);
            }
            if (value == Dpad.Up)
            {
              
                SelectRow(-1);
            }
            if (value == Dpad.Down)
            {
                SelectRow(1);
            }
        }
        private void SelectColumn(int diff)
        {
            // For example, on a grid 6 wide, column 5 plus 1 becomes 6 and is cut back to 5, while
            // 0 minus 1 is raised to 0.
            selectedColumn += diff;
            selectedColumn = Math.Max(0, selectedColumn);
            selectedColumn = Math.Min(selectedColumn, gameLogic.playerBoard.unitGrid.size.x - 1);
            gameLogic.SetPickupColumn(selectedColumn);
            // While picking, the row jumps to the first selectable row of the new column. While
            // dropping, the selection target receives whether a fitting empty slot was found,
            // along with that slot.
            if (!selected)
            {
                
                selectedRow = gameLogic.GetFirstSelectableRow(gameLogic.playerBoard, selectedColumn);
                gameLogic.SetPickupRow(selectedRow);
            }
            else
            {
                
                Vector2i slot;
                gameLogic.UpdateSelectionTarget(
                    gameLogic.playerBoard.GetFirstEmptySlotInColumnThatCanFitUnit(selectedColumn,
                    gameLogic.playerBoard.selection.selectedUnit, false, out slot), slot);
            }
        }
        private void SelectRow(int diff)
        {
            // The row moves only while picking. It is clamped between 0 and the column's first
            // selectable row: with that row at 3, Down from 3 gives 4 and is cut back to 3, and Up
            // from 0 stays at 0.
            if (!selected)
            {
                selectedRow += diff;
                selectedRow = Math.Max(0, selectedRow);
                selectedRow = Math.Min(selectedRow, gameLogic.GetFirstSelectableRow(gameLogic.playerBoard, selectedColumn));
                gameLogic.SetPickupRow(selectedRow);
            }            
        }
        public enum Dpad
        {
            None,
            Right,
            Left,
            Up,
            Down
        };
    }
}
