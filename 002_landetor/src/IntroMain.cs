/*
 * Runs the intro scene. It shows a timed chain of tutorial dialogs, each after its own delay. The
 * first click sends the dragon away and brings in the hero, who picks up a weapon. After the last
 * dialog, or an Escape press in cheat mode, IntroSequence tops up summoning stones for the two
 * starting units and walks the player through summoning any unit not yet summoned. It then starts
 * the first location and switches the intro objects off. Update and OnDialogClicked share
 * currentPopup and timeSpent, and the skip flag lets IntroSequence cut one of its waits short.
 */
using System;
using System.Collections.Generic;
using TeltaRex.Client.API.DataTypes;
using landetor.Assets.Source.Client.Response;
using landetor.Assets.Source.Menu;
using landetor.Client.Services;
using landetor.Common;
using landetor.Game;
using landetor.GameLogic;
using landetor.Menu;
using landetor.Scripts;
using landetor.Sound;
using landetor.UserProgress;
using UnityEngine;

namespace landetor {
    /// <summary>
    /// Fires the "Continue" trigger on both assigned animators; an animator left unassigned in the
    /// inspector is simply skipped.
    /// </summary>
    public class IntroBossDragon: MonoBehaviour {
        public Animator animator1;
        public Animator animator2;
        private int triggerHash;

        public void FlyAway() {
            triggerHash = Animator.StringToHash("Continue");
            if(animator1) {
                animator1.SetTrigger(triggerHash);
            }

            if(animator2) {
                animator2.SetTrigger(triggerHash);
            }
        }
    }

    /// <summary>
    /// Show switches the hero on; TakeWeapon fires "PickupWeapon" on the first Animator found on
    /// the hero or its children.
    /// </summary>
    public class IntroHero: MonoBehaviour {
        public void Show() {
            gameObject.SetActive(true);
        }

        public void TakeWeapon() {
            var animator = GetComponentInChildren<Animator>();
            animator.SetTrigger("PickupWeapon");
        }
    }

    public class IntroMain: MonoBehaviour {
        public Main main;
        public List<Dialog> dialogs;
        public IntroHero embla;
        public IntroBossDragon dragon;
        public GameObject enemyBaseline;
        public Scripts.Effects sequenceEffects;

        /// <summary>
        /// Seconds counted toward the current dialog's delay; it is set to PositiveInfinity once
        /// the dialog is shown and reset to 0 by OnDialogClicked.
        /// </summary>
        private float timeSpent;

        private readonly List<BasicPopupContainer> tutorialPopups = new List<BasicPopupContainer>();

        private SoundManager soundManager;
        private UserProgression userProgression;
        private MenuSystems menuSystems;
        private Universe universe;
        private MenuSetup menuSetup;
        private MenuCanvas menuCanvas;
        private FirstSummonFtue firstSummonFtue;
        private SoundSetup soundSetup;
        private Settings settings;

        /// <summary>
        /// Index into both dialogs and tutorialPopups, which stay aligned because Awake builds the
        /// popups in dialog order; a value equal to the count means every dialog is done.
        /// </summary>
        private int currentPopup;
        private bool sequenceStarted;
        /// <summary>
        /// Set by the cheat skip so the first Wait after a summon yields a single frame;
        /// IntroSequence clears it after that wait, so later waits run their full time.
        /// </summary>
        private bool skip;

        [Serializable]
        public class Dialog {
            public MetaTutorial metaTutorial;
            public float delay;
        }

        private void Awake() {
            var globals = Globals.Get();
            userProgression = globals.userProgression;
            menuSystems = globals.menuSystems;
            universe = globals.universe;
            menuSetup = globals.menuSetup;
            menuCanvas = globals.MenuCanvas;
            settings = globals.settings;
            soundSetup = globals.soundSetup;
            soundManager = globals.soundManager;

            // Each popup gets an id from its position, e.g. "intro_dialog_0" for the first dialog.
            for(int i = 0; i < dialogs.Count; i++) {
                var dialog = dialogs[i];
                tutorialPopups.Add(new BasicPopupContainer(dialog.metaTutorial, menuSystems, "intro_dialog_" + i));
            }
        }

