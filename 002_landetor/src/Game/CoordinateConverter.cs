/*
 * Converts positions between three spaces: integer board cells for each side, a shared continuous
 * game plane, and 3D world positions on the XZ plane. In the game plane the player board keeps its
 * rows at y >= 0, while the enemy board is mirrored below y = 0 and shifted down by the board
 * spacing plus one. The constructor uses both board sizes and the spacing to find where world
 * origin falls in game space, which centres the two boards around world zero. The instance world
 * conversions depend on that origin, while the board/game conversions are static and read the
 * spacing from Globals on each call.
 */
using landetor.GameLogic.Board;
using landetor.GameLogic.Core;
using UnityEngine;
using landetor.GameLogic;

namespace landetor.Game
{
    [System.Serializable]
    public class CoordinateConverter
    {
        private readonly GameLogic.Board.Board playerBoard;
        private readonly GameLogic.Board.Board enemyBoard;

        // Measured in game coordinates, the origo of the world
        private readonly Vector2 worldOrigoInGameCoords;
        /// <summary>
        /// The same origin shift seen from the other side: where game (0,0) lands in world space,
        /// which lets WorldToGame invert GameToWorld.
        /// </summary>
        private readonly Vector3 gameOrigoInWorldCoords;

        private readonly TweakValues tweakValues;

        public CoordinateConverter(GameLogic.Board.Board playerBoard, GameLogic.Board.Board enemyBoard)
        {
            tweakValues = Globals.Get().tweakValues;

            this.playerBoard = playerBoard;
            this.enemyBoard = enemyBoard;

            //Where to place where world origo is. Measured in game coordinates
            float xOffset = (playerBoard.unitGrid.size.x - 1) / 2.0f;
            // Example: width 5, both boards 6 rows, spacing 2. xOffset is (5-1)/2 = 2, the middle
            // column. Height is 6+6+2+1 = 15, so yOffset is 7.5 and yOffsetFlipped is 6-7.5 =
            // -1.5. Player rows span game y 0..5 and enemy rows -3..-8, whose midpoint is -1.5, so
            // the boards are centred.
            float boardMaxHeight = playerBoard.unitGrid.size.y + enemyBoard.unitGrid.size.y + tweakValues.boardSpacing + 1;
            float yOffset = boardMaxHeight / 2.0f;
            float yOffsetFlipped = playerBoard.unitGrid.size.y - yOffset;
            worldOrigoInGameCoords = new Vector2(
                xOffset,
                yOffsetFlipped);

            // Equals GameToWorld of game (0,0). x is negated and y is not, because GameToWorld
            // flips game y into -z.
            gameOrigoInWorldCoords = new Vector3(
                -worldOrigoInGameCoords.x * tweakValues.gridSpacingX,
                0,
                worldOrigoInGameCoords.y * tweakValues.gridSpacingY);
        }

        /// <summary>
        /// Takes the side's last row (size.y - 1) in game space, centres x on the board's middle
        /// column and adds the board's boardOffset. With the example above this gives y 5 for the
        /// player and -8 for the enemy, before the offset.
        /// </summary>
        public Vector2 GetBaseLinePosition(Side side)
        {
            GameLogic.Board.Board board = side == Side.Player ? playerBoard : enemyBoard;
            Vector2 pos = BoardToGame(new Vector2i(0, board.unitGrid.size.y - 1), side);
            pos.x = (board.unitGrid.size.x - 1) / 2.0f;
            pos.y += board.boardOffset;
            return pos;
        }

        /// <summary>
        /// Each side's baseline is crossed by moving away from the centre: downward for the enemy,
        /// upward for the player. A position exactly on the line is not past.
        /// </summary>
        public bool IsPastBaseLine(Vector2 position, Side side)
        {
            if((side == Side.Enemy && position.y < GetBaseLinePosition(side).y) ||
               side == Side.Player && position.y > GetBaseLinePosition(side).y)
                return true;

            return false;
        }

        public static Vector2i GameToBoard(Vector2 gameCoord, Side side)
        {
            return side == Side.Enemy ? GameToEnemyBoard(gameCoord) : GameToPlayerBoard(gameCoord);
        }

        public static Vector2i GameToBoard(Vector2 gameCoord)
        {
            // The side is chosen from the sign of y alone, so any y below zero, including the gap
            // between the boards, is read as enemy.
            Side side = GameToSide(gameCoord);
            return side == Side.Enemy ? GameToEnemyBoard(gameCoord) : GameToPlayerBoard(gameCoord);
        }

        public static Side GameToSide(Vector2 gameCoord)
        {
            return gameCoord.y < 0 ? Side.Enemy : Side.Player;
        }

        /// <summary>
        /// x is truncated toward zero rather than rounded, while y is rounded. This inverts
        /// EnemyBoardToGame.
        /// </summary>
        private static Vector2i GameToEnemyBoard(Vector2 gameCoord)
        {
            return new Vector2i(
                (int)gameCoord.x,
                Mathf.RoundToInt(-gameCoord.y - Globals.Get().tweakValues.boardSpacing - 1));
        }

        private static Vector2i GameToPlayerBoard(Vector2 gameCoord)
        {
            return new Vector2i(
                (int)gameCoord.x,
                Mathf.RoundToInt(gameCoord.y));
        }

        public static Vector2 BoardToGame(Vector2i boardCoord, Side side)
        {
            return side == Side.Enemy ? EnemyBoardToGame(boardCoord) : PlayerBoardToGame(boardCoord);
        }

        private static Vector2 PlayerBoardToGame(Vector2i playerBoardCoord)
        {
            return new Vector2(playerBoardCoord.x, playerBoardCoord.y);
        }

        private static Vector2 EnemyBoardToGame(Vector2i enemyBoardCoord)
        {
            return new Vector2(
                enemyBoardCoord.x,
                -enemyBoardCoord.y - Globals.Get().tweakValues.boardSpacing - 1);
        }

        /// <summary>
        /// Inverse of GameToWorld: removes the origin shift, divides by grid spacing and negates z
        /// back into game y.
        /// </summary>
        public Vector2 WorldToGame(Vector3 worldCoord)
        {
            Vector3 newPos = worldCoord - gameOrigoInWorldCoords;
            return new Vector2(newPos.x / tweakValues.gridSpacingX, -newPos.z / tweakValues.gridSpacingY);
        }

        public Vector3 GameToWorld(Vector2 gameCoord)
        {
            Vector2 newPos = gameCoord - worldOrigoInGameCoords;
            return new Vector3(newPos.x * tweakValues.gridSpacingX, 0, -newPos.y * tweakValues.gridSpacingY);
        }

        public Vector3 BoardToWorld(Vector2i boardCoord, Side side)
        {
            return GameToWorld(BoardToGame(boardCoord, side));
        }

        /// <summary>
        /// Scales a direction or offset only, without the origin shift, so it suits deltas rather
        /// than positions.
        /// </summary>
        public static Vector3 GameDistanceToWorld(Vector2 gameDistance)
        {
            return new Vector3(
                gameDistance.x * Globals.Get().tweakValues.gridSpacingX,
                0,
                -gameDistance.y * Globals.Get().tweakValues.gridSpacingY
            );
        }

        public static Vector3 GameDistanceToWorld(Vector2i gameDistance)
        {
            return new Vector3(
                gameDistance.x * Globals.Get().tweakValues.gridSpacingX,
                0,
                -gameDistance.y * Globals.Get().tweakValues.gridSpacingY
            );
        }
    }
}
