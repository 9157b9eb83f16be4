/*
 * Runs the in-game HUD: health bars, the turn and move counters, hero skill buttons, the loot
 * view, editor and cheat indicators, and buttons that forward to the commander or to menus. Setup
 * happens in steps. The first Init overload wires menu services and subscribes to ViewEvents, the
 * second supplies the game logic and commander, StartLevel configures one level, and Show
 * activates the HUD. After that, FixedUpdate polls gameLogic on every physics step and compares
 * against values cached from the previous step to trigger bounces and turn-change effects, while
 * OnDestroy removes the ViewEvents handlers.
 */
using System;
using TeltaRex.Core;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;
using landetor.Game.Skills.Logic;
using landetor.Common;
using landetor.Game;
using landetor.Game.Loot;
using landetor.GameLogic;
using landetor.GameLogic.Board;
using landetor.Menu;
using landetor.Game.Skills;
using landetor.Content;
using landetor.Game.Events;
using landetor.Scripts;
using UnityEngine.EventSystems;

namespace landetor.Ui {
    public class GameHud : MonoBehaviour {
        public Animator turnChangeAnimation;
        public Animator moveUsedFillAnimation;
        public GameObject turnChangeEffectPrefab;
        public Text numTurnsLeftText;
        public GameObject numTurnsLeftOn;
        public GameObject numTurnsLeftOff;
        public GameObject movesRoot;
        public GameObject skipTutorial;

        public ProgressBar enemyHpBar;
        public ProgressBar bossHpBar;
        public ProgressBar playerHpBar;

        public LootView lootView;

        public Transform inGame;

        public Text gameDebugStatsText;
        public GameObject editorIndicator;
        public GameObject editorSetLevelIndicator;
        public GameObject editorImmortalIndicator;

        public GameObject spellRoot;
        public GameObject spellButtonPrefab;

        public int lowHpEffectThreshold;

        public Effects hudEffects;

        private Camera uiCamera;

        private GameLogic.GameLogic gameLogic;
        private GameCommander commander;

        private MenuSystems menuSystems;

        private GameRoundValues gameRoundValues;

        /// <summary>
        /// Starts at -1 so the first comparison in FixedUpdate never bounces the enemy bar.
        /// </summary>
        private int oldEnemyHp = -1;
        private int oldHp;


        private HeroSkillButton heroSkillButton;
        private TutorialManager tutorialManager;

        private GameViews gameViews;
        private Settings settings;

        public float turnCounterOffset;

        /// <summary>
        /// Turn count shown at the last step; -1 means nothing shown yet, which suppresses the
        /// change animation.
        /// </summary>
        private int numTurnsLeft;

        private GameDebugStats gameDebugStats;

        private Camera gameCamera;

        public GameObject moveArrowLeft;
        public GameObject moveArrowRight;

        /// <summary>
        /// Base text colours captured in Awake; the low-HP pulse multiplies them, and the plain
        /// values are restored when HP recovers.
        /// </summary>
        private Color enemyHpTextColor;
        private Color bossHpTextColor;
        private Color playerHpTextColor;

        private int movesLeft;
        private bool bossLevel;

        public void Init(MenuSystems menuSystems, GameViewSetup gameViewSetup, Content.ItemDatabase itemDatabase, MenuCanvas menuCanvas, TweakValues tweakValues,
            Settings settings, MenuSetup menuSetup, StandardItems standardItems) {
            this.menuSystems = menuSystems;
            
            this.settings = settings;

            lootView.Init(gameViewSetup, menuCanvas, menuSetup, hudEffects, standardItems);
            uiCamera = menuCanvas.uiCamera;

            gameDebugStats = new GameDebugStats(gameDebugStatsText);

            movesLeft = 3;
            ViewEvents.onSetBoardCanTakeDamage += OnSetBoardCanTakeDamage;
            ViewEvents.onSetMoveArrowEnabled += OnSetMoveArrowEnabled;
        }

        /// <summary>
        /// Directions other than Left and Right are ignored.
        /// </summary>
        private void OnSetMoveArrowEnabled(UIUtils.Direction direction, bool enabled)
        {
            if (direction == UIUtils.Direction.Left)
            {
                moveArrowLeft.SetActive(enabled);
            } else if (direction == UIUtils.Direction.Right)
            {
                moveArrowRight.SetActive(enabled);
            }
        }

        /// <summary>
        /// Leaves the HUD hidden; Show must be called to display it.
        /// </summary>
        public void Init(GameLogic.GameLogic gameLogic, GameCommander commander) {
            this.gameLogic = gameLogic;
            this.commander = commander;
            gameObject.SetActive(false);
        }

