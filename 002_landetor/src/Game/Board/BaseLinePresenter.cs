/*
 * Builds and drives the visuals for one board's baseline: the baseline prefab, the hero figure on
 * the player side, and a BoardHintView that shows upcoming units along it. The constructor takes
 * the level's baseline definition for the board's side, or the universe default when the level has
 * none, and places it at the converted baseline position. It then subscribes to four game events,
 * and Destroy must undo those subscriptions. Damage, hit, revive and first-turn calls arrive
 * through the owning BoardView, while attack, spell and reinforce events come straight from the
 * game events and go to the hero. The dead flag keeps the death effect from replaying and switches
 * hit effects to their dead variant until a revive.
 */
using System;
using landetor.GameLogic.Board;
using landetor.GameLogic.Core;
using landetor.UserProgress;

namespace landetor.Game.Board
{
    using GameLogic;
    using GameLogic.Board.Definition;
    using Common;
    using Events;
    using Scripts;
    using UnityEngine;
    
    public class BaseLinePresenter
    {
        /// <summary>
        /// Instantiated baseline prefab, left null when the definition has no prefab; effects,
        /// baselineController and baselineAnimator are then null too, which is why every use of
        /// them is guarded.
        /// </summary>
        private readonly GameObject baseline;
        private readonly GameObject heroGameObject;
        /// <summary>
        /// Set only on the player side; on the enemy side this and heroGameObject stay null, so the
        /// Unity truth tests in the hero handlers fail and nothing plays.
        /// </summary>
        private readonly PlayerBaselineHero hero;
        private readonly Effects effects;
        private readonly BaselineController baselineController;
        private readonly Animator baselineAnimator;
        private readonly BoardHintView boardHintView;
        private readonly CoordinateConverter coordinateConverter;
        private readonly GameLogic gameLogic;
        private readonly GameViewSetup gameViewSetup;
        private readonly landetor.GameLogic.Board.Board board;
        /// <summary>
        /// Animator parameter hashes computed once, so SetTrigger gets an int instead of hashing
        /// the name on each call.
        /// </summary>
        private readonly int hitTrigger = Animator.StringToHash("Injury");
        private readonly int dieTrigger = Animator.StringToHash("Die");
        private readonly int reviveTrigger = Animator.StringToHash("Revive");
        private readonly int showTrigger = Animator.StringToHash("Show");
        /// <summary>
        /// Set when HP first reaches zero and cleared by OnGameRevive; it stops the die effect from
        /// firing again on later damage and selects the dead hit effect.
        /// </summary>
        private bool dead;

        public BaseLinePresenter(GameLogic gameLogic, GameViewSetup gameViewSetup, landetor.GameLogic.Board.Board board, Transform parentTransform, CoordinateConverter coordinateConverter, Universe universe, TweakValues tweakValues)
        {
            this.gameLogic = gameLogic;
            this.gameViewSetup = gameViewSetup;
            this.board = board;
            this.coordinateConverter = coordinateConverter;
            // The baseline position is asked for in game coordinates and then converted to world
            // space, and both the baseline and the hero are spawned there.
            var vec2BaselinePos = coordinateConverter.GetBaseLinePosition(board.side);
            var baselinePos = coordinateConverter.GameToWorld(vec2BaselinePos);
            var baselineDefinition = board.side == Side.Player ? (gameLogic.level.playerBaseline != null ? gameLogic.level.playerBaseline : universe.defaultPlayerBaseline) : (gameLogic.level.enemyBaseline != null ? gameLogic.level.enemyBaseline : universe.defaultEnemyBaseline);
            if(baselineDefinition.prefab)
            {
                baseline = (GameObject) UnityEngine.Object.Instantiate(baselineDefinition.prefab, baselinePos, Quaternion.identity);
                baseline.transform.SetParent(parentTransform, false);
                effects = baseline.GetComponent<Effects>();
                // Scale is proportional to board width against seven columns: a 7-column board
                // gives scale 1, a 5-column board about 0.714.
                float baseLineScale = board.unitGrid.size.x / 7f;
                baseline.transform.localScale = new Vector3(baseLineScale, baseLineScale, baseLineScale);
                baselineController = baseline.GetComponentInChildren<BaselineController>();
                baselineAnimator = baseline.GetComponentInChildren<Animator>();
            }
            if (board.side == Side.Player)
            {
                // In a cut scene the ratatoskHero prefab is used instead of playerHero, and the
                // reinforcement button is hidden below.
                if (gameLogic.gameRoundValues.cutScene)
                {
                    heroGameObject = (GameObject) UnityEngine.Object.Instantiate(gameViewSetup.ratatoskHero, baselinePos, Quaternion.identity);
                }
                else
                {
                    heroGameObject = (GameObject) UnityEngine.Object.Instantiate(gameViewSetup.playerHero, baselinePos, Quaternion.identity);
                }
                hero = heroGameObject.GetComponent<PlayerBaselineHero>();
                hero.SetReinforcementButtonVisible(!gameLogic.gameRoundValues.cutScene);
            }
            // The hint view is created for both sides, anchored at the same world position as the
            // baseline.
            boardHintView = new BoardHintView(coordinateConverter,tweakValues, board, gameViewSetup, parentTransform, baselinePos);
            // Each handler added here is removed in Destroy; leaving one attached would keep the
            // event calling into a destroyed presenter.
            gameLogic.gameEvents.onBaselineDestroyed += OnBaselineDestroyed;
            gameLogic.gameEvents.onPlayerReinforce += OnPlayerReinforce;
            gameLogic.gameEvents.onSpellCast += OnSpellCast;
            gameLogic.gameEvents.onStartAttacks += OnUnitsAttack;
        }

