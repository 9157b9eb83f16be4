/*
 * Records one level's player actions, starting conditions and settled-state snapshots, so the
 * level can be replayed and checked against what happened before. LevelStart captures the start
 * state and clears earlier actions and snapshots. Record appends each action. SaveSnapshot stores
 * hit points, mana, the random generator's Count, every unit and the enemy spawners. During
 * playback, CompareSnapshot builds the same snapshot from the live game and compares it field by
 * field with the stored one at a given index, logging every difference it finds.
 */
using TeltaRex.Core.Logging;
using TeltaRex.Core.SaveLoading;
using System;
using System.Collections.Generic;
using landetor.Game;
using landetor.Game.Tutorial;
using landetor.GameLogic.Board;
using landetor.UserProgress;
using static landetor.UserProgress.Data.UserProgressionData;
using UnityEngine;
using Vector2i = landetor.GameLogic.Core.Vector2i;

namespace landetor.GameLogic.Replay
{
    [Serializable]
    public class ReplayData
    {
        /// <summary>
        /// Default name; Record writes this object to "Replays/instant.json" whatever the name
        /// holds.
        /// </summary>
        public string name = "instant";
        //always increment in replay data projects
        public int gameVersion = 1;
        public int universeVersion = 1;

        //actions
        public List<GameAction> record = new List<GameAction>();
        //list of snapshots to compare against
        public List<ReplayGameState> gameStateSnapshots = new List<ReplayGameState>();
            
        //need to start a level the same with the same units
        public readonly ReplayStartState startState = new ReplayStartState();

        /// <summary>
        /// The action is always appended; with serialize set, the whole object is rewritten to disk
        /// each call, including every earlier action and snapshot, so the write grows with the
        /// length of the replay.
        /// </summary>
        public void Record(GameAction action, bool serialize)
        {
            record.Add(action);
            if (serialize)
            {
                SaveLoad.SaveJson("Replays/instant.json", this);
            }
        }
        
        /// <summary>
        /// An empty levelId is logged as an error but still stored, so the replay records the
        /// missing id instead of stopping. The units list is stored as the same reference that was
        /// passed in, while hero and lock data go through Clone().
        /// </summary>
        public void LevelStart(int seed, string levelId, Difficulty levelDifficulty, List<UnitProgress> units, HeroProgressionData hero,  LockProgressionData lockProgressionData)
        {
            if (string.IsNullOrEmpty(levelId))
            {
                SPLogger.LogError("Level started has no levelId!!");
            }
            startState.levelId = levelId;
            startState.seed = seed;
            startState.difficulty = levelDifficulty;
            startState.units = units;
            startState.hero = hero.Clone();
            startState.lockProgressionData = lockProgressionData.Clone();
            
            // Clearing after the start state is set means snapshot index 0 is always the first
            // settled state of this level, which lines up with ReplayManager resetting its
            // playback index to 0.
            record.Clear();
            gameStateSnapshots.Clear();
        }

        /// <summary>
        /// Snapshots are appended in the order they are taken, so the list index is the sequence
        /// number that CompareSnapshot later looks up.
        /// </summary>
        public void SaveSnapshot(GameLogic gameLogic)
        {
            ReplayGameState state = MakeSnapshot(gameLogic);
            gameStateSnapshots.Add(state);
        }
        
        public ReplayGameState MakeSnapshot(GameLogic gameLogic)
        {
            ReplayGameState newState = new ReplayGameState();
            newState.playerHp = gameLogic.playerBoard.GetHp();
            newState.playerMana = gameLogic.GetMana(Side.Player);
            newState.enemyMana = gameLogic.GetMana(Side.Enemy);
            newState.enemyHp = gameLogic.enemyBoard.GetHp();
            // The explicit cast throws InvalidCastException if the game's random source is any
            // other type; the Count is kept so the number recorded at each settled point can be
            // checked on playback.
            newState.randomCount = ((CenterSpace.Free.MersenneTwister)gameLogic.GetGameRandom()).Count;
            
            // Player units are added first, then enemy units, each into its own list; their order
            // is kept because the lists are later compared index by index.
            AddUnitStates(gameLogic.playerBoard.unitGrid.GetAllUnitsSnapshot(), ref newState.playerUnitStates);
            AddUnitStates(gameLogic.enemyBoard.unitGrid.GetAllUnitsSnapshot(), ref newState.enemyUnitStates);

            // Only the enemy grid is scanned for spawners, row by row with x inner, so the order
            // is fixed: on a 2x2 grid it is (0,0), (1,0), (0,1), (1,1). Spawner lists are compared
            // by index, so this order must stay stable.
            var unitGrid = gameLogic.enemyBoard.unitGrid;
            for (var y = 0; y < unitGrid.size.y; y++)
            {
                for (var x = 0; x < unitGrid.size.x; x++)
                {
                    // Cells without a spawner are skipped, as are spawners whose definition does
                    // not pass IsSpawner.
                    if (unitGrid[x, y].spawner != null)
                    {
                        if (unitGrid[x, y].spawner.definition.IsSpawner())
                        {
                            ReplaySpawnerState spawnerState = new ReplaySpawnerState();
                            spawnerState.state = unitGrid[x, y].spawner.spawnerState;
                            spawnerState.position = new Vector2i(x, y);
                            newState.spawnerStates.Add(spawnerState);
                        }
                    }
                }
            }
            return newState;
        }

