/*
 * Runs an in-game level editor over two boards, the player's and the enemy's. It tracks a selected
 * slot and a hovered slot, and moves the selection with arrow-style calls. Clicks, drags and paint
 * strokes on slot objects become edits. Each edit goes first to the listener, which holds the
 * level data, and then to gameLogic or to the slot's EditorRefresh so the board shows it. A
 * selection of (-1,-1) means none. didPaint ties a paint stroke to the drop that ends it. onStart
 * and onEnabled are one-shot flags, each read once by OnStart or OnEnabled.
 */
using System;
using UnityEngine;
using landetor.Client.Services;
using landetor.Game;
using landetor.GameLogic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Definition;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Scripts;
using landetor.Common;
using landetor.Game.Board;

namespace landetor
{
    public class LevelEditorState
    {
        /// <summary>
        /// Static, so the on/off state is shared by every instance of the editor.
        /// </summary>
        private static bool _enabled = false;
        
        private bool onStart = true;
        private bool onEnabled = false;
        /// <summary>
        /// (-1,-1) marks no selection, and IsSelected tests both coordinates for a negative value.
        /// </summary>
        private Vector2i selectedPosition = new Vector2i(-1, -1);
        private Vector2i hoverPosition;
        private Side hoverSide;
        /// <summary>
        /// PaintUnit and PaintTile set this, and each drop handler clears it, so the drop that ends
        /// a paint stroke does not also move the selected tile or unit.
        /// </summary>
        private bool didPaint = false;
        /// <summary>
        /// Clipboards filled by CopyUnit and CopyTile; each holds a new object built from the
        /// source, not the source itself.
        /// </summary>
        private WaveItem copyItem;
        private GridSlotDefinition copyTile;
                
        public bool enabled { get { return _enabled; } private set { _enabled = value; } }
        public Side selectedSide { get; private set; }
        
        public GameViews gameViews { private get; set; }
        public GameLogic.GameLogic gameLogic { private get; set; }
        public LevelEditorStateListener listener { private get; set; }
        
        private bool IsSelected()
        {
            return selectedPosition.x >= 0 && selectedPosition.y >= 0;
        }

        public int GetSelectedSlotIndex()
        {
            // With nothing selected this returns 0, which is the same index as slot (0,0).
            return IsSelected() ? GetSlotIndex(selectedSide, selectedPosition.x, selectedPosition.y) : 0;
        }

        public int GetSlotIndex(Side side, int x, int y)
        {
            GameLogic.Board.Board board = (side == Side.Enemy) ? gameLogic.enemyBoard : gameLogic.playerBoard;
            // Row-major index: on a board 5 slots wide, x=2 and y=3 give 3*5+2 = 17. RefreshSlot
            // reverses this with % and /.
            int index = y * board.unitGrid.size.x + x;

            return index;
        }
        
        public void Left()
        {
            if (IsSelected())
            {
                selectedPosition.x = Math.Max(0, selectedPosition.x - 1);
            }
        }
        
        public void Right()
        {
            if (IsSelected())
            {
                GameLogic.Board.Board board = (selectedSide == Side.Enemy) ? gameLogic.enemyBoard : gameLogic.playerBoard;
                selectedPosition.x = Math.Min(board.unitGrid.size.x - 1, selectedPosition.x + 1);
            }
        }
        
        public void Up()
        {
            if (IsSelected())
            {
                GameLogic.Board.Board board = (selectedSide == Side.Enemy) ? gameLogic.enemyBoard : gameLogic.playerBoard;

                // The boards meet at row 0. On the enemy board Up raises y up to the last row; on
                // the player board it lowers y and, past row 0, crosses to enemy row 0. Example:
                // player y=0, Up gives y=-1, which is reset to 0 with side Enemy.
                if (selectedSide == Side.Enemy)
                {
                    selectedPosition.y = Math.Min(board.unitGrid.size.y - 1, selectedPosition.y + 1);
                }
                else
                {
                    selectedPosition.y--;
                    if (selectedPosition.y < 0)
                    {
                        selectedPosition.y = 0;
                        selectedSide = Side.Enemy;
                    }
                }
            }
        }
        
