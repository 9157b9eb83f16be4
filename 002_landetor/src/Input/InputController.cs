/*
 * Reads keyboard input once per frame. It first hands the frame to a MouseInput it builds in the
 * constructor, then maps key presses or releases to game, menu, sound, replay and cheat actions.
 * Nothing after the mouse update runs while the player templates or public replays menu is open.
 * Keys are split by whether the level editor is enabled: editing keys go to LevelEditorState, and
 * the others restart, win, lose or change the running level through Main, GameLogic, GameCommander
 * and UserProgression. Until SetTutorialManager is called, tutorial modals are treated as not
 * showing.
 */
using System;
using landetor.Game;
using landetor.GameLogic;
using landetor.GameLogic.Data;
using landetor.GameLogic.Replay;
using landetor.Menu;
using landetor.Sound;
using landetor.UserProgress;
using UnityEngine;
using landetor.Content;
using TeltaRex.Core.Logging;
using landetor.GameLogic.Core;
using landetor.Common;
namespace landetor.Controls
{
    public class InputController
    {
        private readonly landetor.GameLogic.GameLogic gameLogic;
        private readonly Main main;
        private readonly ReplayManager replayManager;
        private readonly LevelEditorState levelEditorState;
        private readonly landetor.GameLogic.GameCommander commander;
        private readonly MouseInput mouse;
        private readonly Universe universe;
        private readonly MenuSystems menuSystems;
        private readonly Settings settings;
        private readonly SoundManager soundManager;
        private readonly landetor.UserProgress.UserProgression userProgression;

        private bool playerImmortal;
        /// <summary>
        /// Null until SetTutorialManager is called; IsShowingTutorialModal treats null as no modal.
        /// </summary>
        private TutorialManager tutorialManager;
        /// <summary>
        /// Multiplier passed to Main.SetUpdateRate. Period doubles it and Comma halves it, with a
        /// floor of 1.
        /// </summary>
        private int updateRate = 1;

        public InputController(landetor.GameLogic.GameLogic gameLogic, GameViews gameViews, Camera camera, LayerMask layerMask, Main main, LevelEditorState levelEditorState, landetor.GameLogic.GameCommander commander, Universe universe, MenuSystems menuSystems, ReplayManager replayManager, Settings settings, SoundManager soundManager, landetor.UserProgress.UserProgression userProgression)
        {
            this.userProgression = userProgression;
            this.soundManager = soundManager;
            this.settings = settings;
            this.gameLogic = gameLogic;
            this.main = main;
            this.levelEditorState = levelEditorState;
            this.commander = commander;
            this.universe = universe;
            this.menuSystems = menuSystems;
            this.replayManager = replayManager;
            // The mouse handler shares the same commander, logic, editor state and menus, so
            // clicks and keys act on one game state.
            mouse = new MouseInput(commander, gameLogic, gameViews, levelEditorState, camera, layerMask, menuSystems);
        }

        public void SetTutorialManager(TutorialManager tutorialManager)
        {
            this.tutorialManager = tutorialManager;
            mouse.SetTutorialManager(tutorialManager);
        }