        public void Show() {
            gameObject.SetActive(true);
            moveArrowLeft.SetActive(false);
            moveArrowRight.SetActive(false);
            inGame.gameObject.SetActive(true);
            lootView.Show(gameLogic);
            gameDebugStats.Init(gameLogic);
        }

        /// <summary>
        /// The enemy side dims both enemy bars because only one of them is visible per level; alpha
        /// 0.5 marks a board that cannot take damage.
        /// </summary>
        private void OnSetBoardCanTakeDamage(GameLogic.Board.Board board, bool canTakeDamage)
        {
            if (board.side == Side.Enemy)
            {
                enemyHpBar.SetGroupAlpha(canTakeDamage ? 1f : 0.5f);
                bossHpBar.SetGroupAlpha(canTakeDamage ? 1f : 0.5f);
            }
            else
            {
                playerHpBar.SetGroupAlpha(canTakeDamage ? 1f : 0.5f);
            }
        }

        public void Hide() {
            gameObject.SetActive(false);
            lootView.Hide();
        }

        public void EndGame() {
            inGame.gameObject.SetActive(false);
        }

        public void UnEndGame() {
            inGame.gameObject.SetActive(true);
        }

        /// <summary>
        /// Colours are read here, before any low-HP tinting, so they hold the prefab's original
        /// values.
        /// </summary>
        public void Awake() {
            gameObject.SetActive(false);

            enemyHpTextColor = enemyHpBar.text.color;
            bossHpTextColor = bossHpBar.text.color;
            playerHpTextColor = playerHpBar.text.color;
        }

        /// <summary>
        /// Hide also hides the loot view before the event handlers are removed.
        /// </summary>
        public void OnDestroy() {
            Hide();
            ViewEvents.onSetBoardCanTakeDamage -= OnSetBoardCanTakeDamage;
            ViewEvents.onSetMoveArrowEnabled -= OnSetMoveArrowEnabled;
        }

        /// <summary>
        /// Resets both boards to full alpha and picks the bar: a bounty counts as a boss level, so
        /// the boss bar replaces the enemy bar unless the level hides HP entirely.
        /// </summary>
        public void StartLevel(GameRoundValues gameRoundValues, TutorialManager tutorialManager, bool showMoves, bool showReinforcement, GameViews gameViews) {
            this.gameViews = gameViews;
            this.gameRoundValues = gameRoundValues;
            this.tutorialManager = tutorialManager;

            lootView.Reset();

            movesRoot.SetActive(showMoves);

            bool canUseHeroSkills = gameRoundValues.level.data.canUseHeroSkills;
            SetupSkills(canUseHeroSkills);

            SetupMovesHud();
            OnSetBoardCanTakeDamage(gameLogic.playerBoard, true);
            OnSetBoardCanTakeDamage(gameLogic.enemyBoard, true);

            bossLevel = gameRoundValues.level.data.bossLevel || gameRoundValues.bounty != null;
            enemyHpBar.gameObject.SetActive(!gameRoundValues.level.data.hideHpFromHud && !bossLevel);
            bossHpBar.gameObject.SetActive(!gameRoundValues.level.data.hideHpFromHud && bossLevel);
            playerHpBar.gameObject.SetActive(!gameRoundValues.level.data.hideHpFromHud);

            // Reset so the first FixedUpdate draws the turn counter without playing the
            // turn-change animation.
            numTurnsLeft = -1;
        }

        /// <summary>
        /// Maps a point beside the player grid's right line into UI space: world to screen through
        /// the game camera, then screen to world through the UI camera. Z is flattened in both
        /// world and local space so the counter sits on the canvas plane, and the method returns
        /// early if the views are missing.
        /// </summary>
        private void SetupMovesHud() {
            if (gameViews == null || gameViews.GetBoardView(Side.Player) == null) return;
            Vector3 counterPos = gameViews.GetBoardView(Side.Player).GetGridView().rightLine.transform.position;
            counterPos.x += turnCounterOffset;
            if (gameCamera == null) {
                gameCamera = RenderUtil.GetGameCamera(false);
            }
            Vector3 worldCounterPos = uiCamera.ScreenToWorldPoint(gameCamera.WorldToScreenPoint(counterPos));
            worldCounterPos.z = 0f;
            movesRoot.transform.position = worldCounterPos;
            Vector3 localPos = movesRoot.transform.localPosition;
            localPos.z = 0f;
            movesRoot.transform.localPosition = localPos;
        }

