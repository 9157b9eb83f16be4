using landetor.GameLogic.Board;
using landetor.GameLogic.Core;

namespace landetor.Client.Data
{
    /// <summary>
    /// What the player holds on one board: the picked-up unit, the cell the pointer or cursor is
    /// over and the slot the unit would land in there, plus the D-pad pickup cursor. The board
    /// sets it; the input, the views and the tutorial read it.
    /// </summary>
    public class BoardSelection
    {
        public GameLogic.Board.Unit.Unit selectedUnit;

        /// <summary>
        /// True while a drop target is being shown for the selected unit.
        /// </summary>
        public bool target;
        public Vector2i targetPosition = Vector2i.Zero;
        /// <summary>
        /// The slot the selected unit would land in at targetPosition; null when it cannot land
        /// there.
        /// </summary>
        public UnitGridSlot targetUnitGridSlot;

        /// <summary>
        /// Cell under the D-pad cursor. Both are -1 until the D-pad is used, and a row of -1 hides
        /// the cursor while a unit is held.
        /// </summary>
        public int pickupColumn = -1;
        public int pickupRow = -1;

        public bool HasTarget()
        {
            return target && selectedUnit;
        }

        /// <summary>
        /// Tells every unit of the board whether it can be picked up now: only while the board
        /// waits for input, only the last unit of a column and only a selectable one. While the
        /// D-pad cursor is in use, only the unit under it is marked.
        /// </summary>
        public void UpdateMovable(GameLogic.Board.Board board, bool canMove)
        {
            foreach (GameLogic.Board.Unit.Unit unit in board.unitGrid.GetAllUnits())
            {
                Vector2i position = unit.GetPosition();
                bool movable = canMove
                               && unit.type != null
                               && unit == board.GetLastUnitInColumn(position.x)
                               && unit.IsSelectable();

                if (pickupColumn >= 0)
                {
                    movable = canMove && pickupRow >= 0 && board.GetUnit(new Vector2i(pickupColumn, pickupRow)) == unit;
                }

                unit.listener.SetMovable(movable);
            }
        }
    }
}