        private bool IsShowingTutorialModal()
        {
            return tutorialManager != null && tutorialManager.IsShowingModal();
        }

       
        public void Update()
        {
            // The mouse update runs before the menu check below, so it still runs while those two
            // menus are open.
            mouse.Update();

            if (menuSystems.PlayerTemplatesMenu.IsOpen() || menuSystems.PublicReplaysMenu.IsOpen())
                return;

            if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
            {
                // In cheat mode, Escape quits the level at once without asking.
                if (settings.IsCheatMode())
                {
                    gameLogic.QuitLevel();
                }
                else
                {
                    // Otherwise a quit prompt appears only once the first location is completed,
                    // the game is running, and no tutorial modal, general modal, settings, debug
                    // settings or end game swipe is showing. If any check fails, Escape does
                    // nothing.
                    if (userProgression.ftueProgression.FirstLocationCompleted() 
                        && gameLogic.IsGameRunning() 
                        && !IsShowingTutorialModal()
                        && !menuSystems.modalManager.IsModalVisible()
                        && !menuSystems.SettingsMenu.IsOpen()
                        && !menuSystems.DebugSettingsMenu.IsOpen()
                        && !menuSystems.EndGameSwipe.IsOpen())
                    {
                        // SetPaused(false, true) is called before the prompt opens. Confirming
                        // quits the level, and cancelling calls SetPaused(false, false).
                        gameLogic.SetPaused(false,true);

                        menuSystems.MessagePopup.Show("Are you sure you want to quit?", true, () =>
                        {
                            if (gameLogic != null)
                            {
                                gameLogic.QuitLevel();
                            }
                        }, () =>
                        {
                            gameLogic.SetPaused(false,false);
                        }, true);
                    }                   
                }
            }

            if (UnityEngine.Input.GetKeyUp(KeyCode.ScrollLock) || UnityEngine.Input.GetKeyUp(KeyCode.F))
            {
                menuSystems.GameHud.ToggleGameStats();
            }

            if (settings.buildSettings.devBuild && UnityEngine.Input.GetKeyUp(KeyCode.N))
            {
                SPLogger.LogDebug("Pressed 'N' in-game. Doing next level.");
                // Dev builds only: once the cheat completion succeeds, the next location starts on
                // Easy with the round id and seeds from the response. A failure is ignored.
                Location nextLocation = universe.GetNextLocation(ApplicationModel.location);
                if (nextLocation)
                {
                    string currentRoundId = gameLogic.gameRoundValues.gameRoundId;

                    gameLogic.CheatCompleteLocationAndStartNext(nextLocation.id,
                      Difficulty.Easy,
                        currentRoundId,
                        (startLocationResponse, failure) =>
                        {
                            if (failure == null)
                            {
                                main.PlayEasy(nextLocation, startLocationResponse.gameRoundId, startLocationResponse.startGameSeeds);
                            }
                        });
                }
            }

            // P is checked again further down to open the player templates menu, so one release
            // does both.
            if (UnityEngine.Input.GetKeyUp(KeyCode.P))
            {
                main.PreviousLevel();
            }

            if (settings.buildSettings.devBuild && UnityEngine.Input.GetKeyUp(KeyCode.F8))
            {
                // The level is restarted right after the editor state is switched.
                levelEditorState.Toggle();
                main.RestartLevel();
            }

            if (UnityEngine.Input.GetKeyUp(KeyCode.S))
            {
                soundManager.ToggleSound();
            }

            if (UnityEngine.Input.GetKeyUp(KeyCode.F7))
            {
                // F7 flips whether the editor level is used and refreshes the editor state. Unlike
                // F8, it does not check devBuild.
                settings.SetUseEditorLevel(!settings.UseEditorLevel());
                levelEditorState.Refresh();
            }

            if (UnityEngine.Input.GetKeyUp(KeyCode.P))
            {
                menuSystems.PlayerTemplatesMenu.Show();
            }
            

            if (UnityEngine.Input.GetKeyUp(KeyCode.Period))
            {
                // Repeated presses give 2, 4, 8 and so on, with no upper limit here.
                updateRate *= 2;
                main.SetUpdateRate(updateRate);
            }

            if (UnityEngine.Input.GetKeyUp(KeyCode.Comma))
            {
                // Integer halving: 8 becomes 4, and 1 becomes 0, which Max raises back to 1.
                updateRate = Math.Max(1, updateRate / 2);
                main.SetUpdateRate(updateRate);
            }

            if (UnityEngine.Input.GetKeyUp(KeyCode.L))
            {
                // DPadInput also reads L, on key down, as its select key, so one press can trigger
                // both.
                TimeScaler.Get().StartSlowMoSequence(0.2f, 3.0f);
            }

       
            // DPadInput returns early while the editor is enabled, so the arrow keys here move
            // only the editor. R means Refresh in this branch but restart in the other.
            if (levelEditorState.enabled)
            {
                // Shift switches the delete, copy and paste keys from units to tiles.
                bool shiftHeld = UnityEngine.Input.GetKey(KeyCode.LeftShift) || UnityEngine.Input.GetKey(KeyCode.RightShift);

                // Shift switches these keys to tiles. Delete and D act on release, while C and V
                // below act on press.
                if (UnityEngine.Input.GetKeyUp(KeyCode.Delete) || UnityEngine.Input.GetKeyUp(KeyCode.D))
                {
                    if (shiftHeld)
                    {
                        levelEditorState.RemoveSelectedTile();
                    }
                    else
                    {
                        levelEditorState.RemoveSelectedUnit();
                    }
                }

                if (UnityEngine.Input.GetKeyUp(KeyCode.X))
                {
                    // X and Z step forward and back through the editor's waves.
                    levelEditorState.NextWave();
                }

                if (UnityEngine.Input.GetKeyUp(KeyCode.Z))
                {
                    levelEditorState.PreviousWave();
                }

                if (UnityEngine.Input.GetKeyUp(KeyCode.R))
                {
                    levelEditorState.Refresh();
                }

                if (UnityEngine.Input.GetKeyUp(KeyCode.LeftArrow))
                {
                    levelEditorState.Left();
                }
                if (UnityEngine.Input.GetKeyUp(KeyCode.RightArrow))
                {
                    levelEditorState.Right();
                }
                if (UnityEngine.Input.GetKeyUp(KeyCode.UpArrow))
                {
                    levelEditorState.Up();
                }
                if (UnityEngine.Input.GetKeyUp(KeyCode.DownArrow))
                {
                    levelEditorState.Down();
                }

                if (UnityEngine.Input.GetKeyDown(KeyCode.C))
                {
                    if (shiftHeld)
                    {
                        levelEditorState.CopyTile();
                    }
                    else
                    {
                        levelEditorState.CopyUnit();
                    }
                }
                if (UnityEngine.Input.GetKeyDown(KeyCode.V))
                {
                    if (shiftHeld)
                    {
                        levelEditorState.PasteTile();
                    }
                    else
                    {
                        levelEditorState.PasteUnit();
                    }
                }
            }
            else
            {
                // None of the cheat keys in this branch check devBuild, unlike N and F8 above.
                // Each hero level change is followed by a restart.
                if (UnityEngine.Input.GetKeyUp(KeyCode.PageUp))
                {
                    userProgression.heroProgression.Cheat_LevelUp();
                    main.RestartLevel();
                }

                if (UnityEngine.Input.GetKeyUp(KeyCode.PageDown))
                {
                    userProgression.heroProgression.Cheat_LevelDown();
                    main.RestartLevel();
                }

                if (UnityEngine.Input.GetKeyUp(KeyCode.A))
                {
                    // A asks the commander to add a move.
                    commander.AddMove();
                }

                if (UnityEngine.Input.GetKeyUp(KeyCode.R))
                {
                    main.RestartLevel();
                    main.SetPlayerBaselineTakesDamage(gameLogic.playerBoard.BaselineTakesDamage());
                }

                if (UnityEngine.Input.GetKeyUp(KeyCode.W))
                {

                    // Holding Shift also queues a hero level-up for the next win. The win is then
                    // forced on both GameLogic and Main.
                    if (UnityEngine.Input.GetKey(KeyCode.LeftShift) || UnityEngine.Input.GetKey(KeyCode.RightShift))
                    {
                        userProgression.heroProgression.Cheat_LevelUpNextWin();
                    }

                    gameLogic.CheatWin();
                    main.CheatWin();
                }

                if (UnityEngine.Input.GetKeyUp(KeyCode.E))
                {
                    // The forced loss also dismisses the tutorial through Main.
                    gameLogic.CheatLose();
                    main.DismissTutorial(true);
                }

                if (UnityEngine.Input.GetKeyUp(KeyCode.I))
                {
                    playerImmortal = !playerImmortal;
                    // The baseline takes damage exactly when the player is not immortal.
                    gameLogic.playerBoard.SetBaselineTakesDamage(!playerImmortal);
                }

                if (UnityEngine.Input.GetKeyUp(KeyCode.Alpha2))
                {
                    // Keys 2, 3 and 4 step the replay, toggle its pause and start an instant
                    // replay.
                    replayManager.Step();
                }

                if (UnityEngine.Input.GetKeyUp(KeyCode.Alpha3))
                {
                    replayManager.TogglePause();
                }

                if (UnityEngine.Input.GetKeyUp(KeyCode.Alpha4))
                {
                    main.InstantReplay();
                }

                if (UnityEngine.Input.GetKeyUp(KeyCode.F1))
                {
                    // F1 and T open the public replays and player templates menus, and the early
                    // return near the top then stops keyboard handling while either is open.
                    menuSystems.PublicReplaysMenu.Show();
                }

                if (UnityEngine.Input.GetKeyUp(KeyCode.T))
                {
                    menuSystems.PlayerTemplatesMenu.Show();
                }

                if (UnityEngine.Input.GetKeyDown(KeyCode.B))
                {
                    // B uses key down, so the bot starts or toggles on press rather than on
                    // release.
                    main.StartOrTogglePlayerBot();
                }
            }

            
        }

    }

}
