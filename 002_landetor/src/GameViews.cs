/*
 * Turns game-logic events into on-screen board, unit, camera and effect views, and runs the
 * end-of-game slow-motion sequence. The constructor subscribes to gameLogic.gameEvents, and
 * OnBoardsCreated rebuilds the two BoardViews, tile indicators and attack views around one shared
 * CoordinateConverter. OnSkillAboutToHit queues the predicted damage to the enemy baseline, and
 * OnBaselineDamaged takes it off again as the hits land. Once the queued total reaches the enemy's
 * HP, StartVictory slows time and focuses the camera. Update must run each frame because it drives
 * the views, the selection trail and UpdateEndGameSequence, which restores normal time or aborts a
 * victory whose prediction fell short.
 */
using System.Collections;
using System.Collections.Generic;
using TeltaRex.Core.Logging;
using landetor;
using landetor.Client.Services;
using landetor.Common;
using landetor.Game;
using landetor.Game.Attacks.Views;
using landetor.Game.Board;
using landetor.Game.Events;
using landetor.Game.Skills.Logic;
using landetor.GameLogic;
using landetor.GameLogic.Board;
using landetor.GameLogic.Board.Unit;
using landetor.GameLogic.Core;
using landetor.Scripts;
using landetor.Sound;
using landetor.UserProgress;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace landetor
{
    public class GameViews
    {
        /// <summary>
        /// Predicted baseline hits that have not landed yet, one entry per hit, matched by value
        /// when the hit arrives; queuedFaceDamage holds their total and is changed in step with it.
        /// </summary>
        private readonly List<int> faceDamageQueue = new List<int>();
        /// <summary>
        /// Holds every spawned unit's view; friendlyUnitViews holds the same instances for player
        /// units only.
        /// </summary>
        private readonly Dictionary<Unit, UnitView> unitViews = new Dictionary<Unit, UnitView>();
        private readonly Dictionary<Unit, UnitView> friendlyUnitViews = new Dictionary<Unit, UnitView>();
        public BoardView playerBoardView;
        public BoardView enemyBoardView;
        public CameraShaker cameraShaker;
        public GameCameraMover cameraMover;
        private readonly GameViewSetup gameViewSetup;
        private readonly GameLogic.GameLogic gameLogic;
        private readonly LevelEditorState levelEditorState;
        private AttackViews attackViews;
        private TileIndicatorViews tileIndicatorViews;
        private CoordinateConverter coordinateConverter;
        /// <summary>
        /// Selection trail particle effect under the UI root, positioned in uiCamera world space
        /// while a unit is dragged.
        /// </summary>
        private readonly GameObject selectTrailEffect;
        private bool selectionActive;
        private readonly GameObject uiRoot;
        private readonly Camera uiCamera;
        private readonly GameCameraController gameCameraController;

        private int queuedFaceDamage;
        private bool hasStartedVictory;
        private bool unSlowMoed;
        private bool doHeroZoomIn;

        /// <summary>
        /// Shared by two timers: during victory it is the real-time wait after startTime, and for
        /// the hero zoom it is a countdown decremented with scaled deltaTime.
        /// </summary>
        private float yieldTime;
        private float startTime;
        private UnitIntroSequence unitIntro;
        private readonly GlobalMaterialControl globalMaterialController;
        private readonly Universe universe;
        private readonly TweakValues tweakValues;

        private bool playerDead;

        /// <summary>
        /// Reused every frame to collect finished unit views, so that no list is allocated per
        /// frame.
        /// </summary>
        private List<Unit> removes = new List<GameLogic.Board.Unit.Unit>();

        public GameViews(GameViewSetup gameViewSetup, GameLogic.GameLogic gameLogic, LevelEditorState levelEditorState,
            landetor.Menu.MenuCanvas menuCanvas, GameCameraMover cameraMover, Universe universe, TweakValues tweakValues)
        {
            this.tweakValues = tweakValues;
            this.universe = universe;

            this.gameViewSetup = gameViewSetup;
            this.gameLogic = gameLogic;
            this.levelEditorState = levelEditorState;
            this.cameraMover = cameraMover;
            // The camera controller receives the same event source, so it reacts to game events on
            // its own.
            gameCameraController = new GameCameraController(cameraMover, gameLogic.gameEvents, tweakValues);

            cameraShaker = new CameraShaker(cameraMover);

            gameLogic.gameEvents.onUnitSpawned += OnUnitSpawned;
            gameLogic.gameEvents.onUnitKilled += OnUnitKilled;
            gameLogic.gameEvents.onBoardsCreated += OnBoardsCreated;
            gameLogic.gameEvents.onBaselineDamaged += OnBaselineDamaged;
            gameLogic.gameEvents.onRequestCameraShake += OnRequestCameraShake;
            gameLogic.gameEvents.onSkillAboutToHit += OnSkillAboutToHit;
            gameLogic.gameEvents.onBaselineDestroyed += OnBaselineDestroyed;
            gameLogic.gameEvents.onGameRevive += OnGameRevive;

            uiRoot = menuCanvas.gameObject;
            uiCamera = menuCanvas.uiCamera;

            // The trail lives under the menu canvas on the UI layer, so uiCamera renders it; it
            // starts with emission off.
            selectTrailEffect = Object.Instantiate(gameViewSetup.effectRepository.selectionTrail);
            selectTrailEffect.transform.SetParent(uiRoot.transform, false);
            RenderUtil.SetLayerRecursive(selectTrailEffect, LayerMask.NameToLayer("UI"));
            SetTrailActive(false);

            // The material controller is optional and is looked up by object name, which is why
            // every use below checks it first.
            var globalMaterialControllers = GameObject.Find("GlobalMaterialController");
            if (globalMaterialControllers)
            {
                globalMaterialController = globalMaterialControllers.GetComponent<GlobalMaterialControl>();
            }
        }

        /// <summary>
        /// Fires for either board; UpdateEndGameSequence then counts yieldTime down and zooms onto
        /// the player's hero, unless StartVictory clears doHeroZoomIn first.
        /// </summary>
        private void OnBaselineDestroyed(Board obj)
        {
            doHeroZoomIn = true;
            yieldTime = tweakValues.zoomOnHeroDelay;
        }
        
        public void SetVignetteHighlightEnabled(bool enabled)
        {
            if (globalMaterialController)
            {
                globalMaterialController.SetVignetteHighlightEnabled(enabled);
            }
        }

        public void OnLocationFailed()
        {
            // bad practice..
            // assuming that an enabled state means that it has to be reset..
            if (globalMaterialController)
                globalMaterialController.SetVignetteEnabled(false);
        }


        private void OnGameRevive()
        {
            // Clearing playerDead lets a later lethal hit play the defeat again.
            playerBoardView.GetBaselinePresenter().GetHero().Revive();
            playerDead = false;
            if (globalMaterialController)
                globalMaterialController.SetVignetteEnabled(false);
        }

        public BoardView GetBoardView(Side side)
        {
            // Any side other than Player maps to the enemy board view.
            return side == Side.Player ? playerBoardView : enemyBoardView;
        }

        public void Destroy()
        {
            gameCameraController.Destroy();
            DestroyBoards();

            gameLogic.gameEvents.onUnitSpawned -= OnUnitSpawned;
            gameLogic.gameEvents.onBoardsCreated -= OnBoardsCreated;
            gameLogic.gameEvents.onBaselineDamaged -= OnBaselineDamaged;
            gameLogic.gameEvents.onRequestCameraShake -= OnRequestCameraShake;
            gameLogic.gameEvents.onSkillAboutToHit -= OnSkillAboutToHit;
            gameLogic.gameEvents.onBaselineDestroyed -= OnBaselineDestroyed;
            gameLogic.gameEvents.onGameRevive -= OnGameRevive;
        }

        // ReSharper disable once UnusedParameter.Local
        private void OnSkillAboutToHit(SkillInstance skill, Unit target, float timeTilHit, Vector2 gameCoords)
        {
            // Only damage aimed at the enemy side counts: the skill must target the enemy board,
            // or its unit target must stand on it.
            if (skill.enemyBoard != gameLogic.enemyBoard && (target == null || target.board != gameLogic.enemyBoard))
            {
                return;
            }

            var damageProperties = skill.GetDamageNextHit(target);

            var damage = damageProperties.damage;

            if (target != null)
            {
                // A unit target can pass part of the hit on to its baseline, and that share is
                // what counts as face damage.
                damage = target.GetDamageToBaseline(damageProperties.damage, damageProperties.critDamage);
            }
            else
            {
                // if target is baseline and its board cant take damage, then we dont want dmg output
                if (!gameLogic.enemyBoard.BaselineTakesDamage())
                {
                    damage = 0;
                }
            }

            if (damage <= 0)
            {
                return;
            }

            queuedFaceDamage += damage;
            faceDamageQueue.Add(damage);

            // Example: with enemy HP 12 and queued hits of 5 and 8, the total of 13 reaches 12 and
            // starts the victory. The HP > 0 check keeps an already beaten board from starting it
            // again.
            if (gameLogic.enemyBoard.GetHp() > 0 && queuedFaceDamage >= gameLogic.enemyBoard.GetHp())
            {
                StartVictory(skill, timeTilHit, gameCoords);
            }
        }

        /// <summary>
        /// Undoes StartVictory after the predicted lethal hits failed to finish the enemy: it
        /// clears the queue, ends slow motion, resets the HUD and stops the hero's victory pose.
        /// </summary>
        private void AbortVictory()
        {
            hasStartedVictory = false;
            faceDamageQueue.Clear();
            queuedFaceDamage = 0;
            // As at the other call sites, globalMaterialController may be absent from the scene.
            if (globalMaterialController)
                globalMaterialController.SetVignetteEnabled(false);
            Globals.Get().menuSystems.GameHud.UnEndGame();

            TimeScaler.Get().SetTimeScale(1);
            unSlowMoed = false;

            playerBoardView.GetBaselinePresenter().UnVictory();
        }

        public void StartVictory(SkillInstance skill, float timeTilHit, Vector2 gameCoords)
        {
            if (!hasStartedVictory)
            {
                Globals.Get().menuSystems.GameHud.EndGame();
                doHeroZoomIn = false;

                // Needs coordinateConverter, so this only works after OnBoardsCreated has run.
                Vector3 zoomFocus = coordinateConverter.GameToWorld(gameCoords);

                gameCameraController.FocusOnFinalHit(zoomFocus);

                // The floor keeps the time scale computed below above zero: a hit at 0 s would
                // give a scale of 0.
                timeTilHit = Mathf.Max(timeTilHit, 0.05f);

                hasStartedVictory = true;
                unSlowMoed = false;

                var globals = Globals.Get();

                var slowMotionSfx = globals.soundSetup.slowMotionJingle;
                var soundManager = globals.soundManager;
                soundManager.StopPlaying(SoundCategory.Music);
                soundManager.PlaySoundEvent(slowMotionSfx);

                var stopFocusingAfterSeconds = tweakValues.finalHitSecondsTilImpact;
                // Runs as a real-time coroutine, so the slow motion does not stretch this delay.
                Globals.Get().StartChildCoroutine(StopFocusingOnFinalHit(stopFocusingAfterSeconds+tweakValues.finalHitZoomOutDelay));

                var fadeTime = timeTilHit / 2;
                // This turns timeTilHit into a time scale, chosen so the remaining game time of
                // the hit spans the rest of the focus window. Example: a hit 1 s away with
                // finalHitSecondsTilImpact 2 gives fade 0.5 and scale 0.5 / 1.5 ≈ 0.33.
                timeTilHit = (timeTilHit - fadeTime) / (stopFocusingAfterSeconds - fadeTime);

                TimeScaler.Get().TweenTo(timeTilHit, fadeTime);

                foreach (var unitView in unitViews)
                {
                    unitView.Value.HideStatus();
                }

                IUnitListener skipListener;

                if (skill != null)
                {
                    IUnitListener sourceView = skill.properties.sourceView;
                    skipListener = sourceView;
                }
                else
                {
                    skipListener = null;
                }

                // Every stable player unit cheers, except the one whose view is the skill's source
                // view.
                foreach (var friendlyUnitView in friendlyUnitViews)
                {
                    if (friendlyUnitView.Value != skipListener)
                    {
                        if (friendlyUnitView.Key.IsStable())
                        {
                            friendlyUnitView.Value.Cheer();
                        }
                    }
                }

                if (skill != null && skill.properties.source)
                {
                    var unitGameObject = skill.properties.source.listener.GetGameObject();

                    Object.Instantiate(gameViewSetup.effectRepository.finalHitUnitEffect, 
                        zoomFocus, Quaternion.identity);
                    if (unitGameObject != null)
                    {
                        // Moves the attacking unit's object, with its children, onto the Vignette
                        // layer while the vignette is on.
                        RenderUtil.SetLayerRecursive(unitGameObject.gameObject, LayerMask.NameToLayer("Vignette"));
                    }
                }

                if (globalMaterialController)
                {
                    globalMaterialController.SetVignetteEnabled(true);
                }

                yieldTime = stopFocusingAfterSeconds + tweakValues.finalHitSecondsAfterImpact;
                // Wall-clock start time, which Time.timeScale does not affect, compared against
                // yieldTime in UpdateEndGameSequence.
                startTime = Time.realtimeSinceStartup;
                playerBoardView.GetBaselinePresenter().Victory();
            }
            else
            {
                // Each further lethal prediction during the sequence extends the wait by 0.6 s.
                yieldTime += 0.6f;
            }
        }

        /// <summary>
        /// Only one branch runs per frame, in priority order. First, the slow-motion wait until
        /// startTime + yieldTime, after which time returns to 1 over 0.3 s. Next, the hero zoom
        /// countdown. Last, the abort when the enemy survived.
        /// </summary>
        private void UpdateEndGameSequence()
        {
            if (hasStartedVictory && !unSlowMoed)
            {
                if (Time.realtimeSinceStartup < startTime + yieldTime)
                {
                    return;
                }

                TimeScaler.Get().TweenTo(1f, 0.3f);
                unSlowMoed = true;

                if (globalMaterialController)
                {
                    globalMaterialController.SetVignetteEnabled(false);
                }
            }

            else if (doHeroZoomIn)
            {
                // Scaled delta time, so this countdown slows together with the game.
                yieldTime -= Time.deltaTime;
                if (yieldTime <= 0f)
                {
                    gameCameraController.FocusOnObject(playerBoardView.GetBaselinePresenter()
                            .GetHero().gameObject, tweakValues.zoomOnHeroDistance);
                    doHeroZoomIn = false;
                }
            }
            else if (hasStartedVictory && unSlowMoed && enemyBoardView.board.GetHp() > 0)
            {
                AbortVictory();
            }
        }

        private IEnumerator StopFocusingOnFinalHit(float afterSeconds)
        {
            yield return new WaitForSecondsRealtime(afterSeconds);
            gameCameraController.StopFocusingOnFinalHit();
        }

        private void OnBaselineDamaged(Board board, int damage, bool isCrit, int column)
        {
            // Removes one queued entry equal to the landed damage; a hit whose damage matches no
            // queued value leaves the queue unchanged.
            if (board.side == Side.Enemy && faceDamageQueue.Contains(damage))
            {
                queuedFaceDamage -= damage;
                faceDamageQueue.Remove(damage);
            }

            // playerDead makes the defeat animation and vignette fire once per death, until
            // OnGameRevive clears it.
            bool playerDied = board.side == Side.Player && board.GetHp() <= 0 && !playerDead;
            if (playerDied)
            {
                playerDead = true;
                if (globalMaterialController)
                    globalMaterialController.SetVignetteEnabled(true);
                
                playerBoardView.GetBaselinePresenter().GetHero().Defeat();
            }
            else if (board.side == Side.Player)
            {
                playerBoardView.GetBaselinePresenter().GetHero().Hit();
            }
            
            // Large hits of 5 or more, and the killing hit, shake the camera for 0.3 s at strength
            // 1.
            if (damage >= 5 || playerDied)
            {
                cameraShaker.Shake(0.3f, 1f);
            }
        }

        private void OnRequestCameraShake(float duration, float shakeStrength)
        {
            cameraShaker.Shake(duration, shakeStrength);
        }

        private void SetTrailActive(bool active)
        {
            selectionActive = active;
            foreach (var p in selectTrailEffect.GetComponentsInChildren<ParticleSystem>())
            {
                var em = p.emission;
                em.enabled = active;
            }

            // Activating needs a selected unit, since its unit type's art color tints the
            // particles; Update only activates when one exists.
            if (active)
            {
                var selectedUnit = playerBoardView.board.selection.selectedUnit;
                var unitType = Globals.Get().unitDatabase.GetUnitType(selectedUnit.type.data.id);
                RenderUtil.ColorChildrenParticleEffects(selectTrailEffect, unitType.artColor, true);
            }
        }


        private void OnBoardsCreated(GameLogic.GameLogic gameLogic, Board board, Board enemyBoard)
        {
            // Clears the old views and victory state first; the converter built next is shared by
            // the tile indicators, both board views and the attack views.
            DestroyBoards();
            // create boards

            coordinateConverter = new CoordinateConverter(board, enemyBoard);
            tileIndicatorViews = new TileIndicatorViews(this, gameViewSetup, coordinateConverter);
            // DestroyBoards leaves the attack views alone, so they are torn down here.
            if (attackViews != null)
                attackViews.Destroy();

            playerBoardView = new BoardView(this, gameLogic, board, gameViewSetup, levelEditorState, coordinateConverter,
                universe, tweakValues);
            enemyBoardView = new BoardView(this, gameLogic, enemyBoard, gameViewSetup, levelEditorState,
                coordinateConverter, universe, tweakValues);

            attackViews = new AttackViews(coordinateConverter, gameLogic,playerBoardView, enemyBoardView);
        }

        private void DestroyBoards()
        {
            if (tileIndicatorViews != null)
                tileIndicatorViews.Destroy();

            hasStartedVictory = false;
            queuedFaceDamage = 0;
            unitViews.Clear();
            friendlyUnitViews.Clear();
            if (playerBoardView != null)
            {
                playerBoardView.Destroy();
                playerBoardView = null;
            }

            if (enemyBoardView != null)
            {
                enemyBoardView.Destroy();
                enemyBoardView = null;
            }
        }

        private void OnUnitKilled(Unit unit)
        {
        }

        private void OnUnitSpawned(Unit unit)
        {
            // Each unit view attaches to its own side's board view; player units also go into
            // friendlyUnitViews so they can cheer.
            var unitViewsRoot = (unit.board.side == Side.Enemy) ? enemyBoardView : playerBoardView;
            var unitView = new UnitView(unit, unitViewsRoot, gameViewSetup);
            unitViews[unit] = unitView;

            if (unit.board.side == Side.Player)
            {
                friendlyUnitViews[unit] = unitView;
            }
        }

        public UnitView GetUnitView(Unit unit)
        {
            UnitView view;
            // On a miss, TryGetValue leaves view at null, so callers get null for unknown units.
            unitViews.TryGetValue(unit, out view);
            return view;
        }

        public void Update()
        {
            cameraShaker.Update();
            // During cutscenes the camera controller is not updated.
            if (!gameLogic.gameRoundValues.cutScene)
            {
                gameCameraController.Update();
            }

            if (playerBoardView)
            {
                attackViews.Update();
                playerBoardView.Update(null);
                enemyBoardView.Update(gameLogic.enemyBoardHints);

                if (playerBoardView.board.selection.selectedUnit && Input.GetMouseButton(0))
                {
                    if (!selectionActive)
                    {
                        SetTrailActive(true);
                    }

                    var pos = uiCamera.ScreenToWorldPoint(Input.mousePosition);
                    // Fixed depth in front of the UI camera, so the trail stays visible.
                    pos.z = 5f;
                    selectTrailEffect.transform.position = pos;
                }
                else
                {
                    if (selectionActive)
                        SetTrailActive(false);
                }
            }

            // Finished views are collected first and removed afterwards, because changing a
            // Dictionary while enumerating it throws.
            removes.Clear();

            using (var e = unitViews.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    e.Current.Value.Update();
                    if (e.Current.Value.IsDone())
                    {
                        removes.Add((e.Current.Key));
                    }
                }
            }
            for (int i = 0; i < removes.Count; i++)
            {
                friendlyUnitViews.Remove(removes[i]);
                unitViews.Remove(removes[i]);
            }

            // Runs last, after the views of this frame have updated.
            UpdateEndGameSequence();
        }

        public void FixedUpdate()
        {
            if (playerBoardView)
            {
                playerBoardView.FixedUpdate();
                enemyBoardView.FixedUpdate();
            }

            // Ends the pause that OnStartLevel set for the intro unit, once its sequence reports
            // done.
            if (unitIntro != null && unitIntro.IsDone())
            {
                Object.Destroy(unitIntro.gameObject);
                unitIntro = null;
                gameLogic.SetPaused(false, false);
            }
        }

        public void OnStartLevel(Level level, GameObject introFocus, float introZoomDistance)
        {
            int size = level.enemyGridDefinition.sizeY + level.gridDefinition.sizeY;
            // Taller combined grids move the resting distance: each row past 8 subtracts 9.
            // Example: 5 + 5 rows gives (10 - 8) × -9 = -18 added to cameraRestingDistance.
            float adjustedRestingDistance = (size > 8 ? (size - 8) * -9f : 0f) + level.cameraRestingDistance;
            if (!gameLogic.gameRoundValues.cutScene)
            {
                gameCameraController.Intro(introFocus, introZoomDistance, adjustedRestingDistance);
            }

            if (level.introUnit != null)
            {
                unitIntro = RenderUtil.InstantiatePrefab<UnitIntroSequence>(gameViewSetup.unitIntroPrefab);
                unitIntro.Init(level.introUnit, level.GetEnemyLevel((int)ApplicationModel.difficulty));
                gameLogic.SetPaused(true, true);
            }
        }

        public void Over(GameObject gameObject, Side side)
        {
            // Hovering a grid slot targets its position, and hovering any other object clears the
            // target; a null object changes nothing.
            UnitGridSlot gridSlot = UnitGridViewUtils.GetGridSlot(GetBoardView(side), gameObject);
            if (gridSlot)
            {
                gameLogic.UpdateSelectionTarget(true, gridSlot.position);
            }
            else if (gameObject)
            {
                gameLogic.UpdateSelectionTarget(false, global::landetor.GameLogic.Core.Vector2i.Zero);
            }
        }

        public void Up()
        {
            gameLogic.UpdateSelectionTarget(false, global::landetor.GameLogic.Core.Vector2i.Zero);
        }
    }
}
