/*
 * Runs the chest-opening presentation that follows a level result: chests are laid out on a wheel,
 * opened one at a time, and each reward item is shown with its own count-up. Show resets the
 * previous run, lays out slots, spawns one chest per result chest (or a single default chest for
 * loose items), prebuilds a pool of icons and item infos, opens the modal and starts the
 * LootSequence coroutine. LootSequence waits for a tap, then either opens the front chest and
 * spawns its items by category, or swaps it for its upgraded chest and waits again; HideSequence
 * then closes the menu or restarts it. The rewardedItems map is shared by the item steps so that
 * counters start from the owned amount minus what is still to be shown. Taps count as clicks while
 * a click is awaited and otherwise start fast-forward, which snaps tweens and speeds animators
 * until the next Stop.
 */
#pragma warning disable 414, 649, 168

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TeltaRex.Core.Logging;
using landetor.Common;
using landetor.Content;
using landetor.Scripts;

namespace landetor.Menu
{
    /// <summary>
    /// Part of the chest opening sequence. See <seealso cref="LevelResultsMenu"/>
    /// </summary>
    public class LootOpeningMenu : IModal
    {
        /// <summary>
        /// Each item icon starts at lootSource and tweens to lootTarget; pooled icons and item
        /// infos are parented under lootTarget, whose children Show destroys on each run.
        /// </summary>
        public Transform lootSource;
        public Transform lootTarget;
        public Transform chestContainer;
        /// <summary>
        /// Centre and base scale of the chest wheel in InitTransforms; upgradeChestTransform only
        /// gives the scale an upgraded chest grows to before shrinking back to the front-slot
        /// scale.
        /// </summary>
        public Transform focusedChestTransform;
        public Transform upgradeChestTransform;
        public GameObject itemInfoPrefab;
        public Text chestTierText;
        public Text chestRarityText;
        public GameObject clickToOpenText;
        /// <summary>
        /// Seconds of waiting in WaitForUserClick before clickToOpenText is switched on.
        /// </summary>
        public float clickToOpenTextDelay;
        public GameObject upgradeEffectPrefab;
        public GameObject unitCardRoot;
        public GameObject unitCardPrefab;
        public Button skipButton;
        public Button restartButton;
        public Button introSkipButton;
        /// <summary>
        /// Shows the count-up for currency items; CountUnitShards hides it and, once a unit is
        /// summoned, turns it back on.
        /// </summary>
        public ItemAmountCounter currencyCounter;
        public Effects menuEffects;
        public Button debugButton;

        [Header("Timing")]
        public float chestUpgradeDelay;
        public float chestInOutDuration = 0.5f;
        /// <summary>
        /// Item steps wait this value minus a fixed second in the middle pause; with the default
        /// 1.6 that pause is 0.6 s.
        /// </summary>
        public float itemShowDuration = 1.6f;
        /// <summary>
        /// CountUnitShards uses this value minus one second for its middle pause.
        /// </summary>
        public float shardToSummonShowDuration = 0.6f;
        public float shardShowDuration = 2;
        /// <summary>
        /// Added to the middle pause in AnimateLoot, which waits itemShowDuration - 0.25 +
        /// itemShowOverlap (1.7 s with the defaults).
        /// </summary>
        public float itemShowOverlap = 0.35f;
        public float timeBeforeUnit = 1f;
        /// <summary>
        /// Rate of the shard count-up in CountUnitShards: amount / shardsPerSecond capped at 2 s,
        /// so 3 shards at 2 per second take 1.5 s and 10 shards take 2 s.
        /// </summary>
        public float shardsPerSecond = 2;
        public float timeToKeepUnit = 1.25f;
        /// <summary>
        /// Punch applied to the front chest each time SpawnItem shows an item.
        /// </summary>
        public Vector3 chestScalePunchMagnitude;
        public float chestScalePunchDuration;

        /// <summary>
        /// One Chester per displayed chest in display order; the entry at currentChest is the front
        /// one, and an upgrade overwrites that entry in place. Replaced chests are only deactivated
        /// and stay in replacedChests until the next SpawnChests destroys them.
        /// </summary>
        private readonly List<Chester> chests = new List<Chester>();
        private readonly List<Chester> replacedChests = new List<Chester>();
        /// <summary>
        /// Animator trigger names hashed once so the SetTrigger calls avoid string lookups.
        /// </summary>
        private readonly int clickedHash = Animator.StringToHash("Clicked");
        private readonly int upgradeHash = Animator.StringToHash("Upgrade");
        private readonly int disappearHash = Animator.StringToHash("Disappear");
        private readonly int lootPopUpHash = Animator.StringToHash("LootPopUp");
        private readonly int lootHideHash = Animator.StringToHash("LootHide");
        /// <summary>
        /// Item info objects of the item on display; RemoveCurrentLootObjects destroys them before
        /// the next item or chest.
        /// </summary>
        private readonly List<GameObject> currentLootObjects = new List<GameObject>();
        /// <summary>
        /// Item id to the amount of this reward not yet shown. Counters start at owned minus this
        /// amount: with 50 gold owned and stacks of 6 and 4, the first stack counts 40 to 46 and
        /// the second 46 to 50.
        /// </summary>
        private readonly Dictionary<string, int> rewardedItems = new Dictionary<string, int>();

        /// <summary>
        /// Slot layout built by InitTransforms; slot 0 is the front position every chest moves to
        /// when it is opened.
        /// </summary>
        private List<ChestTransform> chestTransforms;
        private Chester upgradeChest;
        private int currentChest;
        /// <summary>
        /// Set to Done when the sequence ends or is skipped, which is what IsDone reports;
        /// OnFastForward also checks for Init.
        /// </summary>
        private State state;
        private ItemDatabase itemDatabase;
        private MenuSetup menuSetup;
        private landetor.Game.Loot.LootRewardResult lootRewardResult;
        private VoidFunction onShowLootDone;
        private MenuSystems menuSystems;
        private Settings settings;
        private landetor.UserProgress.UserProgression userProgression;
        private StandardItems standardItems;
        private Unlocks unlocks;
        private FastForwardController fastForwardController;

        /// <summary>
        /// While true, a tap sets userClicked instead of starting fast-forward.
        /// </summary>
        private bool waitForClick;
        private bool userClicked;
        /// <summary>
        /// Holds CountUnitShards until OnSummonButton clears it.
        /// </summary>
        private bool waitForSummon;
        /// <summary>
        /// Toggled by OnDebugBreak; while set, DebugSequence repeats its shard count-up.
        /// </summary>
        private bool debugBreak;
        /// <summary>
        /// Pools of prebuilt objects for one run, handed out in order by the next-free indices and
        /// never returned; PrebuildLootPrefabs rebuilds them on each Show.
        /// </summary>
        private List<ItemInfo> itemInfoPool;
        private int nextFreeItemInItemInfoPool;
        private List<ItemIcon> itemIconPool;
        private int nextFreeItemInItemIconPool;

