/*
 * Animates the hero's XP gain after a won game as a ring and bar that follow the hero on screen.
 * Show turns lifetime XP totals into progress within the current level. MainSequence then fades
 * the group in, runs CountXp, holds for a second and fades out before setting the done flag that
 * callers poll through IsDone. CountXp fills the bar one level at a time, calls the supplied
 * level-up callback at each threshold and recomputes the level span before continuing. A shared
 * FastForwardController lets the cheat-mode skip button or the Escape key collapse the waits and
 * fades.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using landetor.Common;
using landetor.Game;
using landetor.Game.Events;
using landetor.Scripts;
using landetor.Sound;
using landetor.UserProgress.Data;
using landetor.UserProgress;
using TeltaRex.Core;
using landetor.Content;
using landetor.GameLogic;
using landetor.Client.Services;
using landetor.Game.Loot;
using landetor.Client.Data;

namespace landetor.Menu
{
    public class PostGameHeroXpCircleSequence : IModal
    {
        public CanvasGroup canvasGroup;
        public Button skipButton;
        public Effects effects;
        public Image xpProgressImage;
        public Text xpLevelText;
        public Text xpText;
        public Transform xpGroup;
        public UnitProgressBar progressBar;
        public Button devModeButton;

        /// <summary>
        /// currentXp, startXp, targetXp and levelXp are all measured from the start of the current
        /// level rather than as lifetime totals, and CalculateXp sets them together.
        /// </summary>
        float currentXp;
        int startXp;
        int targetXp;
        int levelXp;
        int level;
        bool isDone = false;

        private int xpBefore;
        private int xpGained;
        private float fadeAlpha;
        private float fadeoutDelay;

        private MenuSystems menuSystems;
        private Game.Universe universe;
        private Settings settings;
        private BoolFunction onLevelUp;
        private FastForwardController fastForwardController;
        private Camera uiCamera;
        private Transform followTransform;
        private Vector3 fixedOffset;
        private bool devMode = false;

        public void Init( MenuSystems menuSystems, Game.Universe universe, Settings settings )
        {
            // Both callbacks are empty, so this controller is used here only for its fast-forward
            // flag and its Stop call.
            fastForwardController = new FastForwardController( () => {}, () => {} );
            this.menuSystems = menuSystems;
            this.universe = universe;
            this.settings = settings;
            Hide();
            skipButton.gameObject.SetActive( false );
            devModeButton.gameObject.SetActive( false );

            progressBar.Init( " xp" );
        }

        public void Hide()
        {
            gameObject.SetActive( false );
        }

        public void Show( int xpBefore, int xpGained, Transform followTransform, Camera uiCamera, BoolFunction onLevelUp, Vector3 fixedOffset )
        {
            this.followTransform = followTransform;
            this.uiCamera = uiCamera;
            this.xpBefore = xpBefore;
            this.xpGained = xpGained;
            this.fixedOffset = fixedOffset;
            devModeButton.gameObject.SetActive( settings.IsCheatMode() );
            this.onLevelUp = onLevelUp;

            // At the top level there is nothing to fill, so the sequence is marked done at once
            // without joining the modal manager; IsMaxLevel also sets the level field as a side
            // effect.
            if(IsMaxLevel(xpBefore))
            {
                gameObject.SetActive(false);
                isDone = true;
                return;
            }

            gameObject.SetActive( true );
            menuSystems.modalManager.Add( this, 0, false );

            // This is reset on each showing because the same instance is reused and MainSequence
            // counts it down to zero.
            fadeoutDelay = 1f;
            isDone = false;
            CalculateXp( xpBefore, xpGained );
            SetAlpha( 0f );
            UpdatePosition();

            StartCoroutine( MainSequence() );
        }

        private void UpdatePosition()
        {
            // This runs every frame from Update. Once CountXp clears followTransform at a
            // level-up, the group stops tracking and stays where MoveTo sends it.
            if( uiCamera != null && followTransform != null )
            {
                // Projects the followed object from the game camera to screen space and back out
                // through the UI camera, so the group sits over it. xpGroup keeps its own z so its
                // depth does not change, and fixedOffset is then added in local space.
                Vector3 newPos = uiCamera.ScreenToWorldPoint( landetor.Common.RenderUtil.GetGameCamera( false ).WorldToScreenPoint( followTransform.position ) );
                newPos.z = xpGroup.position.z;
                xpGroup.position = newPos;
                xpGroup.localPosition += fixedOffset;
            }
        }

        public void MoveTo( Vector3 worldPosition, float time )
        {
            // Only x and y come from the caller; the current local depth is kept, and the tween
            // runs in local coordinates.
            worldPosition.z = xpGroup.localPosition.z;
            iTween.MoveTo( xpGroup.gameObject, iTween.Hash( "position",worldPosition, "time",time, "isLocal",true ) );
        }

        private bool IsMaxLevel(int xp)
        {
            LevelXpTable xpTable = universe.playerLevelXpTable;
            // Writes the level field as well as returning a result, so calling this changes the
            // value that level text is later built from.
            level = xpTable.data.GetLevel(xp);
            // The last index of levelXp is taken as the top level; for example, a table with 31
            // entries makes level 30 the maximum.
            int maxLevel = xpTable.data.levelXp.Count - 1;
            return level == maxLevel;
        }

        IEnumerator MainSequence()
        {
            while( fadeAlpha < 1.0f )
            {
                // At 2.2 alpha per second the fade takes about 0.45 s. While fast-forwarding, the
                // loop skips its yield and finishes within one frame.
                SetAlpha( fadeAlpha + Time.deltaTime * 2.2f );
                if( !fastForwardController.ShouldFastForward() ) yield return null;
            }
            yield return StartCoroutine( CountXp() );
            yield return null;
            // Clears a skip made during counting, so the one-second hold and the fade-out play
            // normally unless skipped again.
            fastForwardController.Stop();

            while( fadeoutDelay > 0f )
            {
                fadeoutDelay -= Time.deltaTime;
                if( !fastForwardController.ShouldFastForward() ) yield return null;
            }

            while( fadeAlpha > 0.0f )
            {
                SetAlpha( fadeAlpha - Time.deltaTime * 2.2f );
                if( !fastForwardController.ShouldFastForward() ) yield return null;
            }

            Hide();
            isDone = true;
        }

        public void Update()
        {
            UpdatePosition();
            // The skip button is shown only in cheat mode, and this is checked again every frame.
            skipButton.gameObject.SetActive( settings.IsCheatMode() );

            if( Input.GetKeyDown( KeyCode.Escape ) && settings.IsCheatMode() )
            {
                OnSkip();
            }
        }

        public void OnSkip()
        {
            fastForwardController.FastForward();
        }

        private void SetAlpha( float alpha )
        {
            fadeAlpha = Mathf.Clamp( alpha, 0f, 1f );
            canvasGroup.alpha = fadeAlpha;
        }

        public void OnDevMode()
        {
            devMode = !devMode;
        }

        IEnumerator DevModeSequence()
        {
            while(devMode){
                var sequenceCompleted = false;
                var max = levelXp;
                progressBar.IncreaseShardCount( ( int )( max * 0.75f ), max, max, 2f, 0.5f, fastForwardController, () => { }, () => {
                    sequenceCompleted = true;
                });
                while( !sequenceCompleted ) yield return null;
                fastForwardController.Stop();

                yield return new WaitForSeconds( 2f );
            }
        }

        IEnumerator CountXp()
        {
            yield return new WaitForSecondsSkippable( 0.2f, fastForwardController );

            effects.PlayEffect( "CT_Player_LevelUpTick" );
            // currentTargetXp is the end point of the current bar animation, capped at levelXp
            // when the gain crosses into the next level.
            var currentTargetXp = targetXp;
            while( currentXp < targetXp )
            {
                var levelUp = false;
                // Example: with levelXp 100, currentXp 80 and targetXp 130, currentTargetXp is
                // capped to 100 and levelUp is set. The bar animates from 80 to 100, and the
                // remaining 30 is handled after recalculation.
                if( currentTargetXp >= levelXp )
                {
                    currentTargetXp = levelXp;
                    levelUp = true;
                }
                var sequenceCompleted = false;
                progressBar.IncreaseShardCount( ( int )currentXp, currentTargetXp, levelXp, 1f, 0f, fastForwardController, () => { }, () => {
                    sequenceCompleted = true;
                });
                while( !sequenceCompleted ) yield return null;
                currentXp = currentTargetXp;
                if( levelUp )
                {
                    // The callback learns whether fast-forward is active so it can skip its own
                    // delays. Tracking then stops so the group stays where the level-up display
                    // moves it.
                    onLevelUp( fastForwardController.ShouldFastForward() );
                    followTransform = null;
                    effects.StopEffect( "CT_Player_LevelUpTick" );
                    effects.PlayEffect( "CT_Player_LevelUpTick_End" );

                    yield return new WaitForSecondsSkippable( 1f, fastForwardController );
                    fastForwardController.Stop();
                    level++;
                    xpLevelText.text = level.ToString();
                    effects.PlayEffect( "CT_Player_LevelUp" );

                    //Check for maxLevel
                    if (IsMaxLevel(xpBefore - startXp + levelXp))
                    {
                        // Zeroing both values ends the while loop, and the bar is left full with a
                        // 0/0 label.
                        currentXp = 0f;
                        targetXp = 0;
                        xpProgressImage.fillAmount = 1f;
                        xpText.text = "0/0 xp";
                    }else
                    {
                        effects.PlayEffect("CT_Player_LevelUpTick");
                        // Continuing the example: xpGained becomes 50 + 80 - 100 = 30 still to
                        // show, and xpBefore moves to the start of the new level. CalculateXp then
                        // yields startXp 0 and targetXp 30 for the next pass.
                        xpGained = xpGained + startXp - levelXp;
                        xpBefore = xpBefore - startXp + levelXp;
                        CalculateXp(xpBefore, xpGained);
                        currentTargetXp = targetXp;
                    }
                }
            }
            effects.StopEffect( "CT_Player_LevelUpTick" );
            effects.PlayEffect( "CT_Player_LevelUpTick_End" );
        }

        private void CalculateXp( int preXp, int addedXp )
        {
            LevelXpTable xpTable = universe.playerLevelXpTable;
            
            level = xpTable.data.GetLevel( preXp );
            // Example: if GetLevel returns 4, level 4 begins at 200 and level 5 at 300, a preXp of
            // 280 gives startXp 80, levelXp 100, a fill of 0.8 and the label "80/100 xp".
            startXp = preXp - xpTable.data.GetXp( level );
            currentXp = startXp;
            targetXp = startXp + addedXp;
            levelXp = xpTable.data.GetXp( level + 1 ) - xpTable.data.GetXp( level );
            xpProgressImage.fillAmount = ( float )startXp / ( float )levelXp;
            xpLevelText.text = level.ToString();
            xpText.text = startXp + "/" + levelXp + " xp";
        }

        public bool IsDone()
        {
            return isDone;
        }
    
    }
}
