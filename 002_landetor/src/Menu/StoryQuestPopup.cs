/*
 * A modal that offers the first story quest at a location which can be started or claimed. TryShow
 * walks the active quests in order and picks ShowUnstarted or ShowCompleted; both go through Show,
 * which remembers the quest, fills the reward view and opens the modal, and the start and claim
 * buttons then act on that remembered quest. Init must run before TryShow and leaves the popup
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using landetor.UserProgress;
using Content=landetor.Content;
using landetor.UserProgress.Data;
using landetor.Game;
using landetor.Assets.Source.Menu;

namespace landetor.Menu {
	public class StoryQuestPopup : IModal {
		public Text questName;
		public Text questDescription;
		public QuestRewardView questReward;
		public Button startQuestButton;
		public Button claimQuestbutton;

		private MenuSetup menuSetup;
		private ModalManager modalManager;
		private ItemCard itemCardPopup;
		private UserProgression userProgression;
		private Content.Quest quest;
		private VoidFunction onQuestClaimed;

		public void Init(MenuSetup menuSetup, ModalManager modalManager, ItemCard itemCardPopup, UserProgression userProgression) {
			this.menuSetup = menuSetup;
			this.modalManager = modalManager;
			this.itemCardPopup = itemCardPopup;
			this.userProgression = userProgression;
			gameObject.SetActive(false);
		}

		private void ShowUnstarted(Content.Quest quest) {
			Show(quest);
			questName.text = quest.GetDisplayName();
			questDescription.text = quest.GetDescription();
			startQuestButton.gameObject.SetActive(true);
			claimQuestbutton.gameObject.SetActive(false);
		}

		private void ShowCompleted(Content.Quest quest) {
			Show(quest);
			questName.text = "Congratulations!";
			questDescription.text = quest.completionText;
			startQuestButton.gameObject.SetActive(false);
			claimQuestbutton.gameObject.SetActive(true);
		}

		private void Show(Content.Quest quest) {
			this.quest = quest;
			questReward.PopulateReward(quest, menuSetup, itemCardPopup);
			modalManager.Show(this, 450, false, true, false, false);
		}

		public bool TryShow(Location location, VoidFunction onQuestClaimed) {
			// The callback is stored even when no quest matches and false is returned.
			this.onQuestClaimed = onQuestClaimed;
			System.Collections.Generic.List<Content.Quest> quests = userProgression.questProgression.GetActiveQuests();
			foreach (Content.Quest quest in quests) {
				// find and display, first unstarted story quest for this location
				if (userProgression.questProgression.IsStoryQuestStartedOnLocation(quest, location)) {
					if (userProgression.questProgression.CanStartAtLocation(quest, location)) {
						ShowUnstarted(quest);
						return true;
					}
				}
				// if there are no unstarted quests, find and display a completed, at this location
				else if (userProgression.questProgression.IsStoryQuestClaimableOnLocation(quest, location)) {
					UserProgressionData.QuestProgressionData.QuestProgress progress = userProgression.questProgression.GetQuestProgress(quest.id);
					if (userProgression.questProgression.IsQuestStartedAndObjectivesCompleted(quest, progress)) {
						ShowCompleted(quest);
						return true;
					}
				}
			}
			return false;
		}

		public void OnStartButton() {
			userProgression.questProgression.StartQuest(quest, true);
			gameObject.SetActive(false);
		}

		public void OnClaimButton () {
			// With Control held the quest is claimed without a delayed reward and onQuestClaimed
			// never runs; otherwise it runs only when the claim reports no error.
			if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
				userProgression.questProgression.ClaimQuest(quest, addDelayedReward: false, claimQuestCompletedCallback: (bool error) => { });
			}
			else {
				userProgression.questProgression.ClaimQuest(quest, addDelayedReward: true, claimQuestCompletedCallback: (bool error) => {
					if (!error) {
						onQuestClaimed();
					}
				});
			}
			// The popup is hidden at once, before any claim callback arrives.
			gameObject.SetActive(false);
		}
	}
}
