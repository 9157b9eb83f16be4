/*
 * Runs the quest modal, whose Show acts as a toggle. Opening it runs Populate, which shows the
 * active story quest in its own section, then started quests ordered by SortAndFilter, then quests
 * already claimed. A claim from a row sets waitForLoot, and Update then hands over to the level-up
 * menu or the world loot presenter, putting this modal back afterwards. While a daily-quest
 * tutorial popup exists, closing and swiping are blocked, and Update also hides the content of
 * rows scrolled out of view.
 */
using landetor.Assets.Source.Menu;
using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.Game.Loot;
using landetor.Sound;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu {
   public class QuestMenu : IModal {
      public SwipeToClose swipeToClose;

      public GameObject questGrid;
      public GameObject resetButton;

      public RectTransform scrollArea;

      public Transform dailyQuestsHeader;
      public Transform storyQuestContent;

      private UserProgression userProgression;
      private Settings settings;
      private MenuSystems menuSystems;
      private MenuSetup menuSetup;
      private Universe universe;
      private SoundManager soundManager;
      private SoundSetup soundSetup;

      /// <summary>
      /// Raised as soon as a claim is requested, before its result arrives. While it is true,
      /// Update polls the level-up menu and the delayed loot inbox each frame; it clears once a
      /// loot result is shown, or on Hide.
      /// </summary>
      private bool waitForLoot;

      private readonly System.Collections.Generic.List<QuestElement> quests = new System.Collections.Generic.List<QuestElement>();

      /// <summary>
      /// Reused buffers for GetWorldCorners, which fills the corners as bottom-left, top-left,
      /// top-right, bottom-right, so index 0 gives the bottom edge and index 1 the top.
      /// </summary>
      private Vector3[] rectCornerWorker1 = new Vector3[4];
      private Vector3[] rectCornerWorker2 = new Vector3[4];

      private static readonly int modalDepth = 600;

      private BasicPopupContainer dailyQuestTutorialPopup;
      private BasicPopupContainer dailyQuestTutorialClaimPopup;

      /// <summary>
      /// Raised by the first tutorial popup's callback and cleared on Hide. While it is set, Show
      /// may close the menu even though a tutorial popup exists.
      /// </summary>
      private bool highlightQuestButton;

      public void Init(UserProgression userProgression, Settings settings, MenuSystems menuSystems, MenuSetup menuSetup, Universe universe, SoundManager soundManager, SoundSetup soundSetup) {
         this.userProgression = userProgression;
         this.settings = settings;
         this.menuSystems = menuSystems;
         this.menuSetup = menuSetup;
         this.universe = universe;
         this.soundManager = soundManager;
         this.soundSetup = soundSetup;

         gameObject.SetActive(false);
      }

      private bool CanSwipe() {
         return !TutorialActive();
      }

      public bool TutorialActive() {
         return (dailyQuestTutorialClaimPopup != null || dailyQuestTutorialPopup != null);
      }

      public void Show() {
         // When the menu is already open, Show closes it, except while a tutorial popup exists and
         // the highlight stage has not been reached; then the call does nothing.
         if(gameObject.activeSelf) {
            if(!TutorialActive() || highlightQuestButton) {
               Hide();
            }
            return;
         }

         swipeToClose.Open(true, false);
         menuSystems.modalManager.ShowDirection(this, modalDepth, true, UIUtils.Direction.Down);
         // Uses the menu audio snapshot while open, and Hide restores the map snapshot.
         soundManager.SetMixerSnapshot(soundSetup.pregameMenuAudioMixerSnapshot);

         Populate();
      }

      public void Hide() {
         // A second Hide is a no-op, so the snapshot change and popup cleanup run once per
         // opening.
         if(!gameObject.activeSelf) {
            return;
         }

         swipeToClose.Hide();
         UIUtils.Hide(this, false, false, true);
         // Dropping the flag abandons the loot handoff, and delayed loot not yet popped is not
         // shown by this menu.
         waitForLoot = false;
         highlightQuestButton = false;
         soundManager.SetMixerSnapshot(soundSetup.mapAudioMixerSnapshot);

         // Nulling both popups makes TutorialActive false once the menu is closed.
         DestroyDailyQuestTutorialClaimPopup();
         DestroyDailyQuestTutorialPopup();
      }

      public void OnBackButton() {
         if(TutorialActive()) {
            return;
         }
         Hide();
      }

      public void OnResetButton() {
         if(settings.IsCheatMode()) {
            foreach(Quest quest in universe.quests) {
               if(quest.IsDailyQuest() && userProgression.lockProgression.IsUnlocked(quest.unlockCriteria)) {
                  userProgression.questProgression.Debug_ResetQuestStatus(quest);
               }
            }

            Populate();
         }
      }

      public void Update() {
         swipeToClose.SetEnabled(CanSwipe());

         if (Input.GetKeyDown(KeyCode.Escape)) {
            OnBackButton();
         }
         resetButton.SetActive(settings.IsCheatMode());

         if(waitForLoot) {
            // A true result means the level-up menu took over, so this menu and the world menu are
            // deactivated; OnLevelUpComplete later reactivates only this one. The flag stays set
            // so that delayed loot is still checked after the level-up menu closes.
            if(menuSystems.LevelUpMenu.ShowFromWorldMap(0, OnLevelUpComplete)) {
               gameObject.SetActive(false);
               menuSystems.WorldMenu.gameObject.SetActive(false);
            }

            // With no level-up screen open, one delayed loot result is popped. If there is one,
            // the menu hides behind the loot presenter and, when that closes, comes back at the
            // same depth, followed by a navigation prompt. If there is none, the flag stays set
            // and polling continues.
            if(!menuSystems.LevelUpMenu.IsOpen()) {
               LootRewardResult rewardResult = userProgression.rewardInboxProgression.PopNextDelayedLoot();
               if(rewardResult != null) {
                  gameObject.SetActive(false);
                  WorldLootPresenter.Show(menuSystems, rewardResult, () => {
                     WorldLootPresenter.Hide(menuSystems);
                     gameObject.SetActive(true);
                     menuSystems.modalManager.Add(this, modalDepth);
                     menuSystems.NavigationPrompt.Show(menuSetup.questMenuNavigationPromptTutorial, rewardResult.everything, menuSystems.WorldMenu.OnForceNavigate);
                  });
                  waitForLoot = false;
               }
            }
         }

         // A row keeps its content only if its vertical span overlaps the scroll area: its top
         // must be above the area's bottom and its bottom below the area's top. For example, with
         // the area from y 0 to 500 and a row from 520 to 620, 520 < 500 fails, so the row's
         // content is hidden.
         if(questGrid.transform.childCount > 0) {
            scrollArea.GetWorldCorners(rectCornerWorker1);
            for(int i = 0; i < questGrid.transform.childCount; i++) {
               RectTransform child = questGrid.transform.GetChild(i).GetComponent<RectTransform>();
               child.GetWorldCorners(rectCornerWorker2);
               QuestElement questElement = child.GetComponent<QuestElement>();
               questElement.SetShowContent(rectCornerWorker2[1].y > rectCornerWorker1[0].y && rectCornerWorker2[0].y < rectCornerWorker1[1].y);
               
            }
         }
      }

      private void DestroyDailyQuestTutorialClaimPopup() {
         if(dailyQuestTutorialClaimPopup != null) {
            dailyQuestTutorialClaimPopup.Destroy();
            dailyQuestTutorialClaimPopup = null;
         }
      }

      private void DestroyDailyQuestTutorialPopup() {
         if(dailyQuestTutorialPopup != null) {
            dailyQuestTutorialPopup.Destroy();
            dailyQuestTutorialPopup = null;
         }
      }

      private void AddQuestElement(Quest quest, UserProgressionData.QuestProgressionData.QuestProgress questProgress, bool even, Transform parentTransform) {
         QuestElement questElement = RenderUtil.InstantiatePrefab<QuestElement>(menuSetup.questElement, parentTransform, -1);
         // Any press removes the claim tutorial popup. The claim goes ahead only for cheats, or
         // when the objectives recheck as done against the current saved progress, and waitForLoot
         // is raised right away rather than when the claim callback arrives.
         questElement.Init(quest, userProgression, settings, questProgress, menuSetup, universe, menuSystems, even, (completedQuest, cheat) => {
            DestroyDailyQuestTutorialClaimPopup();

            if(cheat || userProgression.questProgression.IsQuestStartedAndObjectivesCompleted(completedQuest, userProgression.questProgression.GetQuestProgress(completedQuest.id))) {
               userProgression.questProgression.ClaimQuest(completedQuest, true, OnClaimQuestCompleted, cheat);
               waitForLoot = true;
            }
         });
         quests.Add(questElement);

         ShowDailyQuestTutorial(quest, questElement);
      }

      public bool ShouldHighlightQuestButton() {
         return highlightQuestButton;
      }

      private void ShowDailyQuestTutorial(Quest quest, QuestElement element) {
         // The designated quest has two tutorial stages. If the start stage is due, it is marked
         // started and the info popup is shown, and that popup's callback advances it and raises
         // highlightQuestButton. Otherwise, at claim time, the row's highlight is lit and the
         // claim popup is shown.
         if(quest == universe.unlocks.dailyQuestTutorialQuest) {
            if(userProgression.ftueProgression.DailyQuestTutorialStart()) {
               userProgression.ftueProgression.SetDailyQuestTutorialStarted();

               dailyQuestTutorialPopup = new BasicPopupContainer(menuSetup.dailyQuestTutorialInfo, menuSystems, "daily_quest_info");
               dailyQuestTutorialPopup.Show(() => {
                  dailyQuestTutorialPopup.ShowNext();

                  highlightQuestButton = true;
               });
            }
            else if(userProgression.ftueProgression.DailyQuestTutorialClaimTime()) {
               element.claimHighlight.SetActive(true);

               dailyQuestTutorialClaimPopup = new BasicPopupContainer(menuSetup.dailyQuestClaimTutorial2, menuSystems, "daily_quest_claim_2");
               dailyQuestTutorialClaimPopup.Show(null);
            }
         }
      }

      private void OnLevelUpComplete() {
         gameObject.SetActive(true);
         menuSystems.modalManager.Add(this, modalDepth);
      }

      /// <summary>
      /// Rebuilds the list and plays the claim sound only while the menu is active. A failure is
      /// always notified, but a success only when the menu is inactive, for example while it is
      /// hidden behind the level-up menu or loot presenter.
      /// </summary>
      private void OnClaimQuestCompleted(bool error) {
         if(gameObject.activeSelf) {
            if(!error) {
               soundManager.PlaySoundEvent(soundSetup.claimQuestSoundEvent);
            }
            Populate();
         }

         if(error) {
            menuSystems.NotificationView.ShowNotification("Claim quest failed", 5);
         }
         else if(!gameObject.activeSelf) {
            menuSystems.NotificationView.ShowNotification("Quest claimed", 5);
         }
      }

      private void SetStoryQuest(QuestInfo storyQuestInfo) {
         // The header object is active only when a story quest exists.
         dailyQuestsHeader.gameObject.SetActive(storyQuestInfo != null);

         storyQuestContent.DestroyChildren();

         if(storyQuestInfo != null) {
            AddQuestElement(storyQuestInfo.quest, storyQuestInfo.progress, false, storyQuestContent);
         }
      }

      private void Populate() {
         questGrid.DestroyChildren();
         this.quests.Clear();

         QuestInfo storyQuestInfo;
         // This local quests shadows the field of the same name and holds sorted QuestInfo
         // entries.
         var quests = SortAndFilter(userProgression.questProgression.GetActiveQuests(), out storyQuestInfo);

         SetStoryQuest(storyQuestInfo);

         for(int i = 0; i < quests.Count; i++) {
            QuestInfo info = quests[i];
            if(info.started) {
               AddQuestElement(info.quest, info.progress, i % 2 == 0, questGrid.transform);
            }
         }

         System.Collections.Generic.Dictionary<string, UserProgressionData.QuestProgressionData.QuestProgress> completedQuests = userProgression.userProgressionData.questProgression.questsProgress;
         // Claimed quests come from saved progress and are appended after the active ones, always
         // with even = false. Ids with no matching quest, locked quests and story quests are left
         // out.
         foreach(var questProgress in completedQuests) {
            Quest quest = universe.GetQuest(questProgress.Key);
            if(quest && questProgress.Value.completed && userProgression.lockProgression.IsUnlocked(quest.unlockCriteria) && !quest.IsStoryQuest()) {
               AddQuestElement(quest, questProgress.Value, false, questGrid.transform);
            }
         }
      }

      private class QuestInfo {
         public Quest quest;
         public UserProgressionData.QuestProgressionData.QuestProgress progress;

         public bool started;
         public bool canComplete;
         public float percentCompleted;
      }

      /// <summary>
      /// Keeps only started quests, and a started story quest goes to storyQuestInfo instead, the
      /// last one winning if there are several. Claimable quests are inserted at the front, so
      /// among them later input comes first. The rest follow in descending completion, each
      /// inserted before the first non-claimable entry with a strictly lower value, so ties keep
      /// input order. For example, non-claimable 0.5, 0.8, 0.5 followed by a claimable D give D,
      /// 0.8, the first 0.5, then the second 0.5.
      /// </summary>
      private System.Collections.Generic.List<QuestInfo> SortAndFilter(System.Collections.Generic.List<Quest> quests, out QuestInfo storyQuestInfo) {
         storyQuestInfo = null;

         System.Collections.Generic.List<QuestInfo> result = new System.Collections.Generic.List<QuestInfo>();
         for(int i = 0; i < quests.Count; i++) {
            Quest quest = quests[i];
            QuestInfo info = new QuestInfo {
               quest = quests[i],
               progress = userProgression.questProgression.GetQuestProgress(quest.id),
            };

            info.started = userProgression.questProgression.QuestIsInStartedState(info.progress);
            info.canComplete = userProgression.questProgression.IsQuestStartedAndObjectivesCompleted(quest, info.progress);

            // Filter out all hidden quests
            if(info.started) {
               // Filter out story quest
               if(quest.IsStoryQuest()) {
                  storyQuestInfo = info;
               }
               // Sort quests whose objectives are closer to completion first
               else if(!info.canComplete) {
                  info.percentCompleted = CalculateDonePercentage(info);
                  bool inserted = false;
                  for(int j = 0; j < result.Count; j++) {
                     if(!result[j].canComplete && result[j].percentCompleted < info.percentCompleted) {
                        result.Insert(j, info);
                        inserted = true;
                        break;
                     }
                  }
                  if(!inserted) {
                     result.Add(info);
                  }
               }
               // Otherwise it can be completed, put them first
               else {
                  result.Insert(0, info);
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Averages one fraction per objective: count over target for locations, kills and raids,
      /// player level over the required level, 1 or 0 for the upgrade flag, 0 for
      /// complete-all-dailies and 1 for Undefined; any other type throws. Fractions are not
      /// clamped, so 3 of 6 locations and 1 of 4 raids give (0.5 + 0.25) / 2 = 0.375.
      /// </summary>
      private float CalculateDonePercentage(QuestInfo info) {
         Quest quest = info.quest;

         System.Collections.Generic.List<float> objectivesPercentCompleted = new System.Collections.Generic.List<float>();

         for(int j = 0; j < quest.objectives.Count; j++) {
            QuestObjective objective = quest.objectives[j];
            QuestObjective.QuestObjectiveType objectiveType = objective.questObjectiveType;
            switch(objectiveType) {
               case QuestObjective.QuestObjectiveType.PlayLocations: {
                  objectivesPercentCompleted.Add(info.progress == null ? 0.0f : (float) info.progress.numCompletedLocations / (float) objective.completeNumLocations);
                  break;
               }
               case QuestObjective.QuestObjectiveType.KillEnemyUnitTypes: {
                  if(info.progress == null) {
                     objectivesPercentCompleted.Add(0.0f);
                  }
                  int killCount;
                  info.progress.killedUnits.TryGetValue(objective.killEnemy.data.id, out killCount);
                  objectivesPercentCompleted.Add((float) killCount / (float) objective.killCount);
                  break;
               }
               case QuestObjective.QuestObjectiveType.ReachPlayerLevel: {
                  objectivesPercentCompleted.Add((float) userProgression.heroProgression.GetPlayerLevel() / (float) objective.reachPlayerLevel);
                  break;
               }
               case QuestObjective.QuestObjectiveType.CompleteAllDailyQuests: {
                  objectivesPercentCompleted.Add(0);
                  break;
               }
               case QuestObjective.QuestObjectiveType.SlotOrUpgradeUnit: {
                  objectivesPercentCompleted.Add(info.progress == null ? 0.0f : info.progress.upgradedAUnit ? 1.0f : 0.0f);
                  break;
               }
               case QuestObjective.QuestObjectiveType.RaidLocation: {
                  objectivesPercentCompleted.Add(info.progress == null ? 0.0f : (float) info.progress.numRaids / (float) objective.raidCount);
                  break;
               }
               case QuestObjective.QuestObjectiveType.Undefined: {
                  objectivesPercentCompleted.Add(1.0f);
                  break;
               }
               default: {
                  throw new System.ArgumentOutOfRangeException();
               }
            }
         }

         float sum = 0;
         for(int i = 0; i < objectivesPercentCompleted.Count; i++) {
            sum += objectivesPercentCompleted[i];
         }

         // With no objectives this is 0f / 0, which is NaN. NaN compares false, so SortAndFilter
         // appends such a quest and passes over it when placing later ones.
         return sum / objectivesPercentCompleted.Count;
      }
   }
}
