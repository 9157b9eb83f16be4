/*
 * An item the grid can sort, exposing its position, sort order, movability and footprint size.
 */
using landetor.GameLogic.Core;

namespace landetor.GameLogic.Board
{
    public interface SortableItem
    {
        Vector2i GetPosition();
        int GetSortOrder();
        bool IsMovable();

        Vector2i size { get; }
    }
}