        /// <summary>
        /// Turns each unit into its position, a UnitStats built from the unit's stats, and the ids
        /// of its buffs, appending them to the target list in the order the grid returned them.
        /// </summary>
        private static void AddUnitStates(List<landetor.GameLogic.Board.Unit.Unit> from, ref List<ReplayUnitState> to)
        {
            //create new list of unit state requirements
            foreach (var unit in from)
            {
                // A fresh state per unit, so entries never share a buff list.
                ReplayUnitState state = new ReplayUnitState();
                state.position = unit.GetPosition();
                state.stats = new UserProgress.UnitStats(unit.GetUnitStats());
                //get buffs
                foreach (var buff in unit.GetBuffs())
                {
                    state.buffs.Add(buff.id); //technically this doesn't ensure that stats are the same
                }
                to.Add(state);
            }
        }

        /// <summary>
        /// Returns true when snapshots match: CompareSnapshots reports a difference, and that is
        /// inverted. An out of range index counts as a mismatch.
        /// </summary>
        public bool CompareSnapshot(int snapshotIndex, GameLogic gameLogic)
        {
            bool differs = true; //default
            // With three stored snapshots, indices 0 to 2 are compared, while index 3 only logs a
            // warning and leaves differs true.
            if (gameStateSnapshots.Count > snapshotIndex)
            {
                ReplayGameState currentState = MakeSnapshot(gameLogic);
                differs = CompareSnapshots(currentState, gameStateSnapshots[snapshotIndex]);
            }
            else
            {
                SPLogger.LogWarning("REPLAY: snapshot index greater than number of recorded snapshots");
            }

            return !differs;
        }
        
        /// <summary>
        /// Returns true when anything differs. The first argument is the live state and the second
        /// the recorded one, matching the "validation" and "replay" labels in the logs. It keeps
        /// going after a difference so that every difference is logged, not only the first.
        /// </summary>
        private bool CompareSnapshots(ReplayGameState first, ReplayGameState second)
        {
            bool change = false;

            // A different random count is only logged; it does not set change, so on its own it
            // does not make the snapshots differ.
            if(first.randomCount != second.randomCount)
            {
                SPLogger.LogWarning("REPLAY DIFF: random count, replay:" + second.randomCount + " validation:" + first.randomCount);
            }

            //health
            if (first.playerHp != second.playerHp) {
                SPLogger.LogWarning("REPLAY DIFF: player hp, replay:"+second.playerHp+" validation:"+first.playerHp);
                change = true;
            }
            if (first.enemyHp != second.enemyHp) {
                SPLogger.LogWarning("REPLAY DIFF: enemy hp, replay:" + second.enemyHp + " validation:" + first.enemyHp);
                change = true;
            }
            if (first.playerMana != second.playerMana) {
                SPLogger.LogWarning("REPLAY DIFF: player mana");
                change = true;
            }
            // units
            if (first.playerUnitStates.Count != second.playerUnitStates.Count) {
                SPLogger.LogWarning("REPLAY DIFF: number of player units");
                change = true;
            } else {
                // Runs only when the counts agree, so indexing the second list cannot go out of
                // range; a unit at the same index but with another position or other stats counts
                // as a difference.
                for (int j = 0; j < first.playerUnitStates.Count; j++) {
                    var f = first.playerUnitStates[j];
                    var s = second.playerUnitStates[j];
                    if (!f.Compare(s)) {
                        SPLogger.LogWarning("REPLAY DIFF: player unit states. ### 1:" + f + " ### 2:"+ s);
                        change = true;
                    }
                }
            }
            // units
            if (first.enemyUnitStates.Count != second.enemyUnitStates.Count)
            {
                SPLogger.LogWarning("REPLAY DIFF: number of enemy units");
                change = true;
            }
            else
            {
                // Same index-by-index check as for player units, here on the enemy side.
                for (int j = 0; j < first.enemyUnitStates.Count; j++)
                {
                    var f = first.enemyUnitStates[j];
                    var s = second.enemyUnitStates[j];

                    if (!f.Compare(s))
                    {
                        SPLogger.LogWarning("REPLAY DIFF: enemy UNIT states. ### 1:" + f + " ### 2:" + s);
                        change = true;
                    }
                }
            }

            // Spawners are compared in the row-by-row order that MakeSnapshot recorded.
            if (first.spawnerStates.Count != second.spawnerStates.Count)
            {
                SPLogger.LogWarning("REPLAY DIFF: number of spawners");
                change = true;
            }
            else
            {
                for (int j = 0; j < first.spawnerStates.Count; j++)
                {
                    var f = first.spawnerStates[j];
                    var s = second.spawnerStates[j];

                    if (!f.Compare(s))
                    {
                        SPLogger.LogWarning("REPLAY DIFF: enemy SPAWNER states. ### 1:" + f + " ### 2:" + s);
                        change = true;
                    }
                }
            }

            return change;
        }

