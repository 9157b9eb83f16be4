/*
 * Checks the items from a loot result for one that opens a useful next step: ranking up or
 * upgrading a unit, filling an empty rune or statue slot, or equipping hero equipment. If it finds
 * one, it shows a modal popup that points the player there. Show calls Calculate, which resets the
 * navigation target fields, sets the one that applies and returns the first qualifying item; the
 * popup text is then built from those same fields. OnAction reads the fields to force navigation,
 * hides the prompt, runs the stored onNavigate callback once and destroys the popup. OnDismiss
 * closes without navigating or calling back. Init must run before Show, because Calculate and
 * Update use the stored systems.
 */
using UnityEngine;
using UnityEngine.UI;
using landetor.Game;
using landetor.Game.Loot;
using landetor.Content;
using landetor.UserProgress;
using static landetor.UserProgress.Data.UserProgressionData;
using landetor.Common;
using landetor.Assets.Source.Menu;
using landetor.Scripts;
using landetor.UserProgress.Data;
using landetor.GameLogic;

namespace landetor.Menu
{
    public class NavigationPrompt : IModal
    {
        private bool gotoCraftingPlace;
        private bool gotoPlayerMenu;
        /// <summary>
        /// Used directly as a condition in Show and OnAction to choose the unit-related text and
        /// the unit profile navigation.
        /// </summary>
        private UnitType gotoUnitProfile;
        private UserProgression userProgression;
        private UnitDatabase unitDatabase;
        private ItemDatabase itemDatabase;
        private MenuSystems menuSystems;
        /// <summary>
        /// Kept until OnAction or OnDismiss clears it, so a given callback runs at most once.
        /// </summary>
        private VoidFunction onNavigate;
        private Universe universe;
        private Settings settings;

        private landetor.Assets.Source.Menu.BasicPopupContainer basicPopupContainer;

        public void Init(MenuSystems menuSystems, MenuSetup menuSetup, Universe universe, UserProgression userProgression, UnitDatabase unitDatabase, ItemDatabase itemDatabase, Settings settings)
        {
            this.universe = universe;
            this.menuSystems = menuSystems;
            this.userProgression = userProgression;
            this.unitDatabase = unitDatabase;
            this.itemDatabase = itemDatabase;
            this.settings = settings;

            // The prompt starts hidden and is only opened through the modal manager in Show.
            gameObject.SetActive(false);
        }

        public void Update()
        {
            // Escape closes the prompt without navigating, but only in cheat mode.
            if( Input.GetKeyUp(KeyCode.Escape) && settings.IsCheatMode())
            {
                OnDismiss();
            }
        }

        /// <summary>
        /// The rich-text size and colour tags highlight the gem name and the unit name, which is
        /// inserted as given.
        /// </summary>
        static string GetGemText(string unitName)
        {
            return "You found enough " +
                "<size=58>" +
                "<color=#FFE554FF>" +
                "Sun Gems" + "</color></size> " +
                "to upgrade your " +
                "<size=58>" +
                "<color=#FFE554FF>" +
                unitName + 
                "</color></size>!";
        }

        /// <summary>
        /// When gotoPlayerMenu is set, the sentence points to upgrading the hero; otherwise it
        /// suggests crafting.
        /// </summary>
        static string GetItemText(string itemName, bool gotoPlayerMenu)
        {
            return "You found " +
                   "<size=58>" +
                   "<color=#FFE554FF>" +
                   itemName + 
                   "</color></size> and can use it to " +
                   (gotoPlayerMenu ? 
                    "<size=58>" + "<color=#FFE554FF>" + "upgrade" + "</color></size> your <size=58>" + "<color=#FFE554FF>" + "hero" + "</color></size>!" : 
                    "craft something cool!");
        }

        public void Show(MetaTutorial metaTutorial, LootResult loot, VoidFunction onNavigate)
        {
            this.onNavigate = onNavigate;
            // Calculate has to run before the text is chosen, because it sets gotoUnitProfile and
            // gotoPlayerMenu, which both the text and OnAction read. When no item qualifies,
            // nothing is shown.
            Item item = Calculate(loot);
            if( item != null )
            {
                menuSystems.modalManager.Show(this, 450, false, true, false, false);

                // Gem text when a unit target was found; otherwise item text built from the
                // returned item's display name.
                var text = gotoUnitProfile ? GetGemText(gotoUnitProfile.GetDisplayNameUpper()) : GetItemText(item.GetDisplayName(), gotoPlayerMenu);
                // A popup left over from an earlier Show is destroyed first, so only one container
                // exists at a time.
                DestroyPopup();
                basicPopupContainer = new BasicPopupContainer(metaTutorial, menuSystems);
                basicPopupContainer.SetText(text);
                // OnAction becomes the popup's action, so confirming it performs the navigation
                // chosen by Calculate.
                basicPopupContainer.Show(OnAction);
            }
        }