        /// <summary>
        /// Inputs of the last Show, replayed when a cheat-mode restart reaches HideSequence.
        /// </summary>
        private landetor.Game.Loot.LootRewardResult savedLootRewardResult;
        private VoidFunction savedOnShowLootDone;
        /// <summary>
        /// Set by OnRestart and read once by HideSequence, which clears it.
        /// </summary>
        private bool forcedRestart;

        /// <summary>
        /// Hands out the next pooled item info and activates it; SpawnItem takes one per shown
        /// item, matching the pool size counted in PrebuildLootPrefabs.
        /// </summary>
        private ItemInfo GetNewItemInfo()
        {
            ItemInfo itemInfo = itemInfoPool[nextFreeItemInItemInfoPool++];
            itemInfo.gameObject.SetActive(true);
            return itemInfo;
        }

        /// <summary>
        /// Same as GetNewItemInfo for icons; the icons were already initialised for their item by
        /// PreInitItemIcons, so the index order must match the spawn order.
        /// </summary>
        private ItemIcon GetNewItemIcon()
        {
            ItemIcon itemIcon = itemIconPool[nextFreeItemInItemIconPool++];
            itemIcon.gameObject.SetActive(true);
            return itemIcon;
        }

        /// <summary>
        /// Stores the services and creates the fastForwardController; MoveTo, ScaleTo and every
        /// skippable wait use that controller, so Init has to run before Show.
        /// </summary>
        public void Init(MenuSystems menuSystems, Settings settings, landetor.UserProgress.UserProgression userProgression,
            ItemDatabase itemDatabase, MenuSetup menuSetup, StandardItems standardItems, Unlocks unlocks)
        {
            this.menuSystems = menuSystems;
            this.settings = settings;
            this.userProgression = userProgression;
            this.itemDatabase = itemDatabase;
            this.menuSetup = menuSetup;
            this.standardItems = standardItems;
            this.unlocks = unlocks;

            // Starts hidden; the modal manager shows the menu from Show.
            gameObject.SetActive(false);

            skipButton.gameObject.SetActive(false);
            restartButton.gameObject.SetActive(false);
            introSkipButton.gameObject.SetActive(false);

            // OnFastForward runs when fast-forward starts and OnFastForwardStopped when it ends.
            fastForwardController = new FastForwardController(OnFastForward, OnFastForwardStopped);
        }

        /// <summary>
        /// While fast-forwarding the object is placed at the target at once; otherwise iTween moves
        /// it over the given time.
        /// </summary>
        void MoveTo(GameObject gameObject, Vector3 to, float time)
        {
            if (fastForwardController.ShouldFastForward())
            {
                gameObject.transform.position = to;
            }
            else
            {
                iTween.MoveTo(gameObject, to, time);
            }
        }

        void ScaleTo(GameObject gameObject, Vector3 to, float time)
        {
            if (fastForwardController.ShouldFastForward())
            {
                gameObject.transform.localScale = to;
            }
            else
            {
                iTween.ScaleTo(gameObject, to, time);
            }
        }

        /// <summary>
        /// Completes running iTween tweens and sets child animators to 100 times speed. Once past
        /// Init, animators of chests other than the front one are skipped and keep their speed.
        /// </summary>
        private void OnFastForward()
        {
            iTween.Complete();
            Animator[] animators = gameObject.GetComponentsInChildren<Animator>();
            for (int i = 0; i < animators.Length; i++)
            {
                var animator = animators[i];
                bool animatorIsAboutToBeDeleted = false;
                for (int j = 0; j < chests.Count; j++)
                {
                    // Only chests[currentChest] is exempt, so during an upgrade the old front
                    // chest and the new upgrade chest are both treated as the front by index.
                    if (state != State.Init && chests[j].animator == animator && j != currentChest)
                    {
                        // there are two animators on the chestUpgradeScene
                        animatorIsAboutToBeDeleted = true;
                        break;
                    }
                }
                if (animatorIsAboutToBeDeleted == false)
                {
                    animators[i].speed = 100;
                }
            }
        }

        /// <summary>
        /// Returns every child animator to normal speed, including those OnFastForward skipped.
        /// </summary>
        private void OnFastForwardStopped()
        {
            Animator[] animators = gameObject.GetComponentsInChildren<Animator>();
            for (int i = 0; i < animators.Length; i++)
            {
                animators[i].speed = 1;
            }
        }

        /// <summary>
        /// Builds one slot per chest on an ellipse around the focused chest. Slot 0 sits at angle
        /// 0; later slots alternate sides with growing steps, so angles go 0, +1, -1, +2, -2 ticks.
        /// An even count uses at least 4 ticks per turn and an odd count at least 5.
        /// </summary>
        public void InitTransforms(int numChests)
        {
            chestTransforms = new List<ChestTransform>(numChests);

            int wheelEntries;
            if (numChests % 2 == 0)
            {
                wheelEntries = Math.Max(4, numChests);
            }
            else
            {
                wheelEntries = Math.Max(5, numChests);
            }
            // For 2 chests: 4 ticks of π/2, so slot 1 lies at π/2, a quarter turn from the front.
            float radiansPerTick = (float)(Math.PI * 2f) / (float)wheelEntries;

            float radius = 2f;
            // The centre is pushed back by the radius; the front slot with offset (0, 6, 12) then
            // lands at focus position minus (0, 6, 13).
            Vector3 center = focusedChestTransform.position;
            center.z += radius;
            float radians = 0;
            for (int i = 0; i < numChests; i++)
            {
                float chestZPos = radius * 6f;
                var offset = new Vector3((float)Math.Sin(radians) * radius * 4, (float)Math.Cos(radians) * 3 * radius,
                    (float)Math.Cos(radians) * chestZPos);
                var chestTransform = new ChestTransform();

                // Perspective-like scale: the front slot (offset.z 12) gets 12/12 = 1, and a slot
                // at π/2 (offset.z 0) gets 12/24 = 0.5, halving its x offset and scale.
                float screenScale = (24f - chestZPos) / (24f - offset.z); // vector FOV/distance..
                offset.x *= screenScale;
                offset.y *= screenScale;
                // Only slots in the front half are pushed a further 25% along z, so the front
                // slot's 12 becomes 15.
                if (offset.z > 0)
                {
                    offset.z *= 1.25f;
                }
                chestTransform.position = center - offset;
                chestTransform.scale = focusedChestTransform.localScale;
                chestTransform.scale *= screenScale;
                chestTransforms.Add(chestTransform);

                // Even i steps forward by (i + 1) ticks and odd i back by (i + 1), giving 0 → 1 →
                // -1 → 2 → -2.
                if (i % 2 == 0)
                {
                    radians += radiansPerTick * (i + 1);
                }
                else
                {
                    radians -= radiansPerTick * (i + 1);
                }
            }
        }

