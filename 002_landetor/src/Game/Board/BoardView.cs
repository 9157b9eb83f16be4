/*
 * Builds and owns the scene objects for one side's board: a root "Board" object, a grid view, a
 * UnitSlotView for every cell including padded rows, and the BaseLinePresenter. It subscribes to
 * baseline damage, hit, revive and turn-start events, filters them to its own board or to the
 * player side, and passes them to the presenter. Update and FixedUpdate forward each frame to
 * every slot, and Update also to the presenter; Destroy unsubscribes and tears all of it down.
 */
using System.Collections.Generic;
using landetor.Game.Events;
using landetor.GameLogic.Core;

namespace landetor.Game.Board
{
    using UnityEngine;
    using GameLogic;
    
    public class BoardView
    {
        private readonly GameLogic gameLogic;
        public readonly LevelEditorState levelEditorState;
        public readonly CoordinateConverter coordinateConverter;
        public readonly GameViews gameViews;
        public landetor.GameLogic.Board.Board board;
        /// <summary>
        /// Indexed [x][y], with x over the size.x columns and y over sizePaddedY rows, including
        /// padding beyond the visible grid.
        /// </summary>
        public List<List<UnitSlotView>> unitSlotViews;
        public GameObject gameObject;
        public GameObject gridGameObject;
        private readonly BaseLinePresenter baseLinePresenter;
        GridView gridView;

        public BoardView(GameViews gameViews,GameLogic gameLogic, landetor.GameLogic.Board.Board board, GameViewSetup gameViewSetup, LevelEditorState levelEditorState, CoordinateConverter coordinateConverter, Universe universe, TweakValues tweakValues)
        {
            this.gameViews = gameViews;
            this.gameLogic = gameLogic;
            this.board = board;
            this.levelEditorState = levelEditorState;
            this.coordinateConverter = coordinateConverter;
            this.gameObject = new GameObject();
            this.gameObject.name = "Board";
            this.gridGameObject = new GameObject ();
            this.gridGameObject.name = "Grid";
            this.gridGameObject.transform.SetParent (this.gameObject.transform);
            unitSlotViews = new List<List<UnitSlotView>>(board.unitGrid.size.x);

            // Enemy tiles are hidden only when the level asks for it and this is the enemy board.
            gridView = new GridView(gameObject.transform, gameViewSetup, board.unitGrid.size, board.side, coordinateConverter, tweakValues,gameLogic.gameEvents, gameLogic.level.hideEnemyTiles && board.side == Side.Enemy, gameLogic.gameRoundValues.cutScene);

            for (int i = 0; i < board.unitGrid.size.x; i++)
            {
                unitSlotViews.Add(new List<UnitSlotView>());
                for (int j = 0; j < board.unitGrid.sizePaddedY; j++)
                {
                    unitSlotViews[i].Add(new UnitSlotView(this, board.unitGrid[i, j], gameViewSetup, tweakValues));
                }
            }

            baseLinePresenter = new BaseLinePresenter(gameLogic, gameViewSetup, board, gameObject.transform, coordinateConverter, universe, tweakValues);
            gameLogic.gameEvents.onBaselineDamaged += OnBaselineDamaged;
            gameLogic.gameEvents.onBaselineHit += OnBaselineHit;
            gameLogic.gameEvents.onGameRevive += OnGameRevive;
            gameLogic.gameEvents.onStartTurn += OnStartTurn;
        }

        public BaseLinePresenter GetBaselinePresenter()
        {
            return baseLinePresenter;
        }

        public GridView GetGridView()
        {
            return gridView;
        }

        /// <summary>
        /// No bounds check; a position outside the columns or padded rows throws from the list
        /// indexer.
        /// </summary>
        public UnitSlotView GetUnitSlotView(Vector2i pos)
        {
            return unitSlotViews[pos.x][pos.y];
        }

        /// <summary>
        /// Revive is forwarded only by the player board; the presenter checks the side again.
        /// </summary>
        private void OnGameRevive()
        {
            if (board.side == Side.Player)
            {
                baseLinePresenter.OnGameRevive();
            }
        }

        /// <summary>
        /// The first player turn shows the baseline; later turns and enemy turns do nothing here.
        /// </summary>
        public void OnStartTurn(Side turnSide,int turn,int movesThisTurn)
        {
            if(turn == 0 && turnSide == Side.Player)
            {
                baseLinePresenter.OnFirstTurn();
            }
        }

        /// <summary>
        /// Handlers are removed first so no event reaches the presenter or slots while they are
        /// being destroyed.
        /// </summary>
        public void Destroy()
        {
            gameLogic.gameEvents.onBaselineDamaged -= OnBaselineDamaged;
            gameLogic.gameEvents.onBaselineHit -= OnBaselineHit;
            gameLogic.gameEvents.onGameRevive -= OnGameRevive;
            gameLogic.gameEvents.onStartTurn -= OnStartTurn;
            baseLinePresenter.Destroy();
            GameObject.Destroy(gameObject);
            if (gridView != null)
            {
                gridView.Destroy();   
            }
            gridView = null;
            gameObject = null;

            for (int i = 0; i < board.unitGrid.size.x; i++)
            {
                for (int j = 0; j < board.unitGrid.sizePaddedY; j++)
                {
                    unitSlotViews[i][j].Destroy();
                }
            }
        }

        public void Update(BoardHints hints)
        {
            for (int i = 0; i < board.unitGrid.size.x; i++)
            {
                for (int j = 0; j < board.unitGrid.sizePaddedY; j++)
                {
                    unitSlotViews[i][j].Update(board.selection, hints);
                }
            }
            baseLinePresenter.Update(hints, gameLogic.GetNumberOfReinforcements(board.side));
        }

        public void FixedUpdate()
        {
            for (int i = 0; i < board.unitGrid.size.x; i++)
            {
                for (int j = 0; j < board.unitGrid.sizePaddedY; j++)
                {
                    unitSlotViews[i][j].FixedUpdate();
                }
            }
        }

        /// <summary>
        /// Linear search for the slot whose own gameObject is the given object, so a child of a
        /// slot does not match; on failure position is set to (-1, -1).
        /// </summary>
        public bool Find(GameObject gameObject, out Vector2i position)
        {
            for (int y = 0; y < board.unitGrid.sizePaddedY; y++)
            {
                for (int x = 0; x < board.unitGrid.size.x; x++)
                {
                    UnitSlotView unitSlotView = unitSlotViews[x][y];
                    if (unitSlotView.gameObject == gameObject)
                    {
                        position = new Vector2i(x, y);
                        return true;
                    }
                }
            }
            position = new Vector2i(-1, -1);
            return false;
        }

        /// <summary>
        /// Baseline events are raised for both boards, so each view forwards only those for its own
        /// board.
        /// </summary>
        private void OnBaselineDamaged(landetor.GameLogic.Board.Board board, int damage, bool isCrit, int column)
        {
            if (this.board == board)
            {
                baseLinePresenter.OnBaselineDamaged(board, damage, isCrit, column);
            }
        }

        private void OnBaselineHit(landetor.GameLogic.Board.Board board, int column)
        {
            if (this.board == board)
            {
                baseLinePresenter.OnBaselineHit(board, column);
            }
        }

        /// <summary>
        /// Lets callers write if (boardView) as a null test, as with Unity objects.
        /// </summary>
        public static implicit operator bool(BoardView boardView)
        {
            return boardView != null;
        }
    }
}
