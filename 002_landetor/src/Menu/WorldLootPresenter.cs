using landetor.Game.Loot;
using landetor.UserProgress;

namespace landetor.Menu
{
	/// <summary>
	/// Plays the loot opening over the world screens: the top bar is hidden and the backdrop
	/// shown while it runs; Hide restores them.
	/// </summary>
	public static class WorldLootPresenter
	{
		public static void Show(MenuSystems menuSystems, LootRewardResult lootRewardResult, VoidFunction onDone)
		{
			menuSystems.TopBar.gameObject.SetActive(false);
			menuSystems.PostGameBackdrop.Show(false);
			menuSystems.LootOpeningMenu.Show(lootRewardResult, onDone);
		}

		public static void Hide(MenuSystems menuSystems)
		{
			menuSystems.PostGameBackdrop.Hide();
			menuSystems.LootOpeningMenu.Hide();
			menuSystems.TopBar.gameObject.SetActive(true);
		}

		/// <summary>
		/// Shows the level-up screen for xp gained outside a level, then the next delayed loot,
		/// if any. False when neither was shown.
		/// </summary>
		public static bool TryShowDelayedLootAndXp(MenuSystems menuSystems, UserProgression userProgression)
		{
			if (menuSystems.LevelUpMenu.ShowFromWorldMap(0, () => TryShowDelayedLoot(menuSystems, userProgression)))
			{
				return true;
			}
			return TryShowDelayedLoot(menuSystems, userProgression);
		}

		private static bool TryShowDelayedLoot(MenuSystems menuSystems, UserProgression userProgression)
		{
			LootRewardResult lootRewardResult = userProgression.rewardInboxProgression.PopNextDelayedLoot();
			if (lootRewardResult == null)
			{
				return false;
			}
			Show(menuSystems, lootRewardResult, () => Hide(menuSystems));
			return true;
		}
	}
}