        /// <summary>
        /// Safe to call repeatedly: the field is nulled after the first destroy, so later calls do
        /// nothing.
        /// </summary>
        void DestroyPopup()
        {
            if( basicPopupContainer != null)
            {
                basicPopupContainer.Destroy();
                basicPopupContainer = null;
            }
        }

        /// <summary>
        /// Scans the loot items in order and returns the first item that yields a navigation
        /// target, or null when loots is null or nothing qualifies. For each item the checks run in
        /// a fixed order: creature stone rank-up, creature stone upgrade, rune, statue, then
        /// equipment. The first match sets its target and returns at once.
        /// </summary>
        Item Calculate(LootResult loots)
        {
            gotoCraftingPlace = false;
            gotoPlayerMenu = false;
            gotoUnitProfile = null;
            if (loots != null)
            {
                foreach (var pair in loots.items)
                {
                    Item item = pair.item;
                    if (item != null)
                    {
                        // Skip currency items
                        if (item.category == ItemCategory.Currency)
                            continue;

                        // Check upgradeable units
                        if( item.category == ItemCategory.CreatureStone) // Only do it for creaturestones
                        {
                            // Read before the checks: if a unit has already been upgraded, the
                            // upgrade prompt below is suppressed, but the rank-up prompt is not.
                            bool hasUpgradedAnyUnitToday = userProgression.unitProgression.HasUpgradedAnyUnit();
                            UnitType unit = item.GetSummoningStoneData().unlocks;
                            bool hasRankedUpUnit = unit != null && userProgression.unitProgression.HasRankedUpUnit(unit);

                            // Check rank up tutorials
                            if( universe.rankUpTutorialUnits.Contains(unit) && hasRankedUpUnit == false)
                            {
                                UnitProgress unitProgress = userProgression.unitProgression.GetUnitProgress(unit.data.id);
                                if (unitProgress != null)
                                {
                                    int rank = unitProgress.rank;
                                    int RankTotalSlots = 0;
                                    // Adds up the gem slots of ranks 0 through the current rank,
                                    // capped at the gem table's length. Example: rank 1 with ranks
                                    // holding 3 and 4 gems gives 7 slots; with 5 filled, 2 remain
                                    // empty.
                                    for (int r = 0; r <= rank && r < unit.gemTable.ranks.Count; ++r)
                                    {
                                        RankTotalSlots += unit.gemTable.ranks[r].gems.Count;
                                    }
                                    int filledSlots = unitProgress.filledRuneSlots.Count;

                                    var amountOfShardsInPossesion = userProgression.itemProgression.GetAmountOf(item.id);
                                    int shardsNeededForNextUpgrade = userProgression.unitProgression.GetShardsNeededForUpgrade(unit);
                                    // The player must hold enough shards to fill every remaining
                                    // slot. With 2 empty slots and 10 shards per upgrade, at least
                                    // 20 shards are needed.
                                    if(amountOfShardsInPossesion >= shardsNeededForNextUpgrade * (RankTotalSlots - filledSlots))
                                    {
                                        gotoUnitProfile = unit;
                                        // Tells the unit profile menu to expect a rank-up once the
                                        // player navigates there.
                                        menuSystems.UnitProfileMenu.waitForRankUp = true;
                                        return item;
                                    }
                                }
                            }

                            // The upgrade prompt needs both that no unit upgrade has happened yet
                            // and that CanUpgradeUnit allows this unit.
                            if (!hasUpgradedAnyUnitToday && userProgression.unitProgression.CanUpgradeUnit(unit))
                            {
                                gotoUnitProfile = unit;
                                menuSystems.UnitProfileMenu.waitForUpgrade = true;
                                return item;
                            }
                        }

                        // A creature stone that did not qualify above falls through to the checks
                        // below. Each of those requires a different category, so such a stone
                        // cannot match there.
                        var unlockedUnits = userProgression.unitProgression.GetAllUnlockedUnits();

                        // Check for empty runes
                        if (userProgression.unitProgression.HasEquippedAnyRune() == false && item.category == ItemCategory.Rune)
                        {
                            foreach (var unlockedUnit in unlockedUnits)
                            {
                                UnitType unitType = unitDatabase.GetUnitType(unlockedUnit.Key);
                                if( unitType == null )
                                {
                                    TeltaRex.Core.Logging.SPLogger.LogWarning("Unit with key id " + unlockedUnit.Key + " not found.");
                                    continue;
                                }

                                // The database copy of the item is compared by equality against
                                // gem table entries below.
                                Item runeItem = itemDatabase.GetItem(item.id);

                                int rank = unlockedUnit.Value.rank;
                                // Counts the gem slots of all ranks before the unit's current
                                // rank, so slot indices run across ranks. Example: with ranks of 3
                                // and 4 gems, slot 2 of rank 1 is index 5.
                                int rankIndexOffset = 0;
                                for(int r = 0; r < unitType.gemTable.ranks.Count; ++r)
                                {
                                    if( rank == r)
                                    {
                                        // Runs only for the unit's current rank, so only runes for
                                        // that rank's slots lead to the profile.
                                        for(int i = 0; i < unitType.gemTable.ranks[rank].gems.Count; ++i)
                                        {
                                            // Is the right rune empty? Then let the player go to the profile
                                            if( unitType.gemTable.ranks[rank].gems[i] == runeItem) 
                                            {
                                                // A slot for this rune at the current rank that is
                                                // not yet filled sends the player to this unit's
                                                // profile.
                                                if (!unlockedUnit.Value.filledRuneSlots.Contains(rankIndexOffset + i))
                                                {
                                                    gotoUnitProfile = unitType;
                                                    return item;
                                                }
                                            }
                                        }
                                    }
                                    rankIndexOffset += unitType.gemTable.ranks[r].gems.Count;
                                }
                            }

                            if (gotoUnitProfile != null)
                                break;
                        }

                        // Check if there is a unit without a statue
                        if (userProgression.unitProgression.HasEquippedAnyStatue() == false && item.category == ItemCategory.Statue )
                        {
                            var statueItem = itemDatabase.GetItem(item.id);
                            var statueData = statueItem.GetStatueData();
                            // A statue item may also carry rune data; its stat bonuses add the
                            // extra requirements checked below.
                            var runeData = statueItem.GetRuneData();
                            if (statueData != null)
                            {
                                foreach (var unlockedUnit in unlockedUnits )
                                {
                                    UnitType unitType = unitDatabase.GetUnitType(unlockedUnit.Key);
                                    if (unitType == null)
                                    {
                                        TeltaRex.Core.Logging.SPLogger.LogWarning("Unit with key id " + unlockedUnit.Key + " not found.");
                                        continue;
                                    }
                                    int rank = unlockedUnit.Value.rank;
                                    var stats = UnitCalculator.GetSpawnStats(unitType, landetor.GameLogic.Board.Unit.UnitForm.Column);
                                    // Check stat requirements
                                    bool validAttackBonus = (runeData == null || runeData.stats.attackBonus.growth == 0 || stats.attackDelay > 0);
                                    bool validSpellPowerBonus = (runeData == null || runeData.stats.attackBonus.spellPower == 0 || ( unlockedUnit.Value.rank >= 1));

                                    // The statue slot must be valid for the unit, and the statue's
                                    // required rank may be at most one above the unit's rank. For
                                    // example, requiresRank 2 fits a unit at rank 1.
                                    if ( unlockedUnit.Value.IsValidStatueSlot(statueData.slot) && statueData.requiresRank <= rank + 1 && validAttackBonus && validSpellPowerBonus)
                                    {
                                        gotoUnitProfile = unitType;
                                        return item;
                                    }
                                }

                                if (gotoUnitProfile != null)
                                    break;
                            }
                        }

                        // Check if there is unit which can use unused equipment
                        if( userProgression.heroProgression.HasEquippedItem() == false && item.category == ItemCategory.Equipment)
                        {
                            var heroEquipment = itemDatabase.GetItem(item.id);
                            var equipmentData = heroEquipment.GetEquipmentData();

                            if( equipmentData != null )
                            {
                                var heroProgress = userProgression.heroProgression.GetHeroProgress();
                                if (heroProgress != null && userProgression.heroProgression.CanEquip(heroEquipment, equipmentData.slot))
                                {
                                    gotoPlayerMenu = true;
                                    return item;
                                }
                            }
                        }
                    }
                    else
                        TeltaRex.Core.Logging.SPLogger.LogError("We got some loot here that doesnt exist in the item database: " + pair.item?.id);
                }
            }
            return null;
        }

