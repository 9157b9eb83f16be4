using System.Collections.Generic;
using landetor.Game.Board;
using landetor.GameLogic;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;

namespace landetor.Game.Events
{
    /// <summary>
    /// Static hub through which game logic asks the views for board markers, tile highlights and
    /// HUD hints. As with GlobalEvents, every event starts with an empty handler so it can be
    /// raised without a check, and subscribers stay referenced until they remove themselves.
    /// </summary>
    public static class ViewEvents
    {
        public delegate void OnAddTarget(TargetType targetType, Vector2i point, Vector2i size, Side boardSide);
        public delegate void OnRemoveTarget(Vector2i point, Side boardSide);
        public delegate void OnTileHighlightAdded(UnitElement color, List<TileHighlightConfig> points, Side boardSide, bool permanent, ref int resultingId);
        public delegate void OnTileHighlightRemoved(int id, float delay);
        public delegate void OnTileSuccess(UnitElement color, List<Vector2i> points, Side boardSide, float delay);
        public delegate void OnSetBoardCanTakeDamage(GameLogic.Board.Board board, bool canTakeDamage);
        public delegate void OnSetMoveArrowEnabled(UIUtils.Direction direction, bool enabled);

        public static event OnAddTarget onAddTarget = (targetType, point, size, boardSide) => { };
        public static event OnRemoveTarget onRemoveTarget = (point, boardSide) => { };
        public static event OnTileHighlightAdded onTileHighlightAdded = (UnitElement color, List<TileHighlightConfig> points, Side boardSide, bool permanent, ref int resultingId) => { };
        public static event OnTileHighlightRemoved onTileHighlightRemoved = (id, delay) => { };
        public static event OnTileSuccess onTileSuccess = (color, points, boardSide, delay) => { };
        public static event OnSetBoardCanTakeDamage onSetBoardCanTakeDamage = (board, canTakeDamage) => { };
        public static event OnSetMoveArrowEnabled onSetMoveArrowEnabled = (direction, enabled) => { };

        public static void AddTarget(TargetType targetType, Vector2i point, Vector2i size, Side boardSide)
        {
            onAddTarget(targetType, point, size, boardSide);
        }

        public static void RemoveTarget(Vector2i point, Side boardSide)
        {
            onRemoveTarget(point, boardSide);
        }

        /// <summary>
        /// A listener sets resultingId for a permanent highlight, so the caller can remove it
        /// later with RemoveTileHighlight; for a temporary one it is left as passed in.
        /// </summary>
        public static void AddTileHighlight(UnitElement color, List<TileHighlightConfig> points, Side boardSide, bool permanent, ref int resultingId)
        {
            onTileHighlightAdded(color, points, boardSide, permanent, ref resultingId);
        }

        public static void RemoveTileHighlight(int id, float delay)
        {
            onTileHighlightRemoved(id, delay);
        }

        public static void AddTileSuccess(UnitElement color, List<Vector2i> points, Side boardSide, float delay)
        {
            onTileSuccess(color, points, boardSide, delay);
        }

        public static void SetBoardCanTakeDamage(GameLogic.Board.Board board, bool canTakeDamage)
        {
            onSetBoardCanTakeDamage(board, canTakeDamage);
        }

        public static void SetMoveArrowEnabled(UIUtils.Direction direction, bool enabled)
        {
            onSetMoveArrowEnabled(direction, enabled);
        }
    }
}
