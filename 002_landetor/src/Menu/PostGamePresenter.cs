/*
 * Runs everything shown after a game ends, reacting to the onGameResultDecided and onGameEnd
 * events that Init subscribes to and Destroy removes. A decided result leads to a victory outro,
 * an end-game purchase offer, or straight to OnGameEnd. OnGameEnd works out whether retry is
 * allowed and whether only Continue should be offered, then chooses a path: nothing for cut
 * scenes, the summary menu for replays, recording and quitting for training levels, the failure
 * menu for losses, or ShowEndSequence for wins. ShowEndSequence chains the XP circle, level-up
 * menu, backdrop, delayed loot opening and finally PostGameMenu, waiting on each step's done or
 * open flag before starting the next. The menu's retry and continue callbacks lead back to the
 * pre-game menu or out through main.Quit.
 */
using System.Collections;
using UnityEngine;
using landetor.Game;
using landetor.UserProgress;
using landetor.Game.Events;
using landetor.UserProgress.Data;
using landetor.Sound;
using TeltaRex.Core;
using landetor.Common;
using landetor.Client.Data;
using landetor.Content;
using landetor.Client.Services;
using landetor.Game.Loot;

namespace landetor.Menu
{
    public class PostGamePresenter : MonoBehaviour
    {
        MenuSystems menuSystems;
        Main main;
        UserProgression userProgression;
        GameEndData gameEndData;
        /// <summary>
        /// canRetry and onlyContinue are recomputed in OnGameEnd and read when the post-game menu
        /// is shown.
        /// </summary>
        bool canRetry;
        bool onlyContinue;
        bool goToNext;
        Settings settings;
        Game.Universe universe;
        private UniverseDatabase universeDatabase;
        SoundManager soundManager;
        SoundSetup soundSetup;
        Camera uiCamera;
        GameViews gameViews;

        public void Init(MenuSystems menuSystems, Main main, UserProgression userProgression, Settings settings, Game.Universe universe
        , SoundManager soundManager, SoundSetup soundSetup, UniverseDatabase universeDatabase, MenuCanvas menuCanvas, GameViews gameViews)
        {
            this.menuSystems = menuSystems;
            this.main = main;
            this.userProgression = userProgression;
            this.settings = settings;
            this.universe = universe;
            this.soundSetup = soundSetup;
            this.soundManager = soundManager;
            this.universeDatabase = universeDatabase;
            this.gameViews = gameViews;
            uiCamera = menuCanvas.uiCamera;

            main.GetGame().gameEvents.onGameEnd += OnGameEnd;
            main.GetGame().gameEvents.onGameResultDecided += OnGameResultDecided;
        }

        /// <summary>
        /// Hides every post-game screen, whichever of them were actually shown.
        /// </summary>
        public void Hide()
        {
            menuSystems.PostGameBackdrop.Hide();
            menuSystems.PostGameMenu.HideBackward();
            menuSystems.GameVictoryOutro.Hide();
            menuSystems.EndGameSwipe.Hide();
            menuSystems.PostGameHeroXpCircleSequence.Hide();
            menuSystems.LevelUpMenu.Hide();
            menuSystems.LootOpeningMenu.Hide();
        }

        public void Destroy()
        {
            main.GetGame().gameEvents.onGameEnd -= OnGameEnd;
            main.GetGame().gameEvents.onGameResultDecided -= OnGameResultDecided;
        }

        private System.Collections.IEnumerator TriggerHeroLevelUp( bool instant )
        {
            // The one-second wait matches the 1 s scale and move tweens started in OnLevelUp, so
            // the level-up plays once the hero has finished growing; instant skips the wait.
            if( !instant ) yield return new WaitForSeconds( 1f );
            gameViews.playerBoardView.GetBaselinePresenter().GetHero().LevelUp();
        }

        /// <summary>
        /// This is passed to the XP circle as its level-up callback. instant is true when that
        /// sequence is being fast-forwarded.
        /// </summary>
        private void OnLevelUp( bool instant )
        {
            GameObject hero = gameViews.playerBoardView.GetBaselinePresenter().GetHero().gameObject;

            var shadow = hero.GetComponentInChildren<LockShadowTransform>();
            // The shadow lock is disabled before the hero is moved out of game space.
            if( shadow != null ) shadow.enabled = false;

            // Moves the hero into the UI camera's world and onto the UI layer so it is shown
            // together with the menu UI.
            RenderUtil.GameWorldToUiWorld( hero.transform, uiCamera );
            RenderUtil.SetLayerRecursive( hero, LayerMask.NameToLayer( "UI" ) );

            menuSystems.PostGameBackdrop.Show( instant );

            // The hero grows to ten times its size and rises to local y 1.5 over one second.
            // Meanwhile the XP ring moves to (0, -80, 0) in its local space, at once when
            // fast-forwarding.
            Vector3 scale = new Vector3( 10f,10f,10f );
            Vector3 localPos = hero.transform.localPosition;
            localPos.y = 1.5f;
            iTween.ScaleTo( hero, scale, 1f );
            iTween.MoveTo( hero, localPos, 1f );
            Vector3 worldPos = new Vector3( 0f,-80f,0f );
            menuSystems.PostGameHeroXpCircleSequence.MoveTo( worldPos, instant ? 0f : 1f );

            StartCoroutine( TriggerHeroLevelUp( instant ) );

            menuSystems.LevelUpMenu.ShowLevelUp();
        }

