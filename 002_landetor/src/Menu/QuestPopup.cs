using landetor.Content;
using landetor.Game;
using landetor.UserProgress;
using UnityEngine.UI;

namespace landetor.Menu
{
	/// <summary>
	/// Before a location's pre-game menu opens, offers to claim a quest (other than a story
	/// quest, which has its own popup) whose objectives are done and that is claimed there. The
	/// reward is delayed, so it is shown by the next loot presentation.
	/// </summary>
	public class QuestPopup : IModal
	{
		public Text questName;
		public Text questDescription;
		public QuestRewardView questReward;

		private MenuSetup menuSetup;
		private ModalManager modalManager;
		private UserProgression userProgression;
		private Quest quest;
		private VoidFunction onContinue;

		public void Init(MenuSetup menuSetup, NavigationPrompt navigationPrompt, ModalManager modalManager, ItemDatabase itemDatabase, UserProgression userProgression)
		{
			this.menuSetup = menuSetup;
			this.modalManager = modalManager;
			this.userProgression = userProgression;
			gameObject.SetActive(false);
		}

		/// <summary>
		/// onContinue runs at once when there is nothing to claim, otherwise after the claim.
		/// </summary>
		public void TryShowPreGame(Location location, VoidFunction onContinue)
		{
			this.onContinue = onContinue;
			foreach (Quest activeQuest in userProgression.questProgression.GetActiveQuests())
			{
				if (!activeQuest.IsStoryQuest() && userProgression.questProgression.CanClaimAtLocation(activeQuest, location))
				{
					quest = activeQuest;
					questName.text = quest.GetDisplayName();
					questDescription.text = quest.completionText;
					questReward.PopulateReward(quest, menuSetup, Globals.Get().menuSystems.ItemCardPopup);
					modalManager.Show(this, 450, false, true, false, false);
					return;
				}
			}
			onContinue();
		}

		public void OnClaimButton()
		{
			UIUtils.Hide(this, updateModalQ: true);
			userProgression.questProgression.ClaimQuest(quest, true, (bool error) => onContinue());
		}
	}
}