        /// <summary>
        /// Attack and spell events name a side, so only the presenter whose board matches that side
        /// plays the hero animation.
        /// </summary>
        private void OnUnitsAttack(Side side, int turn)
        {
            if (board.side == side && hero)
            {
                hero.Attack();
            }
        }

        private void OnSpellCast(Side side, int turn)
        {
            if (board.side == side && hero)
            {
                hero.Spell();
            }
        }

        /// <summary>
        /// Reinforce carries no side, so every presenter receives it; only the player side has a
        /// hero to react.
        /// </summary>
        private void OnPlayerReinforce(bool finalattack, bool initial)
        {
            if (hero)
            {
                hero.Reinforce();
            }
        }

        /// <summary>
        /// Unity's Destroy accepts a null object, so this also runs on the enemy side where
        /// heroGameObject was never created.
        /// </summary>
        public void Destroy()
        {
            GameObject.Destroy(baseline);
            GameObject.Destroy(heroGameObject);
            boardHintView.Destroy();
            gameLogic.gameEvents.onBaselineDestroyed -= OnBaselineDestroyed;
            gameLogic.gameEvents.onPlayerReinforce -= OnPlayerReinforce;
            gameLogic.gameEvents.onSpellCast -= OnSpellCast;
            gameLogic.gameEvents.onStartAttacks -= OnUnitsAttack;
        }

        public PlayerBaselineHero GetHero()
        {
            return hero;
        }

        public void Victory()
        {
            if (hero)
            {
                var baselineHero = hero.GetComponent<PlayerBaselineHero>();
                if (baselineHero)
                {
                    baselineHero.Victory();
                }
            }
        }

        public void UnVictory()
        {
            if (hero)
            {
                var baselineHero = hero.GetComponent<PlayerBaselineHero>();
                if (baselineHero)
                {
                    baselineHero.UnVictory();
                }
            }
        }

        /// <summary>
        /// Called each frame from BoardView.Update; besides pushing hints, it refreshes the hero's
        /// reinforcement count and whether reinforce can be pressed, and disables the hero collider
        /// while a unit is selected on the player board.
        /// </summary>
        public void Update(BoardHints hints, int numReinforcements)
        {
            boardHintView.Update(hints);

            if (hero)
            {
                var baselineHero = hero.GetComponent<PlayerBaselineHero>();
                if (baselineHero)
                {
                    baselineHero.numReinforcements = numReinforcements;
                    baselineHero.canReinforce = gameLogic.CanPressReinforce();
                    baselineHero.disableCollider = (gameLogic.playerBoard.selection.selectedUnit != null);
                }
            }
        }

