/*
 * Shows another player's profile as a read-only modal that slides up and closes by swipe or
 * Escape. Show fills the name, level, avatar and hero power straight away from the summary it is
 * given. It puts "?" in team power and the collection counts, then asks the profile service for
 * the full player data. When a reply for the same user arrives, OnGetPlayerProfile fills the
 * owned, legendary and epic counts, and UpdatePlayerUnits builds the lineup cards, the team power
 * sum and the strongest unit. Hide and the swipe gesture both end in OnClose, which clears isOpen,
 * runs the caller's callback and switches audio back to the map snapshot.
 */
using System;
using System.Collections.Generic;
using landetor.Client.Data;
using landetor.Client.Services;
using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.GameLogic.Board.Unit;
using landetor.Scripts;
using landetor.Sound;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu {
  public class PlayerProfileMenu : IModal {
    private static readonly int modalDepth = 700;

    public SwipeToClose swipeToClose;
    public GameObject root;
    public FilteredUnitView unitCards;
    public FilteredUnitView strongestUnit;

    public Text displayNameText;
    public Text heroPowerText;
    public Text heroLevelText;
    public Text teamPowerText;
    public Text collectionSizeText;
    public Text legendaryCreaturesCountText;
    public Text epicCreaturesCountText;
    public Image avatar;

    private UserProgression userProgression;
    private Universe universe;
    private GameServices gameServices;
    private MenuSystems menuSystems;
    private UnitDatabase unitDatabase;
    private bool isOpen;

    private SoundManager soundManager;
    private SoundSetup soundSetup;

    /// <summary>
    /// Id of the profile being shown; OnGetPlayerProfile uses it to drop replies for any other
    /// user.
    /// </summary>
    private string userId;
    private landetor.VoidFunction onHideCallback;
    private ItemDatabase itemDatabase;

    public void Init(MenuSystems menuSystems, UserProgression userProgression, Universe universe,
        GameServices gameServices, Settings settings, MenuSetup menuSetup, UnitDatabase unitDatabase,
        ItemDatabase itemDatabase, SoundManager soundManager, SoundSetup soundSetup) {
      this.menuSystems = menuSystems;
      this.userProgression = userProgression;
      this.universe = universe;
      this.gameServices = gameServices;
      this.unitDatabase = unitDatabase;
      this.soundManager = soundManager;
      this.soundSetup = soundSetup;
      this.itemDatabase = itemDatabase;
      // The menu starts hidden; only Show activates it.
      gameObject.SetActive(false);
      unitCards.Init(menuSetup);
      strongestUnit.Init(menuSetup);
    }

    /// <summary>
    /// Swiping is turned off while the unit profile menu is open, so a swipe meant for that menu
    /// does not close this one behind it.
    /// </summary>
    private bool CanSwipe() {
      return !menuSystems.UnitProfileMenu.IsOpen();
    }

    private void Awake() {
      unitCards.onUnitClicked += OnUnitClicked;
      unitCards.onSlotClicked += OnUnitSlotClicked;

      // A swipe close runs the same OnClose teardown as Hide, so both paths reset isOpen, the
      // callback and the audio.
      swipeToClose.onClose += OnClose;
    }

    public void Show(PlayerProfileService.PlayerProfile playerProfile, VoidFunction onHideCallback = null) {
      // If the menu is already active, the call is ignored, so a second Show cannot replace the
      // profile or the callback of the open one.
      if (gameObject.activeSelf) {
        return;
      }

      this.onHideCallback = onHideCallback;

      userId = playerProfile.userId;

      // Team power and the owned counts need server data, so they show "?" until
      // OnGetPlayerProfile runs; the totals after "/" are already real, for example "? / 80".
      teamPowerText.text = "?";
      SetNumCreatures("?", "?", "?");

      unitCards.Clear();
      strongestUnit.Clear();

      displayNameText.text = playerProfile.displayName;
      heroLevelText.text = playerProfile.playerLevel.ToString();
      avatar.sprite = playerProfile.avatarIcon;
      // The Unity object converts to bool, so the avatar is hidden when the profile has no icon.
      avatar.gameObject.SetActive(playerProfile.avatarIcon);

      // Hero power is computed locally from the player level and the level stats table, not taken
      // from the server.
      var heroStats = new HeroStats(playerProfile.playerLevel,
          universe.playerLevelStatsTable.GetStats(playerProfile.playerLevel));
      heroPowerText.text = heroStats.GetPower().ToString();

      // The reply arrives asynchronously in OnGetPlayerProfile, by which time the menu may have
      // been closed or reopened.
      gameServices.playerProfileService.GetPlayerProfile(playerProfile.userId, OnGetPlayerProfile);

      gameObject.SetActive(true);
      isOpen = true;

      // OnClose restores the map snapshot.
      soundManager.SetMixerSnapshot(soundSetup.pregameMenuAudioMixerSnapshot);
      swipeToClose.Open(true, false);
      menuSystems.modalManager.ShowDirection(this, modalDepth, false, UIUtils.Direction.Up);
    }

    public void Hide() {
      // The guard stops the Escape key or a repeated Hide from running OnClose twice.
      if (isOpen) {
        swipeToClose.Hide();
        OnClose();
      }
    }

    /// <summary>
    /// Each text reads "owned / total". The totals count every unit in the player unit database by
    /// rarity, and the owned parts are whatever strings the caller passes, such as "?" or "12".
    /// </summary>
    private void SetNumCreatures(String numCreatures, String numLegendaryCreatures, String numEpicCreatures) {
      var allPlayerUnits = unitDatabase.GetAllPlayerUnits();
      var totalNumCreatures = allPlayerUnits.Count;
      var totalNumLegendaryCreatures = 0;
      var totalNumEpicCreatures = 0;
      foreach (var unitType in allPlayerUnits) {
        var ut = unitType.Value;
        if (ut.data.rarity == Rarity.Legendary) {
          totalNumLegendaryCreatures++;
        } else if (ut.data.rarity == Rarity.Epic) {
          totalNumEpicCreatures++;
        }
      }

      collectionSizeText.text = numCreatures + " / " + totalNumCreatures;
      legendaryCreaturesCountText.text = numLegendaryCreatures + " / " + totalNumLegendaryCreatures;
      epicCreaturesCountText.text = numEpicCreatures + " / " + totalNumEpicCreatures;
    }

    private void OnGetPlayerProfile(ExtendedPlayerInfo playerInfo, TeltaRex.Client.API.DataTypes.Error error) {
      // A reply for any other user is ignored, for example one that was requested before the menu
      // was reopened for someone else.
      if (userId == playerInfo.userId) {
        var allPlayerUnits = unitDatabase.GetAllPlayerUnits();
        // The owned total counts every unit entry. Legendary and epic are counted only for ids
        // that are found in the unit database, so unknown or null ids add to the total but to
        // neither rarity.
        var playerNumCreatures = playerInfo.units.Count;
        var numLegendaryCreatures = 0;
        var numEpicCreatures = 0;

        foreach (var unit in playerInfo.units) {
          UnitType unitType;
          if (unit.unitId != null && allPlayerUnits.TryGetValue(unit.unitId, out unitType)) {
            if (unitType.data.rarity == Rarity.Legendary) {
              numLegendaryCreatures++;
            } else if (unitType.data.rarity == Rarity.Epic) {
              numEpicCreatures++;
            }
          }
        }

        SetNumCreatures(playerNumCreatures.ToString(), numLegendaryCreatures.ToString(), numEpicCreatures.ToString());

        // The counts are written first and the cards second, both from the same reply.
        UpdatePlayerUnits(playerInfo);
      }
    }

    /// <summary>
    /// Any item card popup opened from this menu is hidden first. The hide callback runs before the
    /// audio snapshot changes back to the map.
    /// </summary>
    private void OnClose() {
      menuSystems.ItemCardPopup.Hide();
      isOpen = false;
      UIUtils.Hide(this);
      if (onHideCallback != null) {
        onHideCallback();
      }
      soundManager.SetMixerSnapshot(soundSetup.mapAudioMixerSnapshot);
    }

    public override bool IsOpen() {
      return isOpen;
    }

    /// <summary>
    /// Swipe availability is checked again on every Update, because the unit profile menu can open
    /// or close at any time.
    /// </summary>
    public void Update() {
      swipeToClose.SetEnabled(CanSwipe());

      if (Input.GetKeyDown(KeyCode.Escape)) {
        Hide();
      }
    }

    /// <summary>
    /// Counts the local user's unlocked units whose unit type has the given element; it looks at
    /// the user's own progression, not at the profile shown.
    /// </summary>
    private int GetNumUnitsOfElement(UnitElement unitElement) {
      var result = 0;
      var allUnlockedUnits = userProgression.unitProgression.GetAllUnlockedUnits();

      foreach (var unlockedUnit in allUnlockedUnits) {
        var unitType = unitDatabase.GetUnitType(unlockedUnit.Value.unitId);
        if (unitType.data.element == unitElement) {
          result++;
        }
      }

      return result;
    }

    /// <summary>
    /// Adds at most one unit for the element: the first collected unit whose id matches the lineup
    /// entry. Its config is taken from the same index in unitsStats. If the element has no lineup
    /// entry or no match, nothing is added.
    /// </summary>
    private void AddLineupUnit(
        ExtendedPlayerInfo playerInfo,
        List<UnitType> units,
        List<UnitConfig> unitsStats,
        List<UnitType> lineupUnits,
        List<UnitConfig> lineupUnitsStats,
        UnitElement element) {
      String unitId;
      if (playerInfo.lineup.TryGetValue(element, out unitId)) {
        for (var i = 0; i < units.Count; i++) {
          if (String.Equals(units[i].data.id, unitId)) {
            lineupUnits.Add(units[i]);
            lineupUnitsStats.Add(unitsStats[i]);
            return;
          }
        }
      }
    }

    /// <summary>
    /// Builds two parallel lists, units and statsConfig, whose entries at the same index belong
    /// together. Only units that the universe resolves are kept, so an unknown unit id drops out of
    /// the cards and all power figures.
    /// </summary>
    private void UpdatePlayerUnits(ExtendedPlayerInfo playerInfo) {
      var units = new List<UnitType>();
      var statsConfig = new List<UnitConfig>();

      foreach (var unit in playerInfo.units) {
        var unitType = universe.GetUnit(unit.unitId);
        if (unitType) {
          // initiate unit config
          UnitConfig config = new UnitConfig();
          config.rank = unit.rank;
          // The rune slots are copied into a new list, so the config does not share the profile's
          // list.
          config.filledRuneSlots = new List<int>(unit.filledRuneSlots);

          // Resolve statues
          foreach (String statueId in unit.statues) {
            // Empty statue ids are skipped, and so are ids the item database cannot resolve.
            if (!string.IsNullOrEmpty(statueId)) {
              Item statue = itemDatabase.GetItem(statueId);
              if (statue) {
                config.statues.Add(statue);
              }
            }
          }

          // Add to current collection
          units.Add(unitType);

          statsConfig.Add(config);
        }
      }

      // Lineup cards follow the fixed order red, yellow, green, purple; elements with no lineup
      // unit are skipped, so there can be fewer than four cards.
      var lineupUnits = new List<UnitType>();
      var lineupUnitsStats = new List<UnitConfig>();
      AddLineupUnit(playerInfo, units, statsConfig, lineupUnits, lineupUnitsStats, UnitElement.RED);
      AddLineupUnit(playerInfo, units, statsConfig, lineupUnits, lineupUnitsStats, UnitElement.YELLOW);
      AddLineupUnit(playerInfo, units, statsConfig, lineupUnits, lineupUnitsStats, UnitElement.GREEN);
      AddLineupUnit(playerInfo, units, statsConfig, lineupUnits, lineupUnitsStats, UnitElement.PURPLE);

      unitCards.Populate(lineupUnits, false, true, false, null, null, lineupUnitsStats, true, false);

      var bestUnits = new List<UnitType>();
      var bestUnitsStats = new List<UnitConfig>();

      var teamCombatPower = 0;
      // Team power is the sum of each lineup unit's spawn power in column form; with an empty
      // lineup it stays 0.
      for (var i = 0; i < lineupUnits.Count; i++) {
        var stats = UnitCalculator.GetSpawnStats(lineupUnits[i], UnitForm.Column, lineupUnitsStats[i]);
        teamCombatPower += stats.GetPower();
      }

      teamPowerText.text = teamCombatPower.ToString();

      // The strict comparison keeps the first unit when two tie for the top power. Because
      // maxPower starts at 0, a unit is only picked if its power is above 0; otherwise the
      // strongest slot stays empty.
      var maxPower = 0;
      for (var i = 0; i < units.Count; i++) {
        var stats = UnitCalculator.GetSpawnStats(units[i], UnitForm.Column, statsConfig[i]);
        var power = stats.GetPower();
        if (maxPower < power) {
          maxPower = power;
          bestUnits.Clear();
          bestUnits.Add(units[i]);
          bestUnitsStats.Clear();
          bestUnitsStats.Add(statsConfig[i]);
        }
      }

      strongestUnit.Populate(bestUnits, false, true, false, null, null, bestUnitsStats, true, false);
    }

    private void OnUnitClicked(UnitCard unitCard) {
      if (isOpen) {
      }
    }

    private void OnUnitSlotClicked(UnitSlot unitSlot) {
      if (isOpen) {
        var unitCard = unitSlot.GetUnitCard();
        if (unitCard) {
        }
      }
    }
  }
}