        /// <summary>
        /// Rebuilds one button per hero skill; heroSkillButton keeps only the last button created,
        /// and that is the one FixedUpdate feeds with mana.
        /// </summary>
        private void SetupSkills(bool canUse) {
            RenderUtil.DestroyChildren(spellRoot);

            if (canUse) {
                for (int i = 0; i < gameRoundValues.heroStats.skills.Count; i++) {
                    SkillData data = gameRoundValues.heroStats.skills[i];
                    GameObject buttonGo = Instantiate(spellButtonPrefab);
                    buttonGo.transform.SetParent(spellRoot.transform, false);

                    heroSkillButton = buttonGo.GetComponent<HeroSkillButton>();
                    heroSkillButton.Init(data.definition, data.rank);

                    // Copied on each iteration because every closure would otherwise share the
                    // single for-loop variable and see its final value.
                    int copiedIndex = i;
                    heroSkillButton.button.onClick.AddListener(delegate { OnHeroAbilityClicked(copiedIndex); });
                }
            }
            else if (heroSkillButton != null) {
                Destroy(heroSkillButton.gameObject);
                heroSkillButton = null;
            }
        }

        /// <summary>
        /// Activation is sent only if CanPlayerCastSpell allows it, and it goes to whichever side
        /// currently has the turn.
        /// </summary>
        private void OnHeroAbilityClicked(int index) {
            if (gameLogic.CanPlayerCastSpell(index)) {
                commander.ActivateSkill(index, gameLogic.GetTurnSide());
            }
        }

        /// <summary>
        /// Polls at the physics rate, and does nothing until StartLevel has set gameViews.
        /// </summary>
        public void FixedUpdate() {
            if (gameViews != null) {
                if(inGame.gameObject.activeSelf) {
                    SetupMovesHud();
                }

                if (gameLogic == null || gameViews.GetBoardView(Side.Player) == null)
                    return;
                gameDebugStats.DrawGameStats();

                // Negative move counts are clamped to 0, so the animator never receives a negative
                // Moves value.
                int movesLeftNow = Math.Max(0, gameLogic.GetNumMovesLeft());
                bool isPlayerTurn = movesLeftNow > 0 && gameLogic.GetTurnSide() == Side.Player;
                if (moveUsedFillAnimation.isInitialized) {
                    moveUsedFillAnimation.SetBool("Player", isPlayerTurn);
                    moveUsedFillAnimation.SetInteger("Moves", movesLeftNow);
                }

                int numTurnsLeft = gameLogic.GetNumTurnsLeft();

                if (movesLeftNow != movesLeft) {
                    movesLeft = movesLeftNow;
                }
                // Lights the first numTurnsLeft pips and their off counterparts for the rest: with
                // 3 pips and 2 turns, on-pips 0 and 1 and off-pip 2 are active. numTurnsLeftOff
                // needs at least as many children as numTurnsLeftOn.
                if (this.numTurnsLeft != numTurnsLeft) {
                    if (numTurnsLeft >= 0) {
                        for (int i = 0; i < numTurnsLeftOn.transform.childCount; i++) {
                            numTurnsLeftOn.transform.GetChild(i).gameObject.SetActive((i < numTurnsLeft));
                            numTurnsLeftOff.transform.GetChild(i).gameObject.SetActive((i >= numTurnsLeft));
                        }
                        numTurnsLeftText.text = "" + numTurnsLeft;
                    }
                    // The effect plays only when the count changes from a value that was already
                    // shown, not on the first update after StartLevel.
                    if (this.numTurnsLeft >= 0) {
                        turnChangeAnimation.SetTrigger("Hit");
                        GameObject go = Instantiate(turnChangeEffectPrefab);
                        go.transform.SetParent(numTurnsLeftText.transform.parent, false);
                    }
                }
                // A negative turn count hides the counter.
                turnChangeAnimation.gameObject.SetActive(numTurnsLeft >= 0);

                this.numTurnsLeft = numTurnsLeft;

                skipTutorial.SetActive(tutorialManager != null && tutorialManager.IsShowingModal() && settings.IsCheatMode());

                // Same choice of bar as in StartLevel.
                var targetHpBar = bossLevel ? bossHpBar : enemyHpBar;

                if (gameLogic != null && gameLogic.playerBoard != null) {
                    int playerHp = Math.Max(gameLogic.playerBoard.GetHp(), 0);
                    int enemyHp = Math.Max(gameLogic.enemyBoard.GetHp(), 0);
                    // Bounces only on a drop since the last step, not on healing.
                    if (enemyHp < oldEnemyHp) {
                        targetHpBar.Bounce();
                    }
                    if (playerHp < oldHp) {
                        playerHpBar.Bounce();
                    }
                    // Alpha pulses between 0.1 and 1.1 about once a second; because RGB is 1,
                    // multiplying component-wise keeps the base colour's hue.
                    var lowHealtEffectColor = new Color(1, 1, 1, Mathf.Sin(Time.time * 6) * 0.5f + 0.6f);
                    // Zero HP is excluded, so a defeated side stays untinted.
                    if (enemyHp <= lowHpEffectThreshold && enemyHp != 0) {
                        targetHpBar.text.color = lowHealtEffectColor * (bossLevel ? bossHpTextColor : enemyHpTextColor);
                    }
                    else {
                        targetHpBar.text.color = bossLevel ? bossHpTextColor : enemyHpTextColor;
                    }

                    if (playerHp <= lowHpEffectThreshold && playerHp != 0) {
                        playerHpBar.text.color = lowHealtEffectColor * playerHpTextColor;
                    }
                    else {
                        playerHpBar.text.color = playerHpTextColor;
                    }

                    oldHp = playerHp;
                    oldEnemyHp = enemyHp;

                    targetHpBar.progress = enemyHp;
                    // The maximum is re-read every step, so changes to the round values show at
                    // once.
                    targetHpBar.maxProgress = gameLogic.gameRoundValues.enemyHp;

                    playerHpBar.progress = playerHp;
                    playerHpBar.maxProgress = gameLogic.gameRoundValues.GetPlayerMaxHp();

                    if (heroSkillButton) {
                        // The skill button is usable only on the player's turn, and mana is
                        // clamped at 0.
                        if (gameLogic.GetTurnSide() == Side.Player) {
                            heroSkillButton.SetMana(Math.Max(gameLogic.GetMana(Side.Player), 0), gameLogic.GetMaxMana());
                            heroSkillButton.button.interactable = true;
                        }
                        else {
                            heroSkillButton.button.interactable = false;
                        }
                    }

                    // Looks up the object named Main on every step; it must exist and carry a Main
                    // component.
                    var main = GameObject.Find("Main");
                    editorIndicator.SetActive(main.GetComponent<Main>().GetEditorState().enabled);
                    editorSetLevelIndicator.SetActive(settings.UseEditorLevel());
                    editorImmortalIndicator.SetActive(!(gameLogic.playerBoard.BaselineTakesDamage()) && settings.IsCheatMode());
                }
            }
        }