        IEnumerator ShowEndSequence()
        {
            soundManager.SetMixerSnapshot( soundSetup.defaultAudioMixerSnapshot );

            GameObject hero = gameViews.playerBoardView.GetBaselinePresenter().GetHero().gameObject;

            // The ring is placed 350 units below the hero in local space and follows the hero
            // until the first level-up.
            menuSystems.PostGameHeroXpCircleSequence.Show( gameEndData.xpBeforeGame, gameEndData.xpGained, hero.transform, uiCamera, OnLevelUp, new Vector3( 0f,-350f,0f ) );
            // didLevelUp decides, further down, whether the hero is hidden before or after the
            // stats screen.
            bool didLevelUp = menuSystems.LevelUpMenu.Show( gameEndData.xpGained );

            // Polled each frame; IsDone is already true when the hero was at the top level, since
            // the circle then never starts.
            while( !menuSystems.PostGameHeroXpCircleSequence.IsDone() )
            {
                yield return null;
            }

            if(!didLevelUp)
            {
                gameViews.playerBoardView.GetBaselinePresenter().GetHero().gameObject.SetActive(false);
            }

            // On a level-up, OnLevelUp has already shown the backdrop; otherwise it is shown here
            // without the instant flag.
            if( !menuSystems.PostGameBackdrop.isActiveAndEnabled )
            {
                menuSystems.PostGameBackdrop.Show( false );
            }

            while( !menuSystems.PostGameBackdrop.IsDone() )
            {
                yield return null;
            }

            if(didLevelUp)
            {
                menuSystems.LevelUpMenu.ShowStats();
            }


            while(menuSystems.LevelUpMenu.IsOpen())
            {
                yield return null;
            }

            if( didLevelUp ) gameViews.playerBoardView.GetBaselinePresenter().GetHero().gameObject.SetActive( false );

            // Delayed loot, if any, is opened before the summary. The same result is passed to
            // PostGameMenu for its loot list, and null means there is no loot-opening step and the
            // menu shows only enemy drops.
            var result = userProgression.rewardInboxProgression.PopNextDelayedLoot();
            if (result != null)
            {
                menuSystems.LootOpeningMenu.Show(result, null);
                while (!menuSystems.LootOpeningMenu.IsDone())
                {
                    yield return null;
                }
            }

            ShowPostGameMenu(result);
        }

        private void OnGameResultDecided(GameEndData data)
        {
            gameEndData = data;

            // Only games without the free end-game offer dismiss the tutorial here.
            if(!data.freeEgp)
            {
                main.DismissTutorial(true);
            }

            if( gameEndData.IsVictory() )
            {
                menuSystems.GameVictoryOutro.Show();
            }
            else if( gameEndData.showEgp )
            {
                // On a loss with the offer, data.freeEgp chooses between the free and paid
                // product. Only dismissing the offer continues to OnGameEnd, because onPlayOn does
                // nothing here.
                menuSystems.EndGameSwipe.Show( data.freeEgp ? universe.products.freeEndGamePurchase : universe.products.endGamePurchase, onPlayOn: () => {}, onDismiss : () =>
                {
                    OnGameEnd( data );
                });
            }
            else
            {
                OnGameEnd( data );
            }
        }