        private void Update() {
            // Example with a delay of 2: timeSpent grows by each frame's deltaTime until it
            // reaches 2, the popup is shown, and the infinity value then fails the outer check so
            // the popup is shown only once.
            if(currentPopup < tutorialPopups.Count) {
                var dialog = dialogs[currentPopup];

                if(timeSpent <= dialog.delay) {
                    timeSpent += Time.deltaTime;

                    if(timeSpent >= dialog.delay) {
                        timeSpent = float.PositiveInfinity;
                        tutorialPopups[currentPopup].Show(OnDialogClicked);
                        if(currentPopup == 0) {
                            soundManager.PlaySoundEvent(soundSetup.introPopup1);
                        }
                        // The generic popup sound plays for every dialog; the first one also gets
                        // its own intro sound.
                        soundManager.PlaySoundEvent(soundSetup.tutorialPopupSFX);
                    }
                }
            }

            // Moving currentPopup past the end stops further dialogs, and sequenceStarted keeps a
            // second press from starting the sequence twice. skip is set after the start call, but
            // the first Wait only runs after a summon has yielded, so it still sees the flag.
            if(Input.GetKeyDown(KeyCode.Escape) && settings.IsCheatMode() && !sequenceStarted) {
                currentPopup = tutorialPopups.Count;
                StartIntroSequence();
                skip = true;
            }
        }

        /// <summary>
        /// Locks the profile menu open and runs the summon FTUE for start unit 0 or 1, waiting
        /// frame by frame until it reports done. It then puts the experiment-mapped unit into the
        /// lineup for that unit's element, waits two seconds and restores then hides the profile
        /// menu.
        /// </summary>
        private System.Collections.IEnumerator SummonUnit(int unit) {
            menuSystems.UnitProfileMenu.DisableClose();

            firstSummonFtue.ShowSummonUnit(unit);
            while(!firstSummonFtue.IsDone()) {
                yield return null;
            }

            var unlockedUnit = ReplaceUnitByLootOverloadExperiment(universe.playerStartState.GetUnit(unit));
            userProgression.unitProgression.UpdateLineup(unlockedUnit.data.element, unlockedUnit.data.id);

            yield return new WaitForSeconds(2.0f);

            menuSystems.UnitProfileMenu.ShowUI();
            menuSystems.UnitProfileMenu.HideMenu();
        }

        private System.Collections.IEnumerator SpawnWeaponSequence() {
            yield return new WaitForSeconds(1.5f);
            embla.TakeWeapon();
        }

        /// <summary>
        /// The first click also sends the dragon off and shows the hero with music. Resetting
        /// timeSpent to 0 makes the next dialog's delay count from this click; after the last
        /// dialog the sequence starts.
        /// </summary>
        private void OnDialogClicked() {
            if(currentPopup == 0) {
                if(dragon) {
                    dragon.FlyAway();
                }

                if(embla) {
                    embla.Show();
                    StartCoroutine(SpawnWeaponSequence());
                    soundManager.PlayMusic(soundSetup.introPostSequenceMusic);
                }
            }

            currentPopup++;

            if(currentPopup < tutorialPopups.Count) {
                timeSpent = 0;
            } else {
                StartIntroSequence();
            }
        }

        private void StartIntroSequence() {
            StartCoroutine(IntroSequence());
        }

        /// <summary>
        /// Full wait normally; with skip set it waits a single frame instead.
        /// </summary>
        private System.Collections.IEnumerator Wait(float time) {
            if(!skip) {
                yield return new WaitForSeconds(time);
            } else {
                yield return null;
            }
        }

        /// <summary>
        /// Maps a unit to the unit unlocked by the experiment item of its summoning stone; every
        /// unit shown or added in the intro goes through this.
        /// </summary>
        private UnitType ReplaceUnitByLootOverloadExperiment(UnitType unitType) {
            var summoningStone = Globals.Get().itemDatabase.GetSummoningStone(unitType);
            return summoningStone.GetExperimentItem().GetSummoningStoneData().unlocks;
        }