        public void OnSkipTutorialPressed() {
            if (tutorialManager != null) tutorialManager.Dismiss();
        }

        /// <summary>
        /// Ignored while the tutorial shows a modal.
        /// </summary>
        public void DoReinforce() {
            if (tutorialManager == null || !tutorialManager.IsShowingModal()) {
                commander.Reinforce(gameLogic.GetTurnSide());
            }
        }

        /// <summary>
        /// Acts only when the game allows ending the turn. Cheat mode skips the confirmation, and
        /// the popup's delegate reads the turn side at confirmation rather than when the popup
        /// opens.
        /// </summary>
        public void ResetMoves() {
            if (gameLogic.CanEndTurn()) {
                if(settings.IsCheatMode()) {
                    commander.EndTurn(gameLogic.GetTurnSide());
                } else {
                    menuSystems.MessagePopup.Show("Are you sure you want to end your turn?", true, delegate {
                        commander.EndTurn(gameLogic.GetTurnSide());
                    }, null, true, "OK", "CANCEL");
                }
            }
        }

        /// <summary>
        /// The menu title lists location name, level name and display name on separate lines;
        /// SetPaused gets true as its second argument here and false when the menu closes.
        /// </summary>
        public void ShowSettings() {
            if (tutorialManager == null || !tutorialManager.IsShowingModal()) {
                gameLogic.SetPaused(false, true);
                menuSystems.IngameMenu.Show(gameRoundValues.location.name + "\n" + gameRoundValues.level.name +"\n" + gameRoundValues.level.GetDisplayName(), OnIngameMenuClosed);
            }
        }

        private void OnIngameMenuClosed()
        {
            gameLogic.SetPaused(false, false);
        }

        public void ToggleGameStats() {
            gameDebugStats.ToggleActive();
        }

        /// <summary>
        /// World position of the child named Enemy under movesRoot; throws if that child is absent.
        /// </summary>
        public Vector3 GetMovesCounterPosition() {
            return movesRoot.transform.Find("Enemy").transform.position;
        }
    }
}