        bool IsNewSummonAvailableWithItem(Item item)
        {
            // Returns true only for a creature stone whose owned amount reaches the summoning
            // stone's numNeeded. For example, 10 owned against 10 needed gives true.
            if( item.category == ItemCategory.CreatureStone)
            {
                var numberOfCrystalsAvailable = userProgression.itemProgression.GetAmountOf(item.id);
                if( numberOfCrystalsAvailable >= item.GetSummoningStoneData().numNeeded)
                {
                    return true;
                }
            }
            return false;
        }

        public void OnAction()
        {
            // Navigation priority is unit profile first, then crafting, then hero menu; at most
            // one target is used.
            if (gotoUnitProfile )
            {
                ForceNavigation.ForceNavigate(typeof(UnitProfileMenu), gotoUnitProfile);
            }
            else if(gotoCraftingPlace)
            {
                ForceNavigation.ForceNavigate(typeof(CrafterMenu));
            }
            else if(gotoPlayerMenu)
            {
                ForceNavigation.ForceNavigate(typeof(HeroProfileMenu));
            }
            // The prompt is hidden before the callback runs, and the callback is cleared
            // afterwards so it cannot fire twice.
            gameObject.SetActive(false);

            if( onNavigate != null)
            {
                onNavigate();
            }
            onNavigate = null;

            DestroyPopup();
        }

        public void OnDismiss()
        {
            // The dismiss path skips navigation and drops the callback without calling it.
            gameObject.SetActive(false);
            onNavigate = null;
            DestroyPopup();
        }
    }
}