        public void Down()
        {
            if (IsSelected())
            {
                GameLogic.Board.Board board = (selectedSide == Side.Enemy) ? gameLogic.enemyBoard : gameLogic.playerBoard;

                // Mirror of Up: on the enemy board y drops, and enemy y=0 crosses to player row 0;
                // on the player board y grows up to the last row.
                if (selectedSide == Side.Enemy)
                {
                    selectedPosition.y--;
                    if (selectedPosition.y < 0)
                    {
                        selectedPosition.y = 0;
                        selectedSide = Side.Player;
                    }
                }
                else
                {
                    selectedPosition.y = Math.Min(board.unitGrid.size.y - 1, selectedPosition.y + 1);
                }
            }
        }
        
        public void CopyTile()
        {
            if (IsSelected() && listener != null)
            {
                GridSlotDefinition gridSlotDefinition = listener.GetTile(selectedSide, GetSelectedSlotIndex());
                if (gridSlotDefinition != null)
                {
                    // An empty source slot clears the tile clipboard instead, so a later PasteTile
                    // does nothing.
                    copyTile = new GridSlotDefinition(gridSlotDefinition);
                } else
                {
                    copyTile = null;
                }
            }
        }

        public void CopyUnit()
        {
            if (IsSelected() && listener != null)
            {
                // Cleared first, so copying an empty slot, or an item without a unitType, leaves
                // nothing to paste. With no selection the clipboard is left as it was.
                copyItem = null;
                WaveItem item = listener.GetItem(selectedSide, GetSelectedSlotIndex());
                if (item != null && item.unitType != null)
                {
                    copyItem = new WaveItem(item);
                }
            }
        }

        public void PasteTile()
        {
            if (IsSelected() && listener != null && copyTile != null)
            {
                // The listener stores the tile data first; the slot view is then refreshed so it
                // reads the new data.
                listener.SetTile(selectedSide, GetSelectedSlotIndex(), copyTile);
                GameLogic.Board.Board board = (selectedSide == Side.Player) ? gameLogic.playerBoard : gameLogic.enemyBoard;
                UnitGridSlot unitGridSlot = board.unitGrid[selectedPosition.x, selectedPosition.y];
                unitGridSlot.EditorRefresh();
            }
        }

        public void PasteUnit()
        {
            if (IsSelected() && listener != null && copyItem != null)
            {
                // Places the item the listener returns, not the clipboard object, and only if it
                // has a unitType.
                WaveItem item = listener.SetItem(selectedSide, GetSelectedSlotIndex(), copyItem);
                if (item != null && item.unitType != null)
                {
                    gameLogic.EditorAddUnit(selectedSide, selectedPosition, item);
                }
            }
        }
        
        public void Refresh()
        {
            if (listener != null)
            {
                listener.OnRefresh();
            }
        }
        
        public void PreviousWave()
        {
            if (listener != null)
            {
                listener.OnPreviousWave();
            }
        }
        
        public void NextWave()
        {
            if (listener != null)
            {
                listener.OnNextWave();
            }
        }
        
        public bool OnEnabled()
        {
            // Read-and-clear: returns true once after each switch-on and false afterwards.
            bool value = onEnabled;
            onEnabled = false;
            return value;
        }
        
        public bool OnStart()
        {
            bool value = onStart;
            onStart = false;
            return value;
        }
        
        public void StartLevel(Level level)
        {
            // Rearms the OnStart flag and clears the selection, so no slot from the previous level
            // stays selected.
            onStart = true;
            selectedPosition = new Vector2i(-1, -1);
            
            if (listener != null)
            {
                listener.OnStartLevel(level);
            }
        }
        
        public void Toggle()
        {
            enabled = !enabled;
            if (enabled)
            {
                // Set only when turning on, so OnEnabled reports each switch-on but not a
                // switch-off.
                onEnabled = true;
            }
        }
        
