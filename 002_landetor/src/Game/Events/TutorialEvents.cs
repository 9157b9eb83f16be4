/*
 * Static event hub for tutorial triggers such as player moves, turn ends, invalid or spammed
 * input, and damage: gameplay code calls a raise method and tutorial code listens. Because the
 * events are static, handlers stay attached for the app's lifetime, across levels, until removed
 * with -=. Each event starts with an empty handler, so raising with no listeners does nothing.
 */
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.Game.Loot;

namespace landetor.Game.Events
{
    using Board = global::landetor.GameLogic.Board.Board;
    public static class TutorialEvents
    {
        public delegate void OnStartPlayerTurn(GameLogic.Side side, int turn);
        public delegate void OnUnitSpawned(Unit unit);
        public delegate void OnInvalidMove(bool selectableType, bool attacking);
        public delegate void OnBehaviorTutorial(string tutorialName, bool showOnce);
        public delegate void OnGameResultDecided(GameEndData data);
        public delegate void OnGameEnd(GameEndData data);
        public delegate void OnBoardStable(Board board);
        public delegate void OnBoardsCreated(GameLogic.GameLogic gameLogic, Board board, Board enemyBoard);
        public delegate void OnBaselineItemDropped(ItemAmount itemAmount, GameLogic.Side side, int column);
        public delegate void OnUnitKilled(Unit unit);
        public delegate void OnRequestCameraShake(float duration, float shakeStrength);
        public delegate void OnItemDropped(ItemAmount itemAmount, Unit fromUnit);

        public static event VoidFunction onPlayerMoveDone = () => { };
        public static event VoidFunction onPlayerInputEnabled = () => { };
        public static event VoidFunction onPlayerTurnEnd = () => { };
        public static event VoidFunction onPlayerTurnForceEnd = () => { };
        public static event VoidFunction onValidMove = () => { };
        public static event VoidFunction onPlayerTakeDamage = () => { };
        /// <summary>
        /// Unlike onPlayerTakeDamage, this event passes which board was hit.
        /// </summary>
        public static event BoardFunction onBoardTakeDamage = (Board board) => { };
        public static event OnInvalidMove onInvalidMove = (bool selectableType, bool attacking) => { };
        public static event VoidFunction onSpamInput = () => { };
        public static event OnBehaviorTutorial onBehaviorTutorial = (string tutorialName, bool showOnce) => { };
        public static event VoidFunction onLevelStart = () => { };

        public static void PlayerMoveDone()
        {
            onPlayerMoveDone();
        }

        public static void PlayerInputEnabled()
        {
            onPlayerInputEnabled();
        }

        public static void PlayerTurnEnd()
        {
            onPlayerTurnEnd();
        }

        /// <summary>
        /// Separate from onPlayerTurnEnd; raising the forced end does not also raise the normal
        /// turn end.
        /// </summary>
        public static void PlayerTurnForceEnd()
        {
            onPlayerTurnForceEnd();
        }

        public static void ValidMove()
        {
            onValidMove();
        }

        /// <summary>
        /// The two flags are forwarded unchanged; what they mean for the tutorial is decided by
        /// subscribers.
        /// </summary>
        public static void InvalidMove(bool selectableType, bool attacking)
        {
            onInvalidMove(selectableType, attacking);
        }

        public static void PlayerTakeDamage()
        {
            onPlayerTakeDamage();
        }

        public static void BoardTakeDamage(Board board)
        {
            onBoardTakeDamage(board);
        }

        /// <summary>
        /// Despite the On prefix, this method raises onSpamInput rather than handling it.
        /// </summary>
        public static void OnSpamInput()
        {
            onSpamInput();
        }

        /// <summary>
        /// showOnce is only passed on; whether a tutorial repeats is up to the handler.
        /// </summary>
        public static void TriggerBehaviorTutorial(string tutorialName, bool showOnce)
        {
            onBehaviorTutorial(tutorialName, showOnce);
        }

        /// <summary>
        /// Independent of GameEvents.onLevelStart: this static event fires only through this
        /// method, and raising one does not raise the other.
        /// </summary>
        public static void LevelStart()
        {
            onLevelStart();
        }
    }
}
