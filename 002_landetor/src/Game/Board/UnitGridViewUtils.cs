/*
 * Static helpers that turn board-logic sizes and offsets into Unity-space vectors for unit views,
 * and look up the grid slot or board position of a scene object through a BoardView.
 */
using UnityEngine;

namespace landetor.Game.Board
{
    public class UnitGridViewUtils
    {
        /// <summary>
        /// Centers a multi-cell unit at half its extent minus one on each axis, plus a vertical
        /// offset proportional to its height from the tweak values. For example, size (2,3)
        /// unflipped gives x 0.5 and y 1.0 + 3 × yOffsetLargeFraction, while size (1,1) gives x 0
        /// and y yOffsetFraction. flipY negates only the centering term, not the tweak offset.
        /// </summary>
        public static Vector2 GetSizeOffset(landetor.GameLogic.Core.Vector2i size, bool flipY = false)
        {
            return new Vector2(
                (size.x - 1) / 2.0F,
                (size.y - 1) / 2.0F * (flipY ? -1 : 1) + size.y *
                (size.y > 1 ? Globals.Get().tweakValues.yOffsetLargeFraction : Globals.Get().tweakValues.yOffsetFraction));
        }

        public static void SetLayer(GameObject gameObject, bool player)
        {
            gameObject.layer = LayerMask.NameToLayer(player ? "Units-Player" : "Units-Enemy");
        }

        public static landetor.GameLogic.Board.UnitGridSlot GetGridSlot(BoardView boardView, GameObject gameObject)
        {
            // Stays null when boardView is null or the object is not found on the board.
            landetor.GameLogic.Board.UnitGridSlot gridSlot = null;
            landetor.GameLogic.Core.Vector2i position;
            if (boardView != null)
            {
                if (boardView.Find(gameObject, out position))
                {
                    gridSlot = boardView.board.unitGrid[position.x, position.y];
                }
            }
            return gridSlot;
        }

        public static bool GetBoardPosition(BoardView boardView, GameObject gameObject, out landetor.GameLogic.Core.Vector2i position)
        {
            landetor.GameLogic.Board.UnitGridSlot gridSlot = GetGridSlot(boardView, gameObject);
            if (gridSlot)
            {
                position = gridSlot.position;
                return true;
            }
            // On failure the position is default-constructed and false is returned, so callers
            // must check the result before using it.
            position = new landetor.GameLogic.Core.Vector2i();
            return false;
        }

        public static Vector2 GetUnitGameOffset(landetor.GameLogic.Board.Unit.Unit unit)
        {
            Vector2 offset = new Vector2(unit.offset.x, unit.offset.y);
            // The unit's own offset is mirrored vertically on the player side, while the size
            // offset below is flipped on the enemy side instead.
            offset.y *= unit.board.side == landetor.GameLogic.Side.Player ? -1 : 1;
            offset +=
                    UnitGridViewUtils.GetSizeOffset(unit.size, unit.board.side == landetor.GameLogic.Side.Enemy) +
                    unit.renderOffset;
            return offset;
        }
    }
}