        private System.Collections.IEnumerator IntroSequence() {
            sequenceStarted = true;

            // Hide the post tutorial popup
            foreach(var tutorialPopup in tutorialPopups) {
                tutorialPopup.Hide();
            }

            // Runs before any stone or unit below is looked up through experiment items.
            userProgression.experimentsProgression.AssignToGroupIfExperimentContainsLootMappings();

            UnitType firstUnit = universe.playerStartState.GetUnit(0);
            UnitType secondUnit = universe.playerStartState.GetUnit(1);
            // Only the stones still missing for a unit not summoned yet are added, so an intro
            // played again after a summon does not give them twice.
            foreach(UnitType unit in new[] { firstUnit, secondUnit }) {
                var summoningStone = Globals.Get().itemDatabase.GetSummoningStone(unit).GetExperimentItem();
                // Example: holding 3 stones gives missing 7, which tops the count up to 10;
                // holding 10 or more gives 0 or less and nothing is added.
                int missing = 10 - userProgression.itemProgression.GetAmountOf(summoningStone);
                if(!userProgression.unitProgression.HasUnlockedUnit(unit) && missing > 0) {
                    userProgression.itemProgression.Cheat_AddItem(summoningStone, missing);
                }
            }
            bool summonedFirstUnit = userProgression.ftueProgression.SummonedFirstUnit();
            bool summonedSecondUnit = userProgression.ftueProgression.SummonedSecondUnit();

            sequenceEffects.StopEffect("SFX_Intro_Start");

            // With both units already summoned, the summon steps are skipped and only the music is
            // stopped.
            if(!summonedFirstUnit || !summonedSecondUnit) {
                firstSummonFtue = RenderUtil.InstantiatePrefab(menuSetup.summonFtuePrefab);
                firstSummonFtue.transform.SetParent(menuCanvas.canvas.transform, false);
                firstSummonFtue.Init(menuSystems, settings, ReplaceUnitByLootOverloadExperiment(firstUnit), ReplaceUnitByLootOverloadExperiment(secondUnit));
                menuSystems.PostGameBackdrop.Show();

                if(!summonedFirstUnit) {
                    menuSystems.UnitProfileMenu.SetUnitProgressBarVisible(false);
                    menuSystems.UnitProfileMenu.ShowUnitOnly(ReplaceUnitByLootOverloadExperiment(firstUnit));
                    menuSystems.UnitProfileMenu.ShowSummonButton();

                    // Yielding on the nested coroutine holds IntroSequence until SummonUnit has
                    // finished.
                    yield return StartCoroutine(SummonUnit(0));

                    yield return StartCoroutine(Wait(4.3f));

                    skip = false;
                    // Holds the sequence until the player closes the unit profile menu opened by
                    // the summon.
                    while(menuSystems.UnitProfileMenu.IsOpen()) {
                        yield return null;
                    }

                    yield return StartCoroutine(Wait(0.7f));
                }

                menuSystems.UnitProfileMenu.SetUnitProgressBarVisible(false);
                menuSystems.UnitProfileMenu.ShowUnitOnly(ReplaceUnitByLootOverloadExperiment(secondUnit));
                menuSystems.UnitProfileMenu.ShowSummonButton();

                yield return StartCoroutine(SummonUnit(1));

                yield return StartCoroutine(Wait(5.0f));

                skip = false;
                while(menuSystems.UnitProfileMenu.IsOpen()) {
                    yield return null;
                }

                yield return StartCoroutine(Wait(0.7f));

                menuSystems.PostGameBackdrop.Hide();

                // Waits until the final FTUE dialog reports done before progress bars are shown
                // again.
                firstSummonFtue.ShowFinalDialog();
                while(!firstSummonFtue.IsDone()) {
                    yield return null;
                }

                menuSystems.UnitProfileMenu.SetUnitProgressBarVisible(true);
            } else {
                soundManager.StopPlaying(SoundCategory.Music); // Need to do it manually. 
            }


            // This will transfer to the second intro scene
            Location location = universe.standardLocations.firstLocation;
            // The lineup is picked by the player unit colors of the location's experiment level.
            List<UnitType> playerUnits = userProgression.unitProgression.GetUnitLineup(location.GetExperimentLevel().playerUnitColors);

            // Global ApplicationModel state for the level is set only in the callback, and the
            // level is switched on there, so an online start waits for the server's round. This
            // object and the hero are switched off right away, without waiting for it. On a failed
            // start the player goes to the world instead, as Loader.LoadFirstLevel does.
            userProgression.locationProgression.StartLocation(location, playerUnits, Difficulty.Easy, delegate(StartLocationResponse startLocationResponse, GameEventFailure failure) {
                if(failure != null) {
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
                main.gameObject.SetActive(true);
            }, false);

            // These lines run as soon as StartLocation returns, before its callback.
            embla.gameObject.SetActive(false);
            enemyBaseline.SetActive(false);
            gameObject.SetActive(false);
        }
    }
}
