/*
 * Drives the unit profile screen: it shows one unit's 3D model, stats, headers, rune slots, statue
 * slots, abilities and training controls, and it runs the summon and rank-up sequences. A caller
 * first runs Init, then opens the screen through Show, ShowUnitOnly or ShowIntoSummon. Each of
 * these sets the shared unitType and menuState before UpdateUnit rebuilds the view from the stored
 * unit progress. Update runs every frame: it spins the model, picks the training state and
 * refreshes the progress bar. The buttons and popups change progress through unitProgression and
 * call UpdateUnit again. The onClose callback receives didUnlock when the screen closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using landetor.Assets.Source.Menu;
using UnityEngine;
using UnityEngine.UI;
using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.Game.Events;
using landetor.Game.Skills;
using landetor.GameLogic.Board.Unit;
using landetor.Scripts;
using landetor.Sound;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using TeltaRex.Core;

namespace landetor.Menu {
    public class UnitProfileMenu : IModal {
        /// <summary>
        /// Raised from OnSummonButton right after the summon sequence starts, before the refreshed
        /// stats are drawn.
        /// </summary>
        public event VoidFunction onSummonButtonComplete = delegate { };

        public delegate void OnUnitSwap(UnitType oldUnit, UnitType newUnit);

        /// <summary>
        /// Depth handed to the modal manager whenever the profile is shown, so this modal sits at a
        /// fixed layer in its stack.
        /// </summary>
        private const int depth = 1000;
        /// <summary>
        /// Highest rank that the cheat rank-up button will set directly. Training itself is limited
        /// by the number of ranks in the unit's gem table, not by this value.
        /// </summary>
        private static readonly int maxRank = 4;
        public SwipeToClose swipeToClose;

        public Text headerText;
        public Text stats;
        public Text powerText;
        public Text rarityText;
        public Text unitRaceText;
        public Text roleText;

        public List<GameObject> roles;

        public GameObject modelRoot;
        public GameObject crystalRoot;
        public GameObject unitGroup;
        public Image unitGlow;

        public List<Image> lutRankImages;
        public List<Sprite> colorGradients;
        public GameObject glowEffect;

        public GameObject abilityIconPrefab;
        public GameObject statIncreasePrefab;
        public GameObject statIncreaseGroup;

        public GameObject runeTooltip;

        public Transform abilityCardHolder;
        public GameObject backButton;
        public Button findItemButton;
        public RectTransform findItemStingerTarget;

        public Animator customTransitionAnimator;
        public Transform backgroundGroup;

        public Transform tapToContinueGroup;
        public Button tapToContinueButton;
        public Text tapToContinueText;


        /// <summary>
        /// Unlocked units in the order that GetAllUnlockedUnits enumerates them. OnNextButton and
        /// OnPreviousButton step through this list, and UpdateUnlockedUnits rebuilds it on every
        /// SetUnitType.
        /// </summary>
        private readonly List<UnitType> allUnitTypes = new List<UnitType>();

        #region Training

        [Header("Training")]
        public Text goldAmount;
        public Text completeTrainingGoldAmount;
        public Text timeText;
        public GameObject timeGroup;
        public GameObject goldGroup;
        public GameObject completeTrainingGoldGroup;
        public Button startTrainingButton;
        public Button completeTrainingButton;
        public Button purchaseTrainingButton;
        public Button summonButton;
        public Button nextUnitButton;
        public Button previousUnitButton;
        public Button cheatRankDownButton;
        public Button cheatRankUpButton;
        public UnitProgressBar unitProgressBar;
        public Text traingTimeLeft;
        public Text purchaseTrainingText;

        #endregion

        #region Runes

        [Header("Runes")]
        public List<RuneHolder> runeHolders;

        /// <summary>
        /// Parallel to runeHolders: the slot whose runeSlot value is i is drawn in runeHolders[i].
        /// PopulateRunes rebuilds the list and UpdateRunes refreshes its flags.
        /// </summary>
        private readonly List<RuneSlot> runeSlots = new List<RuneSlot>();

        #endregion

        #region Grids

        [Header("Grids")]

        public Transform mainSpellHolder;
        public Transform secondarySpellHolder;
        public Transform itemCardContainer;
        public GameObject abilityHighlight;
        public GameObject rankupHighlight;

        #endregion

        #region Stats

        [Header("Stats")]

        public GameObject strengthStat;
        public GameObject delayStat;
        public GameObject spellPowerStat;
        public GameObject growthStat;
        public GameObject criticalStat;
        public GameObject blockStat;
        public GameObject fuseStat;
        public GameObject linkStat;

        #endregion


        #region Statues

        [Header("Statues")]
        public List<StatueHolder> statueHolders;
        public Color emptySlotColor;
        public Color filledSlotColor;
        /// <summary>
        /// Holds the left and right statue slots built by PopulateStatues. Their objects are
        /// destroyed before each rebuild.
        /// </summary>
        private readonly List<UnitCardStatueSlot> statueSlots = new List<UnitCardStatueSlot>();

        /// <summary>
        /// Set on a statue click and read by StatueFilter, ApplyStatue and OnUnequipStatue, which
        /// dereference it. It must therefore be set before the select view or the item card can
        /// call back.
        /// </summary>
        private UnitCardStatueSlot selectedStatueSlot = null;

        #endregion

        #region Base Plate

        [Header("Base Plate")]

        public GameObject redBasePlateGlow;
        public GameObject purpleBasePlateGlow;
        public GameObject greenBasePlateGlow;
        public GameObject yellowBasePlateGlow;

        public List<GameObject> goldPlates;
        public List<GameObject> silverPlates;
        public List<GameObject> bronzePlates;
        public List<GameObject> ironPlates;

        #endregion

        public UnitCardLock unitLock;

        #region Misc

        [Header("Misc")]
        public UnitSummoningSequence unitSummoningSequence;
        public UnitRankUpSequence unitRankUpSequence;
        public GameObject uiGroup;


        public List<Image> rarityOrnaments;

        public Transform rootLocator;
        public Transform unitLocator;

        #endregion

        /// <summary>
        /// The unit currently on show. Nearly every method reads it, so Show, ShowUnitOnly,
        /// ShowIntoSummon and InstantiateUnit assign it before any refresh.
        /// </summary>
        private UnitType unitType;

        private List<Item> runes;
        private UserProgression userProgression;

        private MenuSetup menuSetup;
        private MenuSystems menuSystems;

        private UnitDatabase unitDatabase;
        private ItemDatabase itemDatabase;

        private Settings settings;


        private UnitViewDefinition unitView;

        /// <summary>
        /// Drag state for spinning the model. rotatePosition holds the pointer position from the
        /// previous frame, and rotationSpeed is the decaying spin velocity that Update applies.
        /// </summary>
        private bool rotateUnit;
        private Vector3 rotatePosition;
        private float rotationSpeed;

        /// <summary>
        /// Captured in Awake so that InstantiateUnit can undo any spin left over from the previous
        /// unit.
        /// </summary>
        private Quaternion originalModelRotation;
        private Quaternion originalCrystalRotation;
        private MenuState menuState = MenuState.ShowFullMenu;

        /// <summary>
        /// isLocked tracks whether the unit is locked. timeWhenUnlocked is when that state last
        /// flipped, and it drives the four-second scale blend in Update.
        /// </summary>
        private bool isLocked = false;
        private float timeWhenUnlocked;

        private Vector2 startSwipe;

        private bool isOpen = false;
        /// <summary>
        /// Called with didUnlock when the screen closes, through Hide or a swipe. ShowUnitOnly
        /// clears it.
        /// </summary>
        private BoolFunction onClose = null;

        private UnitProgression unitProgression;

        private SoundManager soundManager;

        private Universe universe;

        private SelectItemView selectStatueView;

        private AbilityCard abilityCard;

        /// <summary>
        /// Tutorial flags set by callers before Show. Show starts at most one matching wait
        /// sequence, checked in the order ability, upgrade, rank-up, after the try-in-battle popup.
        /// The waits clear the flags when they finish. While a flag is set, swiping is disabled and
        /// the unit navigation buttons are hidden.
        /// </summary>
        public bool waitForRankUp = false;
        public bool waitForUpgrade = false;
        public bool waitForAbility = false;
        public bool waitForTryUnitInBattleTutorial = false;

        /// <summary>
        /// True from the moment CompleteTraining starts RankUpSequence until that coroutine ends.
        /// It blocks swiping and releases the rank-up tutorial wait.
        /// </summary>
        private bool inRankUpSequence;

        private BasicPopupContainer tutorialPopup = null;
        private BasicPopupContainer abilityTutorialPopup = null;

        public GameObject statsTooltipRoot;

        /// <summary>
        /// Reset by Show and set by OnSummonButton. It tells the onClose callback whether a unit
        /// was summoned during this visit.
        /// </summary>
        private bool didUnlock;



        /// <summary>
        /// Stores the shared systems and caches unitProgression. It creates the statue selection
        /// view and the ability card as children, starts the screen inactive and prepares the
        /// summon sequence. Update, CanSwipe and Hide use the created views, so this must run
        /// before the screen is shown.
        /// </summary>
        public void Init(MenuSystems menuSystems, Universe universe, UnitDatabase unitDatabase,
            ItemDatabase itemDatabase, Settings settings, MenuSetup menuSetup, UserProgression userProgression,
            SoundManager soundManager, MenuCanvas menuCanvas) {
            this.menuSystems = menuSystems;
            this.menuSetup = menuSetup;
            this.userProgression = userProgression;
            this.itemDatabase = itemDatabase;
            this.unitDatabase = unitDatabase;
            this.settings = settings;
            this.universe = universe;
            this.soundManager = soundManager;

            unitProgression = userProgression.unitProgression;

            selectStatueView = RenderUtil.InstantiatePrefab(menuSetup.selectItemView, transform);
            selectStatueView.Init(itemDatabase, menuSetup, userProgression, universe);

            abilityCard = RenderUtil.InstantiatePrefab(menuSetup.abilityCard, abilityCardHolder);
            abilityCard.Init(menuSystems, menuSetup);

            gameObject.SetActive(false);
            unitSummoningSequence.Init(menuSystems, menuSetup);
        }

        /// <summary>
        /// Records the starting rotations before any spin is applied, and routes swipe-to-close
        /// events to OnSwipeClose.
        /// </summary>
        public void Awake() {
            originalModelRotation = modelRoot.transform.rotation;
            originalCrystalRotation = crystalRoot.transform.rotation;


            swipeToClose.onClose += OnSwipeClose;
        }


        /// <summary>
        /// Begins a drag. The current pointer position becomes the reference, so the first frame of
        /// the drag produces no spin from an old position.
        /// </summary>
        public void RotateUnitBegin() {
            rotateUnit = true;
            rotatePosition = Input.mousePosition;
        }

        public void RotateUnitEnd() {
            rotateUnit = false;
            rotatePosition.x = 0;
        }

        /// <summary>
        /// True only for the first two entries of the first-time-user unlock list. Update skips the
        /// summoning-stone progress for these units when they are not yet owned.
        /// </summary>
        private bool IsFtueSummonUnit() {
            return unitType == universe.unlocks.ftueUnlockedUnits[0] ||
                   unitType == universe.unlocks.ftueUnlockedUnits[1];
        }

        /// <summary>
        /// Highlights the ability icons and opens the ability tutorial popup. The popup's close
        /// callback marks the collection tutorial complete. OnAbilityClicked and the Escape key
        /// both tear it down.
        /// </summary>
        private void ShowAbilityTutorial() {
            abilityHighlight.SetActive(true);
            abilityTutorialPopup = new BasicPopupContainer(menuSetup.abilityTutorial, menuSystems,
                "unit_profile_" + unitType.data.id + "_ability");
            abilityTutorialPopup.Show(delegate {
                userProgression.ftueProgression.SetCollectionTutorialCompleted();
            });
        }

        public void Update() {
            swipeToClose.SetEnabled(CanSwipe());

            // Spin with inertia, done once per Update and not scaled by frame time. Dragging 10 px
            // left in one frame gives rotateSpeed 200. rotationSpeed then goes from 0 to 20 and,
            // after decay, to 15, so the model turns 1.5 degrees. After release, rotationSpeed
            // shrinks by a quarter each frame: 15, 11.25, 8.4 and so on.
            if (menuState == MenuState.ShowFullMenu) {
                float rotateSpeed = 20f * (rotatePosition.x - Input.mousePosition.x);
                if (!rotateUnit) {
                    rotateSpeed = 0.0f;
                }

                // Updated every frame, even while not dragging, so that a drag starting later
                // measures only its own movement.
                rotatePosition = Input.mousePosition;

                rotationSpeed += rotateSpeed * 0.1f;
                rotationSpeed *= 0.75f;

                float movement = (rotationSpeed * 0.1f);

                modelRoot.transform.Rotate(new Vector3(0, movement, 0));
                crystalRoot.transform.Rotate(new Vector3(0, movement, 0));
            }

            // Escape acts like the back button only while that button is visible. It also destroys
            // any open tutorial popup so it does not linger over the closed screen.
            if (Input.GetKeyDown(KeyCode.Escape) && backButton.gameObject.activeInHierarchy) {
                OnBackButton();
                if (tutorialPopup != null) {
                    tutorialPopup.Destroy();
                    tutorialPopup = null;
                }

                if (abilityTutorialPopup != null && abilityTutorialPopup.IsOpen()) {
                    abilityTutorialPopup.Destroy();
                    abilityTutorialPopup = null;
                }
            }


            DateTime now = TimeManager.CurrentClientTimeUtc();
            UserProgressionData.UnitProgress unitProgress = unitProgression.GetUnitProgress(unitType.data.id);

            TrainState trainState = GetTrainState(unitProgress, now);

            startTrainingButton.gameObject.SetActive(trainState == TrainState.CanTrain);
            completeTrainingButton.gameObject.SetActive(trainState == TrainState.CanCompleteTraining);
            purchaseTrainingButton.gameObject.SetActive(trainState == TrainState.Training);

            cheatRankDownButton.transform.parent.gameObject.SetActive(settings.IsCheatMode());
            cheatRankUpButton.transform.parent.gameObject.SetActive(settings.IsCheatMode());

            // Detects a lock-state flip, such as right after a summon, and stamps the time for the
            // scale blend below.
            if (isLocked != !unitProgression.HasUnlockedUnit(unitType)) {
                timeWhenUnlocked = Time.time;
                isLocked = !unitProgression.HasUnlockedUnit(unitType);
            }

            float unitScale = unitProgression.HasUnlockedUnit(unitType)
                ? unitType.menuScale
                : unitType.menuInCrystalScale;

            // Blends between the crystal scale and the menu scale during the four seconds after a
            // flip. Mathf.Lerp clamps its factor, so the first three seconds hold the old scale
            // and the fourth second interpolates. For example, 3.5 s after unlocking gives a
            // factor of 0.5, which is halfway from menuInCrystalScale to menuScale.
            if (Time.time - timeWhenUnlocked < 4) {
                float timeSinceLock = Time.time - timeWhenUnlocked - 3;
                float startScale = !unitProgression.HasUnlockedUnit(unitType)
                    ? unitType.menuScale
                    : unitType.menuInCrystalScale;
                unitScale = Mathf.Lerp(startScale, unitScale, timeSinceLock);
            }


            modelRoot.transform.localScale = new Vector3(unitScale, unitScale, unitScale);


            // The unit is owned. Cheat rank-down is allowed while the rank is above 0 or any rune
            // is filled. Cheat rank-up is allowed below maxRank or while a slot is still empty.
            // The bar is hidden once every slot is filled or while training runs.
            if (unitProgress != null) {
                bool allFilled = true;
                bool anyFilled = false;
                foreach (RuneSlot runeSlot in runeSlots) {
                    allFilled &= runeSlot.filled;
                    anyFilled |= runeSlot.filled;
                }

                bool canDownRank = unitProgress.rank > 0 || anyFilled;
                if (cheatRankDownButton.interactable != canDownRank) {
                    cheatRankDownButton.interactable = canDownRank;
                }

                bool canUpRank = unitProgress.rank < maxRank || !allFilled;
                if (cheatRankUpButton.interactable != canUpRank) {
                    cheatRankUpButton.interactable = canUpRank;
                }


                unitProgressBar.gameObject.SetActive(!allFilled && trainState != TrainState.Training);

                Item summoningStone = itemDatabase.GetSummoningStone(unitType);
                int shardsNeeded = userProgression.unitProgression.GetShardsNeededForUpgrade(unitType, summoningStone);
                // Falls back to 999 shards when the unit has no summoning stone.
                int numShards = summoningStone == null ? 999 : userProgression.itemProgression.GetAmountOf(summoningStone.id);
                unitProgressBar.SetProgress(numShards, shardsNeeded);
            }
            else {
                // The unit is not owned. The bar shows collected stones against the number needed
                // to summon, unless a caller hid it through SetUnitProgressBarVisible. FTUE summon
                // units and the unit-only states skip this update.
                unitProgressBar.gameObject.SetActive(!hideProgressBar);
                if (menuState == MenuState.ShowFullMenu && !IsFtueSummonUnit()) {
                    Item summoningStone = itemDatabase.GetSummoningStone(unitType);
                    int numShards = userProgression.itemProgression.GetAmountOf(summoningStone.id);
                    int shardsNeeded = itemDatabase.GetSummoningStone(unitType).GetSummoningStoneData().numNeeded;
                    unitProgressBar.SetProgress(numShards, shardsNeeded);
                }
            }

            // The countdown is measured from one second earlier, which adds a second to the shown
            // time. Because TrainTimeToString truncates to whole seconds, a remaining 0.4 s still
            // displays as 1s.
            if (trainState == TrainState.Training) {
                TimeSpan timeLeft = GetTrainingTimeLeft(unitProgress, now - new TimeSpan(0, 0, 1));
                traingTimeLeft.text = TrainTimeToString(timeLeft, false);
                purchaseTrainingText.text = GetPurchaseTrainingCost().ToString();


                // Overrides the shard progress with elapsed training time in file-time ticks.
                // Fifteen minutes into a one-hour training gives 0.25 of the bar.
                if (unitProgress != null && unitProgress.trainStart != null) {
                    long startTime = unitProgress.trainStart.Value.ToFileTimeUtc();
                    long endTime = (unitProgress.trainStart.Value + GetTrainTime(unitProgress.rank)).ToFileTimeUtc();
                    long currentTime = now.ToFileTimeUtc();
                    unitProgressBar.SetProgress(currentTime - startTime, endTime - startTime);
                }
            }

            findItemButton.gameObject.SetActive(menuState == MenuState.ShowFullMenu && unitProgressBar.gameObject.activeSelf);
        }

        /// <summary>
        /// Swipe-to-close is enabled only in the full menu when no tutorial flag is set and no
        /// rank-up or summon sequence is running. Every popup, card, tooltip, find menu and
        /// tap-to-continue overlay must also be closed.
        /// </summary>
        private bool CanSwipe() {
            return
                !waitForAbility &&
                !waitForUpgrade &&
                !waitForRankUp &&
                abilityTutorialPopup == null &&
                !abilityCard.gameObject.activeSelf &&
                !selectStatueView.gameObject.activeSelf &&
                !menuSystems.ItemCardPopup.gameObject.activeSelf &&
                !inRankUpSequence &&
                (tutorialPopup == null || !tutorialPopup.IsOpen()) &&
                !unitSummoningSequence.IsRunning() &&
                !statsTooltipRoot.activeSelf &&
                menuState == MenuState.ShowFullMenu && !isShowingFindMenu && !tapToContinueGroup.gameObject.activeSelf&& !runeTooltip.gameObject.activeSelf;
        }

        /// <summary>
        /// Ignored while a summon sequence is playing.
        /// </summary>
        public void OnBackButton() {
            if (unitSummoningSequence.IsRunning()) {
                return;
            }

            Hide();
        }

        /// <summary>
        /// Steps forward with wrap-around. With three units, index 2 goes to index 0. If the
        /// current unit is not in the list, for example because it is locked, nothing happens.
        /// </summary>
        public void OnNextButton() {
            for (int i = 0; i < allUnitTypes.Count; i++) {
                if (unitType == allUnitTypes[i]) {
                    SetUnitType(allUnitTypes[(i + 1) % allUnitTypes.Count]);
                    break;
                }
            }
        }

        /// <summary>
        /// Adding Count before the modulo keeps the index non-negative. With three units, index 0
        /// goes to (−1 + 3) % 3 = 2.
        /// </summary>
        public void OnPreviousButton() {
            for (int i = 0; i < allUnitTypes.Count; i++) {
                if (unitType == allUnitTypes[i]) {
                    SetUnitType(allUnitTypes[((i - 1) + allUnitTypes.Count) % allUnitTypes.Count]);
                    break;
                }
            }
        }

        public void OnCompleteTrainingButton() {
            CompleteTraining();
        }

        /// <summary>
        /// Acts only in the CanCompleteTraining state. Whether to play the ability tutorial is
        /// evaluated before the training is completed, so it reflects the state prior to this
        /// rank-up. On success it starts the rank-up presentation and refreshes with rankUp set,
        /// then returns true. If unitProgression refuses, it shows a not-enough-gold notice quoting
        /// the rank-up cost and returns false.
        /// </summary>
        private bool CompleteTraining() {
            DateTime now = TimeManager.CurrentClientTimeUtc();
            UserProgressionData.UnitProgress unitProgress = unitProgression.GetUnitProgress(unitType.data.id);
            TrainState trainState = GetTrainState(unitProgress, now);

            if (trainState == TrainState.CanCompleteTraining) {
                bool playTutorial = universe.rankUpTutorialUnits.Contains(unitType) &&
                                    !userProgression.unitProgression.HasRankedUpUnit(unitType);

                if (unitProgression.CompleteUnitTraining(unitType)) {
                    swipeToClose.Open(false, true);

                    // Set before the coroutine starts so that CanSwipe and WaitForRankUpSequence
                    // see it in the same frame.
                    inRankUpSequence = true;
                    StartCoroutine(RankUpSequence(playTutorial));
                    UpdateUnit(true);

                    return true;
                }
                else {
                    int cost = GetRankUpCost(unitProgress.rank);
                    menuSystems.NotificationView.ShowNotification("Not enough gold", "Training costs " + cost + " gold.",
                        5);
                }
            }

            return false;
        }

        /// <summary>
        /// Plays for about three seconds. It raises the backdrop's sorting layer, colours it by
        /// element and waits 0.5 s. It then hides the top bar and the profile UI while the rank-up
        /// sequence and cheer play for 2 s, restores everything and waits 0.5 s more. Only then
        /// does it reset the sorting layer, clear inRankUpSequence and optionally open the ability
        /// tutorial.
        /// </summary>
        private IEnumerator RankUpSequence(bool showAbilityTutorial) {
            RenderUtil.SetSortingLayer(menuSystems.PostGameBackdrop.transform, "UI Popup 2");
            UnitElement element = unitType.data.element;
            menuSystems.PostGameBackdrop.Show(menuSetup.GetSummonBackgroundTopColor(element),
                menuSetup.GetSummonBackgroundMiddleColor(element), menuSetup.GetSummonBackgroundBottomColor(element),
                false);
            yield return new WaitForSeconds(0.5f);
            menuSystems.TopBar.gameObject.SetActive(false);
            unitRankUpSequence.StartSequence(unitType, unitView, soundManager);

            if (unitView) {
                unitView.TriggerCheer();
            }

            backgroundGroup.gameObject.SetActive(false);
            uiGroup.SetActive(false);

            yield return new WaitForSeconds(2);
            menuSystems.TopBar.gameObject.SetActive(true);
            menuSystems.PostGameBackdrop.Hide();
            uiGroup.SetActive(true);
            backgroundGroup.gameObject.SetActive(true);
            yield return new WaitForSeconds(.5f);
            RenderUtil.SetSortingLayer(menuSystems.PostGameBackdrop.transform, "Default");
            inRankUpSequence = false;


            if (showAbilityTutorial) {
                ShowAbilityTutorial();
            }
        }

        /// <summary>
        /// Starts training only when every rune slot is filled, the unit has progress and no
        /// training has started. If StartUnitTraining fails, the start gold cost is reported.
        /// </summary>
        public void OnTrainButton() {
            if (CanTrain()) {
                UserProgressionData.UnitProgress unitProgress = unitProgression.GetUnitProgress(unitType.data.id);
                if (unitProgress != null) {
                    if (unitProgress.trainStart == null) {
                        if (unitProgression.StartUnitTraining(unitType)) {
                            UpdateUnit();
                        }
                        else {
                            int cost = GetStartTrainingGoldCost(unitProgress.rank);
                            menuSystems.NotificationView.ShowNotification("Not enough gold",
                                "Training costs " + cost + " gold.", 5);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Cheat only. Below maxRank it raises the rank by one. Otherwise it grants the stones and
        /// gold that each empty rune slot costs and fills that slot through the normal fill path,
        /// so the fill animation and stat text still play.
        /// </summary>
        public void OnCheatRankUpButton() {
            if (settings.IsCheatMode()) {
                UserProgressionData.UnitProgress unitProgress = unitProgression.GetUnitProgress(unitType.data.id);
                if (unitProgress != null && unitProgress.rank < maxRank) {
                    unitProgression.Cheat_SetUnitRank(unitType.data.id, unitProgress.rank + 1);
                    UpdateUnit(true);
                }
                else {
                    foreach (RuneSlot runeSlot in runeSlots) {
                        if (!runeSlot.filled) {
                            int summoningStoneCost =
                                userProgression.unitProgression.GetShardsNeededForUpgrade(unitType);
                            int goldCost = userProgression.unitProgression.GetSlotInGoldCostAtRank(unitType,
                                unitProgress.rank);

                            Item summoningStone = itemDatabase.GetSummoningStone(unitType);
                            userProgression.itemProgression.Cheat_AddItem(summoningStone.id, summoningStoneCost);
                            userProgression.itemProgression.Cheat_AddItem(universe.standardItems.goldItem.id,
                                goldCost);

                            FillRuneSlot(runeSlot, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cheat only. Lowers the rank by one and never goes below 0.
        /// </summary>
        public void OnCheatRankDownButton() {
            if (settings.IsCheatMode()) {
                UserProgressionData.UnitProgress unitProgress = unitProgression.GetUnitProgress(unitType.data.id);
                if (unitProgress != null) {
                    unitProgression.Cheat_SetUnitRank(unitType.data.id, Math.Max(unitProgress.rank - 1, 0));
                    UpdateUnit(true);
                }
            }
        }

        /// <summary>
        /// Charges 200 gold per started minute left. Days, hours and minutes are converted to
        /// minutes, seconds are dropped and one minute is added. For 1 h 5 m 30 s left this gives
        /// (65 + 1) × 200 = 13200. With no training running the cost is 0.
        /// </summary>
        private int GetPurchaseTrainingCost() {
            UserProgressionData.UnitProgress unitProgress = unitProgression.GetUnitProgress(unitType.data.id);
            if (unitProgress != null && unitProgress.trainStart != null) {
                TimeSpan timeLeft =
                    GetTrainingTimeLeft(unitProgress, TimeManager.CurrentClientTimeUtc());
                int goldPerMinute = 200;


                return ((timeLeft.Days * 24 + timeLeft.Hours) * 60 + timeLeft.Minutes + 1) * goldPerMinute;
            }
            else {
                return 0;
            }
        }

        public void OnPurchaseTrainingButton() {
            int cost = GetPurchaseTrainingCost();

            // A cost of zero or less skips training for free. Otherwise the gold must be consumed
            // successfully before the skip is applied.
            if (cost <= 0 || userProgression.userProgressionData.TryConsumeItem(universe.standardItems.goldItem.id, cost, true)) {
                unitProgression.SkipUnitTraining(unitType.data.id);
                UpdateUnit();
            }
            else {
                menuSystems.NotificationView.ShowNotification("Not enough gold", "Costs " + cost + " gold.", 5);
            }
        }

        /// <summary>
        /// Reports NotTraining unless every rune slot is filled, progress exists and the unit is
        /// below its last gem-table rank. A zero train time allows completion at once. With no
        /// start time it reports CanTrain. It reports CanCompleteTraining once start plus train
        /// time has passed, and Training before that.
        /// </summary>
        private TrainState GetTrainState(UserProgressionData.UnitProgress unitProgress, DateTime now) {
            if (CanTrain() && unitProgress != null && (unitProgress.rank < unitType.gemTable.ranks.Count - 1)) {
                TimeSpan trainTime = GetTrainTime(unitProgress.rank);
                if (trainTime == TimeSpan.Zero) {
                    return TrainState.CanCompleteTraining;
                }

                if (unitProgress.trainStart == null) {
                    return TrainState.CanTrain;
                }
                else if (unitProgress.trainStart.Value + trainTime < now) {
                    return TrainState.CanCompleteTraining;
                }
                else {
                    return TrainState.Training;
                }
            }

            return TrainState.NotTraining;
        }

        /// <summary>
        /// End time minus now. This is negative once training is overdue, and zero when no training
        /// has started.
        /// </summary>
        private TimeSpan GetTrainingTimeLeft(UserProgressionData.UnitProgress unitProgress, DateTime now) {
            if (unitProgress != null && unitProgress.trainStart != null) {
                return (unitProgress.trainStart.Value + GetTrainTime(unitProgress.rank)) - now;
            }

            return TimeSpan.Zero;
        }

        /// <summary>
        /// Starts as false when there are no rune slots, so a unit with no runes at its rank, or a
        /// locked unit, can never train.
        /// </summary>
        private bool CanTrain() {
            bool allFilled = runeSlots.Count > 0;
            for (int i = 0; i < runeSlots.Count; i++) {
                if (!runeSlots[i].filled) {
                    allFilled = false;
                }
            }

            return allFilled;
        }

        /// <summary>
        /// Returns nothing when the value equals its default, so the cheat stat text lists only
        /// non-default stats. For example, ("\nFuse: ", 2, 2) adds nothing, while a value of 3 adds
        /// "\nFuse: &lt;b&gt;3&lt;/b&gt;".
        /// </summary>
        private string AddStat(string stat, int value, int defaultValue) {
            if (value == defaultValue) {
                return string.Empty;
            }

            return stat + "<b>" + value + "</b>";
        }

        private string AddStat(string stat, float value, float defaultValue) {
            if (value == defaultValue) {
                return string.Empty;
            }

            return stat + "<b>" + value + "</b>";
        }

        /// <summary>
        /// Opens the full profile for one unit. It resets didUnlock and the menu state, shows the
        /// modal and resets the summon sequence. SetUnitType then builds the model and the panels.
        /// Afterwards at most one tutorial is started, chosen in the order try-in-battle, ability,
        /// upgrade, rank-up.
        /// </summary>
        public void Show(UnitType unitType, BoolFunction onClose = null) {
            didUnlock = false;
            this.unitType = unitType;
            this.onClose = onClose;

            menuState = MenuState.ShowFullMenu;

            menuSystems.modalManager.ShowDirection(this, depth, false, UIUtils.Direction.Up);
            swipeToClose.Open(true, false);
            backButton.gameObject.SetActive(true);
            swipeToClose.SetEnabled(true);
            isOpen = true;

            unitSummoningSequence.Reset();

            SetUnitType(unitType);

            uiGroup.SetActive(true);
            backgroundGroup.gameObject.SetActive(true);
            tapToContinueGroup.gameObject.SetActive(false);
            SetSortingLayer();

            isLocked = !unitProgression.HasUnlockedUnit(unitType);
            if (waitForTryUnitInBattleTutorial) {
                waitForTryUnitInBattleTutorial = false;
                tutorialPopup = new BasicPopupContainer(menuSetup.tryUnitInBattleTutorial, menuSystems,
                    "unit_profile_try_in_battle_" + unitType.data.id);
                tutorialPopup.AddLocalizationParameter("UNIT", unitType.GetDisplayName());
                tutorialPopup.Show(null);
            }
            else if (waitForAbility) {
                StartCoroutine(WaitForAbilitySequence());
            }
            else if (waitForUpgrade) {
                StartCoroutine(WaitForUpgradeSequence());
            }
            else if (waitForRankUp) {
                StartCoroutine(WaitForRankUpSequence());
            }
        }

        /// <summary>
        /// Hides the back and find buttons and yields until the delegate's condition holds. It then
        /// clears waitForAbility, restores the buttons and opens the ability tutorial.
        /// </summary>
        private IEnumerator WaitForAbilitySequence() {
            backButton.gameObject.SetActive(false);
            findItemButton.gameObject.SetActive(false);
            yield return new WaitForCondition(delegate {
                return unitProgression.HasRankedUpUnit(unitType) && !inRankUpSequence || waitForAbility;
            });

            waitForAbility = false;
            backButton.gameObject.SetActive(true);
            findItemButton.gameObject.SetActive(true);

            ShowAbilityTutorial();
        }

        /// <summary>
        /// Shows the first upgrade tutorial with the exits hidden. It removes the popup and
        /// restores the exits once any unit has been upgraded.
        /// </summary>
        private IEnumerator WaitForUpgradeSequence() {
            tutorialPopup = new BasicPopupContainer(menuSetup.upgradeUnitTutorial, menuSystems,
                "unit_profile_upgrade_1_" + unitType.data.id);
            tutorialPopup.Show(null);
            backButton.gameObject.SetActive(false);
            findItemButton.gameObject.SetActive(false);
            yield return new WaitForCondition(delegate { return unitProgression.HasUpgradedAnyUnit(); });

            tutorialPopup.CloseAndTrack();
            tutorialPopup.Destroy();
            tutorialPopup = null;
            waitForUpgrade = false;
            backButton.gameObject.SetActive(true);
            findItemButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Runs in two stages. The first popup waits until training for this unit can be completed.
        /// It is then replaced by the rank-up popup and highlight, shown 0.3 s later. That popup
        /// stays until the unit has ranked up or the rank-up sequence has begun, and then the
        /// buttons and swiping come back.
        /// </summary>
        private IEnumerator WaitForRankUpSequence() {
            tutorialPopup = new BasicPopupContainer(menuSetup.upgradeUnitTutorial2, menuSystems,
                "unit_profile_upgrade_2_" + unitType.data.id);
            tutorialPopup.Show(null);
            backButton.gameObject.SetActive(false);
            findItemButton.gameObject.SetActive(false);
            yield return new WaitForCondition(delegate {
                return GetTrainState(unitProgression.GetUnitProgress(unitType.data.id),
                           TimeManager.CurrentClientTimeUtc()) ==
                       TrainState.CanCompleteTraining;
            });

            tutorialPopup.CloseAndTrack();
            tutorialPopup.Destroy();

            tutorialPopup = new BasicPopupContainer(menuSetup.rankUpUnitTutorial, menuSystems,
                "unit_profile_rank_up_" + unitType.data.id);
            rankupHighlight.SetActive(true);
            yield return new WaitForSeconds(0.3f);
            tutorialPopup.Show(null);
            yield return new WaitForCondition(delegate {
                return unitProgression.HasRankedUpUnit(unitType) || inRankUpSequence;
            });

            rankupHighlight.SetActive(false);
            tutorialPopup.CloseAndTrack();
            tutorialPopup.Destroy();
            tutorialPopup = null;
            waitForRankUp = false;
            findItemButton.gameObject.SetActive(true);
            backButton.gameObject.SetActive(true);
            swipeToClose.SetEnabled(true);
        }

        /// <summary>
        /// Returns early while the swipe component is already hiding, so a close is not started
        /// twice. The full menu closes through the swipe and UI helpers, while the unit-only states
        /// play the animator hide. Either way onClose gets didUnlock, and the locators moved by
        /// ShowUnitOnly are reset.
        /// </summary>
        public void Hide() {
            if (swipeToClose.IsHiding()) {
                return;
            }

            unitSummoningSequence.enabled = false;
            menuSystems.ItemCardPopup.OnDismiss();
            abilityCard.ForceHide();
            if (menuState == MenuState.ShowFullMenu) {
                swipeToClose.Hide();
                isOpen = false;
                UIUtils.Hide(this, false, true, false);
            }
            else {
                StartCoroutine(CustomHideSequence());
            }

            if (onClose != null) {
                onClose(didUnlock);
            }

            rootLocator.localPosition = Vector3.zero;
            unitLocator.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Called when the swipe gesture closes the screen. It dismisses the item card and any open
        /// ability tutorial, marks the screen closed and reports didUnlock.
        /// </summary>
        private void OnSwipeClose() {
            menuSystems.ItemCardPopup.Hide();
            if (abilityTutorialPopup != null && abilityTutorialPopup.IsOpen()) {
                abilityTutorialPopup.Destroy();
                abilityTutorialPopup = null;
            }

            isOpen = false;


            if (onClose != null) {
                onClose(didUnlock);
            }
        }

        /// <summary>
        /// Lets the animator's Hide transition play for 0.5 s before the object is deactivated.
        /// </summary>
        private IEnumerator CustomHideSequence() {
            customTransitionAnimator.SetTrigger("Hide");
            yield return new WaitForSeconds(0.5f);
            gameObject.SetActive(false);
            isOpen = false;
        }

        /// <summary>
        /// Copies this canvas's sorting layer onto every child, including models and runes created
        /// after the last call. For that reason it runs again after each rebuild.
        /// </summary>
        private void SetSortingLayer() {
            int layerId = gameObject.GetComponent<Canvas>().sortingLayerID;
            RenderUtil.SetSortingLayer(transform, layerId);
        }

        public override bool IsOpen() {
            return isOpen;
        }


        /// <summary>
        /// Animates the progress bar's shard count from one value to another against the stone
        /// count needed to summon, with the callbacks passed through.
        /// </summary>
        public void CountUpShards(int from, int to, float duration, FastForwardController fastForwardController,
            VoidFunction onCompleted, VoidFunction onSequenceDone) {
            int shardsNeeded = itemDatabase.GetSummoningStone(unitType).GetSummoningStoneData().numNeeded;
            unitProgressBar.IncreaseShardCount(from, to, shardsNeeded, duration, 0.5f, fastForwardController
                , onCompleted, onSequenceDone);
        }

        /// <summary>
        /// Skips progress entries whose unit id is not found in the database.
        /// </summary>
        private void UpdateUnlockedUnits() {
            allUnitTypes.Clear();
            foreach (KeyValuePair<string, UserProgressionData.UnitProgress> entry in unitProgression.GetAllUnlockedUnits()) {
                UnitType unitType = unitDatabase.GetUnitType(entry.Value.unitId);
                if (unitType) {
                    allUnitTypes.Add(unitType);
                }
            }
        }

        /// <summary>
        /// Replaces the model. Old children are destroyed and both roots return to their captured
        /// rotations. An owned unit is turned −10 degrees unless a summon is playing. The first
        /// unit prefab is spawned, and the lock overlay is initialised for the new unit. This also
        /// assigns this.unitType, which later refreshes read.
        /// </summary>
        private void InstantiateUnit(UnitType unitType) {
            RenderUtil.DestroyChildren(modelRoot);
            modelRoot.transform.rotation = originalModelRotation;
            crystalRoot.transform.rotation = originalCrystalRotation;

            bool owns = unitProgression.HasUnlockedUnit(unitType);

            if (owns && !unitSummoningSequence.IsRunning()) {
                modelRoot.transform.Rotate(new Vector3(0, -10, 0));
            }

            this.unitType = unitType;
            unitView = RenderUtil.InstantiatePrefab<UnitViewDefinition>(unitType.unitPrefabs[0], modelRoot.transform);
            unitView.SetMenu(owns);
            unitView.transform.localPosition = Vector3.zero;
            unitLock.Init(userProgression, itemDatabase, menuSetup, unitType,
                unitProgression.HasUnlockedUnit(unitType), unitView.gameObject, false);
        }

        /// <summary>
        /// Order matters. The model and unitType must exist before UpdateUnit reads them, and
        /// sorting layers are applied last so the new objects receive them.
        /// </summary>
        private void SetUnitType(UnitType unitType) {
            InstantiateUnit(unitType);
            UpdateUnlockedUnits();
            UpdateUnit();
            SetSortingLayer();
        }

        /// <summary>
        /// Uses the rarity enum value as an index into the ornaments. All ornaments are hidden,
        /// then only the matching one is shown and tinted by element. A rarity beyond the list
        /// leaves them all hidden.
        /// </summary>
        private void UpdateRarity() {
            if (rarityOrnaments != null) {
                foreach (Image image in rarityOrnaments) {
                    image.gameObject.SetActive(false);
                }

                if (rarityOrnaments.Count > (int) unitType.data.rarity) {
                    rarityOrnaments[(int) unitType.data.rarity].gameObject.SetActive(true);
                    rarityOrnaments[(int) unitType.data.rarity].material =
                        menuSetup.GetUnitColorMaterial(unitType.data.element);
                }
            }
        }

        /// <summary>
        /// Label colour by element. Any element other than green, red or yellow takes the purple
        /// palette. The same fallback applies in the two methods below.
        /// </summary>
        private Color GetStatColor(UnitElement unitElement, bool updated) {
            if (unitElement == UnitElement.GREEN) {
                return updated ? menuSetup.statChangedColorGreen : menuSetup.statNormalColorGreen;
            }
            else if (unitElement == UnitElement.RED) {
                return updated ? menuSetup.statChangedColorRed : menuSetup.statNormalColorRed;
            }
            else if (unitElement == UnitElement.YELLOW) {
                return updated ? menuSetup.statChangedColorYellow : menuSetup.statNormalColorYellow;
            }
            else {
                return updated ? menuSetup.statChangedColorPurple : menuSetup.statNormalColorPurple;
            }
        }

        private Color GetStatIconColor(UnitElement unitElement, bool updated) {
            if (unitElement == UnitElement.GREEN) {
                return updated ? menuSetup.statIconChangedColorGreen : menuSetup.statIconNormalColorGreen;
            }
            else if (unitElement == UnitElement.RED) {
                return updated ? menuSetup.statIconChangedColorRed : menuSetup.statIconNormalColorRed;
            }
            else if (unitElement == UnitElement.YELLOW) {
                return updated ? menuSetup.statIconChangedColorYellow : menuSetup.statIconNormalColorYellow;
            }
            else {
                return updated ? menuSetup.statIconChangedColorPurple : menuSetup.statIconNormalColorPurple;
            }
        }

        private Color GetStatNumberColor(UnitElement unitElement) {
            if (unitElement == UnitElement.GREEN) {
                return menuSetup.statNumberNormalColorGreen;
            }
            else if (unitElement == UnitElement.RED) {
                return menuSetup.statNumberNormalColorRed;
            }
            else if (unitElement == UnitElement.YELLOW) {
                return menuSetup.statNumberNormalColorYellow;
            }
            else {
                return menuSetup.statNumberNormalColorPurple;
            }
        }

        /// <summary>
        /// Expects the stat object's first Text child to be the label and the second to be the
        /// number, counting inactive children as well. Every Image below it receives the icon
        /// colour.
        /// </summary>
        private void SetStat(GameObject stat, string value, bool updated) {
            Text[] texts = stat.GetComponentsInChildren<Text>(true);
            texts[0].color = GetStatColor(unitType.data.element, updated);
            texts[1].color = GetStatNumberColor(unitType.data.element);
            texts[1].text = value;

            Image[] images = stat.GetComponentsInChildren<Image>(true);
            foreach (Image image in images) {
                image.color = GetStatIconColor(unitType.data.element, updated);
            }
        }

        private int GetUnitRank(UserProgressionData.UnitProgress unitProgress) {
            return UnitProgression.GetUnitRank(unitType, unitProgress);
        }

        private void UpdateHeaders(int power) {
            headerText.text = unitType.GetDisplayNameUpper();

            headerText.color = menuSetup.GetUnitHeaderTextColor(unitType.data.element);

            if (headerText.gameObject.GetComponent<Outline>()) {
                headerText.gameObject.GetComponent<Outline>().effectColor =
                    menuSetup.GetUnitHeaderOutlineTextColor(unitType.data.element);
            }

            // Activates only the role icon whose index equals the role's enum value.
            for (int i = 0; i < roles.Count; i++) {
                roles[i].SetActive((int) unitType.role == i);
            }

            rarityText.text = menuSetup.GetRarityDisplayName(unitType.data.rarity);
            unitRaceText.text = menuSetup.GetUnitRaceDisplayName(unitType.race);
            roleText.text = menuSetup.GetUnitRoleDisplayName(unitType.role);
            powerText.text = "" + power;

            UpdateRarity();
        }

        /// <summary>
        /// Computes two stat sets. One uses only the unit and the column form. The other uses the
        /// column form with the rank and the filled rune indices, minus those whose slot is
        /// currently marked filled. Each stat whose two values differ is drawn in the changed
        /// colour. The value shown and the result returned are from the first set, and the caller
        /// uses that result for the power header.
        /// </summary>
        private UnitStats UpdateStats(UserProgressionData.UnitProgress unitProgress, int rank) {
            List<int> currentRuneSlots = unitProgress != null
                ? unitProgress.filledRuneSlots
                : new List<int>();

            List<int> animatedRuneSlots = new List<int>();
            animatedRuneSlots.AddRange(currentRuneSlots);

            for (int i = 0; i < runeSlots.Count; i++) {
                if (runeSlots[i].filled) {
                    animatedRuneSlots.Remove(runeSlots[i].runeSlot);
                }
            }


            UnitStats animatedStats =
                UnitCalculator.GetSpawnStats(unitType, UnitForm.Column, rank, animatedRuneSlots, null, 0);
            UnitStats unitStats = UnitCalculator.GetSpawnStats(unitType, UnitForm.Column);

            // Cheat mode also writes a text block with the base, attacking, wall, 2x2 and T-or-L
            // form stats. The default compared for each line varies by form.
            if (settings.IsCheatMode()) {
                UnitStats baseStats = UnitCalculator.GetSpawnStats(unitType, UnitForm.Base);
                UnitStats wallStats = UnitCalculator.GetSpawnStats(unitType, UnitForm.Wall);
                UnitStats twoStats = UnitCalculator.GetSpawnStats(unitType, UnitForm.Large2x2);
                UnitStats lStats = UnitCalculator.GetSpawnStats(unitType, UnitForm.TorL);
                string output = "<b>BASE</b>";

                output += AddStat("\nStrength: ", baseStats.strength, 1);
                output += AddStat("\nGrowth: ", baseStats.growth, 0);
                output += AddStat("\nGrowth Ceiling: ", baseStats.strengthCeiling, 0);

                output += "\n\n<b>ATTACKING</b>";
                output += AddStat("\nStrength: ", unitStats.strength, 0);
                output += AddStat("\nCrit Chance: ", unitStats.critChance, 0);
                output += AddStat("\nLink Bonus: ", unitStats.linkedBonus, 0);
                output += AddStat("\nGrowth: ", unitStats.growth, 0);
                output += AddStat("\nFuse: ", unitStats.fuseBonus, 2);
                output += AddStat("\nDelay: ", unitStats.attackDelay, 0);
                output += AddStat("\nSpell: ", unitStats.spellPower, 0);

                output += "\n\n<b>Wall</b>";
                output += AddStat("\nStrength: ", wallStats.strength, 0);
                output += AddStat("\nGrowth: ", wallStats.growth, 0);
                output += AddStat("\nFuse: ", wallStats.fuseBonus, 1);
                output += AddStat("\nSpell: ", wallStats.spellPower, 0);

                output += "\n\n<b>2x2</b>";
                output += AddStat("\nStrength: ", twoStats.strength, 0);
                output += AddStat("\nCrit Chance: ", twoStats.critChance, 0);
                output += AddStat("\nLink Bonus: ", twoStats.linkedBonus, 0);
                output += AddStat("\nGrowth: ", twoStats.growth, 0);
                output += AddStat("\nFuse: ", twoStats.fuseBonus, 2);
                output += AddStat("\nDelay: ", twoStats.attackDelay, 0);
                output += AddStat("\nSpell: ", twoStats.spellPower, 0);

                output += "\n\n<b>T or L</b>";
                output += AddStat("\nStrength: ", lStats.strength, 0);
                output += AddStat("\nCrit Chance: ", lStats.critChance, 0);
                output += AddStat("\nLink Bonus: ", lStats.linkedBonus, 0);
                output += AddStat("\nGrowth: ", lStats.growth, 0);
                output += AddStat("\nFuse: ", lStats.fuseBonus, 2);
                output += AddStat("\nDelay: ", lStats.attackDelay, 0);
                output += AddStat("\nSpell: ", lStats.spellPower, 0);

                stats.text = output;
            }

            bool delayChanged = unitStats.attackDelay != animatedStats.attackDelay;
            bool criticalChanged = unitStats.critChance != animatedStats.critChance;
            bool blockChanged = unitStats.blockChance != animatedStats.blockChance;
            bool linkedChanged = unitStats.linkedBonus != animatedStats.linkedBonus;
            bool treasureChanged = unitStats.growth != animatedStats.growth;
            bool fuseChanged = unitStats.fuseBonus != animatedStats.fuseBonus;
            bool magicAbilityChanged = unitStats.spellPower != animatedStats.spellPower;
            bool strengthChanged = unitStats.strength != animatedStats.strength;


            SetStat(strengthStat, "" + unitStats.strength, strengthChanged);
            SetStat(delayStat, "" + unitStats.attackDelay, delayChanged);
            SetStat(spellPowerStat, "" + unitStats.spellPower, magicAbilityChanged);
            SetStat(growthStat, "" + unitStats.growth, treasureChanged);
            // Chances are fractions, so 0.15 is shown as 15%.
            SetStat(criticalStat, "" + (unitStats.critChance * 100) + "%", criticalChanged);
            SetStat(blockStat, "" + (unitStats.blockChance * 100) + "%", blockChanged);
            SetStat(fuseStat, "" + unitStats.fuseBonus, fuseChanged);
            SetStat(linkStat, "" + unitStats.linkedBonus, linkedChanged);

            return unitStats;
        }


        /// <summary>
        /// The glow matching the element is shown only for an owned unit. The plate tier never
        /// drops below the unit's start rank: rank 0 with start rank 2 gives silver. Gold covers
        /// every tier from 3 up.
        /// </summary>
        private void UpdateBasePlate(UserProgressionData.UnitProgress unitProgress, int rank) {
            redBasePlateGlow.SetActive(unitType.data.element == UnitElement.RED && unitProgress != null);
            purpleBasePlateGlow.SetActive(unitType.data.element == UnitElement.PURPLE && unitProgress != null);
            greenBasePlateGlow.SetActive(unitType.data.element == UnitElement.GREEN && unitProgress != null);
            yellowBasePlateGlow.SetActive(unitType.data.element == UnitElement.YELLOW && unitProgress != null);

            int rankTier = Math.Max(rank, unitType.startRank);
            for (int i = 0; i < goldPlates.Count; i++) {
                goldPlates[i].SetActive(rankTier >= 3);
            }

            for (int i = 0; i < silverPlates.Count; i++) {
                silverPlates[i].SetActive(rankTier == 2);
            }

            for (int i = 0; i < bronzePlates.Count; i++) {
                bronzePlates[i].SetActive(rankTier == 1);
            }

            for (int i = 0; i < ironPlates.Count; i++) {
                ironPlates[i].SetActive(rankTier == 0);
            }
        }

        /// <summary>
        /// Rebuilds the view from stored progress. Pass populateRunes false to keep the existing
        /// rune objects, so a rune spawn animation survives the refresh. The top panels are skipped
        /// only in ShowUnitOnly. inChestOpeningSequence hides the summon button. Navigation is
        /// hidden for locked units and during the upgrade and rank-up tutorials.
        /// </summary>
        private void UpdateUnit(bool rankUp = false, bool populateRunes = true,
            bool inChestOpeningSequence = false) {
            UserProgressionData.UnitProgress unitProgress = unitProgression.GetUnitProgress(unitType.data.id);

            int rank = GetUnitRank(unitProgress);

            if (populateRunes) {
                PopulateRunes(rank);
            }

            PopulateStatues(unitProgress);

            if (menuState != MenuState.ShowUnitOnly) //Don't care about those top stats when its just showing 
            {
                UpdateRunes(unitProgress);

                UnitStats unitStats = UpdateStats(unitProgress, rank);

                UpdateHeaders(unitStats.GetPower());


                if (unitGlow != null) {
                    unitGlow.material = menuSetup.GetUnitColorMaterial(unitType.data.element);
                }


                PopulateSpells(rank);

                UpdateTrainCost(unitProgress);
            }

            if (unitProgressBar) {
                unitProgressBar.Init(menuSetup, unitType.data.element, string.Empty);
            }

            Material rankMaterial = menuSetup.GetUnitRankMaterial(rank);
            for (int i = 0; i < lutRankImages.Count; i++) {
                lutRankImages[i].material = rankMaterial;
            }


            UpdateBasePlate(unitProgress, rank);

            bool isUnlocked = unitProgression.HasUnlockedUnit(unitType);
            nextUnitButton.gameObject.SetActive(isUnlocked && !waitForRankUp && !waitForUpgrade);
            previousUnitButton.gameObject.SetActive(isUnlocked && !waitForRankUp && !waitForUpgrade);

            summonButton.gameObject.SetActive(!inChestOpeningSequence && !isUnlocked &&
                                              (unitProgression.CanSummonUnit(unitType) || settings.IsCheatMode()));
        }

        /// <summary>
        /// With cut false, once a unit is printed every smaller unit follows, so a day plus 30
        /// minutes gives "1d 0h 30m 0s ". With cut true, zero units are skipped, giving "1d 30m ".
        /// Each part ends with a space.
        /// </summary>
        private string TrainTimeToString(TimeSpan time, bool cut) {
            string timeText = string.Empty;

            bool display = false;
            if (time.Days > 0) {
                display = !cut;
                timeText += "" + time.Days + "d ";
            }

            if (time.Hours > 0 || display) {
                display = !cut;
                timeText += "" + time.Hours + "h ";
            }

            if (time.Minutes > 0 || display) {
                display = !cut;
                timeText += "" + time.Minutes + "m ";
            }

            if (time.Seconds > 0 || display) {
                timeText += "" + time.Seconds + "s ";
            }

            return timeText;
        }

        private void Swipe() {
            if (Input.touchCount > 0) {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began) {
                    startSwipe = new Vector2(touch.position.x, touch.position.y);
                }

                if (touch.phase == TouchPhase.Ended) {
                    Swipe(startSwipe, new Vector2(touch.position.x, touch.position.y));
                }
            }
            else {
                if (Input.GetMouseButtonDown(0)) {
                    startSwipe = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                }

                if (Input.GetMouseButtonUp(0)) {
                    Swipe(startSwipe, new Vector2(Input.mousePosition.x, Input.mousePosition.y));
                }
            }
        }

        /// <summary>
        /// Counts only swipes longer than an eighth of the screen width. After normalising, a
        /// mostly horizontal swipe (|y| &lt; 0.5) to the left shows the previous unit and one to
        /// the right shows the next.
        /// </summary>
        private void Swipe(Vector2 start, Vector2 end) {
            Vector2 swipe = end - start;

            if (swipe.magnitude > Screen.width / 8f) {
                swipe.Normalize();

                if (swipe.y > 0 && swipe.x > -0.5f && swipe.x < 0.5f) {
                }

                if (swipe.y < 0 && swipe.x > -0.5f && swipe.x < 0.5f) {
                }

                if (swipe.x < 0 && swipe.y > -0.5f && swipe.y < 0.5f) {
                    OnPreviousButton();
                }

                if (swipe.x > 0 && swipe.y > -0.5f && swipe.y < 0.5f) {
                    OnNextButton();
                }
            }
        }

        /// <summary>
        /// Shows the start cost, the train time and the completion cost only when training is
        /// possible. Each group is then hidden separately if its value is zero or less.
        /// </summary>
        private void UpdateTrainCost(UserProgressionData.UnitProgress unitProgress) {
            bool showGemTraining = CanTrain();
            goldGroup.SetActive(showGemTraining);
            timeGroup.SetActive(showGemTraining);
            completeTrainingGoldGroup.SetActive(showGemTraining);

            if (showGemTraining) {
                TimeSpan time = GetTrainTime(unitProgress.rank);
                if (time <= new TimeSpan(0, 0, 0, 0)) {
                    timeGroup.SetActive(false);
                }
                else {
                    timeText.text = TrainTimeToString(time, true);
                }

                int startCost = GetStartTrainingGoldCost(unitProgress.rank);
                if (startCost <= 0) {
                    goldGroup.SetActive(false);
                }
                else {
                    goldAmount.text = startCost.ToString();
                }

                int endCost = GetRankUpCost(unitProgress.rank);
                if (endCost <= 0) {
                    completeTrainingGoldGroup.SetActive(false);
                }
                else {
                    completeTrainingGoldAmount.text = endCost.ToString();
                }
            }
        }

        /// <summary>
        /// Destroys the old rune objects and hides every holder. It then lays out one slot for each
        /// rune of the current rank, but only for an owned unit with a gem table. Holder i must
        /// exist for every rune index i.
        /// </summary>
        private void PopulateRunes(int rank) {
            foreach (RuneSlot runeSlot in runeSlots) {
                Destroy(runeSlot.rune);
            }

            runeSlots.Clear();

            for (int i = 0; i < runeHolders.Count; i++) {
                runeHolders[i].gameObject.SetActive(false);
            }

            if (unitType.gemTable && unitProgression.HasUnlockedUnit(unitType)) {
                runes = unitType.gemTable.GetRunesInCurrentRank(rank);
                if (runes != null) {
                    for (int i = 0; i < runes.Count; i++) {
                        RuneSlot runeSlot = new RuneSlot();
                        runeSlots.Add(runeSlot);
                        runeSlot.runeSlot = i;
                        runeSlot.item = runes[i];

                        if (runeSlot.item.prefab) {
                            runeSlot.rune = UnityEngine.Object.Instantiate(runeSlot.item.prefab);
                            runeSlot.rune.transform.localPosition = Vector3.zero;
                            runeSlot.rune.transform.localScale = Vector3.one;
                            runeSlot.rune.transform.localRotation = Quaternion.identity;
                            runeSlot.rune.transform.SetParent(runeHolders[i].hole.transform, false);
                            RenderUtil.SetLayerRecursive(runeSlot.rune, LayerMask.NameToLayer("UI"));
                        }

                        // Spreads holders in a fan around the centre at 25 degree steps. With
                        // three runes the offsets are −25, 0 and 25, giving y rotations of 205,
                        // 180 and 155.
                        float localRotation = (i - (runes.Count - 1) / 2f) * 25;
                        runeHolders[i].gameObject.SetActive(true);
                        runeHolders[i].gameObject.transform.localRotation =
                            Quaternion.Euler(0, 180 - localRotation, 0);
                        // Old listeners are removed first because the holders are reused on every
                        // rebuild. The lambda captures the slot created in this iteration.
                        runeHolders[i].button.onClick.RemoveAllListeners();
                        runeHolders[i].button.onClick.AddListener(delegate { OnRuneClicked(runeSlot); });


                        // Only ranks 0 to 3 have a hole style, so any other rank shows none.
                        runeHolders[i].holeIron.SetActive(rank == 0);
                        runeHolders[i].holeBronze.SetActive(rank == 1);
                        runeHolders[i].holeSilver.SetActive(rank == 2);
                        runeHolders[i].holeGold.SetActive(rank == 3);
                    }
                }
            }
        }

        /// <summary>
        /// Fills in each slot's flags from progress. Availability is the same for every slot
        /// because it depends only on whether the unit can be upgraded. The empty-hole symbol shows
        /// while unfilled, and the tutorial highlight shows when a rune can be added.
        /// </summary>
        private void UpdateRunes(UserProgressionData.UnitProgress unitProgress) {
            for (int i = 0; i < runeSlots.Count; i++) {
                RuneSlot runeSlot = runeSlots[i];
                runeSlot.filled = unitProgress != null && unitProgress.IsRuneSlotFilled(runeSlot.runeSlot);
                runeSlot.available = userProgression.unitProgression.CanUpgradeUnit(unitType);
                runeSlot.canAdd = !runeSlot.filled && runeSlot.available;
                runeSlot.rune.SetActive(runeSlot.filled);

                RuneHolder runeHolder = runeHolders[i];

                runeHolder.symbol.gameObject.SetActive(!runeSlot.filled);

                runeHolder.symbol.sprite = runeSlot.item.symbolIcon;
                runeHolder.tutorialHighlight.SetActive(!runeSlot.filled && runeSlot.canAdd);
            }
        }

        /// <summary>
        /// Sets _Color on every material of the object's renderer.
        /// </summary>
        private void ColorUiMesh(GameObject gameObject, Color color) {
            if (gameObject) {
                Renderer renderer = gameObject.GetComponent<Renderer>();

                Material[] materials = renderer.materials;
                foreach (Material m in materials) {
                    m.SetColor("_Color", color);
                }
            }
        }

        /// <summary>
        /// Without progress the holder is hidden. Otherwise the equipped statue, if any, is looked
        /// up by the slot's enum index, with a bounds check on the statues list, and spawned with a
        /// glow. A click opens the statue flow when one is equipped or a suitable one is held. If
        /// not, the tooltip is shown.
        /// </summary>
        private void PopulateStatue(UserProgressionData.UnitProgress unitProgress, StatueSlot slot) {
            if (unitProgress != null) {
                UnitCardStatueSlot statueSlot = new UnitCardStatueSlot();
                statueSlot.slot = slot;
                statueSlots.Add(statueSlot);

                bool hasStatuesInInventory = settings.IsCheatMode() ||
                                             HasStatuesAvailableInInventory(statueSlot.slot, unitProgress.rank);
                Item statue = null;
                int slotInt = (int) slot;
                if (slotInt < unitProgress.statues.Count && unitProgress.statues[slotInt] != null) {
                    statue = itemDatabase.GetItem(unitProgress.statues[slotInt]);
                }

                StatueHolder statueHolder = statueHolders[(int) slot];
                statueHolder.gameObject.SetActive(true);
                if (statue && statue.prefab) {
                    statueSlot.statue = UnityEngine.Object.Instantiate(statue.prefab);
                    statueSlot.statue.transform.localPosition = Vector3.zero;
                    statueSlot.statue.transform.localScale = Vector3.one;
                    statueSlot.statue.transform.localRotation = Quaternion.identity;
                    statueSlot.statue.transform.SetParent(statueHolder.transform, false);
                    RenderUtil.SetLayerRecursive(statueSlot.statue, LayerMask.NameToLayer("UI"));

                    statueSlot.effect = UnityEngine.Object.Instantiate(glowEffect);
                    statueSlot.effect.transform.SetParent(statueHolder.transform, false);
                }

                statueHolder.button.onClick.RemoveAllListeners();

                if (hasStatuesInInventory || statue) {
                    statueHolder.button.onClick.AddListener(delegate { OnStatueSlotClicked(statueSlot, statue); });
                }
                else {
                    statueHolder.button.onClick.AddListener(delegate { runeTooltip.SetActive(true); });
                }

                statueHolder.SetAvailable(hasStatuesInInventory);

                if (statue) {
                    ColorUiMesh(statueHolder.gameObject, filledSlotColor);
                }
                else {
                    ColorUiMesh(statueHolder.gameObject, emptySlotColor);
                }
            }
            else {
                StatueHolder statueHolder = statueHolders[(int)slot];
                statueHolder.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Clears the old statue objects and the selection before building the left slot and then
        /// the right slot.
        /// </summary>
        private void PopulateStatues(UserProgressionData.UnitProgress unitProgress) {
            foreach (UnitCardStatueSlot statueSlot in statueSlots) {
                Destroy(statueSlot.statue);
                Destroy(statueSlot.effect);
            }

            statueSlots.Clear();
            SelectStatueSlot(null);
            PopulateStatue(unitProgress, StatueSlot.Left);
            PopulateStatue(unitProgress, StatueSlot.Right);
        }

        /// <summary>
        /// An equipped statue opens the item card. Unequip is offered only in cheat mode, and
        /// switch only when a suitable statue is held. An empty slot opens the selection view
        /// filtered by StatueFilter. The slot is selected first so the callbacks know which slot
        /// they act on.
        /// </summary>
        private void OnStatueSlotClicked(UnitCardStatueSlot statueSlot, Item statue) {
            if (statue != null) {

                UserProgressionData.UnitProgress unitProgress = unitProgression.GetUnitProgress(unitType.data.id);
                int rank = unitProgress != null ? unitProgress.rank : 0;

                SelectStatueSlot(statueSlot);
                bool hasInInventory = settings.IsCheatMode() ||
                                      HasStatuesAvailableInInventory(statueSlot.slot, rank);
                menuSystems.ItemCardPopup.Show(statue, statueSlot.statue.GetComponent<RectTransform>(),
                    settings.IsCheatMode() ? new ItemCard.OnItemAction(OnUnequipStatue) : null,
                    hasInInventory ? new ItemCard.OnItemAction(OnSwitchStatue) : null, null, null, null, DismissSelectStatue);
            }
            else {
                SelectStatueSlot(statueSlot);
                selectStatueView.Show(ItemCategory.Statue, ApplyStatue, DismissSelectStatue, StatueFilter);
            }
        }

        private void SelectStatueSlot(UnitCardStatueSlot statueSlot) {
            selectedStatueSlot = statueSlot;
        }

        /// <summary>
        /// Swaps the item card for the selection view, so the slot chosen on the card stays
        /// selected.
        /// </summary>
        private void OnSwitchStatue(Item item) {
            selectStatueView.Show(ItemCategory.Statue, ApplyStatue, DismissSelectStatue, StatueFilter);
            menuSystems.ItemCardPopup.Hide();
            GlobalEvents.RequestRedDotUpdate();
        }

        /// <summary>
        /// True when any held item is a statue for this slot whose required rank is at most rank +
        /// 1. At rank 0 this allows statues requiring rank 1 but not rank 2.
        /// </summary>
        private bool HasStatuesAvailableInInventory(StatueSlot slot, int rank) {
            foreach (KeyValuePair<String, int> entry in userProgression.itemProgression.GetAllItems()) {
                if (entry.Value > 0) {
                    Item item = itemDatabase.GetItem(entry.Key);
                    if (item && item.category == ItemCategory.Statue && item.GetStatueData() != null &&
                        item.GetStatueData().slot == slot &&
                        (rank + 1) >= item.GetStatueData().requiresRank) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Statues for other slots are hidden. Statues requiring rank 0 are always selectable, even
        /// without progress. Others need rank + 1 to reach their required rank, or they are listed
        /// as unavailable.
        /// </summary>
        private SelectItemView.ItemFilterResult StatueFilter(Item item) {
            if (item && item.category == ItemCategory.Statue && item.GetStatueData() != null &&
                item.GetStatueData().slot == selectedStatueSlot.slot) {
                UserProgressionData.UnitProgress unitProgress = unitProgression.GetUnitProgress(unitType.data.id);
                if (item.GetStatueData().requiresRank == 0 ||
                    (unitProgress != null && (unitProgress.rank + 1) >= item.GetStatueData().requiresRank)) {
                    return SelectItemView.ItemFilterResult.Show;
                }
                else {
                    return SelectItemView.ItemFilterResult.ShowUnavailable;
                }
            }

            return SelectItemView.ItemFilterResult.Hide;
        }

        private void OnUnequipStatue(Item item) {
            unitProgression.Cheat_RemoveStatue(unitType.data.id, selectedStatueSlot.slot, item.id);
            menuSystems.ItemCardPopup.OnDismiss();
            SelectStatueSlot(null);
            UpdateUnit();
        }

        /// <summary>
        /// In cheat mode a statue with none held is granted first so that applying it can succeed.
        /// On success the model cheers, a rune stat gain floats for 2 s, and the view and red dots
        /// refresh. The selection is cleared whether or not it succeeds.
        /// </summary>
        public void ApplyStatue(Item statue) {
            if (settings.IsCheatMode() && userProgression.itemProgression.GetAmountOf(statue.id) == 0) {
                userProgression.itemProgression.Cheat_AddItem(statue.id, 1);
            }

            if (unitProgression.ApplyStatue(unitType.data.id, selectedStatueSlot.slot, statue.id)) {
                if (unitView) {
                    unitView.TriggerCheer();
                }

                if (statue.GetRuneData() != null) {
                    GameObject increase = UnityEngine.Object.Instantiate(statIncreasePrefab);
                    increase.transform.SetParent(statIncreaseGroup.transform, false);
                    increase.GetComponent<Text>().text =
                        statue.GetRuneData().stats.GetDisplayStats().GetStatsText();
                    UnityEngine.Object.Destroy(increase, 2);
                }

                UpdateUnit();
                GlobalEvents.RequestRedDotUpdate();
            }

            SelectStatueSlot(null);
        }

        public void DismissSelectStatue() {
            SelectStatueSlot(null);
        }

        /// <summary>
        /// The spell uses skill rank (rank − 1) / 2 and unlocks at rank 1. Integer division
        /// truncates toward zero, so ranks 0 and 1 give 0 and rank 3 gives 1. The attack uses rank
        /// / 2 but at least 1, and unlocks at rank 2. Both are capped at the last skill rank.
        /// </summary>
        private void PopulateSpells(int rank) {
            RenderUtil.DestroyChildren(mainSpellHolder);
            RenderUtil.DestroyChildren(secondarySpellHolder);
            bool unlocked = unitProgression.HasUnlockedUnit(unitType);

            if (unitType.spell) {
                int ability1skillRank = Math.Min((rank - 1) / 2, unitType.spell.skillRanks.Count - 1);
                AddAbilitySlot(unitType.spell, secondarySpellHolder, unlocked && rank >= 1, ability1skillRank);
            }

            if (unitType.attack) {
                int ability2skillRank = Math.Min(Math.Max(1, rank / 2), unitType.attack.skillRanks.Count - 1);
                AddAbilitySlot(unitType.attack, mainSpellHolder, unlocked && rank >= 2, ability2skillRank);
            }
        }

        /// <summary>
        /// Builds a clickable icon from the chosen skill rank's metadata. Locked abilities can
        /// still be clicked to open their card.
        /// </summary>
        private void AddAbilitySlot(SkillDefinition skill, Transform parent, bool unlocked, int skillRank) {
            AbilitySlot abilitySlot = new AbilitySlot();
            abilitySlot.skill = skill;
            abilitySlot.unlocked = unlocked;
            abilitySlot.rank = skillRank;

            ItemIcon abilityIcon = RenderUtil.InstantiatePrefab(menuSetup.icon, parent);
            abilityIcon.Init(null, skill.skillRanks[skillRank].metadata.iconPrefab, 0);
            abilityIcon.AddButtonListener(delegate { OnAbilityClicked(abilitySlot); });
            abilityIcon.SetLocked(!abilitySlot.unlocked);
        }

        /// <summary>
        /// The local waitForUpgrade is separate from the field. It is set only when this click
        /// dismissed the ability tutorial for a unit listed for the forced tutorial, and is then
        /// passed to the ability card.
        /// </summary>
        private void OnAbilityClicked(AbilitySlot abilitySlot) {
            bool waitForUpgrade = false;
            if (abilityTutorialPopup != null && abilityTutorialPopup.IsOpen()) {
                abilityHighlight.SetActive(false);
                abilityTutorialPopup.CloseAndTrack();
                abilityTutorialPopup.Destroy();
                abilityTutorialPopup = null;

                if (universe.forcedAbilityTutorialUnits.Contains(unitType)) {
                    waitForUpgrade = true;
                }
            }

            SkillMetadata metadata = abilitySlot.skill.skillRanks[abilitySlot.rank].metadata;
            abilityCard.Show(menuSetup.icon, metadata.iconPrefab, abilitySlot.unlocked, abilitySlot.skill.GetDisplayName()
                , metadata.GetDescription(), metadata.tutorialLocation, unitType, this, waitForUpgrade);
        }

        /// <summary>
        /// On success, a rune with rune data makes the model cheer, shows and spawns the rune, and
        /// floats its stat gain for 2 s. The refresh keeps the existing rune objects so the
        /// animation is not destroyed.
        /// </summary>
        private void FillRuneSlot(RuneSlot runeSlot, bool cheat) {
            if (unitProgression.FillRuneSlotOnUnit(unitType, runeSlot.runeSlot, cheat)) {
                Item item = runeSlot.item;
                if (item.GetRuneData() != null) {
                    if (unitView) {
                        unitView.TriggerCheer();
                    }

                    runeSlot.rune.SetActive(true);
                    Animator spawnAnimation = runeSlot.rune.GetComponent<Animator>();
                    if (spawnAnimation) {
                        spawnAnimation.SetTrigger("Spawn");
                    }


                    GameObject increase = UnityEngine.Object.Instantiate(statIncreasePrefab);
                    increase.transform.SetParent(statIncreaseGroup.transform, false);
                    increase.GetComponent<Text>().text = item.GetRuneData().stats.GetDisplayStats().GetStatsText();
                    UnityEngine.Object.Destroy(increase, 2);
                }

                UpdateUnit(false, false);
            }
        }

        /// <summary>
        /// Shows the rune's item card anchored to its holder. The apply action fills the slot and
        /// closes the card, and dismissing refreshes the rune flags. applyInteractable and the gold
        /// cost are passed to the card.
        /// </summary>
        private void ShowRune(RuneSlot runeSlot, bool applyInteractable, int slotInGoldCost) {
            menuSystems.ItemCardPopup.Show(runeSlot.item,
                runeHolders[runeSlot.runeSlot].button.GetComponent<RectTransform>(), null, null,
                delegate {
                    FillRuneSlot(runeSlot, false);
                    menuSystems.ItemCardPopup.Hide();
                }, null, null, delegate { UpdateRunes(unitProgression.GetUnitProgress(unitType.data.id)); },
                null, null, applyInteractable, slotInGoldCost);
        }

        /// <summary>
        /// Handles three cases. An unfilled, unavailable slot shows the card without apply, and
        /// Ctrl in cheat mode grants the needed stones instead. An unfilled, available slot enables
        /// apply only if enough gold is held, and Ctrl in cheat mode fills it directly. A filled
        /// slot shows a read-only card, and Ctrl in cheat mode clears it.
        /// </summary>
        private void OnRuneClicked(RuneSlot runeSlot) {
            Item summoningStone = itemDatabase.GetSummoningStone(unitType);
            int summoningStoneCost = userProgression.unitProgression.GetShardsNeededForUpgrade(unitType);

            UserProgressionData.UnitProgress unitProgress = userProgression.unitProgression.GetUnitProgress(unitType.data.id);
            int rank = GetUnitRank(unitProgress);
            int slotInGoldCost =
                userProgression.unitProgression.GetSlotInGoldCostAtRank(unitType, rank);

            if (!runeSlot.filled && !runeSlot.available) {
                if (settings.IsCheatMode() &&
                    (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))) {
                    userProgression.itemProgression.Cheat_AddItem(summoningStone.id, summoningStoneCost);
                    UpdateUnit(false, false);
                    GlobalEvents.RequestRedDotUpdate();
                    return;
                }

                ShowRune(runeSlot, false, slotInGoldCost);
            }
            else if (!runeSlot.filled && runeSlot.available) {
                if (settings.IsCheatMode() &&
                    (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))) {
                    FillRuneSlot(runeSlot, true);
                    return;
                }


                bool gold = userProgression.itemProgression.GetAmountOf(universe.standardItems.goldItem) >=
                            slotInGoldCost;
                ShowRune(runeSlot, gold, slotInGoldCost);
            }
            else if (runeSlot.filled) {
                if (settings.IsCheatMode() &&
                    (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))) {
                    unitProgression.Cheat_ClearRuneSlotOnUnit(unitType, runeSlot.runeSlot);
                    UpdateUnit(false, false);
                }
                else {
                    menuSystems.ItemCardPopup.Show(runeSlot.item,
                        runeHolders[runeSlot.runeSlot].button.GetComponent<RectTransform>(), null, null, null, null,
                        null, delegate {
                            menuSystems.ItemCardPopup.Hide();
                            UpdateRunes(unitProgression.GetUnitProgress(unitType.data.id));
                        });
                }
            }
        }

        private int GetStartTrainingGoldCost(int rank) {
            return unitType.gemTable.GetStartTrainingGoldCost(rank);
        }

        private int GetRankUpCost(int rank) {
            return unitType.gemTable.GetRankUpCost(rank);
        }

        /// <summary>
        /// Returns the time needed to reach the next rank. At the last gem-table rank it is zero:
        /// with four ranks, rank 3 looks for index 4 and gets TimeSpan.Zero.
        /// </summary>
        private TimeSpan GetTrainTime(int rank) {
            int nextRank = rank + 1;
            if (nextRank < unitType.gemTable.ranks.Count) {
                return unitType.gemTable.ranks[nextRank].rankUpTime.GetTimeSpan();
            }

            return TimeSpan.Zero;
        }

        /// <summary>
        /// Pushes the backdrop to z −360 on the "UI Popup 1" layer for 5 s, then restores its
        /// position, hides it and restores its layer.
        /// </summary>
        private IEnumerator PostGameBackgroundSequence() {
            menuSystems.PostGameBackdrop.Show(false);
            Vector3 pos = menuSystems.PostGameBackdrop.transform.localPosition;
            Vector3 newPos = pos;
            newPos.z = -360;
            menuSystems.PostGameBackdrop.transform.localPosition = newPos;
            int oldLayerID = menuSystems.PostGameBackdrop.GetComponent<Canvas>().sortingLayerID;
            menuSystems.PostGameBackdrop.GetComponent<Canvas>().sortingLayerName = "UI Popup 1";
            yield return new WaitForSeconds(5);
            menuSystems.PostGameBackdrop.transform.localPosition = pos;
            menuSystems.PostGameBackdrop.Hide();
            menuSystems.PostGameBackdrop.GetComponent<Canvas>().sortingLayerID = oldLayerID;
        }

        /// <summary>
        /// Runs only if the unit can be summoned, or if it is locked and cheat mode is on. FTUE
        /// units are put into the lineup for their element. The transition depends on the state:
        /// the animator in unit-only, the backdrop in the full menu. The sequence starts, didUnlock
        /// is set and the panels refresh. The unit-only states then offer tap-to-continue.
        /// </summary>
        public void OnSummonButton() {
            if (unitProgression.CanSummonUnit(unitType) || (settings.IsCheatMode() &&
                                                           !unitProgression.HasUnlockedUnit(unitType))) {
                if (unitProgression.CanSummonUnit(unitType)) {
                    unitProgression.SummonUnit(unitType.data.id);
                }
                else if (settings.IsCheatMode() && !unitProgression.HasUnlockedUnit(unitType)) {
                    unitProgression.Cheat_SummonUnit(unitType.data.id);
                }

                if (universe.unlocks.ftueUnlockedUnits.Contains(unitType)) {
                    userProgression.unitProgression.UpdateLineup(unitType.data.element, unitType.data.id);
                }

                if (menuState == MenuState.ShowUnitOnly) {
                    customTransitionAnimator.SetTrigger("Summon");
                }
                else if (menuState == MenuState.ShowFullMenu) {
                    StartCoroutine(PostGameBackgroundSequence());
                }


                unitSummoningSequence.StartSequence(unitType, unitView, unitLock);
                summonButton.gameObject.SetActive(false);
                SetSortingLayer();
                onSummonButtonComplete();

                didUnlock = true;

                UserProgressionData.UnitProgress unitProgress = unitProgression.GetUnitProgress(unitType.data.id);
                int rank = GetUnitRank(unitProgress);
                PopulateSpells(rank);
                UpdateRunes(unitProgress);
                UnitStats unitStats = UpdateStats(unitProgress, rank);
                UpdateHeaders(unitStats.GetPower());
                PopulateSpells(rank);

                if (menuState == MenuState.ShowUnitOnly || menuState == MenuState.ShowUnitFirstSummon) {
                    StartCoroutine(EnableTapToContinueSequence());
                }

            }
        }

        /// <summary>
        /// The tap-to-continue prompt appears at once but stays inactive until the summon sequence
        /// finishes, checked once per frame.
        /// </summary>
        private IEnumerator EnableTapToContinueSequence() {
            tapToContinueGroup.gameObject.SetActive(true);
            tapToContinueButton.interactable = false;
            tapToContinueText.gameObject.SetActive(false);
            while (unitSummoningSequence.IsRunning()) {
                yield return null;
            }

            tapToContinueButton.interactable = true;
            tapToContinueText.gameObject.SetActive(true);
        }

        /// <summary>
        /// ShowFullMenu is the normal profile with spinning and swiping. ShowUnitOnly shows just
        /// the unit, with animated transitions. ShowUnitFirstSummon is the same display without the
        /// show animation.
        /// </summary>
        private enum MenuState {
            ShowFullMenu,
            ShowUnitOnly,
            ShowUnitFirstSummon
        }


        /// <summary>
        /// A rune position of the current rank. runeSlot is its index into runeHolders and into the
        /// progress data. canAdd is true when the slot is unfilled and available.
        /// </summary>
        private class RuneSlot {
            public bool filled;
            public bool available;
            public Item item;
            public int runeSlot;
            public GameObject rune;
            public bool canAdd;
        }

        private class AbilitySlot {
            public bool unlocked;
            public SkillDefinition skill;
            public int rank;
        }

        /// <summary>
        /// A statue position together with the statue and glow objects spawned for it, which are
        /// destroyed on the next rebuild.
        /// </summary>
        private class UnitCardStatueSlot {
            public StatueSlot slot;
            public GameObject statue;
            public GameObject effect;
        }

        private enum TrainState {
            NotTraining,
            CanTrain,
            Training,
            CanCompleteTraining
        }

        /// <summary>
        /// Shows only the model, with the locators moved 100 units apart; Hide moves them back.
        /// Closing by swipe is disabled, no close callback is kept and the summon button is
        /// suppressed. The show animation is skipped for a first summon.
        /// </summary>
        public void ShowUnitOnly(UnitType unitType, bool firstSummon = false) {
            rootLocator.transform.localPosition = Vector3.up * 100;
            unitLocator.transform.localPosition = -Vector3.up * 100;


            this.unitType = unitType;
            onClose = null;

            isOpen = true;

            if (firstSummon) {
                menuState = MenuState.ShowUnitFirstSummon;
            }
            else {
                menuState = MenuState.ShowUnitOnly;
            }

            swipeToClose.Open(false, true);
            swipeToClose.SetEnabled(false);

            menuSystems.modalManager.Add(this, depth, false);
            
            gameObject.SetActive(true);

            unitSummoningSequence.Reset();

            InstantiateUnit(unitType);
            UpdateUnit(false, true, true);

            SetSortingLayer();

            uiGroup.SetActive(false);
            unitGroup.SetActive(true);
            unitProgressBar.gameObject.SetActive(true);
            tapToContinueGroup.gameObject.SetActive(false);

            if (!firstSummon) {
                customTransitionAnimator.SetTrigger("Show");
            }

            isLocked = !unitProgression.HasUnlockedUnit(unitType);
        }

        public void ShowSummonButton() {
            summonButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Returns from a unit-only state to the full menu with its exits enabled.
        /// </summary>
        public void ShowUI() {
            uiGroup.SetActive(true);
            backButton.gameObject.SetActive(true);
            swipeToClose.SetEnabled(true);
            menuState = MenuState.ShowFullMenu;
        }

        public void HideMenu() {
            backgroundGroup.gameObject.SetActive(false);
        }

        /// <summary>
        /// Opens the profile with the UI and the model hidden. After the delay,
        /// ShowIntoSummonSequence reveals the model in its locked look and summons it, then shows
        /// the UI 2 s later.
        /// </summary>
        public void ShowIntoSummon(UnitType unitType, float delay, BoolFunction onClose = null) {
            this.unitType = unitType;


            this.onClose = onClose;


            isOpen = true;

            backButton.gameObject.SetActive(true);

            swipeToClose.SetEnabled(true);

            menuSystems.modalManager.Add(this, depth, false);

            gameObject.SetActive(true);

            SetUnitType(unitType);

            uiGroup.SetActive(false);
            unitGroup.SetActive(false);

            StartCoroutine(ShowIntoSummonSequence(delay));
        }

        private IEnumerator ShowIntoSummonSequence(float delay) {
            yield return new WaitForSeconds(delay);
            unitGroup.SetActive(true);
            unitView.SetMenu(false);
            OnSummonButton();
            yield return new WaitForSeconds(2f);
            uiGroup.SetActive(true);
        }

        public Transform GetUnitGroupTransform() {
            return unitGroup.transform;
        }

        public void DisableClose() {
            backButton.gameObject.SetActive(false);
            swipeToClose.SetEnabled(false);
        }

        /// <summary>
        /// Closes this screen and the related item menus before the world menu moves to the
        /// location and difficulty in the result.
        /// </summary>
        public void OnGoToLocation(FindItemResult findItemResult) {
            Hide();
            menuSystems.ItemCardPopup.Hide();
            menuSystems.ItemCraftingMenu.gameObject.SetActive(false);
            menuSystems.FindItemMenu.Hide();
            menuSystems.WorldMenu.ToPreGameMenu(findItemResult.location, findItemResult.difficulty, false);
        }

        /// <summary>
        /// isShowingFindMenu blocks swiping until the find menu's close callback clears it.
        /// hideProgressBar only affects units the player does not own yet.
        /// </summary>
        private bool isShowingFindMenu = false;
        private bool hideProgressBar = false;
		
        /// <summary>
        /// Opens the find menu for this unit's summoning stone, anchored to the stinger target.
        /// </summary>
        public void FindButtonPressed() {
            isShowingFindMenu = true;
            menuSystems.FindItemMenu.Show(itemDatabase.GetSummoningStone(unitType).id, findItemStingerTarget, OnGoToLocation, delegate {
                isShowingFindMenu = false;
            });
        }

        public void SetUnitProgressBarVisible(bool visible) {
            hideProgressBar = !visible;
        }
    }
}
