/*
 * A grid of SortableItems with a size and extra rows, which supports copying, overwriting, removal
 * and placement.
 */
using landetor.GameLogic.Core;

namespace landetor.GameLogic.Board
{
    public interface SortableGrid
    {
        Vector2i size { get; }
        int extraRows { get; }

        SortableItem GetItem(int x, int y);
        /// <summary>
        /// By the usual meaning of a shallow copy, the copy shares its item references with the
        /// source grid.
        /// </summary>
        SortableGrid ShallowCopy();

        void Set(SortableGrid other);
        bool IsVoid(int x, int y);
        void Remove(Vector2i pos);

        void SetUnit(Vector2i newPos, SortableItem unit, float visualOffset);
    }
}