        private void ResetRewardedItemCounts()
        {
            rewardedItems.Clear();
        }

        /// <summary>
        /// Sums amounts per item id over the whole reward, so repeated ids across chests add into
        /// one entry.
        /// </summary>
        private void GatherRewards(List<landetor.Game.Loot.ItemAmount> items)
        {
            foreach (var item in items)
            {
                if (rewardedItems.ContainsKey(item.item.id))
                {
                    rewardedItems[item.item.id] += item.amount;
                }
                else
                {
                    rewardedItems.Add(item.item.id, item.amount);
                }
            }
        }

        /// <summary>
        /// Returns 0 for an id that was never gathered.
        /// </summary>
        private int GetNumRewardedOfItem(string itemId)
        {
            int numRewarded = 0;
            rewardedItems.TryGetValue(itemId, out numRewarded);
            return numRewarded;
        }

        /// <summary>
        /// Lowers the pending amount once an item has been shown; ids not in the map are ignored.
        /// </summary>
        private void ConsumeRewardedItem(string itemId, int numToConsume)
        {
            if (rewardedItems.ContainsKey(itemId))
            {
                rewardedItems[itemId] -= numToConsume;
            }
        }

        private ItemInfo PrebuildItemInfo()
        {
            // Parented without keeping world position, so the prefab's local layout under
            // lootTarget is kept.
            ItemInfo itemInfo = RenderUtil.InstantiatePrefab<ItemInfo>(itemInfoPrefab);
            itemInfo.gameObject.transform.SetParent(lootTarget.transform, false);
            return itemInfo;
        }

        private ItemIcon PrebuildItemIcon()
        {
            // Uses the canvas sorting layer of this menu so the icon draws with the menu.
            ItemIcon itemIcon = RenderUtil.InstantiatePrefab<ItemIcon>(menuSetup.icon);
            itemIcon.gameObject.transform.SetParent(lootTarget.transform, false);
            itemIcon.gameObject.transform.position = new Vector3(0,0,0);
            RenderUtil.SetSortingLayer(itemIcon.transform, gameObject.GetComponent<Canvas>().sortingLayerID);
            return itemIcon;
        }

        /// <summary>
        /// Initialises consecutive pooled icons from currentIndex for the given items and returns
        /// the index after the last one, so calls can be chained.
        /// </summary>
        private int PreInitItemIcons(List<landetor.Game.Loot.ItemAmount> items, int currentIndex)
        {
            for (int i = 0; i < items.Count; i++)
            {
                Item item = itemDatabase.GetItem(items[i].item.id);
                // speedup by pass in item
                itemIconPool[currentIndex++].Init(item, menuSetup);
            }
            return currentIndex;
        }

        /// <summary>
        /// Counts every item across all chests, builds that many hidden icons and infos, then
        /// initialises icons in spawn order: shards, hard currency, gold, runes per chest. The
        /// counting order differs but the total is the same.
        /// </summary>
        private void PrebuildLootPrefabs()
        {
            nextFreeItemInItemIconPool = 0;
            nextFreeItemInItemInfoPool = 0;

            int totalCount = 0;
            for (int i=0; i<chests.Count; i++)
            {
                // Uses the loot at the end of each upgrade chain, because that is what will be
                // spawned for the chest.
                LootInChest openedLoot = GetOpenedLoot(chests[i]);
                totalCount += openedLoot.shardItems.Count;
                totalCount += openedLoot.goldItems.Count;
                totalCount += openedLoot.hardCurrencyItems.Count;
                totalCount += openedLoot.runeItems.Count;

            }

            itemIconPool = new List<ItemIcon>(totalCount);
            itemInfoPool = new List<ItemInfo>(totalCount);

            // Create all items while paused else the animation time will skip and the animation will mess up
            for (int i = 0; i < totalCount; i++)
            {
                var icon = PrebuildItemIcon();
                icon.gameObject.SetActive(false);
                itemIconPool.Add(icon);

                var itemInfo = PrebuildItemInfo();
                itemInfo.gameObject.SetActive(false);
                itemInfoPool.Add(itemInfo);
            }

            // This order must equal the order LootSequence spawns items, since GetNewItemIcon
            // hands icons out by index.
            int currentIndex = 0;
            for (int i = 0; i < chests.Count; i++)
            {
                LootInChest openedLoot = GetOpenedLoot(chests[i]);
                currentIndex = PreInitItemIcons(openedLoot.shardItems, currentIndex);
                currentIndex = PreInitItemIcons(openedLoot.hardCurrencyItems, currentIndex);
                currentIndex = PreInitItemIcons(openedLoot.goldItems, currentIndex);
                currentIndex = PreInitItemIcons(openedLoot.runeItems, currentIndex);
            }
        }

        /// <summary>
        /// Loot of the chest that is actually opened: the last chest of the upgrade chain.
        /// </summary>
        private LootInChest GetOpenedLoot(Chester chest)
        {
            if (chest.containedChest == null)
            {
                return chest.lootInChest;
            }
            landetor.Game.Loot.ChestResult finalChest = chest.containedChest;
            while (finalChest.upgradedChest != null)
            {
                finalChest = finalChest.upgradedChest;
            }
            return GatherLootInChest(finalChest.containedLoot, this.standardItems);
        }

