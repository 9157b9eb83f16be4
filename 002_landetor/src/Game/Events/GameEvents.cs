/*
 * Per-instance hub of gameplay events: game code calls a raise method such as UnitKilled or
 * EndTurn, which invokes the matching event with the same arguments. Every event starts with an
 * empty handler, so it is never null and raising needs no null check even with no subscribers.
 * Handlers run synchronously in subscription order on the raising call. An exception in one
 * handler stops the later ones and propagates to the caller. Since this is an instance,
 * subscribers only hear events raised on the same GameEvents object they subscribed to.
 */
using landetor.GameLogic;
using landetor.GameLogic.Replay;
using landetor.Client.Data;
using landetor.GameLogic.Board;
using static landetor.GameLogic.GameState;
using landetor.Game.Loot;
using landetor.GameLogic.Data;
using landetor.GameLogic.Board.Unit;
using landetor.Game.Skills.Logic;

namespace landetor.Game.Events
{
    using Board = global::landetor.GameLogic.Board.Board;
    public class GameEvents
    {
        public delegate void OnGameStateExit(State toState);
        public delegate void OnBoardStable(Board board);

        public delegate void OnInvalidMove(bool selectableType, bool attacking);

        /// <summary>
        /// Raises onMove with movesLeft in the delegate's turn slot, so onMove handlers receive a
        /// move count rather than a turn number.
        /// </summary>
        public void StartMove(Side side, int movesLeft)
        {
            onMove(side, movesLeft);
        }

        public event OnRequestCameraShake onRequestCameraShake = (float duration, float shakeStrength) => { };
        public delegate void OnRequestCameraShake(float duration, float shakeStrength);

        /// <summary>
        /// Outside code cannot reference this default empty lambda, so -= cannot remove it and the
        /// invocation list never becomes empty.
        /// </summary>
        public event OnBoardStable onStable = (Board board) => { };
        public void BoardStable(Board board)
        {
            onStable(board);
        }

        public event VoidFunction onLevelStart = () => { };
        public void LevelStart()
        {
            onLevelStart();
        }

        /// <summary>
        /// Result decided and game end are two separate events carrying the same data type; raising
        /// one does not raise the other.
        /// </summary>
        public event OnGameResultDecided onGameResultDecided = (GameEndData data) => { };
        public delegate void OnGameResultDecided(GameEndData data);
        public event OnGameEnd onGameEnd = (GameEndData data) => { };
        public delegate void OnGameEnd(GameEndData data);
        public void GameEnd(GameEndData data)
        {
            onGameEnd(data);
        }

        public event OnUnitKilled onUnitKilled = (Unit unit) => { };
        public delegate void OnUnitKilled(Unit unit);
        public void UnitKilled(Unit unit)
        {
            onUnitKilled(unit);
        }

        public delegate void OnLootDropped(LootResult lootResult, Unit fromUnit);
        public event OnLootDropped onLootDropped = (LootResult lootResult, Unit fromUnit) => { };
        public void LootDropped(LootResult lootResult, Unit fromUnit)
        {
            onLootDropped(lootResult, fromUnit);
        }

        public delegate void OnChestDropped(Chest chest);
        public event OnChestDropped onChestDropped = (Chest chest) => { };
        public void ChestDropped(Chest chest)
        {
            onChestDropped(chest);
        }

        public delegate void OnBaselineItemDropped(ItemAmount itemAmount, Side side, int column);

        public delegate void SideTurnValueFunction(Side side, int turn, int value);
        public event SideTurnValueFunction onStartTurn = (Side side, int turn, int value) => { };
        /// <summary>
        /// Handlers receive the third argument as value, which here is the number of moves for the
        /// turn.
        /// </summary>
        public void StartTurn(Side side, int turn, int movesToUse)
        {
            onStartTurn(side, turn, movesToUse);
        }

        public delegate void SideTurnFunction(Side side, int turn);
        public event SideTurnFunction onMove = (Side side, int value) => { };
        public event SideTurnFunction onEndTurn = (Side side, int value) => { };
        public event SideTurnFunction onStartAttacks = (Side side, int value) => { };

        public delegate void OnBaselineDamaged(Board board, int damage, bool isCrit, int column);
        public event OnBaselineDamaged onBaselineDamaged = (board, damage, isCrit, column) => { };

