/*
 * Runs the pre-level modal, where the player reviews a location, picks a difficulty, edits the
 * unit lineup and starts or raids the level. Each Show overload funnels into the main Show. That
 * Show stores the location through Prepare and rebuilds every panel in UpdateShow. Update then
 * re-evaluates the play, raid and timer buttons every frame from location state, raid counts, the
 * raid scheduler slot, connectivity and cheat mode. Starting a level goes through OnPlay, Play,
 * the server StartLocation callback OnStartLocation and the Play coroutine, which hands the lineup
 * to onPlayCallback. The waiting* flags are shared across these paths and block unit edits and
 * repeat presses while a server request is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TeltaRex.Client.API.DataTypes;
using landetor.Client.Response;
using landetor.Client.Services;
using landetor.Common;
using landetor.Game;
using landetor.Assets.Source.Client.Response;
using landetor.Assets.Source.Menu;
using landetor.Assets.Source.Ui;
using landetor.Content;
using landetor.Game.Events;
using landetor.Game.Loot;
using landetor.GameLogic;
using landetor.GameLogic.Board.Unit;
using landetor.Sound;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using TeltaRex.Core;

namespace landetor.Menu
{
  public class PreGameMenu : IModal
  {
    /// <summary>
    /// Invoked only after the server has accepted the start. playerUnits is the live lineup list
    /// built by UpdatePlayerUnits and OnUnitSwap.
    /// </summary>
    public delegate void OnPlayCallback (Location location, Difficulty difficulty, List<UnitType> playerUnits, string gameRoundId, StartGameSeeds startGameSeeds, Bounty bounty);

    public SwipeToClose swipeToClose;
    public GameObject root;
    public FilteredUnitView unitCards;
    public FilteredUnitView bountyUnitCards;
    public CostButton playButton;
    public GameObject playHighlight;
    public CostButton raidButton;
    public GameObject raidHighlight;
    public CostButton restartRaidButton;
    public CostButton raidTimerButton;
    public Image restartRaidProgress;
    public GameObject descriptionRoot;
    public Text missionText;
    public Text levelText;
    public Text changeLogText;
    public Text crusadeTierText;
    public Text teamPowerText;
    public Text numRaidsText;
    public GameObject changeLog;
    public GameObject changeLogButtonRoot;
    public GameObject raidGroup;
    public GameObject raidGroupFade;
    public GameObject restartRaidPopup;
    public Image raidGroupGraphics;
    public Button questsButton;
    public GameObject newChangeLog;
    public Text numQuestObjectivesText;
    public Image iconBackground;
    public Image icon;
    public Image encounterPowerFrame;
    public GameObject levelQuestIcon;
    public GameObject defaultContent;
    public GameObject caveContent;
    public GameObject bountyContent;
    public LootChestView lootChestView;
    public LootChestView bonusLootView;
    public LootChestView bountyLootView;
    public Toggle difficultyToggle;
    public GameObject normalDifficulty;
    public GameObject hardDifficulty;
    public GameObject difficultyLock;
    public GameObject heroicUnlockText;
    public EncounterView encounterView;
    public Transform keptItemsContainer;
    public Text xpKeptText;
    public SlicedProgressBar xpBarBefore;
    public SlicedProgressBar xpBarAfter;
    public UnitSelectMenu unitSelectMenu;

    private UserProgression userProgression;
    private Location location;
    /// <summary>
    /// Used only to pick the crest type in UpdateEncounter; NextLevel and PreviousLevel carry it
    /// over unchanged.
    /// </summary>
    private bool isDungeon;
    private List<UnitType> playerUnits;
    /// <summary>
    /// Fixed in Init to four slots in RED, YELLOW, GREEN, PURPLE order, one per element.
    /// UpdatePlayerUnits refills their unit, enabled flag and count on every UpdateShow.
    /// </summary>
    private List<UnitSlotData> playerSlots;
    private Universe universe;
    private StandardItems standardItems;
    private GameServices gameServices;
    private Settings settings;
    private MenuSystems menuSystems;
    private MenuSetup menuSetup;
    private UnitDatabase unitDatabase;
    private Difficulty difficulty;
    /// <summary>
    /// Highest difficulty unlocked by past completions, recomputed at the start of each UpdateShow.
    /// </summary>
    private Difficulty maxDifficulty;

    /// <summary>
    /// When true, UpdateShow keeps the current difficulty instead of choosing a default one.
    /// </summary>
    private bool wasRetry;
    private bool isOpen = false;
    /// <summary>
    /// True when an enabled slot has no unit; CanPlay refuses to start while it is set.
    /// </summary>
    private bool missingUnit = false;
    private SoundManager soundManager;
    private SoundSetup soundSetup;
    /// <summary>
    /// One-shot flag: set when a difficulty is given explicitly, read and cleared by the next
    /// UpdateShow.
    /// </summary>
    private bool didSetDifficulty;
    private OnPlayCallback onPlayCallback;
    private VoidFunction onHideCallback;
    /// <summary>
    /// Set from OnPlay until the start succeeds or fails. It drives the play spinner and makes
    /// WaitingForPlay block input.
    /// </summary>
    private bool waitingForStart;
    private ItemIcon keptHcItemIcon;
    private ItemIcon keptGoldItemIcon;
    /// <summary>
    /// Set after a successful raid with delayed reward, so that HandleLootOpening polls for loot on
    /// each frame. OnClose clears it.
    /// </summary>
    private bool waitingForLoot;
    private bool waitingForRaid;
    private bool waitingForRaidRestart;
    private OnlineResolver onlineResolver;
    private Bounty bounty;
    /// <summary>
    /// Depth passed to the modal manager on every show and re-add, so the menu returns at the same
    /// layer.
    /// </summary>
    private readonly static int modalDepth = 700;
    /// <summary>
    /// At most one tutorial popup at a time. Unit clicks, the raid button and OnClose close and
    /// null it through DestroyTutorial.
    /// </summary>
    private BasicPopupContainer currentTutorial;

    /// <summary>
    /// Must run before any Show, because all shown methods read these references. It also leaves
    /// the menu inactive, so the first Show passes its activeSelf check.
    /// </summary>
    public void Init(MenuSystems menuSystems, UserProgression userProgression, Universe universe, GameServices gameServices, 
      Settings settings, MenuSetup menuSetup, UnitDatabase unitDatabase, SoundManager soundManager, SoundSetup soundSetup)
    {
      this.menuSystems = menuSystems;
      this.userProgression = userProgression;
      this.universe = universe;
      this.standardItems = universe.standardItems;
      this.gameServices = gameServices;
      this.settings = settings;
      this.menuSetup = menuSetup;
      this.unitDatabase = unitDatabase;
      this.soundManager = soundManager;
      this.soundSetup = soundSetup;
      // Read by CanPlayOfflineOrIsOnline to decide whether this location and difficulty need a
      // live connection.
      this.onlineResolver = new OnlineResolver(settings.buildSettings);

      this.unitSelectMenu.Init(menuSystems, menuSetup);
      gameObject.SetActive(false);
      unitCards.Init(menuSetup);
      // The bounty card view is optional, so every use of it checks for null.
      if(bountyUnitCards != null)
      {
        bountyUnitCards.Init(menuSetup);
      }
      encounterView.Init(menuSetup);

      this.playerSlots = new List<UnitSlotData>
      {
        new UnitSlotData { unitElement = UnitElement.RED },
        new UnitSlotData { unitElement = UnitElement.YELLOW },
        new UnitSlotData { unitElement = UnitElement.GREEN },
        new UnitSlotData { unitElement = UnitElement.PURPLE }
      };

      // Empties the container so that the kept gold and hard-currency icons can be created lazily
      // by the GameEndData Show.
      RenderUtil.DestroyChildren(keptItemsContainer);
    }

    private void ShowBasicPopup(MetaTutorial metaTutorial, string tutorialDialogId)
    {
      // A missing tutorial asset shows nothing and leaves currentTutorial as it was.
      if (metaTutorial == null)
      {
        return;
      }
      currentTutorial = new BasicPopupContainer(metaTutorial, menuSystems, tutorialDialogId);
      currentTutorial.Show();
    }

    private bool CanSwipe()
    {
      // Swipe-to-close is disabled while the unit picker is open, while delayed raid loot is
      // pending, or while a tutorial popup is open.
      return !unitSelectMenu.IsOpen() && !waitingForLoot && (currentTutorial == null || !currentTutorial.IsOpen());
    }

    private void Awake()
    {
      // Subscribed once here. The handlers stay bound for the life of the object, and each handler
      // checks isOpen or WaitingForPlay itself.
      unitSelectMenu.onUnitSwap += OnUnitSwap;
      unitSelectMenu.onBack += OnUnitSelectMenuClosed;

      unitCards.onUnitClicked += OnUnitClicked;
      unitCards.onSlotClicked += OnUnitSlotClicked;
      swipeToClose.onClose += OnClose;
    }

    /// <summary>
    /// Bounty entry point: the bounty's encounter becomes the location, and the bounty is stored
    /// for titles, loot and villain cards. didSetDifficulty is not set here, so UpdateShow chooses
    /// the difficulty itself.
    /// </summary>
    public void Show(Bounty bounty, VoidFunction onHideCallback, OnPlayCallback onPlayCallback)
    {
      this.difficulty = Difficulty.Easy;
      this.Show(bounty.encounter, false, onPlayCallback, onHideCallback, false, bounty);
    }

    /// <summary>
    /// Explicit-difficulty entry point. didSetDifficulty makes the next UpdateShow keep this value
    /// instead of computing a default. If the menu is already active, the flag stays set until some
    /// later UpdateShow.
    /// </summary>
    public void Show(Location location, bool isDungeon, OnPlayCallback onPlayCallback, VoidFunction onHideCallback, bool wasRetry, Difficulty difficulty, Bounty bounty = null)
    {
      this.difficulty = difficulty;
      this.didSetDifficulty = true;
      this.Show(location, isDungeon, onPlayCallback, onHideCallback, wasRetry, bounty);
    }

    public void Show(Location location, bool isDungeon, OnPlayCallback onPlayCallback, VoidFunction onHideCallback = null, bool wasRetry = false, Bounty bounty = null)
    {
      if (playHighlight != null)
      {
        // Refreshed before the activeSelf check, so the highlight updates even when the menu is
        // already open.
        playHighlight.SetActive(userProgression.ftueProgression.ShowNextLocationMarkerTutorial() > 0);
      }

      // A second Show while the menu is active is ignored. The location, callbacks and retry state
      // from the first call stay in effect.
      if (gameObject.activeSelf)
      {
        return;
      }
      // Runs before UpdateShow, which reads location.GetExperimentLevel() many times.
      userProgression.experimentsProgression.AssignToGroupIfLocationIsInExperiment(location);
      gameObject.SetActive(true);

      this.onHideCallback = onHideCallback;
      this.onPlayCallback = onPlayCallback;

      // Prepare only stores the fields; UpdateShow below is what rebuilds the panels from them.
      Prepare(location, isDungeon, wasRetry, bounty);

      isOpen = true;

      UpdateShow();
      ApplicationModel.location = location;

      soundManager.SetMixerSnapshot(soundSetup.pregameMenuAudioMixerSnapshot);
      swipeToClose.Open(forceFromClosed: true, instant: false);
      // Sorted into the modal stack and animated in from below at modalDepth.
      menuSystems.modalManager.ShowDirection(this, modalDepth, dontSort: false, UIUtils.Direction.Up);

      ShowTutorials();
    }

    private void ShowTutorials()
    {
      // Shows at most one tutorial. The third-unit tutorial wins whenever its progression flag is
      // set and the level has a GREEN slot.
      UnitType unitSwapTutorialUnit = universe.unlocks.switchUnitTutorialUnit;

      if (userProgression.ftueProgression.SlotThirdUnit() && location.GetExperimentLevel().playerUnitColors.Contains(UnitElement.GREEN))
      {
        ShowBasicPopup(menuSetup.slotThirdUnitTutorial, "pre_game_slot_third_unit");
      }
      else if (unitSwapTutorialUnit != null &&
            this.location == universe.standardLocations.switchUnitTutorialLocation &&
            !userProgression.locationProgression.IsLocationStartedBefore(universe.standardLocations.switchUnitTutorialLocation) && 
            userProgression.unitProgression.GetUnitInLineup(unitSwapTutorialUnit.data.element) != unitSwapTutorialUnit &&
            userProgression.unitProgression.HasUnlockedUnit(unitSwapTutorialUnit))
      {
        ShowBasicPopup(menuSetup.switchUnitTutorial, "pre_game_switch_unit");
        currentTutorial.AddLocalizationParameter("UNIT", unitSwapTutorialUnit.GetDisplayName());
      }
    }

    /// <summary>
    /// Retry entry after a finished round. wasRetry is true, the dungeon flag comes from
    /// dungeonLocation being set, and the difficulty and bounty are reused from the round. The
    /// kept-item and XP widgets below are filled even if the base Show returned early.
    /// </summary>
    public void Show(GameEndData gameEndData, OnPlayCallback onPlayCallback, VoidFunction onHideCallback)
    {
      this.Show(gameEndData.gameRoundValues.location, gameEndData.dungeonLocation != null, onPlayCallback, onHideCallback, true, gameEndData.gameRoundValues.difficulty, gameEndData.gameRoundValues.bounty);

      xpKeptText.text = "+" + gameEndData.xpGained + "xp";

      int numKeptGold = 0;
      int numKeptHc = 0;
      // Sums gold and hard currency across all kill-loot entries. For example, gold entries of 10
      // and 5 with no hard currency give numKeptGold 15 and numKeptHc 0.
      foreach (var keptItem in gameEndData.enemiesKilledLoot.items)
      {
        if (keptItem.item == standardItems.goldItem)
        {
          numKeptGold += keptItem.amount;
        }
        if (keptItem.item == standardItems.hcItem)
        {
          numKeptHc += keptItem.amount;
        }
      }

      // Each icon is created on first use and reused on later retries. It is hidden when its
      // amount is zero.
      if (!keptHcItemIcon)
      {
        keptHcItemIcon = RenderUtil.InstantiatePrefab(menuSetup.icon, keptItemsContainer);
      }
      keptHcItemIcon.Init(standardItems.hcItem, menuSetup, false, numKeptHc);
      keptHcItemIcon.gameObject.SetActive(numKeptHc > 0);

      if (!keptGoldItemIcon)
      {
        keptGoldItemIcon = RenderUtil.InstantiatePrefab(menuSetup.icon, keptItemsContainer);
      }
      keptGoldItemIcon.Init(standardItems.goldItem, menuSetup, false, numKeptGold);
      keptGoldItemIcon.gameObject.SetActive(numKeptGold > 0);

      // Fills the before and after XP bars from the pre-game XP plus the XP gained, using the
      // player level table.
      UIUtils.SetupXpBar(
        xpBarBefore,
        xpBarAfter,
        gameEndData.xpBeforeGame,
        gameEndData.xpGained,
        universe.playerLevelXpTable);
    }

    public void Hide()
    {
      // Only acts when open, so repeated Hide calls do nothing. OnClose is called directly as well
      // as through the swipe hide.
      if (isOpen)
      {
        swipeToClose.Hide();
        OnClose();
      }
    }

    private void DestroyTutorial()
    {
      if (currentTutorial != null)
      {
        currentTutorial.Destroy();
        currentTutorial = null;
      }
    }

    /// <summary>
    /// Reached both from Hide and from swipeToClose.onClose. It resets the open and loot-wait
    /// state, closes child popups, notifies onHideCallback and restores the map audio snapshot.
    /// </summary>
    private void OnClose()
    {
      menuSystems.ItemCardPopup.Hide();
      // Clearing this stops HandleLootOpening from popping delayed loot after the menu is gone.
      waitingForLoot = false;
      isOpen = false;
      unitSelectMenu.Hide();
      UIUtils.Hide(this);
      if (onHideCallback != null)
      {
        onHideCallback();
      }
      soundManager.SetMixerSnapshot(soundSetup.mapAudioMixerSnapshot);
      DestroyTutorial();
    }

    public override bool IsOpen()
    {
      return isOpen;
    }

    /// <summary>
    /// Only stores state. Callers must follow it with UpdateShow, as Show, NextLevel and
    /// PreviousLevel do. bounty defaults to null, so level navigation drops any bounty.
    /// </summary>
    private void Prepare(Location location, bool isDungeon, bool wasRetry, Bounty bounty = null)
    {
      this.location = location;
      this.isDungeon = isDungeon;
      this.wasRetry = wasRetry;
      this.bounty = bounty;
    }

    private void UpdateShow()
    {
      var locationProgress = userProgression.locationProgression.GetLocationProgress(location);
      // Hard needs Medium completed and more than two encounters; Medium needs Easy completed and
      // more than one. For example, a two-encounter level with Easy and Medium both completed
      // fails the first test, because 2 is not greater than 2, and gets Medium.
      maxDifficulty = Difficulty.Easy;
      if (locationProgress != null)
      {
        if (locationProgress.HasCompleted(Difficulty.Medium) && location.GetExperimentLevel().encounters.Count > 2)
        {
          maxDifficulty = Difficulty.Hard;
        }
        else if (locationProgress.HasCompleted(Difficulty.Easy) && location.GetExperimentLevel().encounters.Count > 1)
        {
          maxDifficulty = Difficulty.Medium;
        }
      }
      
      if (!didSetDifficulty)
      {
        // The default is Medium only for a multi-encounter level whose Easy has been completed
        // once and whose max is above Easy; otherwise it is Easy. A retry keeps the previous
        // round's difficulty.
        Difficulty selectedDifficulty = location.GetExperimentLevel().encounters.Count > 1 && locationProgress != null && locationProgress.HasCompletedOnce(Difficulty.Easy) && maxDifficulty > Difficulty.Easy ? 
          Difficulty.Medium : Difficulty.Easy;
        if (!wasRetry)
        {
          difficulty = selectedDifficulty;
        }
      }
      // Consumed here, so an explicit difficulty is honoured for exactly one rebuild.
      didSetDifficulty = false;

      // The heroic-unlock hint appears only for non-timed multi-encounter levels on Medium, while
      // heroic is still locked at the hero's current level.
      heroicUnlockText.SetActive(location.GetExperimentLevel().encounters.Count > 1 && !location.IsTimedEvent && difficulty == Difficulty.Medium && !userProgression.heroProgression.IsHeroicUnlockedAtCurrentLevel());

      var level = location.GetExperimentLevel();
      playerUnits = new List<UnitType>();

      // Changing level through the arrow keys also closes the unit picker and the restart-raid
      // popup.
      unitSelectMenu.Hide();
      restartRaidPopup.SetActive(false);

      // The units must be rebuilt before the cards are populated, because PopulateUnitCards
      // renders playerSlots as UpdatePlayerUnits leaves them.
      UpdatePlayerUnits();
      PopulateUnitCards();

      var displayName = location.GetDisplayName();

      // The title comes from the bounty villain first, then the location's display name, then the
      // level's display name.
      if(bounty != null)
      {
        levelText.text = bounty.villain.title;
      }
      else if (!string.IsNullOrEmpty(displayName))
      {
        levelText.text = displayName;
      }
      else
      {
        levelText.text = level.GetDisplayName();
      }

      if(descriptionRoot)
      {
        descriptionRoot.SetActive(bounty == null);
      }

      if (missionText)
      {
        missionText.text = level.GetMission();
      }
      int crusadeTier = userProgression.heroProgression.GetHeroProgress().crusadeTier;
      crusadeTierText.gameObject.SetActive(location.crusade);
      if (location.crusade)
      {
        crusadeTierText.text = "Tier " + crusadeTier;
      }

      // The change log starts collapsed on each rebuild; ToggleChangeLog opens it.
      changeLog.SetActive(false);
      UpdateChangeLog(locationProgress, location);

      // The energy cost is looked up by the difficulty's integer value, so it changes when the
      // difficulty toggle flips.
      playButton.SetCost(location.GetEnergyCost((int)this.difficulty));
      raidButton.SetCost(location.GetEnergyCost((int)this.difficulty));
      restartRaidButton.SetCost(universe.products.restartRaid.cost.hc);
      raidTimerButton.SetCost(universe.products.restartRaid.cost.hc);

      // Picks the content panel by encounter type: bonus gets the cave panel, bounty gets the
      // bounty panel if present, and every other type gets the default panel.
      defaultContent.SetActive(location.encounterType != Location.EncounterType.Bonus && location.encounterType != Location.EncounterType.Bounty);
      caveContent.SetActive(location.encounterType == Location.EncounterType.Bonus);
      if(bountyContent != null)
      {
        bountyContent.SetActive(location.encounterType == Location.EncounterType.Bounty);
      }

      // UpdateEncounter can call UpdateShow again through UpdateDifficulty, so everything after
      // this point may run twice in one refresh.
      UpdateEncounter();

      if (level)
      {
        var itemReward = new Dictionary<Item, int>();
        var itemMax = new Dictionary<Item, int>();
        var completedOnce = userProgression.locationProgression.HasCompletedOnce(location, difficulty);
        EncounterReward encounterReward = null;
        // Normal levels preview the reward for the chosen difficulty, adjusted by whether it was
        // completed once; bounties preview the villain entry's reward instead.
        if (bounty == null)
        {
          encounterReward = level.GetReward((int)this.difficulty);
          UIUtils.GetLootPreview(encounterReward, completedOnce, itemReward, itemMax);
        }
        else
        {
          UIUtils.GetLootPreview(bounty.GetVillainEntry().reward, itemReward, itemMax);
        }

        // The standard chest view is set up only for normal encounters. Bonus and bounty levels
        // use their own views, chosen below.
        if (location.encounterType != Location.EncounterType.Bonus && location.encounterType != Location.EncounterType.Bounty)
        {
          lootChestView.InitReward(encounterReward, completedOnce, universe);
        }

        // Chooses the view whose grid receives the preview: bonusLootView for bonus,
        // bountyLootView for bounty, otherwise lootChestView. A missing view skips the grid.
        var lcv = location.encounterType == Location.EncounterType.Bonus ? bonusLootView : location.encounterType == Location.EncounterType.Bounty ? bountyLootView : lootChestView;

        if (lcv)
        {
          var lootContainers = lcv.lootContainers;
          UIUtils.PopulateLootGrid(lootContainers, itemReward, itemMax, false, menuSystems.ItemCardPopup, showMaxAmount:false);
        }
      }
    }

    private void UpdateEncounter()
    {
      // The crest depends on the universe configuration, the location and whether this is a
      // dungeon.
      CrestType crestType = CrestUtils.GetCrestType(universe, location, isDungeon);

      encounterView.UpdateEncounter(crestType, location, bounty);

      if(difficultyToggle)
      {
        // The toggle has only two states. Easy maps to off; Medium or Hard map to on, and
        // UpdateDifficulty then reads any "on" state back as Medium.
        difficultyToggle.isOn = difficulty != Difficulty.Easy;
        // Update replaces this interactable value on every frame with the cheat-mode setting.
        difficultyToggle.interactable = maxDifficulty != Difficulty.Easy;
      }
      UpdateDifficulty();
      if(difficultyLock)
      {
        difficultyLock.SetActive(maxDifficulty == Difficulty.Easy);
      }


      // Bonus levels never show the toggle. Other levels show it only when there is more than one
      // encounter and the location is not a timed event.
      if (location.encounterType == Location.EncounterType.Bonus)
      {
        if(difficultyToggle)
        {
          difficultyToggle.gameObject.SetActive(false);
        }
      }
      else if(difficultyToggle)
      {
        difficultyToggle.gameObject.SetActive(location.GetExperimentLevel() != null && location.GetExperimentLevel().encounters.Count > 1 && !location.IsTimedEvent);
      }
    }

    public void ToggleChangeLog()
    {
      changeLog.SetActive(!changeLog.activeSelf);
    }

    public void ToggleQuests()
    {
    }

    public void OnToggleDifficulty()
    {
      UpdateDifficulty();
    }

    /// <summary>
    /// Reads the toggle into difficulty. When the value differs, it sets didSetDifficulty and
    /// rebuilds through UpdateShow. That rebuild reaches this method again via UpdateEncounter, but
    /// the toggle now matches, so the recursion stops after one level. The selection is saved per
    /// location on every call.
    /// </summary>
    private void UpdateDifficulty()
    {
      if(difficultyToggle)
      {
        Difficulty newDifficulty = difficultyToggle.isOn ? Difficulty.Medium : Difficulty.Easy;
        if (difficulty != newDifficulty)
        {
          difficulty = newDifficulty;
          didSetDifficulty = true;
          UpdateShow();
        }
        normalDifficulty.SetActive(!difficultyToggle.isOn);
        hardDifficulty.SetActive(difficultyToggle.isOn);

        userProgression.locationProgression.SetSelectedDifficulty(location, (int)difficulty);
      }
    }

    private void UpdateChangeLog(LocationProgressionData locationProgress, Location location)
    {
      // Entries at an index at or above playedVersion are unseen and wrapped in <b>. For example,
      // with three entries and playedVersion 1, entry 1 is plain and entries 2 and 3 are bold, and
      // the new-log marker shows because 1 is less than 3.
      int viewedVer = 0;
      if (locationProgress != null)
      {
        viewedVer = locationProgress.playedVersion;
      }

      var viewText = string.Empty;
      for (int i = 0; i < location.GetExperimentLevel().changeLog.Count; ++i)
      {
        if (i >= viewedVer)
        {
          viewText += "<b>";
        }

        viewText += string.Empty + (i + 1) + ". ";
        viewText += location.GetExperimentLevel().changeLog[i] + "\n";

        if (i >= viewedVer)
        {
          viewText += "</b>";
        }
      }
      changeLogText.text = viewText;

      newChangeLog.SetActive(viewedVer < location.GetExperimentLevel().changeLog.Count);
    }

    private bool WaitingForPlay()
    {
      // True while any start, raid or raid-restart request is in flight. It blocks unit editing
      // and turns off normal button interaction.
      return waitingForRaid || waitingForRaidRestart || waitingForStart;
    }
    public void Update()
    {
      // Runs every frame while active. Swipe availability is refreshed first, so it applies even
      // on frames that end early for loot.
      swipeToClose.SetEnabled(CanSwipe());

      // While delayed raid loot is being handed off, the rest of the frame is skipped.
      if (HandleLootOpening())
      {
        return;
      }

      // The location state is evaluated at server time so that timed unlocks and energy match the
      // backend.
      var locationState = userProgression.locationStateResolver.GetLocationState(location, TimeManager.ServerTimeUtc());
      var costsItem = location.unlockCriteria.unlockedByItem;
      var canPlay = locationState.canStart;
      var canPlayHeroic = locationState.canStartMedium;

      if (difficultyToggle != null)
      {
        // Outside cheat mode, this makes the difficulty toggle non-interactive on every frame.
        difficultyToggle.interactable = settings.IsCheatMode();
      }

      changeLogButtonRoot.SetActive(false);

      UpdateRaid(locationState, costsItem, canPlay, canPlayHeroic);

      // Keyboard shortcuts: Escape closes the menu, and the right and left arrows step to the next
      // or previous level.
      if (Input.GetKeyDown(KeyCode.Escape))
      {
        Hide();
      }
      if (Input.GetKeyDown(KeyCode.RightArrow))
      {
        NextLevel();
      }
      if (Input.GetKeyDown(KeyCode.LeftArrow))
      {
        PreviousLevel();
      }
    }

    private bool HandleLootOpening()
    {
      // Polls every frame after a raid. When no delayed loot has arrived yet, it keeps waiting.
      // The first result found hides this menu, shows the loot, and on dismissal restores the menu
      // and re-adds it to the modal stack.
      if(waitingForLoot)
      {
        LootRewardResult lootRewardResult = userProgression.rewardInboxProgression.PopNextDelayedLoot();
        if (lootRewardResult != null)
        {
          isOpen = false;
          gameObject.SetActive(false);

          WorldLootPresenter.Show(menuSystems, lootRewardResult, () => {
            WorldLootPresenter.Hide(menuSystems);
            gameObject.SetActive(true);
            isOpen = true;
            menuSystems.modalManager.Add(this, modalDepth, dontSort: false);
            PopulateUnitCards(); // Bounty unit can unlock in the loot
          });
          // Cleared after the first result, so each raid hands off one loot result here.
          waitingForLoot = false;

          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Derives every raid and play button state for this frame. For example, with maxRaids 3 and
    /// numRaids 3 inside a slot, outOfRaids, raidButtonRed and raidOnCooldown are all true, the
    /// count text hides, and the timer counts down to the slot's end. With numRaids 1, the count
    /// shows "2/3".
    /// </summary>
    private void UpdateRaid(LocationStateResolver.LocationState locationState, bool costsItem, bool canPlay, bool canPlayHeroic)
    {
      bool locationRaidable = userProgression.locationProgression.IsRaidable(location, difficulty);
      var now = TimeManager.ServerTimeUtc();
      // Without location progress, no raids are counted. Otherwise the call may also update the
      // stored raid state as of now.
      var numRaids = locationState.locationProgress != null ? userProgression.raidProgression.GetNumRaidsAndUpdateRaidState(locationState.locationProgress, now) : 0;
      var maxRaids = userProgression.raidProgression.GetMaxRaids();
      var schedulerSlot = SchedulerFactory.GetSchedulerSlot(universe.raidConfiguration.scheduler, now);
      var inSlot = schedulerSlot.InSlot(now);
      var outOfRaids = numRaids >= maxRaids;
      var canPlayOfflineOrIsOnline = CanPlayOfflineOrIsOnline();
      var canCheatPlayOfflineOrIsOnline = canPlayOfflineOrIsOnline || this.settings.IsCheatMode();
      var noInternetConnection = !gameServices.gameEventService.IsOnline();
      var needsConnection = noInternetConnection && userProgression.locationProgression.ShouldPlayOnline(location, difficulty, settings.IsCheatMode());
      var allowedToPlay = CanPlay(costsItem, canPlay, canPlayHeroic, false);
      var cheatAllowedToPlay = CanPlay(costsItem, canPlay, canPlayHeroic, settings.IsCheatMode());
      var allowedToPlayOfflineOrOnline = allowedToPlay && canPlayOfflineOrIsOnline;
      var cheatAllowedToPlayOfflineOrOnline = cheatAllowedToPlay && canCheatPlayOfflineOrIsOnline;
      var raidButtonRed = inSlot && outOfRaids;
      // A raidable location is on cooldown when its raids are used up or when the scheduler is
      // between slots.
      var raidOnCooldown = locationRaidable && (outOfRaids || !inSlot);
      var waiting = WaitingForPlay();

      // The play button uses the cheat-aware checks, while the raid button below uses the
      // non-cheat ones.
      playButton.SetInteractable(raidOnCooldown || (cheatAllowedToPlayOfflineOrOnline && !waiting));
      // The play spinner appears only when this start needs a connection that is currently
      // missing.
      playButton.EnableSpinner(needsConnection && waitingForStart);
      playButton.ShowNoConnection(needsConnection && allowedToPlay && !raidOnCooldown && !waiting);

      this.raidGroupGraphics.enabled = locationRaidable;
      raidGroup.gameObject.SetActive(locationRaidable);

      raidGroupFade.gameObject.SetActive(raidOnCooldown);
      raidButton.gameObject.SetActive(locationRaidable);
      raidButton.SetInteractable(raidOnCooldown || (allowedToPlayOfflineOrOnline && !waiting));
      raidButton.EnableSpinner(waitingForRaid);
      raidButton.ShowNoConnection(noInternetConnection && allowedToPlay && locationRaidable && !raidOnCooldown && !waiting);

      // The timer button appears whenever the raid is on cooldown, but it can be pressed only
      // inside a slot with raids used up. The restart button also needs a connection.
      raidTimerButton.gameObject.SetActive(raidOnCooldown);
      raidTimerButton.SetInteractable(raidButtonRed);
      raidTimerButton.EnableSpinner(waitingForRaidRestart && !this.restartRaidPopup.activeSelf);
      restartRaidButton.SetInteractable(!noInternetConnection && raidButtonRed);
      restartRaidButton.EnableSpinner(waitingForRaidRestart);
      restartRaidButton.ShowNoConnection(noInternetConnection && raidButtonRed && !waiting);

      if (outOfRaids)
      {
        numRaidsText.gameObject.SetActive(false);
      }
      else
      {
        numRaidsText.text = (maxRaids - numRaids).ToString() + "/" + maxRaids.ToString();
        numRaidsText.gameObject.SetActive(true);
      }

      // Inside a slot, the countdown runs to the slot's end and is measured against the slot
      // length. Between slots, it runs to the next slot's start and is measured against the gap
      // between slots.
      if (inSlot)
      {
        if (outOfRaids)
        {
          var slotTime = schedulerSlot.GetLenght();
          var timeLeft = schedulerSlot.scheduledAvailabilityTo - now;

          SetRaidRestartText(timeLeft, slotTime);
        }
      }
      else
      {
        var nextSchedulerSlot = SchedulerFactory.GetNextSlot(universe.raidConfiguration.scheduler, schedulerSlot);
        var slotTime = (nextSchedulerSlot.scheduledAvailabilityFrom - schedulerSlot.scheduledAvailabilityTo);
        var timeLeft = nextSchedulerSlot.scheduledAvailabilityFrom - now;

        SetRaidRestartText(timeLeft, slotTime);
      }
    }

    private void SetRaidRestartText(TimeSpan timeLeft, TimeSpan length)
    {
      // Fill is the fraction of the period that remains. For example, 30 minutes left of a 2-hour
      // period gives 0.25.
      restartRaidProgress.fillAmount = (float)(timeLeft.TotalSeconds / length.TotalSeconds);

      // Shows only the largest non-zero unit: 1h20m shows "1h" and 5m10s shows "5m".
      // TimeSpan.Hours is the 0–23 hour component, so whole days do not appear in the label.
      if (timeLeft.Hours > 0)
      {
        raidTimerButton.text.text = timeLeft.Hours + "h";
      }
      else if (timeLeft.Minutes > 0)
      {
        raidTimerButton.text.text = timeLeft.Minutes + "m";
      }
      else
      {
        raidTimerButton.text.text = timeLeft.Seconds + "s";
      }
    }

    /// <summary>
    /// The checks run in order. A missing unit or too little stamina always blocks. Cheat mode then
    /// skips the rest. Otherwise Medium needs canPlayHeroic, and an item-unlocked or unstartable
    /// location is refused.
    /// </summary>
    private bool CanPlay(bool costsItem, bool canPlay, bool canPlayHeroic, bool usingCheat)
    {
      if (missingUnit)
      {
        return false;
      }

      if (!userProgression.locationProgression.HasStamina(location, playerUnits))
      {
        return false;
      }

      if (usingCheat)
      {
        return true;
      }

      bool noHeroic = this.difficulty == Difficulty.Medium && !canPlayHeroic;
      if (noHeroic)
      {
        return false;
      }
      if (costsItem || !canPlay)
      {
        return false;
      }

      return true;
    }

    private bool CanPlayOfflineOrIsOnline()
    {
      // Levels that need no online play, or builds set not to sync, are always playable; the rest
      // need the event service to be online.
      var notSync = !onlineResolver.ShouldPlayOnline(location, difficulty) || settings.DontSync();
      if (notSync)
      {
        return true;
      }

      if (gameServices.gameEventService.IsOnline())
      {
        return true;
      }

      return false;
    }

    private bool AllowedToPlay(bool costsItem, bool canPlay, bool canPlayHeroic, bool usingCheat)
    {
      // Combines the lineup and rule checks with connectivity. Cheat use bypasses the connectivity
      // requirement as well.
      return this.CanPlay(costsItem, canPlay, canPlayHeroic, usingCheat) && (this.CanPlayOfflineOrIsOnline() || usingCheat);
    }

    public void OnRaidButton()
    {
      // Set before the request, so the raid spinner and the input block appear immediately.
      waitingForRaid = true;

      if (currentTutorial != null)
      {
        raidHighlight.SetActive(false);
        currentTutorial.CloseAndTrack();
        DestroyTutorial();
      }
      // Holding Ctrl skips the delayed reward presentation, so neither the level-up menu nor the
      // loot hand-off follows.
      var showDelayedReward = !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl);
      var result = userProgression.raidProgression.RaidLocation(location, difficulty, showDelayedReward, (xpGained, failure) =>
      {
        waitingForRaid = false;
        if (failure == null)
        {
          GlobalEvents.RequestRedDotUpdate();
          // When a level-up screen opens, this menu and the world map UI are hidden.
          // OnLevelUpComplete brings the menu back.
          if (showDelayedReward && menuSystems.LevelUpMenu.ShowFromWorldMap(xpGained, OnLevelUpComplete))
          {
            gameObject.SetActive(false);
            menuSystems.WorldMenu.gameObject.SetActive(false);
            menuSystems.TopBar.gameObject.SetActive(false);
          }

          // Triggers HandleLootOpening on the following frames to present the raid loot.
          waitingForLoot = showDelayedReward;
        }
      });

      if (result == RaidProgression.RaidLocationResult.NotEnoughRaidTickets)
      {
        menuSystems.NotificationView.ShowNotification("Not enough raid tickets", 
          "You don't have enough raid tickets to raid this level.", 5.0f);
      }
      else if (result == RaidProgression.RaidLocationResult.NotEnoughEnergy)
      {
        menuSystems.NotificationView.ShowNotification("Not enough energy",
          "You don't have enough energy to raid this level.", 5.0f);
      }
    }

    /// <summary>
    /// Re-adds the menu with dontSort true, unlike the loot-return path, which sorts.
    /// </summary>
    private void OnLevelUpComplete()
    {
      gameObject.SetActive(true);
      menuSystems.modalManager.Add(this, modalDepth, dontSort: true);
    }

    public void OnRestartRaidButton()
    {
      waitingForRaidRestart = true;

      // The callback clears the waiting flag either way and closes the restart popup only on
      // success. A false return means the purchase never started because the currency was short.
      var purchaseStarted = userProgression.raidProgression.RestartRaid(location, delegate (bool error)
      {
        waitingForRaidRestart = false;
        if (!error)
        {
          restartRaidPopup.SetActive(false);
        }
      });
      if (!purchaseStarted)
      {
        menuSystems.NotificationView.ShowNotification("Not enough currency to reset raid", 
          "Reset raid cost " + universe.products.restartRaid.cost.GetCostString() + ".", 5.0f);
      }
    }

    public void NextLevel()
    {
      // Steps to the universe's next location, keeping isDungeon and clearing retry and bounty. A
      // next location without an experiment level is skipped.
      var nextLevelEventLocation = universe.GetNextLocation(location);
      if (nextLevelEventLocation != null && nextLevelEventLocation.GetExperimentLevel() != null)
      {
        Prepare(nextLevelEventLocation, isDungeon, wasRetry: false);
        UpdateShow();
      }
    }

    public void PreviousLevel()
    {
      // Treats the first required completed-once location as the previous level. If the unlock
      // criteria list none, nothing happens.
      if (location.unlockCriteria.requiredCompletedOnceLocations.Count > 0)
      {
        Prepare(location.unlockCriteria.requiredCompletedOnceLocations[0], isDungeon, wasRetry: false);
        UpdateShow();
      }
    }

    /// <summary>
    /// Counts unlocked units of one element for the slot display by resolving each unlocked unit id
    /// through the unit database.
    /// </summary>
    private int GetNumUnitsOfElement(UnitElement unitElement)
    {
      var units = 0;
      foreach (var unitsUnlockedKeyVal in userProgression.unitProgression.GetAllUnlockedUnits())
      {
        var unitType = unitDatabase.GetUnitType(unitsUnlockedKeyVal.Value.unitId);
        if (unitType.data.element == unitElement)
        {
          ++units;
        }
      }
      return units;
    }

    private void UpdateMissingUnits()
    {
      missingUnit = false;
      // Stops at the first enabled slot that has no unit; a disabled empty slot never counts as
      // missing.
      for (int i = 0; i < playerSlots.Count; ++i)
      {
        if (playerSlots[i].unitType == null && playerSlots[i].enabled)
        {
          missingUnit = true;
          break;
        }
      }
    }

    /// <summary>
    /// Sums each lineup unit's spawn power in column form and skips null entries.
    /// </summary>
    private void UpdateTeamPower()
    {
      int totalPower = 0;
      foreach (var unitType in this.playerUnits)
      {
        if (unitType != null)
        {
          UnitStats spawnStats = UnitCalculator.GetSpawnStats(unitType, UnitForm.Column);
          totalPower += spawnStats.GetPower();
        }
      }
      this.teamPowerText.text = totalPower.ToString();
    }

    /// <summary>
    /// A slot is enabled when the level's playerUnitColors contain its element. Only enabled slots
    /// with a unit enter playerUnits, in slot order. For example, with level colors RED and GREEN
    /// and a lineup holding red and yellow units, playerUnits is [red], and the empty GREEN slot
    /// sets missingUnit.
    /// </summary>
    private void UpdatePlayerUnits()
    {
      playerUnits = new List<UnitType>();
      for (int i = 0; i < playerSlots.Count; ++i)
      {
        var unitType = userProgression.unitProgression.GetUnitInLineup(playerSlots[i].unitElement);
        bool enabled = location.GetExperimentLevel().playerUnitColors.Exists((element) => element == playerSlots[i].unitElement);
        playerSlots[i].unitType = unitType;
        playerSlots[i].enabled = enabled;
        playerSlots[i].numberOfUnits = GetNumUnitsOfElement(playerSlots[i].unitElement);
        if (unitType != null && enabled)
        {
          playerUnits.Add(unitType);
        }
      }
      UpdateMissingUnits();
      UpdateTeamPower();
    }

    private void PopulateUnitCards()
    {
      // The bounty view shows the villain's own units and config, and it is refreshed again after
      // loot because a bounty unit can unlock there.
      unitCards.Populate(playerSlots, location.forceAllUnitsUnlocked, location.crusade);
      if (this.bounty != null && bountyUnitCards != null)
      {
        bountyUnitCards.Populate(bounty.villain.unitSetup, false, true, false, null, null, bounty.GetVillainEntry().unitConfig);
      }
    }

    private void OnUnitClicked(UnitCard unitCard)
    {
      // Ignored while a request is pending or the menu is closed. Cheat mode lets the picker offer
      // all units.
      if (!WaitingForPlay() && isOpen)
      {
        unitSelectMenu.Show(unitCard.unitType, unitCard.gameObject.GetComponent<RectTransform>(), location.forceAllUnitsUnlocked || settings.IsCheatMode(), location.crusade);
      }
    }

    private void OnUnitSlotClicked(UnitSlot unitSlot)
    {
      if (!WaitingForPlay() && isOpen)
      {
        var unitCard = unitSlot.GetUnitCard();

        if (unitCard)
        {
          if (currentTutorial != null)
          {
            currentTutorial.CloseAndTrack();
            DestroyTutorial();
          }
          // In cheat mode, Ctrl-click removes the unit from the lineup and fully rebuilds the
          // slots, the cards and the tutorials.
          if (settings.IsCheatMode() && (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
          {
            userProgression.unitProgression.Cheat_RemoveUnitFromLineup(unitCard.unitType.data.element);
            UpdatePlayerUnits();
            PopulateUnitCards();
            ShowTutorials();
          }
          else
            unitSelectMenu.Show(unitCard.unitType, unitCard.gameObject.GetComponent<RectTransform>(), location.forceAllUnitsUnlocked || settings.IsCheatMode(), location.crusade, true);
        }
        else if (!unitSelectMenu.Show(unitSlot.GetUnitElement(), unitSlot.gameObject.GetComponent<RectTransform>(), location.forceAllUnitsUnlocked || settings.IsCheatMode(), location.crusade))
        {
          menuSystems.MessagePopup.Show("You haven’t collected any creatures of this color yet.", false, null, null, true, "OK", "CANCEL");
        }
        else { // Tutorial
          // When a tutorial was showing, the picker opening advances it to the select-unit step.
          if (currentTutorial != null)
          {
            currentTutorial.CloseAndTrack();
            DestroyTutorial();
            ShowBasicPopup(menuSetup.selectUnitTutorial, "pre_game_select_unit");
          }
        }
      }
    }

    private void OnUnitSwap(UnitType oldUnit, UnitType newUnit)
    {
      // Each element has exactly one slot, so the loop stops at the first slot whose element
      // matches. Picking the unit already in the slot changes nothing.
      for (int i = 0; i < playerSlots.Count; ++i)
      {
        if (playerSlots[i].unitElement == newUnit.data.element)
        {
          if (playerSlots[i].unitType != newUnit)
          {
            playerSlots[i].unitType = newUnit;
            unitCards.Replace(playerSlots[i], location.crusade);

            var data = userProgression.unitProgression.GetUnitProgress(newUnit.data.id);
            // In cheat mode, picking an unowned unit summons it first, so that the lineup update
            // refers to owned progress.
            if (this.settings.IsCheatMode() && data == null)
            {
              userProgression.unitProgression.Cheat_SummonUnit(newUnit.data.id);
            }

            userProgression.unitProgression.UpdateLineup(newUnit.data.element, newUnit.data.id);
            // The new unit is appended, so playerUnits order can differ from slot order after a
            // swap.
            playerUnits.Remove(oldUnit);
            playerUnits.Add(newUnit);
            UpdateMissingUnits();
            UpdateTeamPower();
          }
          break;
        }
      }
      root.SetActive(true);

      if (currentTutorial != null)
      {
        currentTutorial.CloseAndTrack();
        DestroyTutorial();
      }
      // Tutorial conditions depend on the lineup, so they are re-evaluated after every swap.
      ShowTutorials();
    }

    private void OnUnitSelectMenuClosed()
    {
      // Intentionally left empty
    }

    private IEnumerator Play(Location location, Difficulty difficulty, string gameRoundId, StartGameSeeds startLocationSeeds)
    {
      // When started from OnStartLocation, isOpen is already false, so this Hide returns without
      // running OnClose or onHideCallback.
      Hide();

      // Waits 0.4 seconds before handing control to the caller.
      yield return new WaitForSeconds(0.4f);

      waitingForStart = false;

      if (onPlayCallback != null)
      {
        onPlayCallback(location, difficulty, playerUnits, gameRoundId, startLocationSeeds, bounty);
      }
    }

    public void OnPlay()
    {
      // Holding Ctrl marks the location as started and completed through the cheat path instead of
      // starting a real round.
      if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
      {
        CheatCompleteLocation();
      }
      else
      {
        waitingForStart = true;
        Play();
      }
    }

    private void CheatCompleteLocation()
    {
      userProgression.locationProgression.Cheat_SetLocationStartedAndCompleted(
        location, 
        difficulty, 
        (startLocationResponse, gameEventFailure) =>
        {
          if (gameEventFailure != null)
          {
            menuSystems.NotificationView.ShowDevErrorNotification("Failed to cheat start location\n" + gameEventFailure.failureType, 10.0f);
          }
        },
        (locationCompletedResponse, gameEventFailure) =>
        {
          if (gameEventFailure != null)
          {
            menuSystems.NotificationView.ShowDevErrorNotification("Failed to cheat complete location\n" + gameEventFailure.failureType, 10.0f);
          }
          UpdateShow();
        });
      // Requested right away, without waiting for either cheat callback. The second callback
      // rebuilds the panels so that unlocked difficulties show.
      GlobalEvents.RequestRedDotUpdate();
    }

    private void Play()
    {
      var costsItem = location.unlockCriteria.unlockedByItem;
      bool shouldUseCheat = false;
      // The cheat start flag is used only when the normal rules refuse but the cheat rules allow.
      // A normally allowed start never spends through the cheat path.
      if (this.settings.IsCheatMode())
      {
        var locationState = userProgression.locationStateResolver.GetLocationState(location, TimeManager.ServerTimeUtc());
        var allowSpendItems = AllowedToPlay(costsItem, locationState.canStart, locationState.canStartMedium, false);
        var cheatAllowSpendItems = AllowedToPlay(costsItem, locationState.canStart, locationState.canStartMedium, true);
        shouldUseCheat = cheatAllowSpendItems && !allowSpendItems;
      }
      var started = userProgression.locationProgression.StartLocation(
        location, 
        playerUnits,
        difficulty,
        (startLocationResponse, failure) => OnStartLocation(this.difficulty, startLocationResponse, failure),
        shouldUseCheat);

      if (!started)
      {
        // A false return means the start request never went out. The waiting flag is cleared so
        // that the buttons come back.
        menuSystems.NotificationView.ShowNotification("Not enough energy", 
          "You don't have enough energy to play this level.", 5.0f);
        this.waitingForStart = false;
      }
    }

    private void OnStartLocation(Difficulty _difficulty, StartLocationResponse startLocationResponse, GameEventFailure gameEventFailure)
    {
      // The game launches only when the menu is still active and open and the server reported no
      // failure. Otherwise only the waiting flag is reset, so closing the menu during the request
      // cancels the launch.
      if (isActiveAndEnabled && gameEventFailure == null && isOpen)
      {
        this.isOpen = false;
        UIUtils.Hide(this);
        StartCoroutine(Play(location, _difficulty, startLocationResponse.gameRoundId, startLocationResponse.startGameSeeds));
      }
      else
      {
        this.waitingForStart = false;
      }
    }

    public void ShowRaidLevelTutorial()
    {
      // Also lights the raid button highlight, which OnRaidButton turns off when a tutorial is
      // present.
      ShowBasicPopup(menuSetup.raidLevelTutorial, "pre_game_raid_level");
      raidHighlight.SetActive(true);
    }
  }
}
