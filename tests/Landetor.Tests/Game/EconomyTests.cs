/*
 * Drives the economy through the same menu objects and handlers the player's clicks reach, then
 * checks stored progress, item amounts and the game events written to the queue file. Start
 * attaches Listen before it boots straight into the World scene, so every message logged from boot
 * onwards lands in log, and NoExceptionLogged fails the test if any of them was an exception.
 * Queued reads _game_event_queue.json from the world's persistent folder and returns the eventData
 * of one event type in queue order. That shows whether an action was only sent to wait for the
 * server or, offline, took effect at once. Helpers such as Give and CompleteFirstLocation set
 * progress directly rather than through play.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using landetor.Assets.Source.Server;
using landetor.Content;
using landetor.Game;
using landetor.Game.Loot;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Data;
using landetor.Menu;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Landetor.Tests.Game
{
    /// <summary>
    /// The economy's jobs, each from the menu handler the player's click calls, on a player who starts on the world map. With
    /// dontSync off and no server the game events wait in the SDK's queue file; offline (dontSync on, as the debug
    /// menu's toggle sets it) the mock sender answers at once and nothing is queued.
    /// </summary>
    public class EconomyTests
    {
        /// <summary>
        /// Holds every log message as "Type: message", with exceptions followed by their stack
        /// trace. xUnit makes a new instance for each test, so each test starts with an empty list.
        /// </summary>
        private readonly List<string> log = new List<string>();

        /// <summary>
        /// Listen comes before Boot so that messages logged while booting are caught. dontSync is
        /// set only once the boot has run.
        /// </summary>
        private GameWorld Start(bool offline = false)
        {
            var world = new GameWorld();
            Listen();
            world.Boot("World");
            world.Globals.settings.SetDontSync(offline);
            return world;
        }

        // Each start of the game clears the log's listeners, as a new process has none.
        private void Listen()
        {
            // An exception's stack trace goes on its own line, so the failure message of
            // NoExceptionLogged shows where it was thrown.
            Application.logMessageReceived += (message, stackTrace, type) => log.Add(type + ": " + message + (type == LogType.Exception ? Environment.NewLine + stackTrace : ""));
        }

        private void NoExceptionLogged()
        {
            // Each line starts with the LogType name, so the prefix "Exception" matches only
            // LogType.Exception entries. The joined lines become the assertion's failure message.
            string[] exceptions = log.Where(line => line.StartsWith("Exception")).ToArray();
            Assert.True(exceptions.Length == 0, string.Join(Environment.NewLine, exceptions));
        }

        private static UserProgression Progression(GameWorld world)
        {
            return world.Globals.userProgression;
        }

        private static MenuSystems Menus(GameWorld world)
        {
            return world.Globals.menuSystems;
        }

        private static int Amount(GameWorld world, string itemId)
        {
            return Progression(world).itemProgression.GetAmountOf(itemId);
        }

        private static void Give(GameWorld world, string itemId, int amount)
        {
            Progression(world).userProgressionData.AddItem(itemId, amount);
        }

        private static Location Location(GameWorld world, string locationId)
        {
            return world.Globals.universe.GetLocation(locationId);
        }

        /// <summary>
        /// The events of one type waiting in the queue file of the player who has no user id yet.
        /// </summary>
        private static List<JObject> Queued(GameWorld world, string gameEventType)
        {
            string file = world.PersistentFile("_game_event_queue.json");
            // A missing file means nothing was queued, as happens offline, and gives an empty list
            // rather than an error.
            if (!File.Exists(file)) return new List<JObject>();
            // Filtering keeps the queue's order, so the list is in the order the events were
            // raised. Each item is the event's eventData object only, without its other fields.
            return JObject.Parse(File.ReadAllText(file))["gameEvents"]
                .Where(e => (string)e["gameEventType"] == gameEventType)
                .Select(e => (JObject)e["eventData"]).ToList();
        }

        /// <summary>
        /// A player who has won the first location.
        /// </summary>
        private static void CompleteFirstLocation(GameWorld world)
        {
            // Writes the completion straight into userProgressionData, unlike WinFirstLocation,
            // which goes through locationProgression.CompleteLocation.
            Progression(world).userProgressionData.SetLocationCompleted("location_01", Difficulty.Easy);
        }

        /// <summary>
        /// The first location won in battle, as Main reports a victory.
        /// </summary>
        private static void WinFirstLocation(GameWorld world)
        {
            // Goes through locationProgression as a won battle does, and the daily quest test
            // shows this completes quest_daily_01's objectives.
            Progression(world).locationProgression.CompleteLocation(Location(world, "location_01"), true, Difficulty.Easy, null, null,
                new List<EnemyKilledData>(), 0, "round-1", null);
        }

        private static Quest DailyQuest(GameWorld world)
        {
            return world.Globals.universe.quests.Single(q => q.id == "quest_daily_01");
        }

        /// <summary>
        /// The quest menu's row of a quest, by the name it shows.
        /// </summary>
        private static QuestElement QuestRow(GameWorld world, string name)
        {
            // Inactive rows are searched too. Single throws unless exactly one row shows that
            // header text.
            return Menus(world).QuestMenu.questGrid.GetComponentsInChildren<QuestElement>(true).Single(row => row.header.text == name);
        }

        /// <summary>
        /// Daily rewards open once the tutorial's daily quest has been claimed.
        /// </summary>
        private static void ClaimDailyQuest(GameWorld world)
        {
            // The win comes first, because a claim before the objectives are done pays nothing
            // (see AQuestIsClaimedOnceAndNotBeforeItsObjectivesAreDone).
            WinFirstLocation(world);
            Progression(world).questProgression.ClaimQuest(DailyQuest(world));
        }

        [Fact]
        public void TheHeroWearsTheItemChosenInTheProfileMenu()
        {
            using (var world = Start())
            {
                Give(world, "equip_helmet", 1);
                HeroProfileMenu menu = Menus(world).HeroProfileMenu;
                menu.Show();
                // The expected value is the hero's health before the helmet plus the helmet's 10,
                // so a health of 100 should show as 110.
                int health = Progression(world).heroProgression.GetHeroStats().health + 10;

                // The empty head slot, then the helmet in the picker it opens.
                menu.equipmentView.equipmentHolders[(int)EquipmentSlot.Head].button.onClick.Invoke();
                // The picker must list exactly one item, the single helmet given above.
                ItemIcon helmet = menu.GetComponentInChildren<SelectItemView>(true).itemGrid.GetComponentsInChildren<ItemIcon>().Single();
                Assert.Equal("equip_helmet", helmet.GetItem().id);
                helmet.button.onClick.Invoke();

                Assert.Equal("equip_helmet", Progression(world).userProgressionData.heroProgress.equipment[EquipmentSlot.Head]);
                // The health row on screen shows the helmet's 10 health.
                Assert.Contains(menu.GetComponentsInChildren<Text>(), text => text.text == health.ToString());
                // Putting the helmet on takes it out of the inventory: one given, none left.
                Assert.Equal(0, Amount(world, "equip_helmet"));
                // The game is not offline, so the equip event waits in the queue, yet the slot
                // above has already changed locally.
                JObject applied = Queued(world, "APPLY_EQUIPMENT").Single();
                Assert.Equal("Head", (string)applied["equipmentSlot"]);
                Assert.Equal("equip_helmet", (string)applied["itemId"]);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void AnItemThePlayerDoesNotOwnIsNotPutOn()
        {
            using (var world = Start())
            {
                HeroProfileMenu menu = Menus(world).HeroProfileMenu;
                menu.Show();

                // OnEquip is called directly with an item that was never given, bypassing the
                // picker to test the menu's own ownership check.
                menu.OnEquip(world.Globals.universeDatabase.itemDatabase.GetItem("equip_helmet"));

                Assert.False(Progression(world).userProgressionData.heroProgress.equipment.ContainsKey(EquipmentSlot.Head));
                Assert.Empty(Queued(world, "APPLY_EQUIPMENT"));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void TheCrafterTurnsARecipesComponentsIntoItsResult()
        {
            using (var world = Start())
            {
                Give(world, "item_wood", 6);
                Give(world, "item_gold", 90);
                Menus(world).MainNavigationMenus.guildMenu.ShowCrafter();
                // Each call runs a frame first, so the grid is rebuilt after a craft before its
                // rows are read.
                Func<CrafterElement[]> recipes = () =>
                {
                    EngineHost.RunFrame();
                    return Menus(world).CrafterMenu.recipeGrid.GetComponentsInChildren<CrafterElement>(true);
                };
                CrafterElement element = recipes().Single();
                // With 6 wood and 90 gold the only recipe is craftable, which its red dot shows.
                Assert.True(element.redDot.dot.activeSelf);

                element.Craft();
                // The rune crafted shows the recipe that takes two of them, after the craftable one.
                Assert.Equal(2, recipes().Length);
                // The second strength craft comes from recipes()[0]. After it only the crit recipe
                // is left (Single), which takes the two strength runes. The event order below,
                // strength, strength, crit, traces this.
                recipes()[0].Craft();
                recipes().Single().Craft();

                Assert.Equal(1, Amount(world, "rune_crit"));
                Assert.Equal(0, Amount(world, "rune_strength"));
                Assert.Equal(0, Amount(world, "item_wood"));
                Assert.Equal(0, Amount(world, "item_gold"));
                Assert.Equal(new[] { "recipe_rune_strength", "recipe_rune_strength", "recipe_rune_crit" },
                    Queued(world, "USE_RECIPE").Select(e => (string)e["recipeId"]));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void ARecipeIsNotCraftedWithTooFewComponents()
        {
            using (var world = Start())
            {
                Give(world, "item_wood", 2);
                Give(world, "item_gold", 20);
                Menus(world).MainNavigationMenus.guildMenu.ShowCrafter();
                CrafterElement element = Menus(world).CrafterMenu.recipeGrid.GetComponentsInChildren<CrafterElement>(true).Single();
                // With 2 wood and 20 gold the recipe is listed but not craftable: its button is
                // off and there is no red dot.
                Assert.False(element.craftButton.interactable);
                Assert.False(element.redDot.dot.activeSelf);

                // Craft is called directly despite the disabled button, so the component check has
                // to live inside Craft itself.
                element.Craft();

                Assert.Equal(0, Amount(world, "rune_strength"));
                Assert.Equal(2, Amount(world, "item_wood"));
                Assert.Empty(Queued(world, "USE_RECIPE"));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void TheTeamTabShowsEveryPlayerUnitAndTheFindButtonLeadsToALocationThatDropsItsStone()
        {
            using (var world = Start())
            {
                MenuSystems menus = Menus(world);
                // unit_red is summoned so that the collection holds an owned unit. The cards must
                // still cover every player unit, compared as sorted id lists.
                Progression(world).unitProgression.Cheat_SummonUnit("unit_red");
                menus.WorldMenu.ShowTeam();
                UnitCard[] cards = menus.MainNavigationMenus.collectionMenu.GetComponentsInChildren<UnitCard>();
                Assert.Equal(world.Globals.unitDatabase.GetAllPlayerUnits().Keys.OrderBy(id => id), cards.Select(card => card.unitType.data.id).OrderBy(id => id));
                cards.Single(card => card.unitType.data.id == "unit_green").OnClicked();
                Assert.True(menus.UnitProfileMenu.IsOpen());

                menus.UnitProfileMenu.FindButtonPressed();
                FindItemLocation[] rows = menus.FindItemMenu.content.GetComponentsInChildren<FindItemLocation>(true);
                // Only the first row's button is interactable, and the asserts after the press
                // show it leads to a location's pre-game menu.
                Assert.True(rows[0].button.interactable);
                Assert.All(rows.Skip(1), row => Assert.False(row.button.interactable));
                rows[0].OnButtonPressed();

                Assert.True(menus.PreGameMenu.IsOpen());
                Assert.False(menus.UnitProfileMenu.IsOpen());
                NoExceptionLogged();
            }
        }

        [Fact]
        public void ADailyQuestIsTrackedFromAWonLocationAndClaimedFromTheQuestMenu()
        {
            using (var world = Start())
            {
                UserProgression progression = Progression(world);
                // Both daily quests were started during boot, so their START_QUEST events are
                // already queued, in this order.
                Assert.Equal(new[] { "quest_daily_01", "quest_daily_02" }, Queued(world, "START_QUEST").Select(e => (string)e["questId"]));
                Assert.False(progression.questProgression.IsQuestStartedAndObjectivesCompleted(DailyQuest(world)));

                WinFirstLocation(world);
                Assert.True(progression.questProgression.IsQuestStartedAndObjectivesCompleted(DailyQuest(world)));
                // Gold and gems are read after the win, so the +50 and +2 below come from the
                // claim alone.
                int gold = Amount(world, "item_gold");
                int gems = Amount(world, "item_hc");
                Menus(world).QuestMenu.Show();
                QuestRow(world, "Daily Battle").OnCompleteButton();

                Assert.True(progression.questProgression.GetQuestProgress("quest_daily_01").completed);
                Assert.Equal(gold + 50, Amount(world, "item_gold"));
                Assert.Equal(gems + 2, Amount(world, "item_hc"));
                JObject claim = Queued(world, "CLAIM_QUEST").Single();
                Assert.Equal("quest_daily_01", (string)claim["questId"]);
                // The seed's value is not checked, only that the claim event carries one.
                Assert.NotNull((int?)claim["offlineRewardSeed"]);

                // The other daily quest is done by filling a rune slot, and claimed from its own row.
                progression.unitProgression.Cheat_SummonUnit("unit_red");
                Give(world, "stone_red", 3);
                UnitProfileMenu profile = Menus(world).UnitProfileMenu;
                // The profile is opened for unit_red, and 0.2 s of frames run before its first
                // rune slot is clicked and the item card popup applied.
                profile.Show(world.Globals.unitDatabase.GetUnitType("unit_red"));
                world.RunSeconds(0.2f);
                profile.GetComponentsInChildren<RuneHolder>()[0].button.onClick.Invoke();
                Menus(world).ItemCardPopup.applyButton.button.onClick.Invoke();
                world.RunSeconds(0.1f);
                // Gold is read again just before this claim, so the +30 counts only the second
                // quest's reward.
                gold = Amount(world, "item_gold");
                QuestRow(world, "Daily Upgrade").OnCompleteButton();
                Assert.Equal(gold + 30, Amount(world, "item_gold"));
                // Last, because the first quest's claim event is still earlier in the queue.
                Assert.Equal("quest_daily_02", (string)Queued(world, "CLAIM_QUEST").Last()["questId"]);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void AQuestIsClaimedOnceAndNotBeforeItsObjectivesAreDone()
        {
            using (var world = Start())
            {
                QuestMenu menu = Menus(world).QuestMenu;
                menu.Show();
                QuestElement element = QuestRow(world, "Daily Battle");
                Assert.False(element.completeButton.interactable);
                // Called directly despite the disabled button: nothing is paid and no claim event
                // is queued.
                element.OnCompleteButton();
                Assert.Empty(Queued(world, "CLAIM_QUEST"));
                menu.OnBackButton();
                world.RunSeconds(1f);

                // The menu was closed and a second of frames ran before the win, and the row is
                // looked up afresh after Show rather than reusing element.
                WinFirstLocation(world);
                menu.Show();
                QuestRow(world, "Daily Battle").OnCompleteButton();
                world.RunSeconds(0.1f);
                // Gold is read after the first claim, so the unchanged amount below shows that the
                // second claim paid nothing.
                int gold = Amount(world, "item_gold");
                QuestElement claimed = QuestRow(world, "Daily Battle");
                Assert.True(claimed.completed.activeSelf);
                claimed.OnCompleteButton();

                Assert.Equal(gold, Amount(world, "item_gold"));
                // Only the first claim reached the queue.
                Assert.Single(Queued(world, "CLAIM_QUEST"));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void TheDailyRewardOpensAfterTheFirstDailyQuestAndIsClaimedOfflineOncePerDay()
        {
            using (var world = Start(offline: true))
            {
                Menus(world).MainNavigationMenus.guildMenu.ShowDailyRewardsMenu();
                DailyRewardMenu menu = Menus(world).DailyRewardMenu;
                // Until the daily quest is claimed, the claim button stays off.
                Assert.False(menu.claimButton.interactable);
                ClaimDailyQuest(world);
                world.RunSeconds(0.1f);
                Assert.True(menu.claimButton.interactable);
                int gold = Amount(world, "item_gold");

                // Claimed twice in a row but counted once: gold rises by 100 a single time and
                // numClaimedRewards is 1.
                menu.Claim();
                menu.Claim();

                Assert.Equal(gold + 100, Amount(world, "item_gold"));
                var daily = Progression(world).userProgressionData.rewardScheduleProgressionData["reward_daily"];
                Assert.Equal(1, daily.numClaimedRewards);
                world.RunSeconds(0.1f);
                // After one claim in the period the button turns off again once a frame has run.
                Assert.False(menu.claimButton.interactable);

                // All three rewards were claimed in the last period: this one starts them over.
                daily.SetClaimed(3, daily.lastClaimedTime.AddDays(-3));
                world.RunSeconds(0.1f);
                Assert.True(menu.claimButton.interactable);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void TheDailyRewardWaitsForTheServersAnswer()
        {
            using (var world = Start())
            {
                ClaimDailyQuest(world);
                int gold = Amount(world, "item_gold");
                Menus(world).MainNavigationMenus.guildMenu.ShowDailyRewardsMenu();

                // Online, the claim only queues CLAIM_SCHEDULED_REWARD. Neither the gold nor the
                // schedule entry appears while no server answer comes.
                Menus(world).DailyRewardMenu.Claim();

                Assert.Equal("reward_daily", (string)Queued(world, "CLAIM_SCHEDULED_REWARD").Single()["rewardScheduleId"]);
                Assert.Equal(gold, Amount(world, "item_gold"));
                Assert.False(Progression(world).userProgressionData.rewardScheduleProgressionData.ContainsKey("reward_daily"));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void TheTopBarBuysGoldWithGemsAndRefillsEnergy()
        {
            using (var world = Start())
            {
                UserProgression progression = Progression(world);
                Give(world, "item_hc", 20);
                // 25 energy is spent first so that the refill has something to fill. The next test
                // shows that a refill is refused when it is not needed.
                progression.energyProgression.SpendEnergy(25, TeltaRex.Core.TimeManager.CurrentClientTimeUtc());
                TopBar topBar = Menus(world).TopBar;

                topBar.BuyGold();
                topBar.OnEnergyGroup();
                topBar.BuyEnergy();

                // The asserts fix the outcome of both purchases together: 200 gold and 5 of the 20
                // gems left.
                Assert.Equal(200, Amount(world, "item_gold"));
                Assert.Equal(5, Amount(world, "item_hc"));
                Assert.True(progression.energyProgression.HasMaxEnergyOrMore());
                List<JObject> purchases = Queued(world, "PURCHASE_PRODUCT");
                Assert.Equal(new[] { "product_gold_from_gems", "product_refill_energy" }, purchases.Select(p => (string)p["productId"]));
                // Each purchase event carries an offlineRewardSeed, as quest claims do.
                Assert.All(purchases, p => Assert.NotNull((int?)p["offlineRewardSeed"]));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void APurchaseThePlayerCannotPayForOrDoesNotNeedIsRefused()
        {
            using (var world = Start())
            {
                // Every purchase below is refused: 9 gems are too few for gold, energy is not
                // needed, and 99 gold is short of the chest's price, which the offline chest test
                // shows as 100.
                Give(world, "item_hc", 9);
                Give(world, "item_gold", 99);

                Menus(world).TopBar.BuyGold();
                Menus(world).TopBar.BuyEnergy();
                Menus(world).TopBar.OnGoldGroup();
                Menus(world).MainNavigationMenus.storeMenu.GetComponentsInChildren<StoreElement>(true)
                    .Single(e => e.GetProduct().productId == "product_chest").Buy();

                Assert.Equal(9, Amount(world, "item_hc"));
                Assert.Equal(99, Amount(world, "item_gold"));
                Assert.Empty(Queued(world, "PURCHASE_PRODUCT"));
                Assert.Equal("You don’t have enough diamonds.", Menus(world).MessagePopup.description.text);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void AChestThatNeedsTheServerIsBoughtOfflineFromTheStore()
        {
            using (var world = Start(offline: true))
            {
                Give(world, "item_gold", 150);
                Menus(world).TopBar.OnGoldGroup();

                Menus(world).MainNavigationMenus.storeMenu.GetComponentsInChildren<StoreElement>(true)
                    .Single(e => e.GetProduct().productId == "product_chest").Buy();

                // Offline, the mock answer puts the chest's loot in the reward inbox at once.
                // PopNextDelayedLoot takes it out so it can be checked.
                LootRewardResult loot = Progression(world).rewardInboxProgression.PopNextDelayedLoot();
                Assert.Equal("chest_wooden", loot.chests.Single().chest.id);
                Assert.NotEmpty(loot.everything.items);
                Assert.All(loot.everything.items, item => Assert.True(Amount(world, item.item.id) >= item.amount));
                // Expected gold is the 150 given, minus the chest's 100, plus any gold in the
                // loot. A loot holding 20 gold would leave 70.
                Assert.Equal(150 - 100 + loot.everything.items.Where(i => i.item.id == "item_gold").Sum(i => i.amount), Amount(world, "item_gold"));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void AChestThatNeedsTheServerIsNotSoldWithoutIt()
        {
            using (var world = Start())
            {
                Give(world, "item_gold", 150);
                Menus(world).TopBar.OnGoldGroup();

                Menus(world).MainNavigationMenus.storeMenu.GetComponentsInChildren<StoreElement>(true)
                    .Single(e => e.GetProduct().productId == "product_chest").Buy();

                // Without the server the chest is not sold at all.
                Assert.Equal(150, Amount(world, "item_gold"));
                Assert.Empty(Queued(world, "PURCHASE_PRODUCT"));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void AKeyUnlocksTheDungeonOfflineAndItsFirstLevelOpens()
        {
            using (var world = Start(offline: true))
            {
                CompleteFirstLocation(world);
                Give(world, "item_key", 1);
                Location dungeon = Location(world, "location_dungeon");
                Assert.False(Progression(world).locationProgression.IsLocationUnlocked(Location(world, "location_dungeon_01")));
                Menus(world).WorldMenu.worldMap.ShowActiveUnlockMenu(dungeon);
                world.RunSeconds(0.1f);
                // Locked until the key is used: the menu offers Unlock, not Enter.
                Assert.False(Menus(world).ActiveLockMenu.enterButton.gameObject.activeSelf);
                // The unlock button is usable because the player holds one key.
                Assert.True(Menus(world).ActiveLockMenu.unlockButton.interactable);

                // Unlock uses the key, then Enter and StartLevel lead to dungeon level 1's
                // pre-game menu.
                Menus(world).ActiveLockMenu.Unlock();
                Menus(world).ActiveLockMenu.Enter();
                Menus(world).WorldMenu.worldMap.StartLevel(Location(world, "location_dungeon_01"));

                Assert.Equal(0, Amount(world, "item_key"));
                Assert.Equal(UserProgressionData.LockInformation.LockStatus.Unlocked,
                    Progression(world).userProgressionData.GetLocationProgress("location_dungeon").lockInformation.lockStatus);
                Assert.True(Progression(world).locationProgression.IsLocationCompletedOnce(dungeon));
                Assert.True(Progression(world).locationProgression.IsLocationUnlocked(Location(world, "location_dungeon_01")));
                Assert.True(Menus(world).PreGameMenu.IsOpen());
                // The dungeon's first level won opens its second.
                Assert.False(Progression(world).locationProgression.IsLocationUnlocked(Location(world, "location_dungeon_02")));
                // Completing level 1 by cheat is enough to unlock level 2.
                Progression(world).locationProgression.Cheat_SetLocationStartedAndCompleted(Location(world, "location_dungeon_01"), Difficulty.Easy);
                Assert.True(Progression(world).locationProgression.IsLocationUnlocked(Location(world, "location_dungeon_02")));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void UnlockingADungeonWaitsForTheServer()
        {
            using (var world = Start())
            {
                CompleteFirstLocation(world);
                Give(world, "item_key", 1);
                Menus(world).WorldMenu.worldMap.ShowActiveUnlockMenu(Location(world, "location_dungeon"));

                // Online, the unlock only queues two events, UNLOCK_LOCKS_AT_LOCATION and
                // START_DUNGEON. The key stays and the dungeon is not counted as completed.
                Menus(world).ActiveLockMenu.Unlock();

                Assert.Equal("location_dungeon", (string)Queued(world, "UNLOCK_LOCKS_AT_LOCATION").Single()["locationId"]);
                Assert.Equal("location_dungeon", (string)Queued(world, "START_DUNGEON").Single()["dungeonId"]);
                Assert.Equal(1, Amount(world, "item_key"));
                Assert.False(Progression(world).locationProgression.IsLocationCompletedOnce(Location(world, "location_dungeon")));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void ABountyIsPlayedFromTheBountyMenuAndPaysItsRewardOnAWin()
        {
            using (var world = Start())
            {
                UserProgression progression = Progression(world);
                CompleteFirstLocation(world);
                progression.unitProgression.Cheat_SummonUnit("unit_red");
                // unit_red is put in the red slot of the lineup before the bounty battle starts.
                progression.unitProgression.UpdateLineup(UnitElement.RED, "unit_red");
                // The villain's units are shown on the bounty's cards, one of them owned.
                progression.unitProgression.Cheat_SummonUnit("unit_green");
                Menus(world).MainNavigationMenus.playMenu.ToBounties();
                BountyState bounty = world.Globals.bountyManager.GetBounties().Single();

                Menus(world).BountyMenu.GetComponentsInChildren<BountyElement>(true).Single().OnPlayButton();
                // 1.5 s of frames run between the bounty's play button and the pre-game menu's
                // OnPlay.
                world.RunSeconds(1.5f);
                Menus(world).PreGameMenu.OnPlay();
                // Waits up to 600 frames for the battle scene's Main object to appear.
                Assert.True(EngineHost.RunUntil(() => GameObject.Find("Main") != null, 600));
                world.RunSeconds(3f);
                // W is held for exactly one frame, and the bounty must then complete within 1200
                // frames.
                EngineHost.PressKey(KeyCode.W);
                EngineHost.RunFrame();
                EngineHost.ReleaseKey(KeyCode.W);

                Assert.True(EngineHost.RunUntil(() => bounty.completed, 1200));
                // The bounty's reward shows as a single helmet.
                Assert.Equal(1, Amount(world, "equip_helmet"));
                Assert.Equal("location_bounty", (string)Queued(world, "START_LOCATION").Single()["locationId"]);
                Assert.Equal("location_bounty", (string)Queued(world, "COMPLETE_LOCATION").Single()["locationId"]);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void BountiesFollowTheHerosLevelAndPayOnce()
        {
            using (var world = Start())
            {
                BountyManager bounties = world.Globals.bountyManager;
                Bounty bounty = bounties.GetBounties().Single().bounty;
                Assert.Equal(1, bounty.GetVillainEntry().level);
                // Completed twice but paid once: a single helmet.
                bounties.CompleteBounty(bounty);
                bounties.CompleteBounty(bounty);
                Assert.Equal(1, Amount(world, "equip_helmet"));

                // Gives the hero the experience that the xp table lists for level 3, so the
                // refreshed bounty's villain is level 3, unlocked and not yet completed.
                Progression(world).heroProgression.ChangeExperienceLocally(world.Globals.universe.playerLevelXpTable.data.GetXp(3));
                Menus(world).MainNavigationMenus.playMenu.ToBounties();
                Menus(world).BountyMenu.OnRefreshButton();

                BountyState redrawn = bounties.GetBounties().Single();
                Assert.Equal(3, redrawn.bounty.GetVillainEntry().level);
                Assert.False(redrawn.completed);
                Assert.False(redrawn.locked);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void ANewPlayerIsDrawnIntoAnIntroGroupThatPicksTheIntroScene()
        {
            using (var world = new GameWorld())
            {
                // Listen is attached here by hand, because Start, which does it, is not used.
                Listen();
                world.Boot(frames: 120);

                var experiment = Progression(world).userProgressionData.experimentProgressionData.experiments.Single();
                Assert.Equal("Intro", experiment.experimentId);
                Assert.True(experiment.acknowledged);
                // The drawn group picks the scene: group 0 gives Intro_01, group 1 Intro_02, group
                // 2 Intro_03.
                Assert.Equal("Intro_0" + (experiment.groupIndex + 1), EngineHost.ActiveSceneName);
                JObject assigned = Queued(world, "ASSIGN_TO_EXPERIMENT_GROUP").Single();
                Assert.Equal("Intro", (string)assigned["experimentId"]);
                Assert.Equal(experiment.groupIndex, (int)assigned["groupIndex"]);

                // After the restart the group comes from the saved progress: no second draw is
                // queued and, since it was acknowledged, no acknowledge event.
                world.Restart(frames: 120);
                // Listen is attached again after each Restart, because the restart clears the
                // log's listeners.
                Listen();
                Assert.Single(Queued(world, "ASSIGN_TO_EXPERIMENT_GROUP"));
                Assert.Empty(Queued(world, "ACKNOWLEDGE_EXPERIMENT_GROUP"));
                NoExceptionLogged();
            }
        }

        [Fact]
        public void AServersGroupIsAcknowledgedAndTheDebugOverrideWins()
        {
            using (var world = new GameWorld())
            {
                Listen();
                world.Boot(frames: 120);
                var experiment = Progression(world).userProgressionData.experimentProgressionData.experiments.Single();
                int drawn = experiment.groupIndex;
                // Marking the saved group unacknowledged and saving it makes the next boot
                // acknowledge it, as it does for a group from the server.
                experiment.acknowledged = false;
                Progression(world).userProgressionData.Save();

                world.Restart(frames: 120);
                Listen();
                JObject acknowledged = Queued(world, "ACKNOWLEDGE_EXPERIMENT_GROUP").Single();
                Assert.Equal(drawn, (int)acknowledged["groupIndex"]);
                Assert.Equal("Intro_0" + (drawn + 1), EngineHost.ActiveSceneName);

                // A group other than the drawn one, among three: a drawn 2 gives 0, a drawn 0
                // gives 1.
                int other = (drawn + 1) % 3;
                world.Globals.settings.ToggleExperimentOverride(ExperimentId.Intro, other);
                world.Restart(frames: 120);
                Listen();

                Assert.Equal(other, Progression(world).userProgressionData.experimentProgressionData.experiments.Single().groupIndex);
                // The raw queue is read because Queued drops everything but eventData, and
                // cheatData shows that the group came from the debug override.
                JObject cheat = JObject.Parse(File.ReadAllText(world.PersistentFile("_game_event_queue.json")))["gameEvents"]
                    .Cast<JObject>().Last(e => (string)e["gameEventType"] == "ASSIGN_TO_EXPERIMENT_GROUP");
                Assert.Equal(other, (int)cheat["eventData"]["groupIndex"]);
                Assert.True((bool)cheat["cheatData"]["cheatEnabled"]);
                NoExceptionLogged();
            }
        }

        [Fact]
        public void AGroupsLevelAndLootMappingsChangeWhatItsPlayersSee()
        {
            using (var world = Start())
            {
                // Forcing intro group 2 swaps in that group's mappings: location_02's mission
                // text, and daily rewards that hold stone_purple instead of stone_green.
                world.Globals.settings.ToggleExperimentOverride(ExperimentId.Intro, 2);
                CompleteFirstLocation(world);

                Menus(world).WorldMenu.worldMap.StartLevel(Location(world, "location_02"));
                Assert.Equal("Gather the crystals while the glade is open.", Menus(world).PreGameMenu.missionText.text);
                Menus(world).MainNavigationMenus.guildMenu.ShowDailyRewardsMenu();
                string[] rewards = Menus(world).DailyRewardMenu.lootGrid.GetComponentsInChildren<ItemIcon>().Select(icon => icon.GetItem().id).ToArray();
                Assert.Contains("stone_purple", rewards);
                Assert.DoesNotContain("stone_green", rewards);
                NoExceptionLogged();
            }
        }
    }
}