        private void OnGameEnd( GameEndData gameEndData )
        {
            this.gameEndData = gameEndData;

            // Reset for every game so a previous dungeon or timed event does not carry over.
            onlyContinue = false;
            var gameEndLocation = userProgression.locationStateResolver.GetLocationState( gameEndData.gameRoundValues.location, TimeManager.ServerTimeUtc() );
            // Cheat mode always allows retry; otherwise it depends on whether the location can
            // currently be started.
            canRetry = settings.IsCheatMode() || gameEndLocation.canStart;
            if( gameEndData.dungeonLocation != null )
            {
                var dungeonLocationState = userProgression.locationStateResolver.GetLocationState( gameEndData.dungeonLocation, TimeManager.ServerTimeUtc() );
                var allCompleted = userProgression.locationStateResolver.AllLocationsCompleted( universeDatabase.locationDatabase.GetDungeonLocations( gameEndData.dungeonLocation ) );
                // Inside a dungeon, retry also needs the dungeon itself to be unlocked. Once every
                // dungeon location is complete, only Continue is offered and the dungeon is marked
                // complete.
                canRetry = canRetry && dungeonLocationState.lockStatus == UserProgressionData.LockInformation.LockStatus.Unlocked;
                onlyContinue = allCompleted;
                if(allCompleted)
                {
                    userProgression.locationProgression.CompleteDungeon(gameEndData.dungeonLocation);
                }
            }else if( gameEndData.gameRoundValues.location.IsTimedEvent )
            {
                // A timed event that has reached its Completed state offers only Continue.
                onlyContinue = gameEndLocation.timedLocationState == LocationStateResolver.LocationState.TimedLocationState.Completed;
            }

            if( gameEndData.gameRoundValues.cutScene )
            {
                // nothing

            } else if (gameEndData.gameRoundValues.replay) {
                // Replays go straight to the summary menu, skipping the XP sequence and passing no
                // reward result.
                ShowPostGameMenu();
                
            } else if( gameEndData.gameRoundValues.level.data.trainingLevel )
            {
                // Training levels record a loss without showing a failure screen, then hide the
                // post-game UI and quit; a won training level is not recorded in this method.
                if( !gameEndData.IsVictory() )
                    OnLocationFailed( gameEndData, false );

                Hide();
                main.Quit();
            }
            else if( gameEndData.IsVictory() )
            {
                StartCoroutine( ShowEndSequence() );
            }
            else // fail
            {
                OnLocationFailed( gameEndData, showPostGameScreen: true );
            }
        }

        void OnLocationFailed( GameEndData gameEndData, bool showPostGameScreen )
        {
            gameViews.OnLocationFailed();

            var levelPlayData = new LevelPlayData( gameEndData.gameRoundValues.level.data.id, gameEndData );
            // Progress is saved only for rounds that have a round id; without one, only a warning
            // is logged.
            if( !string.IsNullOrEmpty( gameEndData.gameRoundValues.gameRoundId ) )
            {
                userProgression.locationProgression.CompleteLocation( gameEndData.gameRoundValues.location,
                    gameEndData.IsVictory(),
                    gameEndData.gameRoundValues.difficulty,
                    levelPlayData,
                    gameEndData.enemiesKilledLoot,
                    gameEndData.enemiesKilled,
                    gameEndData.xpGained,
                    gameEndData.gameRoundValues.gameRoundId,
                    null
                );
            }
            else if( string.IsNullOrEmpty( gameEndData.gameRoundValues.gameRoundId ) )
            {
                TeltaRex.Core.Logging.SPLogger.LogWarning("GameRoundId not set when completing location. Hopefully the level was started in a cheaty way.");
            }

            // The failure menu's retry and quit go straight to main.Play and main.Quit.
            if(showPostGameScreen) menuSystems.LevelFailedMenu.Show(gameEndData, main.Play, main.Quit);
        }

        private void ShowPostGameMenu(LootRewardResult result = null)
        {
            // onlyContinue is passed as the navigation-prompt flag, and retry needs canRetry
            // without onlyContinue. The continue handler also serves as the navigate handler.
            menuSystems.PostGameMenu.Show( gameEndData, result, onlyContinue, !onlyContinue && canRetry, OnPostGameMenuRetry, OnPostGameMenuContinue, OnPostGameMenuContinue);
        }

        public void OnPostGameMenuRetry()
        {
            ValidateReplay();
            // Only the backdrop is hidden here, because the post-game menu hides itself before
            // invoking this callback.
            menuSystems.PostGameBackdrop.Hide();
            goToNext = false;
            ShowPreGame();
        }

        public void OnPostGameMenuContinue()
        {
            ValidateReplay();
            Hide();
            main.Quit();
        }

        void ShowPreGame()
        {
            // goToNext picks the following location; otherwise the current one is looked up again
            // by id. The flag is cleared after use, so the next retry defaults to the same
            // location.
            Location location = goToNext ? universe.GetNextLocation( gameEndData.gameRoundValues.location ) : universe.GetLocation( gameEndData.gameRoundValues.location.id );
            menuSystems.PreGameMenu.Show( location, gameEndData.dungeonLocation != null, main.Play, main.Quit, !goToNext, gameEndData.gameRoundValues.bounty );
            goToNext = false;
        }

        private void ValidateReplay()
        {
        }

    }
}
