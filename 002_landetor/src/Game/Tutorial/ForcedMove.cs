/*
 * Serializable description of one scripted tutorial step: its kind, the turn and move it applies
 * to, its source and destination squares, and the tiles to highlight.
 */
using System;
using System.Collections.Generic;
using landetor.Game.Board;
using landetor.GameLogic.Core;

namespace landetor.Game.Tutorial {
    [Serializable]
    public class ForcedMove {
        public enum Type {
            Move,
            Delete,
            Reinforce,
            EndTurn,
        }

        public Type type;
        public int turn;
        public int move;
        public Vector2i fromPosition;
        public Vector2i toPosition;
        public bool dynamic;
        public int superDynamicMoves;
        public List<TileHighlightConfig> highlightedTiles;
    }
}
