using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using landetor.Assets.Source.Client.Response;
using Newtonsoft.Json;
using TeltaRex;
using TeltaRex.Client.API.DataTypes;
using landetor.Assets.Source.Menu;
using landetor.Client.Services;
using landetor.Common;
using landetor.Common.LocalNotifications;
using landetor.Content;
using landetor.Game;
using landetor.Game.Loot;
using landetor.GameLogic;
using landetor.GameLogic.Replay;
using landetor.Menu;
using landetor.Sound;
using landetor.UserProgress;
using landetor.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace landetor
{
    public class IntroMain2 : MonoBehaviour
    {
        [System.Serializable]
        public class Dialog
        {
            public GameLogic.MetaTutorial metaTutorial;
            public float delay;
            public float duration;
        }

        public Dialog chestOpeningDialog;
        public IntroHero embla;
        public IntroBossDragon dragon;
        public Main main;
        public TextMesh debugTimeText, debugStepText, debugStateText;
        public Text debugDialogTimer;
        public GlobalMaterialControl globalMaterialController;
        public Effects sequenceEffects;
        public Animator cameraAnimator;
        public Camera ingameHudCamera;
        public Camera gameCamera;
        public Canvas gameCameraCanvas;
        public Transform enemyBaselineSpawnLocator;
        public GameObject fullScreenOverlay;
        public Button skipButton;
        float timeSpent;
        SoundManager soundManager;
        UserProgression userProgression;
        MenuSystems menuSystems;
        Universe universe;
        IntroSetup introSetup;
        SoundSetup soundSetup;
        Settings settings;
        ItemDatabase itemDatabase;

        List<BasicPopupContainer> tutorialPopups = new List<BasicPopupContainer>();
        int currentPopup;
        bool chestSequenceStarted, skip;
        float visualTimer;
        IEnumerator mainCoroutine;
        bool firstEnemyWaveDone = false;
        private readonly int dragonTriggerHash = Animator.StringToHash("Dragon");
        private readonly int inGameTriggerHash = Animator.StringToHash("InGame");
        private readonly int playTriggerHash = Animator.StringToHash("Play");
        private readonly int portalOpenTriggerHash = Animator.StringToHash("PortalOpen");
        private readonly int closeUpTriggerHash = Animator.StringToHash("CloseUp");

        void Awake()
        {
            Globals globals = Globals.Get();

            userProgression = globals.userProgression;
            menuSystems = globals.menuSystems;
            universe = globals.universe;
            introSetup = universe.introSetup;
            settings = globals.settings;
            soundSetup = globals.soundSetup;
            soundManager = globals.soundManager;
            itemDatabase = globals.itemDatabase;

            ApplicationModel.activeReplay = JsonConvert.DeserializeObject<ReplayData>(universe.introReplayAsset.replayJsonData);
        }

        void Start()
        {
            main.AutoStart(false);
            main.hideGameHudFromStart = true;

            mainCoroutine = IntroSequence();
            StartCoroutine(mainCoroutine);
            CreateTutorialPopups();
            // The intro begins at 1.2x speed. Later calls to FastForward(1f, 1f) bring it back to
            // normal.
            TimeScaler.Get().FastForward(1.2f, 1f);
        }

        void SetMainPaused(bool paused)
        {
            // Only the second argument changes, and the first is always false.
            main.GetGame().SetPaused(false, paused);
        }

        IEnumerator IntroSequence()
        {
            skipButton.interactable = false;
            menuSystems.ConnectionStatusWidget.SetVisible(false);
            //Early load
            yield return new WaitForSeconds(1f); //Wait for unload
            skipButton.interactable = true;
            // One second has already passed, so the remainder makes up delayBeforeStart in total.
            // A delayBeforeStart under 1 gives a negative wait, which ends at once.
            yield return new WaitForSeconds(introSetup.delayBeforeStart - 1f);
            main.GetReplayManager().SetValidationEnabled(false);
            main.StartCutScene(ApplicationModel.activeReplay);
            main.GetGameViews().playerBoardView.GetBaselinePresenter().GetHero().SetReinforcementsVisible(false);
            SetMainPaused(true);
            menuSystems.ReplayMenu.Hide();
            //Need to pause after first step.
            main.GetGame().gameEvents.onBoardPopulated += OnBoardPopulated;
            main.GetGame().gameEvents.onFirstEnemyWave += OnFirstEnemyWave;
            List<int> delays = new List<int>();
            for (int i = 1; i < introSetup.stepDelaySeconds.Count; ++i)
            {
                // Step delays are converted from seconds to frames at 60 per second, so 0.5 s
                // becomes 30 frames. Entry 0 is skipped here because it is used separately as the
                // pause after the first enemy wave.
                delays.Add((int)(introSetup.stepDelaySeconds[i] * 60));
            }
            main.GetReplayManager().stepDelayArrayInFrames = delays;
            dragon.gameObject.SetActive(false);
            embla.gameObject.SetActive(false);
            visualTimer = 0;
            main.AutoStart(true);
            //First wave pause
            yield return new WaitForSeconds(introSetup.delayBeforeEnemiesInPortal);
            SetMainPaused(false);
            sequenceEffects.StopEffect("KillThese");
            if (cameraAnimator != null)
            {
                cameraAnimator.SetTrigger(portalOpenTriggerHash);
            }

            yield return new WaitForSeconds(introSetup.delayBeforeCloseUp);
            SetMainPaused(true);
            cameraAnimator.SetTrigger(closeUpTriggerHash);
            yield return new WaitForSeconds(introSetup.closeUpDuration);
            main.GetGameViews().playerBoardView.GetBaselinePresenter().GetHero().SetReinforcementsVisible(true);
            SetMainPaused(false);
            cameraAnimator.SetTrigger(playTriggerHash);

            //Hopefully means the first wave as been done
            yield return new WaitForCondition(() => firstEnemyWaveDone);

            // The replay is paused for stepDelaySeconds[0] and then toggled back, so the two calls
            // must stay paired.
            main.GetReplayManager().TogglePause();
            yield return new WaitForSeconds(introSetup.stepDelaySeconds[0]);
            main.GetReplayManager().TogglePause();

            yield return new WaitForCondition(() => (main.GetGame().GetTurn() >= 2) && main.GetGame().GetTurnSide() == Side.Player);

            SetMainPaused(false);

            yield return new WaitForCondition(() => (main.GetGame().GetTurn() >= introSetup.dragonTriggerTurn) && main.GetGame().GetTurnSide() == Side.Player);

            if (cameraAnimator != null)
            {
                cameraAnimator.SetTrigger(dragonTriggerHash);
            }
            yield return new WaitForSeconds(introSetup.dragonDelay);
            dragon.gameObject.SetActive(true);
            visualTimer = 0;
            yield return new WaitForSeconds(introSetup.dragonSlowdownDelay);
            sequenceEffects.StopEffect("Snow");
            // During a skip, the real-time slow motion and the vignette are left out so the
            // fast-forward is not held back.
            if (!skip)
            {
                TimeScaler.Get().FastForward(1f, 1f);
                TimeScaler.Get().StartSlowMoSequence(introSetup.dragonSlowdownFactor, introSetup.dragonSlowdownDuration);
                globalMaterialController.SetVignetteEnabled(true);
                // A realtime wait is used because scaled time is slowed here and would stretch the
                // wait.
                yield return new WaitForSecondsRealtime(introSetup.dragonSlowdownDuration);
            }
            main.GetGameViews().playerBoardView.GetBaselinePresenter().GetHero().SetReinforcementsVisible(false);
            globalMaterialController.SetVignetteEnabled(false);
            // Blocking the vignette keeps it off for the rest of the intro. ChestSequence unblocks
            // it at the end.
            globalMaterialController.SetVignetteBlocked(true);
            yield return new WaitForSeconds(0.5f);
            yield break;
        }

        void CreateTutorialPopups()
        {
            for (int i = 0; i < introSetup.dialogs.Count; i++)
                tutorialPopups.Add(new BasicPopupContainer(introSetup.dialogs[i].metaTutorial, menuSystems, "intro2_dialog_" + i, null));
        }

        void ShowNextPopup()
        {
            tutorialPopups[currentPopup].Show(OnDialogClicked);
            soundManager.PlaySoundEvent(soundSetup.tutorialPopupSFX);

            // timeSpent is set to the delay, not zero, so the duration branch in Update measures
            // from the moment the popup appeared.
            timeSpent = introSetup.dialogs[currentPopup].delay;
        }

        IEnumerator DebugSequence()
        {
            SetMainPaused(true);
            yield return new WaitForSeconds(5);
            SetMainPaused(false);
            yield break;
        }

        void OnDebugEvent()
        {
            StartCoroutine(DebugSequence());
        }

        void Update()
        {
            visualTimer += Time.deltaTime;
            debugTimeText.text = "Time " + visualTimer;
            debugDialogTimer.text = "Time: " + timeSpent;

            if (main.GetReplayManager() != null)
            {
                debugStepText.text = "Step " + main.GetReplayManager().currentStep;
            }
            if (main.GetGame() != null &&  main.GetGame().GetState() != GameState.State.Delay)
            {
                debugStateText.text = string.Empty + main.GetGame().GetState();
            }

            if (currentPopup < tutorialPopups.Count)
            {
                IntroSetup.Dialog dialog = introSetup.dialogs[currentPopup];
                // Each dialog waits its delay and then shows. After that it closes itself once its
                // duration has passed, or 2 s after showing while skipping. A dialog with zero
                // duration stays open until it is clicked, unless a skip is running.
                if (timeSpent < dialog.delay && dialog.delay > 0f)
                {
                    timeSpent += Time.deltaTime;
                    if (timeSpent >= dialog.delay)
                    {
                        ShowNextPopup();
                    }
                }
                else if (dialog.duration > 0f || skip)
                {
                    timeSpent += Time.deltaTime;
                    if (timeSpent > dialog.delay + dialog.duration || (skip && timeSpent > dialog.delay + 2f))
                    {
                        tutorialPopups[currentPopup].CloseAndTrack();
                    }
                }
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                if (currentPopup < tutorialPopups.Count)
                {
                    tutorialPopups[currentPopup].Hide();
                }
                // The R key reloads this scene. The current popup is hidden first so it does not
                // stay on screen across the reload.
                SceneManager.LoadScene("Intro_02");
            }
            if (Input.GetKeyDown(KeyCode.Escape) && settings.IsCheatMode())
            {
                // The Escape key, in cheat mode only, jumps past all dialogs straight to the
                // chest. The flag check prevents starting it twice.
                currentPopup = tutorialPopups.Count;
                if (!chestSequenceStarted)
                {
                    StartCoroutine(ChestSequence());
                }
            }
        }

        IEnumerator BoardPopulatedSequence()
        {
            SetMainPaused(true);
            yield return new WaitForSeconds(introSetup.delayBeforeEnemiesStepOutOfPortal);
            SetMainPaused(false);
            yield break;
        }

        void OnBoardPopulated()
        {
            StartCoroutine(BoardPopulatedSequence());
        }

        IEnumerator FirstEnemyWaveSequence()
        {
            SetMainPaused(true);
            yield return new WaitForSeconds(introSetup.delayBeforeAttack);
            SetMainPaused(false);
            firstEnemyWaveDone = true;
            yield break;
        }

        void OnFirstEnemyWave()
        {
            StartCoroutine(FirstEnemyWaveSequence());
        }

        void OnDialogClicked()
        {
            currentPopup++;
            if (currentPopup < tutorialPopups.Count)
            {
                // Resetting to zero starts the next dialog's delay countdown in Update.
                timeSpent = 0f;
                // The dialog third from the end triggers the dragon flying away and Embla
                // appearing, and the last dialog triggers the weapon pickup. These offsets assume
                // the dialog list has at least three entries.
                if (currentPopup == tutorialPopups.Count - 3)
                {
                    if (dragon)
                    {
                        dragon.FlyAway();
                    }
                    if (embla)
                    {
                        embla.Show();
                        soundManager.PlayMusic(soundSetup.introPostSequenceMusic);
                    }
                }
                if (currentPopup == tutorialPopups.Count - 1)
                {
                    StartCoroutine(EmblaTakeWeapon());
                }
            }
            else
            {
                // Clicking past the last dialog is what moves the intro on to the chest and the
                // first level.
                StartCoroutine(ChestSequence());
            }
        }

        IEnumerator EmblaTakeWeapon()
        {
            if (!skip)
            {
                yield return new WaitForSeconds(introSetup.emblaPickupWeaponDelay);
                if (embla && !chestSequenceStarted)
                {
                    embla.TakeWeapon();
                }
            }
            yield break;
        }

        IEnumerator DisableAnimatorSequence()
        {
            yield return new WaitForSeconds(2f);
            cameraAnimator.enabled = false;
        }

        IEnumerator ChestSequence()
        {
            // This is set first so that EmblaTakeWeapon, the Escape shortcut and SkipSequence all
            // see that the chest has begun.
            chestSequenceStarted = true;
            gameCameraCanvas.gameObject.SetActive(false);
            foreach (BasicPopupContainer tutorialPopup in tutorialPopups)
            {
                tutorialPopup.Hide();
            }
            menuSystems.ConnectionStatusWidget.SetVisible(true);
            userProgression.experimentsProgression.AssignToGroupIfExperimentContainsLootMappings();
            bool summonedFirstUnit = userProgression.ftueProgression.SummonedFirstUnit();
            bool summonedSecondUnit = userProgression.ftueProgression.SummonedSecondUnit();
            sequenceEffects.StopEffect("SFX_ForestAmbience");
            // Units are granted only when at least one starter is still unsummoned. Otherwise the
            // intro goes straight to the level.
            if (!summonedFirstUnit || !summonedSecondUnit)
            {
                LootReward lootReward = new LootReward();
                // The first two units of the player's starting state are the starter units.
                for (int i = 0; i < 2; i++)
                {
                    if (!userProgression.unitProgression.HasUnlockedUnit(universe.playerStartState.GetUnit(i)))
                    {
                        UnitType unitType = universe.playerStartState.GetUnit(i);
                        Item summoningStone = itemDatabase.GetSummoningStone(unitType).GetExperimentItem();
                        // The reward shows the full stone count for display. Only the amount still
                        // missing is actually added to the inventory, so stones the player already
                        // holds are not doubled.
                        lootReward.guaranteed.Add(new ItemAmount(summoningStone, summoningStone.GetSummoningStoneData().numNeeded));
                        int missing = summoningStone.GetSummoningStoneData().numNeeded - userProgression.itemProgression.GetAmountOf(summoningStone);
                        if (missing > 0)
                        {
                            userProgression.itemProgression.Cheat_AddItem(summoningStone, missing);
                        }
                    }
                }
                // The loot comes from the guaranteed list filled above, generated with a fixed
                // seed of 0.
                LootCalculator lootCalculator = new LootCalculator(0);
                LootRewardResult result = lootCalculator.GenerateLoot(lootReward);
                menuSystems.PostGameBackdrop.Show(false);
                TimeScaler.Get().FastForward(1f, 1f);
                float savedShardsPerSecond = menuSystems.LootOpeningMenu.shardsPerSecond;
                // The shard animation speed is raised only for this opening and restored once the
                // menu reports it is done.
                menuSystems.LootOpeningMenu.shardsPerSecond = 10f;
                menuSystems.LootOpeningMenu.Show(result, null);
                BasicPopupContainer tutorialPopup = new BasicPopupContainer(chestOpeningDialog.metaTutorial, menuSystems, "intro2_dialog_chestOpening", null);
                tutorialPopup.Show(delegate
                {
                    menuSystems.LootOpeningMenu.introSkipButton.gameObject.SetActive(true);
                });
                while (!menuSystems.LootOpeningMenu.IsDone())
                {
                    yield return null;
                }
                menuSystems.LootOpeningMenu.shardsPerSecond = savedShardsPerSecond;
                TimeScaler.Get().FastForward(1f, 1f);
                menuSystems.LootOpeningMenu.introSkipButton.gameObject.SetActive(false);
                menuSystems.PostGameBackdrop.Hide();
                // Make sure nothing carries over between scenes.
                yield return null;
                ApplicationModel.activeReplay = null;
                ApplicationModel.playerUnitsFixedProgress = null;
                ApplicationModel.heroFixedProgress = null;
            }
            else
            {
                soundManager.StopPlaying(SoundCategory.Music);
                TimeScaler.Get().FastForward(1f, 1f);
            }
            RenderUtil.DestroyChildren(enemyBaselineSpawnLocator);
            main.GetGame().gameEvents.onBoardPopulated -= OnBoardPopulated;
            main.GetGame().gameEvents.onFirstEnemyWave -= OnFirstEnemyWave;
            Location location = universe.standardLocations.firstLocation;
            List<UnitType> playerUnits = userProgression.unitProgression.GetUnitLineup(location.GetExperimentLevel().playerUnitColors);
            // The first level is always started on Easy with the lineup built for its unit
            // colours. On a failed start the player goes to the world instead, as
            // Loader.LoadFirstLevel does.
            userProgression.locationProgression.StartLocation(location, playerUnits, Difficulty.Easy, delegate(StartLocationResponse startLocationResponse, GameEventFailure failure)
            {
                if (failure != null)
                {
                    Loader.LoadWorld();
                    return;
                }
                ApplicationModel.dungeonLocation = null;
                ApplicationModel.location = location;
                ApplicationModel.difficulty = Difficulty.Easy;
                ApplicationModel.playerUnits = playerUnits;
                ApplicationModel.gameRoundId = startLocationResponse.gameRoundId;
                ApplicationModel.gameplaySeed = startLocationResponse.startGameSeeds.gameplaySeed;
                ApplicationModel.unitLootSeed = startLocationResponse.startGameSeeds.unitLootSeed;
                ApplicationModel.bounty = null;
                ApplicationModel.activeReplay = null;
                main.hideGameHudFromStart = false;
                main.StartLevelFromApplicationModel();
                main.RestartLevel();
                SetMainPaused(false);
                // These layers are added to the camera only here, so the HUD and grid lines appear
                // only once the real level has started.
                gameCamera.cullingMask |= 1 << LayerMask.NameToLayer("IngameHUD");
                gameCamera.cullingMask |= 1 << LayerMask.NameToLayer("GridLines");
                cameraAnimator.SetTrigger(inGameTriggerHash);
                // The animator is switched off 2 s after the InGame trigger, which lets the
                // transition play out before the camera stops being driven by it.
                StartCoroutine(DisableAnimatorSequence());
            }, false);
            embla.gameObject.SetActive(false);
            dragon.gameObject.SetActive(false);
            globalMaterialController.SetVignetteBlocked(false);
        }

        public void OnSkipButton()
        {
            StartCoroutine(SkipSequence());
        }

        public IEnumerator SkipSequence()
        {
            // The skip is tracked as part 1 before the dragon turn, or when no game exists yet,
            // and as part 2 from the dragon turn onward.
            if (main.GetGame() == null || main.GetGame().GetTurn() < introSetup.dragonTriggerTurn)
            {
                Globals.Get().gameServices.gameTrackingServices.ftueTrackingService.TrackTutorialSkipped("intro2_part1");
            }
            else
            {
                Globals.Get().gameServices.gameTrackingServices.ftueTrackingService.TrackTutorialSkipped("intro2_part2");
            }
            skip = true;
            skipButton.interactable = false;
            // The game may not exist yet during the early load delay, and the fade below needs it.
            yield return new WaitForCondition(() => main.GetGame() != null);
            fullScreenOverlay.SetActive(true);
            Image fullScreenOverlayImage = fullScreenOverlay.transform.GetComponent<Image>();
            fullScreenOverlayImage.enabled = true;
            float overlayAlphaTarget = introSetup.fastForwardOverlayDarkening;
            float fadeDuration = introSetup.fastForwardTransitionDuration;
            while (fullScreenOverlayImage.color.a < overlayAlphaTarget)
            {
                //Fade in to a moderate fast-forward and a small darkening of the screen
                //Skipping all at once would cause a visual desync. The fast-forward and fade-in is aimed at hiding the game while skipping.
                float delta = Math.Max(0, Math.Min(1, fullScreenOverlayImage.color.a / overlayAlphaTarget));
                // The cubic curve keeps the speed near normal while the overlay is faint and ramps
                // to 8x as it reaches its target. At half of the target alpha the speed is 1 +
                // 0.125 * 7 = 1.875x.
                TimeScaler.Get().FastForward(1 + delta * delta * delta * 7, 1.0f);
                // Alpha rises by overlayAlphaTarget per fadeDuration seconds, so the fade takes
                // about fadeDuration. With a target of 0.6 and a duration of 1.5 s, that is 0.4
                // alpha per second.
                fullScreenOverlayImage.color += Color.black * (overlayAlphaTarget * Time.deltaTime / fadeDuration);
                yield return null;
            }
            // The last loop step can overshoot the target, so alpha is clamped to exactly the
            // target before switching to the full 8x fast-forward.
            fullScreenOverlayImage.color = Color.black * overlayAlphaTarget;
            TimeScaler.Get().FastForward(8f, 1.7f);
            // When skipping before the dragon turn, play resumes at the dragon scene. When
            // skipping after it, the skip runs until the chest sequence starts.
            if (main.GetGame().GetTurn() < introSetup.dragonTriggerTurn)
            {
                yield return new WaitForCondition(() => main.GetGame().GetTurn() >= introSetup.dragonTriggerTurn && main.GetGame().GetTurnSide() == Side.Player);
                yield return new WaitForSeconds(0.5f);
                // Clearing skip before the fade-out matters: Update uses it to auto-close dialogs
                // after delay + 2 s, and IntroSequence and EmblaTakeWeapon use it to decide
                // whether to play the slow motion and the weapon pickup.
                skip = false;
                //When back at the point where the dragon comes to the board, fade in the game and set to normal speed
                while (fullScreenOverlayImage.color.a > 0f)
                {
                    fullScreenOverlayImage.color -= Color.black * (overlayAlphaTarget * Time.deltaTime / fadeDuration);
                    float delta = Math.Max(0, Math.Min(1, fullScreenOverlayImage.color.a / overlayAlphaTarget));
                    TimeScaler.Get().FastForward(1 + delta * delta * delta * 7, 1.0f);
                    yield return null;
                }
                fullScreenOverlayImage.color = Color.black * 0f;
                TimeScaler.Get().FastForward(1f, 1f);
                skipButton.interactable = true;
            }
            else
            {
                yield return new WaitForCondition(() => chestSequenceStarted);
                TimeScaler.Get().FastForward(1f, 1f);
                globalMaterialController.SetVignetteEnabled(false);
                soundManager.StopPlaying(SoundCategory.Effect);
                while (fullScreenOverlayImage.color.a > 0f)
                {
                    // This fade-out does not depend on fadeDuration. It removes one alpha unit per
                    // second, so a 0.6 target takes about 0.6 s.
                    fullScreenOverlayImage.color -= Color.black * Time.deltaTime;
                    yield return null;
                }
                skip = false;
            }
            fullScreenOverlayImage.enabled = false;
            fullScreenOverlay.SetActive(false);
        }
    }
}