        public void RemoveSelectedTile()
        {
            // These removals need the editor to be on and a slot selected. The GameObject
            // overloads further down check neither.
            if (enabled && IsSelected())
            {
                RemoveTile(selectedSide, selectedPosition);
            }
        }
        
        public void RemoveSelectedUnit()
        {
            if (enabled && IsSelected())
            {
                RemoveUnit(selectedSide, selectedPosition);
            }
        }

        private UnitGridSlot GetSlot(GameObject gameObject, out Side side)
        {
            // Searches the player board view first. Otherwise it searches the enemy view and
            // reports Enemy, even when neither view matches, so callers test the returned slot
            // with Unity's bool conversion.
            UnitGridSlot slot = Game.Board.UnitGridViewUtils.GetGridSlot(gameViews.playerBoardView, gameObject);
            if (slot)
            {
                side = Side.Player;
            }
            else
            {
                slot = Game.Board.UnitGridViewUtils.GetGridSlot(gameViews.enemyBoardView, gameObject);
                side = Side.Enemy;
            }
            return slot;
        }
        
        public void EditorDropTile(GameObject gameObject)
        {
            Side side;
            UnitGridSlot targetSlot = GetSlot(gameObject, out side);

            // Moves only to a different slot on the selection's own board, and never on the drop
            // that ends a paint stroke.
            if (targetSlot && selectedPosition != targetSlot.position && selectedSide == side && !didPaint && listener != null)
            {
                GameLogic.Board.Board board = side == Side.Player ? gameLogic.playerBoard : gameLogic.enemyBoard;
                
                int sourceSlotIndex = GetSelectedSlotIndex();
                // The source comes from the board's grid definition. An empty source moves
                // nothing, but the selection still jumps to the target.
                GridSlotDefinition gridSlotDefinition = board.unitGrid.gridDefinition.slots[sourceSlotIndex];
                if (gridSlotDefinition != null)
                {
                    int targetSlotIndex = GetSlotIndex(side, targetSlot.position.x, targetSlot.position.y);
                    listener.OnMoveTile(side, sourceSlotIndex, targetSlotIndex);
                    
                    // Both slots are refreshed after the listener moves the data, because both
                    // views changed.
                    board.unitGrid[selectedPosition.x, selectedPosition.y].EditorRefresh();
                    targetSlot.EditorRefresh();
                }
                
                selectedPosition = targetSlot.position;
            }
            
            // Reset on every drop, whatever the outcome, so the next drag is handled normally.
            didPaint = false;
        }

        public void EditorDropUnit(GameObject gameObject)
        {
            Side side;
            UnitGridSlot targetSlot = GetSlot(gameObject, out side);
            
            if (targetSlot && selectedPosition != targetSlot.position && selectedSide == side && !didPaint && listener != null)
            {
                GameLogic.Board.Board board = side == Side.Player ? gameLogic.playerBoard : gameLogic.enemyBoard;
                // Only an occupied source slot is moved: the level data first through the
                // listener, then the live unit through gameLogic.
                Unit unit = board.GetUnit(selectedPosition);
                if (unit != null)
                {
                    listener.OnMoveItem(side, selectedPosition, targetSlot.position);
                    gameLogic.EditorMoveItem(side, selectedPosition, targetSlot.position);
                }
                
                selectedPosition = targetSlot.position;
            }
            
            didPaint = false;
        }

        public void EditorSelect(GameObject gameObject)
        {
            Side side;
            UnitGridSlot targetSlot = GetSlot(gameObject, out side);
            
            if (targetSlot)
            {
                selectedPosition = targetSlot.position;
                selectedSide = side;
            }
        }

