/*
 * Renders one quest row from the quest and its saved progress. Init fills the texts, the reward
 * view and the objective rows, and works out once whether the quest is claimable. Update then
 * refreshes, each frame, the parts that depend on cheat mode, online state and an in-progress
 * claim. The claim and cheat buttons forward to the owner's OnQuestComplete callback, with a flag
 * telling a cheat completion from a normal claim.
 */
using landetor.Common;
using landetor.Content;
using landetor.Game;
using landetor.UserProgress;
using landetor.UserProgress.Data;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu {
   public class QuestElement : MonoBehaviour {

      public Text header;
      public Text description;
      public Text debugText;

      public GameObject completed;
      public GameObject active;
      public GameObject activeBg;
      public GameObject claimableBg;

      public QuestRewardView questReward;

      public Button completeButton;

      public GameObject claimHighlight;

      public GameObject goButton;
      public GameObject cheatButton;

      public GameObject claimSpinner;
      public GameObject noConnection;

      public Transform objectiveGrid;
      public GameObject content;

      private Quest quest;
      private UserProgression userProgression;
      private OnQuestComplete onComplete;
      private Settings settings;
      /// <summary>
      /// Set only in Init, so a change in progress shows only after a new Init.
      /// </summary>
      private bool canClaim;

      public void Init(Quest quest, UserProgression userProgression, Settings settings, UserProgressionData.QuestProgressionData.QuestProgress questProgress, MenuSetup menuSetup, Universe universe, MenuSystems menuSystems, bool even, OnQuestComplete onComplete = null) {
         this.quest = quest;
         this.userProgression = userProgression;
         this.settings = settings;
         this.onComplete = onComplete;

         header.text = quest.GetDisplayName();
         // Story quests show their completion text and get no objective rows.
         if(quest.IsStoryQuest()) {
            description.text = quest.completionText;
         }
         else {
            description.text = quest.GetDescription();
         }
         debugText.text = quest.name;


         claimHighlight.SetActive(false);

         questReward.PopulateReward(quest, menuSetup, menuSystems.ItemCardPopup);

         if(!quest.IsStoryQuest()) {
            PopulateObjectives(questProgress, menuSetup);
         }
         else {
            objectiveGrid.DestroyChildren();
         }

         bool claimed = questProgress != null && questProgress.completed;
         // Claimable means started, with all objectives done, and not yet claimed; an already
         // claimed quest is never claimable.
         canClaim = userProgression.questProgression.IsQuestStartedAndObjectivesCompleted(quest, questProgress) && !claimed;

         if(completeButton) {
            completeButton.interactable = canClaim;
         }

         if(goButton) {
         }

         // Objective rows give way to the claim state once the quest is claimable.
         objectiveGrid.gameObject.SetActive(!canClaim);

         completed.SetActive(claimed);
         active.SetActive(!claimed);
         activeBg.SetActive(!claimed);
      }

      private void PopulateObjectives(UserProgressionData.QuestProgressionData.QuestProgress questProgress, MenuSetup menuSetup) {
         objectiveGrid.DestroyChildren();

         for(int i = 0; i < quest.objectives.Count; i++) {
            QuestObjectiveElement questObjectiveElement = RenderUtil.InstantiatePrefab<QuestObjectiveElement>(menuSetup.questObjectiveElement, objectiveGrid, -1);
            questObjectiveElement.Init(quest.objectives[i], userProgression, questProgress);
         }
      }

      public void Update() {
         debugText.gameObject.SetActive(settings.IsCheatMode());

         bool online = userProgression.gameServices.gameEventService.IsOnline();
         bool onlineRequirementMet = !quest.reward.requiresOnline || online;
         // Only claimable rows react to connectivity, and the others keep the disabled state from
         // Init. A reward that requires online disables the button while offline.
         if(canClaim) {
            completeButton.interactable = onlineRequirementMet;
         }

         bool claimingQuest = userProgression.questProgression.GetClaimingOnlineQuest() == quest;
         // The warning hides while this quest's online claim is under way, and the spinner shows
         // instead.
         noConnection.SetActive(!onlineRequirementMet && !claimingQuest);
         claimSpinner.SetActive(claimingQuest);

         // The cheat button appears only for quests that cannot be claimed normally.
         cheatButton.SetActive(settings.IsCheatMode() && !this.canClaim);
      }

      public void OnCompleteButton() {
         // Passes cheat = false, and the owner rechecks the objectives before claiming.
         onComplete(quest, false);
      }

      public void OnGoButton() {
      }

      public void OnCheatButton() {
         onComplete(quest, true);
      }

      public void SetShowContent(bool showContent) {
         content.SetActive(showContent);
      }

      public delegate void OnQuestComplete(Quest quest, bool cheat);
      public delegate void OnQuestGo(Quest quest);
   }
}
