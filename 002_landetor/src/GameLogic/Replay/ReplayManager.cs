/*
 * Runs replay recording and playback, driven by FixedUpdate. Without playback, it saves a snapshot
 * into the record each time the game becomes stable. During playback, it compares each new stable
 * state with the next stored snapshot and, after a frame delay, sends the next recorded action
 * through the commander. OnStartLevel resets the record and drops any playback, so StartReplay
 * must come after it. Pausing comes from TogglePause or the global replay-pause event.
 */
using System.Collections.Generic;
using TeltaRex.Core.Logging;
using TeltaRex.Core.SaveLoading;
using landetor.Game.Events;
using landetor.GameLogic.Core;
using landetor.GameLogic.Match;
using landetor.UserProgress;
using static landetor.UserProgress.Data.UserProgressionData;
using Vector2i = landetor.GameLogic.Core.Vector2i;

namespace landetor.GameLogic.Replay
{

    public class ReplayManager
    {
        /// <summary>
        /// Frames to wait after a played step when stepDelayArrayInFrames has no entry for that
        /// step.
        /// </summary>
        public int globalMoveDelayInFrames = 5;
        public ReplayData playback;
        /// <summary>
        /// Index of the next stored snapshot to compare; it moves forward once for each stable
        /// state reached during playback.
        /// </summary>
        int playbackSnapshot = 0;
        public ReplayData record;
        /// <summary>
        /// Optional per-step delays; entry i is used after step i is played.
        /// </summary>
        public List<int> stepDelayArrayInFrames;
        readonly GameCommander commander;
        readonly GameLogic gameLogic;

        public int currentStep;
        int stepDelay;
        bool paused = true;
        bool validate = true;
        /// <summary>
        /// Stability as seen on the previous FixedUpdate, so a newly reached stable state can be
        /// told apart from one that is still holding.
        /// </summary>
        bool stable = false;
        bool snapShotFailed = false;

        public ReplayManager (GameCommander commander, GameLogic gameLogic, ReplayData record)
        {
            this.commander = commander;
            this.gameLogic = gameLogic;
            this.record = record;

            // The event only ever sets paused; playback resumes through TogglePause or
            // StartReplay.
            GlobalEvents.onPauseReplay += OnPauseReplay;
        }

        void OnPauseReplay()
        {
            paused = true;
        }

        /// <summary>
        /// LoadOrCreateJson's result is returned even when it holds no actions; only the log line
        /// shows whether actions were loaded.
        /// </summary>
        public static ReplayData LoadReplay(string filename = "Replays/playback.json")
        {
            ReplayData record = SaveLoad.LoadOrCreateJson<ReplayData>(filename);
            if (record && record.record.Count > 0)
            {
                SPLogger.LogDebug("Loaded " + filename + "!");
            }
            else
            {
                SPLogger.LogDebug("Failed to load" + filename);
            }
            return record;
        }
        
        /// <summary>
        /// The record is written to "Replays/latestlevel.json" before LevelStart clears it, so the
        /// file holds the previous level's record. The seed comes from gameLogic's own round
        /// values, not the gameRoundValues argument.
        /// </summary>
        public void OnStartLevel(Level level, GameRoundValues gameRoundValues)
        {
            //new level, not a fail
            snapShotFailed = false;
            //no playback on level start
            playback = null;
            stable = false;
            //record to latest level
            SaveLoad.SaveJson("Replays/latestlevel.json", record);
            //store seed
            int seed = gameLogic.gameRoundValues.gameplaySeed;
            //cache to unit progression data
            List<UnitProgress> unitProgressions = new List<UnitProgress>();
            foreach (var unit in gameRoundValues.playerUnits)
            {
                // The unit's bool conversion skips empty entries in the player's unit list.
                if (unit)
                {
                    unitProgressions.Add(Globals.Get().userProgression.unitProgression.GetUnitProgress(unit.data.id));
                }
            }

            // Progress is looked up from the global user progression at this moment, so the replay
            // starts from the player's current hero, lock and unit state.
            record.LevelStart(seed, level.data.id, gameRoundValues.difficulty, unitProgressions, Globals.Get().userProgression.heroProgression.GetHeroProgress(), Globals.Get().userProgression.lockProgression.GetLockProgressionData());
        }

        public void StartReplay(ReplayData replay)
        {
            playbackSnapshot = 0;
            currentStep = 0;
            paused = false;
            playback = replay;
        }

        public void FixedUpdate()
        {
            // Acts only on the frame the game turns stable. If stability reads false, false, true,
            // true on four frames, one snapshot is taken or compared, on the third frame.
            if (!stable && gameLogic.IsStable())
            {
                if (playback == null)
                {
                    record.SaveSnapshot(gameLogic);
                }
                else if(validate)
                {
                    // CompareSnapshot returns true on a match, so "changed" holds true when the
                    // snapshots differ.
                    bool changed = !playback.CompareSnapshot(playbackSnapshot, gameLogic);
                    // A failure is kept until the next OnStartLevel, so DidSnapshotsFail reports
                    // any failure during the level.
                    if (changed)
                    {
                        snapShotFailed = true;
                        SPLogger.LogWarning("Replay validation failed on step "+currentStep);
                    }
                    // The index moves forward even after a mismatch, so later stable states still
                    // line up with later stored snapshots.
                    playbackSnapshot++;
                }
            }

            // Must come after the check above, so the next frame compares against this frame's
            // value.
            stable = gameLogic.IsStable();

            if (playback != null && !paused)
            {
                // With a delay of 5, a step played on frame N is followed by the next try on frame
                // N+6, after five frames of counting down.
                if (stepDelay > 0)
                {
                    stepDelay--;
                }
                else
                {
                    Step();
                }
            }
        }

        public void TogglePause()
        {
            paused = !paused;
        }

        /// <summary>
        /// An action is sent only when the game accepts input for that action's side, or when it is
        /// a KillUnit and the board is stable. Otherwise nothing changes and, since stepDelay is
        /// still 0, the step is tried again on the next frame. The step counter advances only after
        /// the action is sent.
        /// </summary>
        public void Step()
        {
            if (playback != null && currentStep < playback.record.Count)
            {
                if (gameLogic.AcceptsUserInput(playback.record[currentStep].side) || 
                    (playback.record[currentStep].type == GameActionType.KillUnit && gameLogic.IsStable()))
                {
                    // An array shorter than the replay falls back to the global delay for the
                    // remaining steps.
                    if (stepDelayArrayInFrames != null && stepDelayArrayInFrames.Count > currentStep)
                    {
                        stepDelay = stepDelayArrayInFrames[currentStep];
                    }
                    else
                    {
                        stepDelay = globalMoveDelayInFrames;
                    }
                    commander.DoAndRecord(playback.record[currentStep]);
                    currentStep++;
                }
            }
        }

        public bool DidSnapshotsFail()
        {
            return snapShotFailed;
        }

        /// <summary>
        /// Turns false as soon as the last action has been sent, even if the board is still
        /// resolving it.
        /// </summary>
        public bool IsPlaying()
        {
            return playback && currentStep < playback.record.Count;
        }

        public bool IsPaused()
        {
            return paused;
        }

        public void SetValidationEnabled(bool validationEnabled)
        {
            validate = validationEnabled;
        }

        /// <summary>
        /// Lets callers test the manager for null with "if (manager)".
        /// </summary>
        public static implicit operator bool(ReplayManager replayManager)
        {
            return replayManager != null;
        }
    }
}