        /// <summary>
        /// Reached only through BoardView, which has already checked that the event belongs to this
        /// board; nothing happens when no baseline prefab was created.
        /// </summary>
        public void OnBaselineDamaged(landetor.GameLogic.Board.Board board, int damage, bool isCrit, int column)
        {
            if (!baseline)
            {
                return;
            }

            // The column is converted to world space and only its x is used, so the damage number
            // appears over the column that was struck.
            var offset = coordinateConverter.BoardToWorld(new Vector2i(column, 0), board.side);
            if (damage > 0)
            {
                // The critical prefab is used when isCrit is set; zero or negative damage shows no
                // number but still runs the death and fade checks below.
                var damageReceivedText = (GameObject)UnityEngine.Object.Instantiate(isCrit ? gameViewSetup.damageReceivedCritical : gameViewSetup.damageReceived, this.baseline.transform.position + new Vector3(offset.x, 1, -3), Quaternion.Euler(new Vector3(0, 0, 0)));
                // The damage prefab must contain Root/BlockedText and Root/Text children;
                // FindChild returns null otherwise and the following member access throws.
                var blockedTextObj = damageReceivedText.transform.FindChild("Root").FindChild("BlockedText").gameObject;
                blockedTextObj.SetActive(false);
                var textRootObj = damageReceivedText.transform.FindChild("Root").FindChild("Text").gameObject;
                var textmesh = textRootObj.GetComponent<TextMesh>();
                textmesh.text = damage.ToString();
                // The popup removes itself after three seconds.
                UnityEngine.Object.Destroy(damageReceivedText, 3.0f);
            }

            // Guarded by dead, so a board that stays at or below zero HP plays the die effect and
            // trigger only once.
            if (board.GetHp() <= 0 && !dead)
            {
                dead = true;
                TriggerEffect("CT_Die");
                boardHintView.Die();
                if (baselineAnimator)
                {
                    baselineAnimator.SetTrigger(dieTrigger);
                }
            }

            if (baselineController)
            {
                // The float cast avoids integer division: 30 HP against an enemyHp of 120 gives a
                // fade of 0.25 instead of 0.
                baselineController.targetFade = (float)board.GetHp() / gameLogic.gameRoundValues.enemyHp;
            }
        }

        public void OnBaselineHit(landetor.GameLogic.Board.Board board, int column)
        {
            if (baseline)
            {
                var offset = coordinateConverter.BoardToWorld(new Vector2i(column, 0), board.side);
                // No hit effect is spawned unless hitEffectPrefab is set, even if a dead variant
                // exists; the dead variant is optional.
                if (baselineController && baselineController.hitEffectPrefab)
                {
                    if (!dead)
                    {
                        UnityEngine.Object.Instantiate(baselineController.hitEffectPrefab, this.baseline.transform.position + new Vector3(offset.x, 1, 0), Quaternion.Euler(new Vector3(0, 0, 0)));   
                    }
                    else if (baselineController.hitEffectDeadPrefab != null)
                    {
                        UnityEngine.Object.Instantiate(baselineController.hitEffectDeadPrefab, this.baseline.transform.position + new Vector3(offset.x, 1, 0), Quaternion.Euler(new Vector3(0, 0, 0)));   
                    }
                }
                // The hit effect and animator trigger still fire after death, so a dead baseline
                // keeps reacting to hits.
                TriggerEffect("CT_Hit");
                if (baselineAnimator)
                {
                    baselineAnimator.SetTrigger(hitTrigger);
                }
            }
        }

        /// <summary>
        /// Plays a named effect on the baseline's Effects component and does nothing when the
        /// prefab has none.
        /// </summary>
        private void TriggerEffect(string name)
        {
            if (effects)
            {
                effects.PlayEffect(name);
            }
        }

        /// <summary>
        /// Only the player side revives; the animator is used only when present.
        /// </summary>
        public void OnGameRevive()
        {
            if (board.side == Side.Player)
            {
                // Clearing dead lets the next damage that brings HP to zero play the death
                // sequence again.
                dead = false;
                if (baselineAnimator)
                {
                    baselineAnimator.SetTrigger(reviveTrigger);
                }
            }
        }

        /// <summary>
        /// The event fires for any board, so the comparison keeps final death to the presenter of
        /// the destroyed board.
        /// </summary>
        private void OnBaselineDestroyed(landetor.GameLogic.Board.Board board)
        {
            if (baselineController && board == this.board)  
            {
                baselineController.OnFinalDeath();
            }
        }

        /// <summary>
        /// Called by BoardView on the player's turn 0; the enemy baseline never gets the Show
        /// trigger.
        /// </summary>
        public void OnFirstTurn()
        {
            if (board.side == Side.Player && baselineAnimator != null)
            {
                baselineAnimator.SetTrigger(showTrigger);
            }
        }
    }
}