        public void PaintUnit(GameObject gameObject, bool usingUnitType)
        {
            // Set before the slot lookup, so even a stroke that hits no slot suppresses the
            // following drop.
            didPaint = true;
            
            Side side;
            UnitGridSlot targetSlot = GetSlot(gameObject, out side);
            
            if (targetSlot && listener != null)
            {
                // The selected slot's index is passed as the source the listener paints from. The
                // returned item goes on the board only if it has a unitType.
                WaveItem item = listener.OnPaintUnit(side, targetSlot.position, usingUnitType, GetSelectedSlotIndex());
                if (item != null && item.unitType != null)
                {
                    gameLogic.EditorAddUnit(side, targetSlot.position, item);
                }
            }
        }
        
        public void PaintTile(GameObject gameObject)
        {
            didPaint = true;
            
            Side side;
            UnitGridSlot targetSlot = GetSlot(gameObject, out side);
            
            if (targetSlot && listener != null)
            {
                // Paints from the selected slot index onto the target index; with nothing selected
                // the source index is 0.
                listener.OnPaintTile(side, GetSelectedSlotIndex(), GetSlotIndex(side, targetSlot.position.x, targetSlot.position.y));
                targetSlot.EditorRefresh();
            }
        }

        public void RefreshSlot(Side side, int slotIndex)
        {
            GameLogic.Board.Board board = (side == Side.Player) ? gameLogic.playerBoard : gameLogic.enemyBoard;
            // Inverse of GetSlotIndex: index 17 on a 5-wide board gives x = 17 % 5 = 2 and y = 17
            // / 5 = 3.
            UnitGridSlot unitGridSlot = board.unitGrid[slotIndex % board.unitGrid.size.x, slotIndex / board.unitGrid.size.x];
            if (unitGridSlot)
            {
                unitGridSlot.EditorRefresh();
            }
        }
        
        private void RemoveUnit(Side side, Vector2i position)
        {
            if (listener != null)
            {
                // Level data is removed before the live unit, the same data-then-logic order used
                // by the paste and move paths.
                listener.OnRemoveUnit(side, position);
                gameLogic.EditorRemoveUnit(side, position);
            }
        }
        
        private void RemoveTile(Side side, Vector2i position)
        {
            if (listener != null)
            {
                listener.OnRemoveTile(side, position);
                
                GameLogic.Board.Board board = (side == Side.Player) ? gameLogic.playerBoard : gameLogic.enemyBoard;
                UnitGridSlot unitGridSlot = board.unitGrid[position.x, position.y];
                unitGridSlot.EditorRefresh();
            }
        }

        public void RemoveUnit(GameObject gameObject)
        {
            Side side;
            UnitGridSlot targetSlot = GetSlot(gameObject, out side);
            
            if (targetSlot)
            {
                RemoveUnit(side, targetSlot.position);
            }
        }
        
        public void RemoveTile(GameObject gameObject)
        {
            Side side;
            UnitGridSlot targetSlot = GetSlot(gameObject, out side);
            
            if (targetSlot)
            {
                RemoveTile(side, targetSlot.position);
            }
        }

        public void EditorOver(GameObject gameObject)
        {
            UnitGridSlot targetSlot = null;
            if (gameObject != null)
            {
                // With a null object hoverSide keeps its old value, but hoverPosition becomes
                // (-1,-1), so IsHoverPosition matches no real slot.
                targetSlot = GetSlot(gameObject, out hoverSide);
            }
            
            if (targetSlot)
            {
                hoverPosition = targetSlot.position;
            }
            else
            {
                hoverPosition = new Vector2i(-1, -1);
            }
        }

        public bool IsHoverPosition(Side side, Vector2i position)
        {
            return side == hoverSide && position == hoverPosition;
        }

        public bool IsSelectionPosition(Side side, Vector2i position)
        {
            return side == selectedSide && position == selectedPosition;
        }

        public void SetBoardWave(int turn, bool reinforcement)
        {
            // Forwards the turn and reinforcement flag to gameLogic and leaves the selection,
            // clipboards and listener untouched.
            gameLogic.EditorSetBoardWave(turn, reinforcement);
        }
    }
}