        /// <summary>
        /// Order matters: the slots must exist before SpawnChests, because MakeChest indexes
        /// chestTransforms, and lootRewardResult must be stored before SpawnChests reads it.
        /// </summary>
        public void Show(landetor.Game.Loot.LootRewardResult lootRewardResult, VoidFunction onShowLootDone = null)
        {
            // Clean up potential leftovers from LevelResults
            RenderUtil.DestroyChildren(lootTarget);

            // Save for restart purposes
            savedLootRewardResult = lootRewardResult;
            savedOnShowLootDone = onShowLootDone;

            this.waitForClick = false;
            fastForwardController.Stop();
            // At least one slot, so the default reward chest built for loose items still has a
            // place.
            InitTransforms(Math.Max(lootRewardResult.chests.Count, 1));

            this.lootRewardResult = lootRewardResult;
            this.onShowLootDone = onShowLootDone;
            ResetRewardedItemCounts();

            // Pending amounts come from the whole reward, including items that DistributeOrLoot
            // later moves into chests.
            GatherRewards(lootRewardResult.everything.items);

            clickToOpenText.SetActive(false);
            SpawnChests();

            // Chests can exist even when the result has none, because DistributeOrLoot may add a
            // default reward chest. With no chest at all, the callback fires at once without
            // opening the modal.
            if (chests.Count > 0)
            {
                PrebuildLootPrefabs();

                state = State.Init;
                menuSystems.modalManager.Show(this, 2600, false, true, false);
                StartCoroutine(LootSequence());
            }
            else
            {
                state = State.Done;
                OnShowLootDone();
            }
            debugButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Cheat-mode buttons follow the setting every frame, and Escape runs the same skip as the
        /// skip button.
        /// </summary>
        public void Update()
        {
            skipButton.gameObject.SetActive(settings.IsCheatMode());
            restartButton.gameObject.SetActive(settings.IsCheatMode());

            if (Input.GetKeyDown(KeyCode.Escape) && settings.IsCheatMode())
            {
                OnSkip();
            }
        }

        /// <summary>
        /// Drives the whole run: a short intro, a tap, then a loop over the chests, and finally
        /// HideSequence.
        /// </summary>
        private IEnumerator LootSequence()
        {
            // Don't allow skipping this part; it happens too fast
            yield return null;

            fastForwardController.Stop();

            yield return new WaitForSecondsSkippable(1, fastForwardController);

            // Now wait until the player presses a button
            state = State.Wait;
            yield return StartCoroutine(WaitForUserClick());

            // currentChest only advances when a chest is opened; an upgrade overwrites the same
            // entry, so the loop comes back to that index with the upgraded chest until a chest
            // with no containedChest is reached.
            while (currentChest < chests.Count)
            {
                Chester chest = chests[currentChest];
                chestTierText.text = chest.text1;
                chestRarityText.text = chest.text2;

                bool chestUpgrade = (chest.containedChest != null);
                if (chestUpgrade == false)
                {
                    chest.animator.SetTrigger(clickedHash);

                    // Already fast-forwarding: speed up again right after the trigger so the
                    // opening animation also runs fast.
                    if (fastForwardController.ShouldFastForward())
                    {
                        OnFastForward();
                    }
                    yield return new WaitForSecondsSkippable(0.45f, fastForwardController);

                    // other item rewards that are not the unit fragments
                    yield return StartCoroutine(SpawnItems(chest.lootInChest.shardItems));
                    yield return StartCoroutine(SpawnItems(chest.lootInChest.hardCurrencyItems));
                    yield return StartCoroutine(SpawnItems(chest.lootInChest.goldItems));
                    yield return StartCoroutine(SpawnItems(chest.lootInChest.runeItems));

                    yield return null; //needed or the gui kills animation
                    fastForwardController.Stop();
                    // The index is advanced before AnimateChestOut, which triggers Disappear on
                    // chests[currentChest - 1].
                    currentChest++;

                    Chester previous = chests[currentChest - 1];
                    if (currentChest < chests.Count)
                    {
                        yield return null; //needed or the gui kills animation
                        fastForwardController.Stop();
                        AnimateChestsIn(currentChest);
                    }

                    RemoveCurrentLootObjects();
                    AnimateChestOut(previous.gameObject);
                }
                else
                {
                    // Remove some loot in case a chest upgrade is coming
                    RemoveCurrentLootObjects();
                    state = State.ChestUpgrade;
                    // The new chest's own containedChest is the next upgrade, so each pass goes
                    // down the chain by one step; text1 is null, so the tier text comes from the
                    // chest data.
                    upgradeChest = MakeChest(chest.containedChest.chest, null,
                        chest.containedChest.upgradedChest, chest.containedChest.containedLoot, currentChest);
                    // Starts at the front slot with zero scale and grows in ChestUpgradeSequence.
                    var position = chestTransforms[0].position;
                    var scale = Vector3.zero;
                    upgradeChest.gameObject.transform.position = position;
                    upgradeChest.gameObject.transform.localScale = scale;

                    yield return StartCoroutine(ChestUpgradeSequence());
                    yield return null; //needed or the gui kills animation
                    fastForwardController.Stop();
                    // After an upgrade the player must tap again before the upgraded chest opens.
                    yield return StartCoroutine(WaitForUserClick());
                }
            }
            yield return StartCoroutine(HideSequence());
        }

        /// <summary>
        /// Skipped while fast-forwarding. Otherwise it polls each frame until OnScreenPressed sets
        /// userClicked and shows the hint after clickToOpenTextDelay; one frame is always yielded
        /// at the end.
        /// </summary>
        private IEnumerator WaitForUserClick()
        {
            if (!fastForwardController.ShouldFastForward())
            {
                waitForClick = true;
                userClicked = false;

                float time = Time.time;
                while (userClicked == false)
                {
                    yield return null;
                    if (Time.time - time > clickToOpenTextDelay)
                    {
                        clickToOpenText.SetActive(true);
                    }
                }
                waitForClick = false;
                clickToOpenText.SetActive(false);
            }
            yield return null;
        }

        /// <summary>
        /// Plays Upgrade on the old chest, waits chestUpgradeDelay, then shows the new chest's
        /// texts, spawns the effect and grows the new chest to upgradeChestTransform scale. The old
        /// chest is hidden, kept in replacedChests and replaced in chests; the new chest then
        /// shrinks to the front-slot scale.
        /// </summary>
        private IEnumerator ChestUpgradeSequence()
        {
            chests[currentChest].animator.SetTrigger(upgradeHash);

            yield return new WaitForSecondsSkippable(chestUpgradeDelay, fastForwardController);

            chestTierText.text = upgradeChest.text1;
            chestRarityText.text = upgradeChest.text2;

            GameObject effect = Instantiate(upgradeEffectPrefab);
            effect.transform.SetParent(gameObject.transform, false);

            ScaleTo(upgradeChest.gameObject, upgradeChestTransform.localScale, chestInOutDuration);
            Chester previous = chests[currentChest];
            replacedChests.Add(previous);
            currentChest++;
            previous.gameObject.SetActive(false);
            currentChest--;
            // Same index as before, so LootSequence picks up the upgraded chest on its next pass.
            chests[currentChest] = upgradeChest;

            yield return new WaitForSecondsSkippable(chestInOutDuration, fastForwardController);

            ScaleTo(upgradeChest.gameObject, chestTransforms[0].scale, 0.5f);

            state = State.Wait;
        }

        /// <summary>
        /// Loose items in lootRewardResult.other go into a randomly chosen result chest, added to
        /// the loot at the end of its upgrade chain. With no result chests they become one default
        /// "reward" chest. This changes the result's loot lists in place.
        /// </summary>
        private void DistributeOrLoot()
        {
            if (lootRewardResult.other.items.Count > 0)
            {
                if (lootRewardResult.chests.Count > 0)
                {
                    foreach (landetor.Game.Loot.ItemAmount item in lootRewardResult.other.items)
                    {
                        int chestIndex = UnityEngine.Random.Range(0, lootRewardResult.chests.Count - 1);
                        landetor.Game.Loot.LootResult chestLoot = lootRewardResult.chests[chestIndex].GetFinalLoot();
                        if (chestLoot == null)
                        {
                            SPLogger.LogError("there is a chest in levelLoot without a lootresult, something is broken");
                        }
                        else
                        {
                            landetor.Game.Loot.ChestResult chestReward = lootRewardResult.chests[chestIndex];
                            // Walks to the last chest of the upgrade chain, whose loot is the one
                            // that gets opened.
                            for (; chestReward.upgradedChest != null; chestReward = chestReward.upgradedChest) {}

                            chestReward.GetFinalLoot().Add(item);
                        }
                    }
                }
                else
                {
                    AddChest("reward", null, lootRewardResult.other);
                }
            }
        }

        /// <summary>
        /// Destroys chests and replaced chests from an earlier run and resets the index; the loose
        /// items are distributed before any chest is made, so their loot is included when MakeChest
        /// sorts it.
        /// </summary>
        private void SpawnChests()
        {
            RemoveCurrentLootObjects();

            foreach (Chester chest in chests)
            {
                Destroy(chest.gameObject);
            }

            chests.Clear();
            currentChest = 0;

            foreach (Chester replacedChest in replacedChests)
            {
                Destroy(replacedChest.gameObject);
            }
            replacedChests.Clear();

            DistributeOrLoot();

            for (int i = 0; i < lootRewardResult.chests.Count; i++)
            {
                // Each result chest is shown as its first stage; its upgradedChest becomes
                // containedChest, which makes opening it start an upgrade.
                AddChest(null, lootRewardResult.chests[i].upgradedChest, lootRewardResult.chests[i].containedLoot);
            }

            if (chests.Count > 0)
            {
                chestTierText.text = chests[0].text1;
                chestRarityText.text = chests[0].text2;
            }
        }

        /// <summary>
        /// currentChest is 0 during SpawnChests, so whenever the result has chests, the result
        /// chest at index chests.Count supplies the prefab; only the loose-item case uses the
        /// default chest. The slot index is always chests.Count.
        /// </summary>
        private void AddChest(string text1, landetor.Game.Loot.ChestResult containedChest, landetor.Game.Loot.LootResult loot)
        {
            if (lootRewardResult.chests.Count > currentChest) // If this is false, then it's just a loot result.
            {
                int currentChestInstantiated = chests.Count;
                Chester newChest = MakeChest(lootRewardResult.chests[currentChestInstantiated].chest, text1,
                    containedChest, loot, currentChestInstantiated);
                chests.Add(newChest);
            }
            else
            {
                Chester newChest = MakeChest(menuSetup.defaultChest, text1, containedChest, loot, chests.Count);
                chests.Add(newChest);
            }
        }

        /// <summary>
        /// Display buckets in spawn order; runeItems also collects every item that is not a shard,
        /// gold or hard currency.
        /// </summary>
        class LootInChest
        {
            public readonly List<landetor.Game.Loot.ItemAmount> shardItems = new List<landetor.Game.Loot.ItemAmount>();
            public readonly List<landetor.Game.Loot.ItemAmount> hardCurrencyItems = new List<landetor.Game.Loot.ItemAmount>();
            public readonly List<landetor.Game.Loot.ItemAmount> goldItems = new List<landetor.Game.Loot.ItemAmount>();
            public readonly List<landetor.Game.Loot.ItemAmount> runeItems = new List<landetor.Game.Loot.ItemAmount>();
        }

        /// <summary>
        /// Null loot gives empty buckets. Creature stones become shards; currency splits into gold,
        /// hard currency or the rune bucket; runes, materials, equipment and unknown categories
        /// also go to the rune bucket, with unknown ones logged.
        /// </summary>
        private static LootInChest GatherLootInChest(landetor.Game.Loot.LootResult loot, StandardItems standardItems)
        {
            LootInChest lootInChest = new LootInChest();
            if (loot != null)
            {
                foreach (landetor.Game.Loot.ItemAmount item in loot.items)
                {
                    switch (item.item.category)
                    {
                        case ItemCategory.CreatureStone:
                            lootInChest.shardItems.Add(item);
                            break;

                        case ItemCategory.Currency:
                            if (item.item.id == standardItems.goldItem.id)
                            {
                                lootInChest.goldItems.Add(item);
                            }
                            else if (item.item.id == standardItems.hcItem.id)
                            {
                                lootInChest.hardCurrencyItems.Add(item);
                            }
                            else
                            {
                                //following rule of regular chest opening, only know HC and Gold as currency
                                lootInChest.runeItems.Add(item);
                            }
                            break;

                        case ItemCategory.Rune:
                            lootInChest.runeItems.Add(item);
                            break;

                        case ItemCategory.Materials:
                            lootInChest.runeItems.Add(item);
                            break;

                        case ItemCategory.Equipment:
                            lootInChest.runeItems.Add(item);
                            break;

                        default:
                            SPLogger.LogError("Unknown item \"" + item.item.id + "\" found in chest.");
                            lootInChest.runeItems.Add(item);
                            break;
                    }
                }
            }

            return lootInChest;
        }

        struct ChestTransform
        {
            public Vector3 position;
            public Vector3 scale;
        };

        /// <summary>
        /// i.e. Chest UI thing
        /// </summary>
        private class Chester
        {
            public GameObject gameObject;
            public Animator animator;
            public string text1;
            public string text2;
            public landetor.Game.Loot.ChestResult containedChest;
            public LootInChest lootInChest;
        };

        private enum State
        {
            Init = 0,
            Wait = 1,
            Sequence = 2,
            ChestUpgrade = 3,
            Done = 4,
        }

        /// <summary>
        /// A null text1 falls back to the chest's tier text. chestIndex must be within
        /// chestTransforms, and the loot is sorted into buckets once, here.
        /// </summary>
        private Chester MakeChest(landetor.Game.Loot.Chest chest, string text1, landetor.Game.Loot.ChestResult containedChest, landetor.Game.Loot.LootResult loot, int chestIndex)
        {
            if (text1 == null)
            {
                text1 = chest.tierText;
            }
            string text2 = chest.qualityText;

            Chester newChest = new Chester();

            ChestTransform chestTransform = this.chestTransforms[chestIndex];
            newChest.gameObject = Instantiate(chest.prefab);
            newChest.animator = newChest.gameObject.GetComponent<Animator>();
            newChest.gameObject.transform.SetParent(chestContainer, false);
            newChest.gameObject.transform.position = chestTransform.position;
            newChest.gameObject.transform.localScale = chestTransform.scale;
            newChest.text1 = string.Copy(text1);
            newChest.text2 = text2;
            newChest.containedChest = containedChest;
            newChest.lootInChest = GatherLootInChest(loot, this.standardItems);
            return newChest;
        }

        /// <summary>
        /// A forced restart turns the fast-forward override off and replays Show with the saved
        /// inputs. Otherwise there are two plain half-second waits, not skippable, around setting
        /// Done, then the menu hides and the callback fires.
        /// </summary>
        private IEnumerator HideSequence()
        {
            if (forcedRestart)
            {
                fastForwardController.OverrideFastForward(false);
                forcedRestart = false;
                Show(savedLootRewardResult, savedOnShowLootDone);
            }
            else
            {
                yield return new WaitForSeconds(0.5f);
                state = State.Done;
                yield return new WaitForSeconds(0.5f);
                Hide();
                OnShowLootDone();
            }
        }

        /// <summary>
        /// Closes the unit profile too, in case a shard count-up left it open.
        /// </summary>
        public void Hide()
        {
            if (menuSystems.UnitProfileMenu.gameObject.activeSelf)
            {
                menuSystems.UnitProfileMenu.Hide();
            }

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Timeline with the defaults: 0.5 s move-in, 1.7 s middle, then Hide and 2 s before the
        /// object is destroyed.
        /// </summary>
        private IEnumerator AnimateLoot(GameObject gameObject, Vector3 to)
        {
            Effects effects = gameObject.GetComponentInChildren<Effects>();
            if (effects)
            {
                effects.PlayEffect("CT_Loot_LootOpeningMenu_Start");
            }
            gameObject.transform.position = lootSource.transform.position;
            MoveTo(gameObject, to, 0.5f);
            gameObject.GetComponent<Animator>().SetTrigger(lootPopUpHash);
            yield return new WaitForSecondsSkippable(0.5f, fastForwardController);

            if (effects)
            {
                effects.PlayEffect("CT_Loot_LootOpeningMenu_Middle");
            }
            yield return new WaitForSecondsSkippable(itemShowDuration - 0.25f + itemShowOverlap, fastForwardController);

            gameObject.GetComponent<Animator>().SetTrigger(lootHideHash);
            if (effects)
            {
                effects.PlayEffect("CT_Loot_LootOpeningMenu_End");
            }

            yield return new WaitForSecondsSkippable(2f, fastForwardController);
            Destroy(gameObject);
        }

        /// <summary>
        /// Moves and scales the chest at the given index into the front slot.
        /// </summary>
        private void AnimateChestsIn(int newFrontIndex)
        {
            MoveTo(chests[newFrontIndex].gameObject, chestTransforms[0].position, chestInOutDuration);
            ScaleTo(chests[newFrontIndex].gameObject, chestTransforms[0].scale, chestInOutDuration);
        }

        /// <summary>
        /// Expects currentChest to be past the chest leaving: it plays Disappear and slides the
        /// chest back-left from the front slot while shrinking it to zero.
        /// </summary>
        private void AnimateChestOut(GameObject gameObject)
        {
            chests[currentChest - 1].animator.SetTrigger(disappearHash);
            MoveTo(gameObject, chestTransforms[0].position + new Vector3(-5f, 0f, 5f), chestInOutDuration);
            ScaleTo(gameObject, new Vector3(0, 0, 0), chestInOutDuration);
        }

        /// <summary>
        /// Cheat mode only: forces fast-forward so the sequence runs to HideSequence, which sees
        /// forcedRestart and starts over.
        /// </summary>
        public void OnRestart()
        {
            if (settings.IsCheatMode())
            {
                forcedRestart = true;
                fastForwardController.OverrideFastForward(true);
            }
        }

        /// <summary>
        /// Ends at once: marks Done, hides, summons every unit the final loot makes summonable and
        /// fires the callback.
        /// </summary>
        public void OnSkip()
        {
            state = State.Done;
            Hide();

            SummonAllUnitsInChests();

            OnShowLootDone();
        }

        public void OnChestClicked()
        {
            OnScreenPressed();
        }

        public void UserTap()
        {
            OnScreenPressed();
        }

        /// <summary>
        /// A tap during a click wait ends the wait; at any other time it starts fast-forward until
        /// the next Stop.
        /// </summary>
        public void OnScreenPressed()
        {
            if (waitForClick)
            {
                userClicked = true;
            }
            else
            {
                fastForwardController.FastForward();
            }
        }

        /// <summary>
        /// Uses the loot at the end of each chest's upgrade chain and summons only units whose
        /// summoning is currently allowed; units in ftueUnlockedUnits are also put into the lineup
        /// for their element.
        /// </summary>
        private void SummonAllUnitsInChests()
        {
            foreach (var chest in chests)
            {
                foreach (var itemAmount in GetOpenedLoot(chest).shardItems)
                {
                    Item itemCategory = itemAmount.item;
                    if (itemCategory != null && itemCategory.GetSummoningStoneData() != null)
                    {
                        landetor.Game.UnitType unitType = itemCategory.GetSummoningStoneData().unlocks;

                        if (userProgression.unitProgression.CanSummonUnit(unitType))
                        {
                            userProgression.unitProgression.SummonUnit(unitType.data.id);
                            if (unlocks.ftueUnlockedUnits.Contains(unitType))
                            {
                                userProgression.unitProgression.UpdateLineup(unitType.data.element, unitType.data.id);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// non-combat reward other than "unit summon pieces" 
        /// ("unit summon pieces" is now combat reward, special treatment like the non-combat-reward T9 summon pieces)
        /// </summary>
        private IEnumerator SpawnItem(landetor.Game.Loot.ItemAmount itemAmount, Vector3 position)
        {
            iTween.PunchScale(chests[currentChest].gameObject, chestScalePunchMagnitude, chestScalePunchDuration);
            ItemIcon icon = GetNewItemIcon();

            ItemInfo itemInfo = GetNewItemInfo();
            currentLootObjects.Add(itemInfo.gameObject);

            itemInfo.itemName.text = itemAmount.item.GetDisplayName();
            // A single equipment piece shows no amount; everything else shows "+N".
            itemInfo.itemAmount.text = (itemAmount.item.category == ItemCategory.Equipment && itemAmount.amount == 1) ? string.Empty : "+" + itemAmount.amount.ToString();

            icon.gameObject.transform.position = lootSource.transform.position;
            MoveTo(icon.gameObject, position, 0.5f);
            icon.gameObject.GetComponent<Animator>().SetTrigger(lootPopUpHash);
            // animator start une frame after it scheduled as of now, the yield make sure it plays.
            yield return null;

            Effects effects = icon.gameObject.GetComponentInChildren<Effects>();
            if (effects)
            {
                effects.PlayEffect("CT_Loot_LootOpeningMenu_Start");
            }

            // Example for an owned unit: 30 shards owned and 10 pending, with a stack of 10, fill
            // from 20 to 30 over min(10 / 20, 0.5) = 0.5 s.
            if (itemAmount.item.category == ItemCategory.CreatureStone)
            {
                landetor.Game.UnitType unitType = itemAmount.item.GetSummoningStoneData().unlocks;

                bool unlockedUnit = userProgression.unitProgression.HasUnlockedUnit(unitType);
                if (unlockedUnit)
                {
                    // got some summoning pieces that we already have the cards for
                    int owned = userProgression.itemProgression.GetAmountOf(itemAmount.item.id);
                    owned = owned - GetNumRewardedOfItem(itemAmount.item.id);
                    int needed = userProgression.unitProgression.GetShardsNeededForUpgrade(unitType, null);
                    float duration = Mathf.Min(itemAmount.amount / 20f, 0.5f);

                    // get animtor (hitting idle) frame one time , hide rand anim
                    yield return null;
                    icon.SetUnitProgress(owned, owned + itemAmount.amount, needed, duration, 1, fastForwardController);
                    ConsumeRewardedItem(itemAmount.item.id, itemAmount.amount);

                    yield return new WaitForSecondsSkippable(0.3f, fastForwardController);
                    yield return null;
                    // Fast-forward ends after each step, so one tap skips only to this point.
                    fastForwardController.Stop();

                    yield return new WaitForSecondsSkippable(0.2f, fastForwardController);
                    if (effects)
                    {
                        effects.PlayEffect("CT_Loot_LootOpeningMenu_Middle");
                    }

                    yield return new WaitForSecondsSkippable(shardShowDuration - 0.5f, fastForwardController);

                    icon.gameObject.GetComponent<Animator>().SetTrigger(lootHideHash);
                    if (effects)
                    {
                        effects.PlayEffect("CT_Loot_LootOpeningMenu_End");
                    }

                    // Waits for the icon's own animation before hiding the info.
                    while (icon.IsAnimating())
                    {
                        yield return null;
                    }

                    TriggerAnimation(itemInfo, "Hide");
                    Destroy(icon.gameObject, 0.2f);
                }
                else
                {
                    // counting up sequence for  awarded summoning pieces of unit that you don't have the card for (yet)
                    yield return StartCoroutine(CountUnitShards(itemAmount, itemInfo, icon, position.x - lootTarget.position.x));
                }
            }
            else if (itemAmount.item.category == ItemCategory.Currency)
            {
                // 4 coins count up in 0.2 s; 10 or more take the 0.5 s cap.
                float duration = Mathf.Min(itemAmount.amount / 20f, 0.5f);

                // Pending is read before it is consumed, so the start is owned minus everything of
                // this id not yet shown.
                int leftToAdd = GetNumRewardedOfItem(itemAmount.item.id);
                ConsumeRewardedItem(itemAmount.item.id, itemAmount.amount);

                int initialCount = userProgression.itemProgression.GetAmountOf(itemAmount.item.id) - leftToAdd;
                int currentCount = initialCount + itemAmount.amount;

                // not the unit pieces, no buff pack reward ... so far we only know HC and gold, rubies...
                currencyCounter.Show(itemAmount.item.icon, initialCount, currentCount, duration, menuEffects, fastForwardController);
                icon.EnableRotation();

                yield return new WaitForSecondsSkippable(0.3f, fastForwardController);
                yield return null;
                fastForwardController.Stop();

                // slide in/count up

                yield return new WaitForCondition(() => !currencyCounter.IsSlidingIn());

                if (effects)
                {
                    effects.PlayEffect("CT_Loot_LootOpeningMenu_Middle");
                }

                yield return new WaitForSecondsSkippable(itemShowDuration - 0.5f - 0.5f, fastForwardController);
                currencyCounter.Hide();

                yield return new WaitForCondition(() => !currencyCounter.IsSlidingOut());
                icon.gameObject.GetComponent<Animator>().SetTrigger(lootHideHash);
                if (effects)
                {
                    effects.PlayEffect("CT_Loot_LootOpeningMenu_End");
                }
                TriggerAnimation(itemInfo, "Hide");
                Destroy(icon.gameObject, 2f);
            }
            else
            {
                ConsumeRewardedItem(itemAmount.item.id, itemAmount.amount);

                yield return new WaitForSecondsSkippable(0.3f, fastForwardController);
                yield return null;
                fastForwardController.Stop();

                yield return new WaitForSecondsSkippable(0.2f, fastForwardController);
                if (effects)
                {
                    effects.PlayEffect("CT_Loot_LootOpeningMenu_Middle");
                }

                yield return new WaitForSecondsSkippable(itemShowDuration - 0.5f - 0.5f, fastForwardController);
                currencyCounter.Hide();
                yield return new WaitForSecondsSkippable(0.5f, fastForwardController);
                icon.gameObject.GetComponent<Animator>().SetTrigger(lootHideHash);
                if (effects)
                {
                    effects.PlayEffect("CT_Loot_LootOpeningMenu_End");
                }
                TriggerAnimation(itemInfo, "Hide");
                Destroy(icon.gameObject, 2f);
            }
        }

        /// <summary>
        /// reward wich are not the pieces to summon a (new???) unit card (summoning stones)
        /// </summary>
        private IEnumerator SpawnItems(List<landetor.Game.Loot.ItemAmount> loot)
        {
            int lootIndex = 0;
            while (lootIndex < loot.Count)
            {
                RemoveCurrentLootObjects();
                yield return null; //needed or the gui kills animation

                fastForwardController.Stop();

                landetor.Game.Loot.ItemAmount itemAmount = loot[lootIndex];
                yield return StartCoroutine(SpawnItem(itemAmount, lootTarget.position));
                lootIndex++;
            }
        }

        /// <summary>
        /// Runs when the profile's summon button completes: releases CountUnitShards, plays
        /// HideDown on this menu and hides the currency counter until ShowUp.
        /// </summary>
        private void OnSummonButton()
        {
            waitForSummon = false;
            gameObject.GetComponent<Animator>().SetTrigger("HideDown");
            currencyCounter.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets the trigger on every animator under the item info, not just the root.
        /// </summary>
        private void TriggerAnimation(ItemInfo itemInfo, string trigger)
        {
            var animators = itemInfo.GetComponentsInChildren<Animator>();
            for (int i = 0; i < animators.Length; i++)
            {
                animators[i].SetTrigger(trigger);
            }
        }

        public void OnDebugBreak()
        {
            debugBreak = !debugBreak;
        }

        /// <summary>
        /// Repeats a full count-up from 0 to the stone's numNeeded while debugBreak stays set;
        /// numNeeded 10 at 2 per second takes 5 s each round.
        /// </summary>
        public IEnumerator DebugSequence(landetor.Game.UnitType unitType)
        {
            bool sequenceCompleted;
            while (debugBreak)
            {
                sequenceCompleted = false;
                int max = itemDatabase.GetSummoningStone(unitType).GetSummoningStoneData().numNeeded;
                menuSystems.UnitProfileMenu.CountUpShards(0, max, max / shardsPerSecond, fastForwardController, 
                                                          () =>
                                                          {
                                                              if (userProgression.unitProgression.CanSummonUnit(unitType))
                                                              {
                                                              }
                                                          },
                                                          () =>
                                                          {
                                                              sequenceCompleted = true;
                                                          });

                while (!sequenceCompleted)
                {
                    yield return null;
                }

                fastForwardController.Stop();
            }
        }

        /// <summary>
        /// Hides the icon, opens the unit profile and counts shards up from owned minus pending. If
        /// summoning becomes possible during the count, it shows the summon button, waits for it,
        /// waits 2 s, closes the profile and plays ShowUp; then it hides the profile and the item
        /// info.
        /// </summary>
        private IEnumerator CountUnitShards(landetor.Game.Loot.ItemAmount lootItem, ItemInfo lootObject, ItemIcon lootIcon, float offset)
        {
            debugButton.gameObject.SetActive(settings.IsCheatMode());

            yield return new WaitForSecondsSkippable(0.3f, fastForwardController);
            yield return null;
            fastForwardController.Stop();
            yield return new WaitForSecondsSkippable(0.2f, fastForwardController);

            Effects effects = lootIcon.gameObject.GetComponentInChildren<Effects>();
            if (effects)
            {
                effects.PlayEffect("CT_Loot_LootOpeningMenu_Middle");
            }

            yield return new WaitForSecondsSkippable(shardToSummonShowDuration - 0.5f - 0.5f, fastForwardController);
            currencyCounter.Hide();

            yield return new WaitForSecondsSkippable(0.5f, fastForwardController);
            lootIcon.gameObject.GetComponent<Animator>().SetTrigger(lootHideHash);
            if (effects)
            {
                effects.PlayEffect("CT_Loot_LootOpeningMenu_End");
            }

            Destroy(lootIcon.gameObject, 2f);

            lootObject.HideAmount();
            landetor.Game.UnitType unitType = lootItem.item.GetSummoningStoneData().unlocks;
            menuSystems.UnitProfileMenu.ShowUnitOnly(unitType);

            int owned = userProgression.itemProgression.GetAmountOf(lootItem.item.id);
            // Pending is read before it is consumed, as in the currency step.
            owned = owned - GetNumRewardedOfItem(lootItem.item.id);
            ConsumeRewardedItem(lootItem.item.id, lootItem.amount);

            bool sequenceCompleted = false;
            bool canSummon = false;

            // Blocks here until the cheat debug button toggles debugBreak off.
            if (debugBreak)
            {
                yield return StartCoroutine(DebugSequence(unitType));
            }

            debugButton.gameObject.SetActive(false);

            float countUpDuration = Math.Min(2, lootItem.amount / shardsPerSecond);
            menuSystems.UnitProfileMenu.CountUpShards(owned, owned + lootItem.amount, countUpDuration, fastForwardController, 
                () =>
            {
                if (userProgression.unitProgression.CanSummonUnit(unitType))
                {
                    canSummon = true;
                }
            },
            () =>
            {
                sequenceCompleted = true;
            });

            // Also stops if the profile's progress bar goes inactive, so a closed profile does not
            // leave the loop waiting.
            while (sequenceCompleted == false && menuSystems.UnitProfileMenu.unitProgressBar.gameObject.activeInHierarchy)
            {
                yield return null;
            }

            if (canSummon)
            {
                waitForSummon = true;
                // Subscribed only for this summon and removed after it, so later shards do not
                // call OnSummonButton again.
                menuSystems.UnitProfileMenu.onSummonButtonComplete += OnSummonButton;
                menuSystems.UnitProfileMenu.ShowSummonButton();
            }

            while (sequenceCompleted == false && menuSystems.UnitProfileMenu.unitProgressBar.gameObject.activeInHierarchy)
            {
                yield return null;
            }

            fastForwardController.Stop();

            if (canSummon)
            {
                while (waitForSummon)
                {
                    yield return null;
                }

                menuSystems.UnitProfileMenu.onSummonButtonComplete -= OnSummonButton;
                // A plain wait, so fast-forward does not shorten it.
                yield return new WaitForSeconds(2f);
                menuSystems.UnitProfileMenu.ShowUI();
                menuSystems.UnitProfileMenu.HideMenu();

                while (menuSystems.UnitProfileMenu.IsOpen())
                {
                    yield return null;
                }

                gameObject.GetComponent<Animator>().SetTrigger("ShowUp");
                currencyCounter.gameObject.SetActive(true);
            }

            yield return new WaitForSecondsSkippable(1f, fastForwardController);

            if (menuSystems.UnitProfileMenu.gameObject.activeSelf)
            {
                menuSystems.UnitProfileMenu.Hide();
                while (menuSystems.UnitProfileMenu.gameObject.activeSelf)
                {
                    yield return null;
                }
            }

            TriggerAnimation(lootObject, "Hide");
        }

        /// <summary>
        /// Destroys the objects instead of returning them to the pool; the pool index only moves
        /// forward within a run.
        /// </summary>
        private void RemoveCurrentLootObjects()
        {
            foreach (GameObject go in currentLootObjects)
            {
                Destroy(go);
            }
            currentLootObjects.Clear();
        }

        /// <summary>
        /// Callback is optional and may be null.
        /// </summary>
        private void OnShowLootDone()
        {
            if (onShowLootDone != null)
            {
                onShowLootDone();
            }
        }

        public bool IsDone()
        {
            return state == State.Done;
        }
    }
}
