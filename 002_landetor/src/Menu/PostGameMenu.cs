/*
 * Shows the post-game summary: the location name, XP earned with before and after bars, merged
 * loot icons, an encounter crest, and a row of the player's units that cheer. Show stores three
 * callbacks. Restart and Continue hide the panel, run their callback once and then clear all
 * three, so repeated presses do nothing. Swiping the panel closed leads to Continue, and Update
 * allows swiping only while the swipe panel is neither opening nor hiding and no navigation prompt
 * is visible. Loot icons are destroyed and rebuilt on each Show, while unit views are rebuilt only
 * when the unit count changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using landetor.Common;
using System.Collections.Generic;
using landetor.Game;
using landetor.Sound;
using landetor.Game.Events;
using landetor.UserProgress.Data;
using landetor.UserProgress;
using landetor.Game.Loot;
using landetor.Content;
using TeltaRex.Core;
using landetor.Client.Data;

namespace landetor.Menu
{
    public class PostGameMenu : IModal
    {
        public SwipeToClose swipeToClose;
        public GameObject retryButton;
        public GameObject continueButton;
        public GameObject loot;
        public Text levelText;
        public Text xpEarned;
        public EncounterView encounterView;
        public Transform units;
        public GameObject menuUnitViewPrefab;
        public SlicedProgressBar xpBarBefore;
        public SlicedProgressBar xpBarAfter;

        /// <summary>
        /// Holds the icons created by the previous Show, which are destroyed at the start of the
        /// next one.
        /// </summary>
        private readonly List<GameObject> lootObjects = new List<GameObject>();
        private List<MenuUnitView> unitViews = new List<MenuUnitView>();
        private VoidFunction onRetryCallback;
        private VoidFunction onContinueCallback;
        private VoidFunction onNavigateCallback;
        private Settings settings;
        private SoundManager soundManager;
        private Game.Universe universe;
        private MenuSetup menuSetup;
        private NavigationPrompt navigationPrompt;

        void Awake()
        {
            // The panel starts hidden; Show makes it visible through the modal manager.
            gameObject.SetActive( false );
        }

        public void Init( Game.Universe universe, UserProgression userProgression, NavigationPrompt navigationPrompt,
        Settings settings, SoundManager soundManager, MenuSetup menuSetup )
        {
            this.navigationPrompt = navigationPrompt;
            this.settings = settings;
            this.soundManager = soundManager;
            this.universe = universe;
            this.menuSetup = menuSetup;
            encounterView.Init( menuSetup );
            swipeToClose.onClose = OnClose;
        }

        private bool CanSwipe()
        {
            // Stops a swipe from triggering Continue in the middle of an animation or while the
            // navigation prompt covers the panel.
            return !swipeToClose.IsHiding() && !swipeToClose.IsOpening() && (navigationPrompt == null || !navigationPrompt.gameObject.activeSelf);
        }

        private void OnClose()
        {
            Continue();
        }

        public void Show( GameEndData gameEndData, LootRewardResult result, bool allowNavigationPrompt, bool canRetry, VoidFunction onRetryCallback, VoidFunction onContinueCallback, VoidFunction onNavigateCallback )
        {
            this.onRetryCallback = onRetryCallback;
            this.onContinueCallback = onContinueCallback;
            this.onNavigateCallback = onNavigateCallback;

            foreach (var item in lootObjects)
            {
                // The old icons are destroyed before the list is cleared below; clearing alone
                // would leave them under the loot container.
                Destroy(item);
            }
            var level = gameEndData.gameRoundValues.level;
            levelText.text = level.GetDisplayName();
            lootObjects.Clear();
            loot.SetActive( gameEndData.IsVictory() );
            // A loss keeps "0"; a victory overwrites it below.
            xpEarned.text = "0";

            Globals.Get().menuSystems.modalManager.Show( this, 450 );
            swipeToClose.Open( instant: true );

            if( gameEndData.IsVictory() )
            {
                xpEarned.text = gameEndData.xpGained.ToString();
                UIUtils.SetupXpBar( xpBarBefore, xpBarAfter, gameEndData.xpBeforeGame, gameEndData.xpGained, universe.playerLevelXpTable );

                // Merges the reward result and enemy drops by item id so each item appears as one
                // icon. For example, 3 of an item from the reward and 2 from enemies show as a
                // single icon with 5. Amounts for a repeated id are added onto the first entry
                // stored for it.
                var lootById = new Dictionary<string, ItemAmount>();
                // A null result, as passed for replays, leaves only the enemy drops.
                if(result != null)
                    foreach (var rewardItem in result.everything.items)
                    {
                        if (lootById.ContainsKey(rewardItem.item.id))
                        {
                            lootById[rewardItem.item.id].amount += rewardItem.amount;
                        }else
                        {
                            lootById.Add(rewardItem.item.id, rewardItem);
                        }
                    }

                foreach (var item in gameEndData.enemiesKilledLoot.items)
                {
                    if(lootById.ContainsKey(item.item.id))
                    {
                        lootById[item.item.id].amount += item.amount;
                    }else
                    {
                        lootById.Add(item.item.id, item);
                    }
                }
                foreach (var itemAmount in lootById.Values)
                {
                    AddLootObject(itemAmount);
                }

                var effect = Globals.Get().soundSetup.starScreenWinJingle;
                soundManager.PlaySoundEvent( effect );
                // The prompt appears only when allowNavigationPrompt is false and a reward result
                // exists. Its callback acts only if this panel is still active, and clearing the
                // callbacks afterwards stops a later Continue from also firing.
                if(!allowNavigationPrompt && result != null)
                {
                    
                    navigationPrompt.Show(menuSetup.postGameMenuNavigationPromptTutorial, result.everything, () =>
                    {
                        if(gameObject.activeSelf)
                        {
                            this.onNavigateCallback();
                            ResetCallbacks();
                        }
                    });
                }

            }
            // Retry is offered only when the caller permits it and the game was lost, or in cheat
            // mode after a win.
            retryButton.SetActive( canRetry && ( !gameEndData.IsVictory() || settings.IsCheatMode() ) );
            continueButton.SetActive( true );

            CrestType crestType = CrestUtils.GetCrestType( universe, gameEndData.gameRoundValues.location, gameEndData.dungeonLocation != null );
            encounterView.UpdateEncounter( crestType, gameEndData.gameRoundValues.location );

            if(!gameEndData.completedBefore)
            {
                // Tracked only the first time this location is finished.
                Globals.Get().gameServices.gameTrackingServices.ftueTrackingService.TrackPostGame(gameEndData.gameRoundValues.location.id);
            }

            int unitCount = gameEndData.gameRoundValues.playerUnits.Count;
            // Views are rebuilt only when the unit count differs; with an equal count, the
            // existing views are reinitialised with the new units.
            if( unitViews.Count != unitCount )
            {
                RenderUtil.DestroyChildren( units );
                unitViews = new List<MenuUnitView>();
                for( int i = 0; i < unitCount; i++ )
                    unitViews.Add( RenderUtil.InstantiatePrefab<MenuUnitView>( menuUnitViewPrefab, units.transform ) );
            }

            for( int i = 0; i < unitCount; i++ )
                unitViews[i].Init( gameEndData.gameRoundValues.playerUnits[i] );

            // Started after the views exist, because the coroutine walks unitViews.
            StartCoroutine( UnitCheerSequence() );
            SetSortingLayer();
        }

        private void AddLootObject(ItemAmount itemAmount)
        {
            var item = Globals.Get().itemDatabase.GetItem(itemAmount.item.id);
            var lootObject = RenderUtil.InstantiatePrefab<ItemIcon>( Globals.Get().menuSetup.icon, loot.transform );
            lootObject.Init(item, menuSetup, useFrame : true, amount : itemAmount.amount);
            lootObject.InitItemCard(Globals.Get().menuSystems.ItemCardPopup);
            // Creature stone rewards get a red dot marker on their icon.
            if( item.category == ItemCategory.CreatureStone )
            {
                lootObject.EnableRedDot();
            }
            lootObjects.Add( lootObject.gameObject );
        }

        public void Update()
        {
            swipeToClose.SetEnabled(CanSwipe());
        }

        public void HideForward()
        {
            // HideForward and HideBackward differ only in the second argument passed to
            // UIUtils.Hide. Both do nothing when the panel is already inactive.
            if( gameObject.activeSelf )
            {
                swipeToClose.Hide();
                UIUtils.Hide( this, true, false, false );
            }
        }

        public void HideBackward()
        {
            if( gameObject.activeSelf )
            {
                swipeToClose.Hide();
                UIUtils.Hide( this, false, false, false );
            }
        }

        public void Restart()
        {
            // Unlike the hide methods, this has no active check. It hides the panel first, then
            // invokes the retry callback at most once until the next Show.
            swipeToClose.Hide();
            UIUtils.Hide( this, true, false, false );
            if( onRetryCallback != null )
            {
                onRetryCallback();
                ResetCallbacks();
            }
        }

        private void ResetCallbacks()
        {
            onRetryCallback = null;
            onContinueCallback = null;
            onNavigateCallback = null;
        }

        public void Continue()
        {
            // Also reached from a swipe through OnClose.
            swipeToClose.Hide();
            UIUtils.Hide( this, true, false, false );
            if( onContinueCallback != null )
            {
                onContinueCallback();
                ResetCallbacks();
            }
        }

        private void SetSortingLayer()
        {
            // Requires a Canvas on this object and passes that canvas's sorting layer id to
            // RenderUtil.SetSortingLayer for this transform.
            int layerId = gameObject.GetComponent<Canvas>().sortingLayerID;
            landetor.Common.RenderUtil.SetSortingLayer( transform, layerId );
        }

        private IEnumerator UnitCheerSequence()
        {
            {
                // Units are put into menu mode first and cheer 0.75 s later.
                for( int i = 0; i < unitViews.Count; i++ )
                    unitViews[i].unit.SetMenu( true );
            }
            yield return new WaitForSeconds( 0.75f );
            {
                for( int i = 0; i < unitViews.Count; i++ )
                    unitViews[i].unit.TriggerCheer();
            }
        }
    }
}