        /// <summary>
        /// Lets callers write "if (replay)" as a null test, as LoadReplay and IsPlaying do.
        /// </summary>
        public static implicit operator bool(ReplayData replayData)
        {
            return replayData != null;
        }
    }

    /// <summary>
    /// Everything needed to start a level the same way again: seed, level, difficulty, unit
    /// progress, hero and lock progression.
    /// </summary>
    [Serializable]
    public class ReplayStartState
    {
        public int seed;
        public string levelId;
        public Difficulty difficulty;
        public List<UnitProgress> units = new List<UnitProgress>();
        public HeroProgressionData hero = new HeroProgressionData();
        /// <summary>
        /// Unlike the other list and object fields, this has no initializer and stays null until
        /// LevelStart sets it.
        /// </summary>
        public LockProgressionData lockProgressionData;
    }
    
    /// <summary>
    /// One settled game state. Hit points, player mana, random count, units and spawners take part
    /// in CompareSnapshots.
    /// </summary>
    [Serializable]
    public class ReplayGameState
    {
        public int playerHp, playerMana;
        public int enemyHp, enemyMana;
        public int randomCount;

        //store state of units
        public List<ReplayUnitState> playerUnitStates = new List<ReplayUnitState>();
        //store state of units
        public List<ReplayUnitState> enemyUnitStates = new List<ReplayUnitState>();
        //need to know where spawners are and what their state is for spawning
        public List<ReplaySpawnerState> spawnerStates = new List<ReplaySpawnerState>();
    }

    [Serializable]
    public class ReplayUnitState
    {
        public Vector2i position;
        //start state of units
        public UnitStats stats;
        public List<string> buffs = new List<string>();

        public bool Compare(ReplayUnitState other)
        {
            //ignoring comparison on buffs as buffs aren't networked
            bool posEqual = position == other.position;
            // Stats equality is decided by UnitStats.IsSameStats, not by reference.
            bool statsEqual = stats.IsSameStats(other.stats);
            // Buff lists count as equal when they have the same length, so lists holding different
            // ids of equal number still match.
            bool buffsEqual = buffs.Count == other.buffs.Count && true;
            return posEqual && statsEqual && buffsEqual;
        }

        /// <summary>
        /// Used in the diff warnings; buffs show only as a count.
        /// </summary>
        public override string ToString()
        {
            return string.Format("pos: {0} | stats: [attackdelay:{1}][blockchance:{2}][critchance:{3}][critMultiplier:{4}][fuseBonus:{5}][growth:{6}][linkedBonus:{7}][spellPower:{8}][strength:{9}] | buffs: {10}",
                position,
                stats.attackDelay,
                stats.blockChance,
                stats.critChance,
                stats.critMultiplier,
                stats.fuseBonus,
                stats.growth,
                stats.linkedBonus,
                stats.spellPower,
                stats.strength,
                buffs.Count);
        }
    }

    //storage
    [Serializable]
    public class ReplaySpawnerState
    {
        public Vector2i position;
        public landetor.GameLogic.Board.SpawnerState state;

        /// <summary>
        /// Positions are compared with == and spawner states with their Equals; both must hold.
        /// </summary>
        public bool Compare(ReplaySpawnerState other)
        {
            bool posEqual = position == other.position;
            bool statesEqual = state.Equals(other.state);
            return posEqual && statesEqual;
        }

        /// <summary>
        /// Formats every spawner field for the diff warning, so a mismatch shows which counter
        /// moved.
        /// </summary>
        public override string ToString()
        {
            return string.Format("pos: {0} | state: [cycleindex:{1}][spawnedUnitAlive:{2}][spawnedUnits:{3}][startDelay:{4}][roundsSinceSpawn:{5}][roundsSinceUnitDeath:{6}]",
                position,
                state.cycleIndex,
                state.spawnedUnitAlive,
                state.spawnedUnits,
                state.startDelay,
                state.roundsSinceSpawn,
                state.roundsSinceUnitDeath);
        }
    }
}
