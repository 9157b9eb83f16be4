/*
 * Animates dropped loot and chests from the game world into a zoomed row on screen, then into
 * top-bar counters, and updates the gold, gem, chest and other-loot totals as each one arrives.
 * Init stores shared services and fills a pool of reusable loot-drop objects. Show subscribes to
 * game events and measures the top bar, and Hide removes those subscriptions. Each item or chest
 * runs its own coroutine: it maps the world position into UI space, zooms to a slot in a centred
 * row, holds there, flies to its counter, and is then returned to the pool or destroyed. Reference
 * counts keep the top bar shown and the count-up sound playing until the last item animation
 * finishes. Chest rewards are worked out when the game result is decided and are dropped when a
 * baseline is destroyed.
 */
namespace landetor.Game.Loot
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    using landetor.Common;
    using landetor.Content;
    using landetor.Game;
    using landetor.Menu;
    using landetor.GameLogic;
    using landetor.GameLogic.Board.Unit;

    using TeltaRex.Core.Logging;

    /*
     * Configure the graphics and text that is zoomed in on.
     */
    public class LootView : MonoBehaviour
    {
        /// <summary>
        /// Seconds for the fly-in to the zoomed slot; item and chest coroutines both wait this long
        /// before calling Zoomed.
        /// </summary>
        [Range(0, 2)]
        [Header("Anim Tweak")]
        public float timeToHighlighted = 0.5f;

        /// <summary>
        /// Duration of the move to a counter target, during which the object also scales down to
        /// zero.
        /// </summary>
        [Range(0, 2)]
        public float timeToTopBar = 0.5f;

        /// <summary>
        /// Delay after the move to the top bar starts before the counters change.
        /// </summary>
        [Range(0, 2)]
        public float timeToEffect = 0.22f;

        public GoEaseType easeMoveToHighlighted = GoEaseType.ExpoOut;

        public GoEaseType easeScaleToHighlighted = GoEaseType.ExpoOut;

        public GoEaseType easeMoveToTopBar = GoEaseType.ExpoOut;

        public GoEaseType easeScaleToTopBar = GoEaseType.ExpoOut;

        /// <summary>
        /// Gold flies to this object's position; gemTarget, chestTarget and lootTarget do the same
        /// for their kinds.
        /// </summary>
        public GameObject goldTarget;

        public GameObject gemTarget;

        public GameObject chestTarget;

        public GameObject lootTarget;

        public Text goldText;

        public Text gemText;

        public Text chestText;

        public Text lootText;

        /// <summary>
        /// Starting uniform scale for pooled LootDrop objects; sprite-only items use the item's own
        /// dropScale instead.
        /// </summary>
        [Range(0, 2)]
        public float dropScale = 0.1f;

        [Range(0, 2)]
        public float zoomedScale = 2f;

        /// <summary>
        /// Row positions are expressed in this transform's local space and mapped to world space in
        /// AnimateToZoomed.
        /// </summary>
        public Transform zoomedLootLocator;

        public float animationDuration;

        public Sprite defaultItemIcon;

        public RectTransform topBar;

        /* Amount of time a /goldbag/etc will loiter until fading and being destroyed...
         */
        [Range(0, 2)]
        public float timeHighlighted;

        /// <summary>
        /// Delay inside OnTop before a finished object is recycled or destroyed.
        /// </summary>
        [Range(0, 2)]
        public float timeAfterHighlightedToDelete;

        [Range(0, 6)]
        public float timeChestHighlighted;

        /// <summary>
        /// Horizontal spacing between neighbouring item slots in the zoomed row, in locator units.
        /// </summary>
        public float lootGridScale = 200;

        private Camera gameCamera;
        private int goldAmount;
        private int gemAmount;
        private int chestAmount;
        private int lootAmount;

        /// <summary>
        /// Number of gold or gem count-ups whose start callback has fired and whose end callback
        /// has not yet fired.
        /// </summary>
        private int countupEffectRef = 0;

        private readonly int appearHash = Animator.StringToHash("Appear");

        private GameViewSetup gameViewSetup;

        private Camera uiCamera;

        private landetor.GameLogic.GameLogic gameLogic;

        private MenuSetup menuSetup;

        private Scripts.Effects effects;

        private StandardItems standardItems;

        /// <summary>
        /// LootDrop instances ready for reuse; GetEffectForItem pops from it and OnTop pushes back
        /// onto it.
        /// </summary>
        private Stack<LootDrop> lootDropPool = new Stack<LootDrop>();

        [Range(0, 2)]
        [Header("Anim Tweak Chests")]
        public float chestTimeToHighlighted = 0.4f;

        /// <summary>
        /// Base delay between successive chest drops; DropChests shortens it when there are many
        /// chests.
        /// </summary>
        [Range(0, 1)]
        public float timeBetweenChests = 0.1f;

        [Range(0, 2)]
        public float chestZoomedScale = 2f;

        public float chestGridScale = 200;

        /// <summary>
        /// Stays null until a game result is decided, and empty after a defeat.
        /// </summary>
        private List<Chest> chestRewards;

        [Header("TopBar")]
        public float topBarShowHideDuration = 0.5f;

        public float topBarWaitBeforeHide = 1.0f;

        private bool topBarInitialized = false;

        /// <summary>
        /// Number of item animations currently holding the top bar open.
        /// </summary>
        private int viewRefCount = 0;

        /// <summary>
        /// World positions for the hidden and shown top bar, captured once by InitTopBar.
        /// </summary>
        private Vector3 topBarHiddenTarget;

        private Vector3 topBarVisibleTarget;

        /* Initialization ******************************/
        public void Init(GameViewSetup gameViewSetup,
                         MenuCanvas menuCanvas,
                         MenuSetup menuSetup,
                         Scripts.Effects effects,
                         StandardItems standardItems) {
            this.gameViewSetup = gameViewSetup;
            this.menuSetup = menuSetup;
            this.uiCamera = menuCanvas.uiCamera;
            this.effects = effects;
            this.standardItems = standardItems;

            Go go = Go.instance;

            // Pre-creates 20 pooled drops; GetEffectForItem adds more one at a time if the pool
            // runs dry.
            for( int i = 0; i < 20; i++ ) {
                AddLootDropToPool();
            }
        }

        public void Show(landetor.GameLogic.GameLogic gameLogic) {
            this.gameLogic = gameLogic;

            // Each call adds another subscription, so every Show must be paired with a Hide, which
            // removes these same four handlers.
            gameLogic.gameEvents.onLootDropped += OnLootDropped;
            gameLogic.gameEvents.onChestDropped += OnChestDropped;
            gameLogic.gameEvents.onBaselineDestroyed += OnBaselineDestroyed;
            gameLogic.gameEvents.onGameResultDecided += OnGameResultDecided;

            gameCamera = RenderUtil.GetGameCamera();

            // Only the first call measures the bar, so later Shows reuse the same targets.
            InitTopBar();
        }

        /* Helper functions ******************************/
        private void MoveAndScaleTo(GameObject gameObject, Vector3 position, Vector3 rotation, Vector3 scale, float time, GoEaseType easeTypeScale = GoEaseType.ExpoIn, GoEaseType easeTypeMove = GoEaseType.ExpoOut) {
            // Starts two Go tweens that run in parallel over the same time; the method returns at
            // once, so callers wait with WaitForSeconds.
            gameObject.transform.scaleTo(time, scale).easeType = easeTypeScale;
            gameObject.transform.positionTo(time, position).easeType = easeTypeMove;
        }

        /* Functions that will determine what the view will look like after the effect ******************************/
        private Vector2 GetLootScreenPosition(int dropListIndex, int dropListCount) {
            // Centres the row on zero. With a count of 3, indices 0, 1 and 2 give -1, 0 and 1,
            // which become -200, 0 and 200 at a scale of 200. With a count of 2 the slots fall at
            // -100 and 100.
            float screenCenterIndex = (float)dropListIndex - dropListCount / 2f + 0.5f;
            screenCenterIndex *= lootGridScale;
            return new Vector2(screenCenterIndex, 0);
        }

        private Vector2 GetChestScreenPosition(int chestIndex, int chestCount) {
            float screenCenterIndex = (float)chestIndex - chestCount / 2f + 0.5f;
            screenCenterIndex *= chestGridScale;
            // Same centring as the item row, but the vertical offset comes from a global tweak
            // value.
            return new Vector2(screenCenterIndex, Globals.Get().tweakValues.chestDroppedScreenPositionY);
        }

        /* Juice ******************************/
        private void AnimateToZoomed(GameObject gameObject, Vector2 zoomedTargetPosition, float depthOffset, bool moveToZoomed, float zoom) {
            //Move and Zoom
            Vector4 zoomedTargetPositionInclDownwardsZ = new Vector4(zoomedTargetPosition.x, zoomedTargetPosition.y, 0, 1);
            // The position is given w = 1 so the matrix applies the locator's translation as well
            // as its rotation and scale.
            Vector3 zoomCenter = zoomedLootLocator.localToWorldMatrix * zoomedTargetPositionInclDownwardsZ;

            Vector3 targetPosition;
            if(moveToZoomed) {
                targetPosition = zoomCenter;
            }
            else {
                // When the object is not moved straight to its slot, it keeps its offset from the
                // locator and is shifted by the slot's offset, so items fan out from where they
                // dropped.
                targetPosition = gameObject.transform.position + zoomCenter - zoomedLootLocator.position;
            }
            // The z value is forced to the caller's depth so that staggered items do not share a
            // depth.
            targetPosition.z = depthOffset;

            float scale = zoom;
            Vector3 targetScale = new Vector3(scale, scale, scale);

            MoveAndScaleTo(gameObject, targetPosition, zoomedLootLocator.eulerAngles, targetScale, timeToHighlighted,  easeScaleToHighlighted, easeMoveToHighlighted);

            // Only pooled LootDrop objects play effects; sprite-only drops skip this.
            if (gameObject.GetComponent<LootDrop>() != null) {
                gameObject.GetComponent<LootDrop>().GetEffects().PlayEffect("CT_Loot_LootView_Start");
            }
        }


        private void Zoomed(GameObject gameObject) {
            if (gameObject.GetComponent<LootDrop>() != null) {
                gameObject.GetComponent<LootDrop>().GetEffects().PlayEffect("CT_Loot_LootView_Middle");
            }
        }

        private void AnimateToTop(GameObject gameObject, Vector3 targetPosition) {
            MoveAndScaleTo(gameObject, targetPosition, Vector3.zero, Vector3.zero, timeToTopBar, easeScaleToTopBar, easeMoveToTopBar);
        }

        /// <summary>
        /// After the delay, a LootDrop plays its end effect and goes back onto the pool; any other
        /// object is destroyed.
        /// </summary>
        private IEnumerator OnTop(GameObject gameObject) {
            yield return new WaitForSeconds(timeAfterHighlightedToDelete);

            if (gameObject.GetComponent<LootDrop>() != null) {
                gameObject.GetComponent<LootDrop>().GetEffects().PlayEffect("CT_Loot_LootView_End");
                lootDropPool.Push( gameObject.GetComponent<LootDrop>());
            }
            else {
                Destroy(gameObject);
            }
        }
        
        private IEnumerator AnimateLoot(ItemAmount itemAmount, int lootIndex, int lootCount, Vector3 startPosition, float depthOffset) {
            // Paired with the HideTopBar call at the end, so the bar stays up while any item is
            // still animating.
            ShowTopBar();

            //Spawn effect
            Vector3 worldPosition = uiCamera.ScreenToWorldPoint(gameCamera.WorldToScreenPoint(startPosition));
            // The drop point is projected to the screen through the game camera and back into the
            // world through the UI camera, so the item appears where the unit is seen on screen.
            worldPosition.z = depthOffset;

            Item item = itemAmount.item;

            GameObject effect = GetEffectForItem(itemAmount, worldPosition);
                        
            AnimateToZoomed(effect, GetLootScreenPosition(lootIndex, lootCount), depthOffset, false, zoomedScale);

            yield return new WaitForSeconds(timeToHighlighted);
            Zoomed(effect);

            yield return new WaitForSeconds(timeHighlighted);

            Vector3 targetPosition = lootTarget.transform.position;
            // Gems and gold fly to their own counters; every other item flies to lootTarget.
            if (item.id == standardItems.hcItem.id) {
                targetPosition = gemTarget.transform.position;
            } else if (item.id == standardItems.goldItem.id) {
                targetPosition = goldTarget.transform.position;
            }
            targetPosition.z = depthOffset;
            AnimateToTop(effect, targetPosition);
            // Starting OnTop here means recycling happens timeAfterHighlightedToDelete after the
            // move begins, independent of the count-up below.
            StartCoroutine(OnTop(effect));

            yield return new WaitForSeconds(timeToEffect);

            // Larger drops count up for longer, capped at one second. For example, 5 gives 0.25 s
            // and 20 or more gives 1 s.
            float countUpDuration = Mathf.Min((float)itemAmount.amount / 20f, 1);

            if (item.id == standardItems.goldItem.id) {
                int oldAmount = goldAmount;
                goldAmount += itemAmount.amount;
                // The old total is read before the amount is added, so overlapping count-ups
                // continue from the latest total. The start and end callbacks keep
                // countupEffectRef balanced.
                UIUtils.CountUp(goldText, oldAmount, goldAmount, countUpDuration, 0, () => StartCountup( itemAmount.amount), value => goldText.text = ((int)value).ToString(), () => EndCountup(itemAmount.amount));
            } else if (item.id == standardItems.hcItem.id) {
                int oldAmount = gemAmount;
                gemAmount += itemAmount.amount;
                UIUtils.CountUp(gemText, oldAmount, gemAmount, countUpDuration, 0, () => StartCountup(itemAmount.amount), value => gemText.text = ((int)value).ToString(), () => EndCountup(itemAmount.amount));
            } else {
                int oldAmount = lootAmount;
                lootAmount += itemAmount.amount;
                // Other loot counts up without the sound callbacks.
                UIUtils.CountUpText(lootText, oldAmount, lootAmount, countUpDuration);
            }

            // The bar is released only after the count-up ends plus topBarWaitBeforeHide.
            yield return new WaitForSeconds(countUpDuration + topBarWaitBeforeHide);
            HideTopBar();
        }

        /// <summary>
        /// A single unit plays only the end sound. Larger amounts start SFX_CountUp, which the last
        /// EndCountup stops.
        /// </summary>
        private void StartCountup(int amount) {
            if (amount == 1) {
                effects.PlayEffect("SFX_CountUp_End");
            } else {
                effects.PlayEffect("SFX_CountUp");
            }
            countupEffectRef++;
        }

        private void EndCountup(int amount) {
            countupEffectRef--;

            // While animating up, amount can change, leading to a assincroneous end.
            if(countupEffectRef == 0) {
                effects.StopEffect("SFX_CountUp");
                if (amount > 1) {
                    effects.PlayEffect("SFX_CountUp_End");
                }
                goldText.text = goldAmount.ToString();
                gemText.text = gemAmount.ToString();
            }
        }

        // Instantiate a chest which will played as if dropped to the world and move to ui of the gained chest.
        private IEnumerator AnimateChest(Vector3 startPosition, GameObject prefab, int chestIndex, int chestCount, float depthOffset) {
            // Each chest appears only after this delay, in addition to the stagger applied by
            // DropChests.
            yield return new WaitForSeconds(chestTimeToHighlighted);

            Vector3 worldPosition = uiCamera.ScreenToWorldPoint(gameCamera.WorldToScreenPoint(startPosition));
            worldPosition.z = depthOffset;
            
            GameObject chest = GetChest(worldPosition, prefab);

            // Chests go straight to their slot (moveToZoomed is true), unlike items, which keep
            // their drop offset.
            AnimateToZoomed(chest, GetChestScreenPosition(chestIndex, chestCount), depthOffset, true, chestZoomedScale);

            yield return new WaitForSeconds(timeToHighlighted);
            Zoomed(chest);

            yield return new WaitForSeconds(timeChestHighlighted);

            Vector3 targetPosition = chestTarget.transform.position;
            targetPosition.z = depthOffset;
            AnimateToTop(chest, targetPosition);

            yield return new WaitForSeconds(timeToEffect);

            // Unlike items, chests schedule OnTop only after timeToEffect, and each chest adds
            // exactly one to the counter.
            StartCoroutine(OnTop(chest));
            chestAmount++;
            chestText.text = chestAmount.ToString();
            effects.PlayEffect("SFX_CountUp_Chest");
        }
        

        /* Events ******************************/
        public void OnLootDropped(LootResult lootResult, Unit unit) {
            Vector3 worldPosition;

            // Without a unit, drops start from the fixed point (0, 0, 4).
            if (unit)
                worldPosition = unit.listener.GetGameObject().transform.position;
            else
                worldPosition = new Vector3(0, 0, 4f);

            float depthOffset = 0f;

            for (int i = 0; i < lootResult.items.Count; i++) {
                StartCoroutine(AnimateLoot(lootResult.items[i], i, lootResult.items.Count, worldPosition, depthOffset));
                // Each item gets a slightly different depth so overlapping items are drawn in a
                // stable order.
                depthOffset += 0.01f;
            }
        }

        private void OnChestDropped(Chest chest) {
            DropChest(chest);
        }

        /* Helper functions ******************************/
        private GameObject GetEffectForItem(ItemAmount itemAmount, Vector3 worldPosition) {
            // Items with content gameobjects will use that
            if ((bool)itemAmount.item.prefab) {
                // When the pool is empty it grows by one, so the number of drops shown at once has
                // no limit.
                if( lootDropPool.Count == 0 ) {
                    AddLootDropToPool();
                }


                LootDrop lootDrop = lootDropPool.Pop();
                lootDrop.gameObject.SetActive(true);
                lootDrop.transform.position = worldPosition;
                lootDrop.Init(itemAmount);
                lootDrop.transform.localScale = new Vector3(dropScale, dropScale, dropScale);
                return lootDrop.gameObject;
            } else {
                // Items with sprites will appear in the default loot
                GameObject gameObject = (GameObject)Instantiate(gameViewSetup.effectRepository.lootDropped, worldPosition, Quaternion.Euler(0, 0, 0));
                gameObject.transform.SetParent(transform, true);

                SpriteRenderer spriteRenderer = gameObject.GetComponentInChildren<SpriteRenderer>();

                // Uses the view's defaultItemIcon when the item has no icon.
                spriteRenderer.sprite = itemAmount.item.icon ? itemAmount.item.icon : defaultItemIcon;
                gameObject.transform.localScale = new Vector3(itemAmount.item.dropScale, itemAmount.item.dropScale, itemAmount.item.dropScale);
                               
                return gameObject;
            }
        }

        /// <summary>
        /// Pooled drops are created under this transform and start inactive; GetEffectForItem
        /// activates them.
        /// </summary>
        private void AddLootDropToPool() {
            LootDrop lootDrop = RenderUtil.InstantiatePrefab<LootDrop>(menuSetup.lootDrop, transform);
            lootDrop.gameObject.SetActive(false);
            lootDropPool.Push(lootDrop);
        }

        /*
         * Creates a chest gameObject that will be placed at start postion and plays its intro animation.
         */
        private GameObject GetChest(Vector3 worldPosition, GameObject prefab) {
            
            // The chest is turned 180 degrees about Y, and its position is set again after
            // instantiating.
            GameObject gameObject = (GameObject)Instantiate(prefab, worldPosition, Quaternion.Euler(0, 180, 0));
            gameObject.transform.position = worldPosition;

            Animator animator = gameObject.gameObject.GetComponent<Animator>();
            // Clears the Appear animator flag on the new chest.
            animator.SetBool(appearHash, false);

            // Moves the chest and all its children onto the UI layer.
            RenderUtil.SetLayerRecursive(gameObject, LayerMask.NameToLayer("UI"));

            return gameObject;
        }

        /// <summary>
        /// Sets all four totals to zero and refreshes their texts.
        /// </summary>
        public void Reset() {
            goldAmount = 0;
            goldText.text = goldAmount.ToString();
            gemAmount = 0;
            gemText.text = gemAmount.ToString();
            chestAmount = 0;
            chestText.text = chestAmount.ToString();
            lootAmount = 0;
            lootText.text = lootAmount.ToString();
        }

        /*
         * Constructs position, rotation and delay for each chest and calls their animation.
         */
        private void DropChest(Chest chest, int index = 0, int totalChestCount = 1) {
            // A converter is built from both boards on every drop, and every chest starts at the
            // enemy baseline position.
            CoordinateConverter converter = new CoordinateConverter(gameLogic.playerBoard, gameLogic.enemyBoard);

            Vector3 worldPosition = converter.GameToWorld(converter.GetBaseLinePosition(Side.Enemy));

            // Later chests get a deeper z, at 0.1 per index.
            StartCoroutine(AnimateChest(worldPosition, chest.prefab, index, totalChestCount, index * 0.1f));
        }

        /*
         * Iterate of chest drops and drops them one at a time with a small delay in between.
         */
        public IEnumerator DropChests(List<Chest> chests) {
            // If we have several chests stacked, we increase the pace
            float adjustedTimeBetweenChests = timeBetweenChests;

            // With more than three chests the gap shrinks so the total spread stays about the
            // same. For example, 6 chests give 0.1 × 3/6 = 0.05 s between drops.
            if (chests.Count > 3) {
                adjustedTimeBetweenChests *= 3f / chests.Count;
            }

            for (int i = 0; i < chests.Count; i++) {
                DropChest(chests[i], i, chests.Count);
                yield return new WaitForSeconds(adjustedTimeBetweenChests);
            }
        }

        #region TopBar
        public void OnGameResultDecided(landetor.Game.Events.GameEndData gameEndData) {
            // The list is rebuilt on each result, so a defeat leaves it empty.
            chestRewards = new List<Chest>();

            if(gameEndData.IsVictory()) {
                // The location's reward for the current difficulty adds its chest numChests times.
                // The first-time reward is appended only when the location was not completed
                // before.
                LootReward lootReward = gameLogic.gameRoundValues.location.GetReward(gameLogic.gameRoundValues.difficulty).lootReward;

                for (int i = 0; i < lootReward.numChests; ++i)
                {
                    chestRewards.Add(lootReward.chest);
                }

                if(!gameEndData.completedBefore) {
                    LootReward firstTimeLootReward = gameLogic.gameRoundValues.location.GetReward(gameLogic.gameRoundValues.difficulty).firstTimeLootReward;

                    for (int i = 0; i < firstTimeLootReward.numChests; ++i)
                    {
                        chestRewards.Add(firstTimeLootReward.chest);
                    }
                }
            }
        }

        private void OnBaselineDestroyed(landetor.GameLogic.Board.Board board) {
            // Chests drop only if a non-empty reward list already exists when a baseline is
            // destroyed.
            if (chestRewards != null && chestRewards.Count > 0) {
                StartCoroutine(DropChests(chestRewards));
            }
        }

        private void InitTopBar() {
            if (!topBarInitialized) {
                // Where we want the topbar to be
                topBarVisibleTarget = topBar.position;

                // Where we want to start animating from
                Vector3 bar = topBar.localPosition;
                // The bar's shown position is recorded first. The bar is then pushed up by its own
                // height, and that position becomes the hidden target, so it starts hidden.
                bar.y += topBar.rect.height;
                topBar.localPosition = bar;

                topBarHiddenTarget = topBar.position;

                topBarInitialized = true;
            }
        }

        private void ShowTopBar() {
            if (viewRefCount < 0) {
                SPLogger.LogError("LootView ref count negative.");
            }

            // Only the first concurrent user starts the show tween; later calls just raise the
            // count.
            if (viewRefCount == 0) {
                topBar.transform.positionTo(topBarShowHideDuration, topBarVisibleTarget).easeType = GoEaseType.ExpoIn;
            }

            viewRefCount++;
        }

        private void HideTopBar() {
            viewRefCount--;

            // The hide tween starts only when the last user releases the bar.
            if (viewRefCount == 0) {
                topBar.transform.positionTo(topBarShowHideDuration, topBarHiddenTarget).easeType = GoEaseType.ExpoIn;
            }

            if (viewRefCount < 0) {
                SPLogger.LogError("LootView ref count negative.");
            }
        }

        #endregion

        /// <summary>
        /// Skips unsubscribing if Show was never called.
        /// </summary>
        public void Hide() {
            if (gameLogic != null) {
                gameLogic.gameEvents.onLootDropped -= OnLootDropped;
                gameLogic.gameEvents.onChestDropped -= OnChestDropped;
                gameLogic.gameEvents.onBaselineDestroyed -= OnBaselineDestroyed;
                gameLogic.gameEvents.onGameResultDecided -= OnGameResultDecided;
            }
        }
    }
}