        public event OnBaselineHit onBaselineHit = (board, column) => { };
        public delegate void OnBaselineHit(Board board, int column);

        public delegate void OnUnitSpawned(Unit unit);
        public event OnUnitSpawned onUnitSpawned = (Unit unit) => { };

        public delegate void OnWaveSpawned(Side side, int turn);
        public event OnWaveSpawned onWaveSpawned = (Side side, int turn) => { };

        public delegate void OnBoardsCreated(GameLogic.GameLogic gameLogic, Board board, Board enemyBoard);
        public event OnBoardsCreated onBoardsCreated = (gameLogic, board, enemyBoard) => { };

        public void EndTurn(Side side, int turn)
        {
            onEndTurn(side, turn);
        }

        public void StartAttacks(Side side, int turn)
        {
            onStartAttacks(side, turn);
        }

        public void BaselineDamaged(Board board, int damage, bool isCrit, int column)
        {
            onBaselineDamaged(board, damage, isCrit, column);
        }

        public void BaselineHit(Board board, int column)
        {
            onBaselineHit(board, column);
        }

        public void ShakeCamera(float duration, float shakeStrength)
        {
            onRequestCameraShake(duration, shakeStrength);
        }

        public void UnitSpawned(Unit unit)
        {
            onUnitSpawned(unit);
        }

        public void WaveSpawned(Side side, int turn)
        {
            onWaveSpawned(side, turn);
        }

        public void BoardsCreated(GameLogic.GameLogic gameLogic, Board board, Board enemyBoard)
        {
            onBoardsCreated(gameLogic, board, enemyBoard);
        }

        public void GameResultDecided(GameEndData gameEndData)
        {
            onGameResultDecided(gameEndData);
        }

        public event VoidFunction onGameRevive = () => { };
        public void GameRevive()
        {
            onGameRevive();
        }

        /// <summary>
        /// Two board-level signals: the baseline being destroyed and the board's hp reaching zero.
        /// Each has its own raise method, and neither raises the other.
        /// </summary>
        public event BoardFunction onBaselineDestroyed = (board) => { };
        public event BoardFunction onBoardHpZero = (board) => { };

        public void BoardHpZero(Board board)
        {
            onBoardHpZero(board);
        }

        public void BaselineDestroyed(Board board)
        {
            onBaselineDestroyed(board);
        }
        
        public delegate void OnSkillAboutToHit(SkillInstance skill, Unit target, float time, UnityEngine.Vector2 gameCoords);
        public event OnSkillAboutToHit onSkillAboutToHit = (SkillInstance skill, Unit target, float timeTilHit, UnityEngine.Vector2 gameCoords) => { };
        /// <summary>
        /// The delegate calls the float time, while the event and this method call it timeTilHit.
        /// It is passed through unchanged, together with the target and the game-plane coordinates.
        /// </summary>
        public void SkillAboutToHit(SkillInstance skill, Unit target, float timeTilHit, UnityEngine.Vector2 gameCoords)
        {
            onSkillAboutToHit(skill, target, timeTilHit, gameCoords);
        }

        public delegate void OnPlayerReinforce(bool finalAttack, bool initial);
        public event OnPlayerReinforce onPlayerReinforce = (finalAttack, initial) => { };

        /// <summary>
        /// Both flags are forwarded as given; no combination of them is checked here.
        /// </summary>
        public void PlayerReinforce(bool finalAttack, bool initial)
        {
            onPlayerReinforce(finalAttack, initial);
        }

        /// <summary>
        /// Reuses SideTurnFunction, so spell casts report a side and a turn.
        /// </summary>
        public event SideTurnFunction onSpellCast = (side, value) => { };

        public void SpellCast(Side side, int turn)
        {
            onSpellCast(side, turn);
        }

        public delegate void OnGameEvent(string name);
        public event OnGameEvent onGameEvent = (name) => { };
        public event VoidFunction onBoardPopulated = () => { };
        public event VoidFunction onFirstEnemyWave = () => { };

        /// <summary>
        /// A free-form event identified only by its name string. Handlers must match names
        /// themselves, and a misspelled name still raises the event without any error.
        /// </summary>
        public void SendEvent(string name)
        {
            onGameEvent(name);
        }

        public void BoardPopulated()
        {
            onBoardPopulated();
        }

        public void FirstEnemyWave()
        {
            onFirstEnemyWave();
        }
    }
}
