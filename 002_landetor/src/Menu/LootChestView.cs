using landetor.Common;
using landetor.Game;
using landetor.Game.Loot;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	/// <summary>
	/// A reward chest with its number of chests, xp and tier and quality texts; lootContainers
	/// is the grid that the preview of the reward's items goes in.
	/// </summary>
	public class LootChestView : MonoBehaviour
	{
		public Transform chestRoot;
		public GameObject lootContainers;
		public Text numChestsText;
		public Text xpText;
		public Text tierText;
		public Text qualityText;

		/// <summary>
		/// Shows the chest's model, or no model without a chest.
		/// </summary>
		public void InitChest(Chest chest, Universe universe)
		{
			RenderUtil.DestroyChildren(chestRoot);
			if (chest != null && chest.prefab)
			{
				GameObject model = RenderUtil.InstantiatePrefab(chest.prefab, chestRoot);
				RenderUtil.SetLayerRecursive(model, LayerMask.NameToLayer("UI"));
			}
		}

		/// <summary>
		/// The xp and the chest count show only when there is xp and more than one chest.
		/// </summary>
		public void SetTexts(int xp, int numChests, string tier, string quality)
		{
			xpText.gameObject.SetActive(xp > 0);
			xpText.text = xp + " XP";
			numChestsText.gameObject.SetActive(numChests > 1);
			numChestsText.text = "x" + numChests;
			tierText.text = tier;
			qualityText.text = quality;
		}

		/// <summary>
		/// An encounter's reward; until completed once, the first-time reward's chests and xp are
		/// added, as they are granted on top of the regular reward.
		/// </summary>
		public void InitReward(EncounterReward encounterReward, bool completedOnce, Universe universe)
		{
			LootReward lootReward = encounterReward.lootReward;
			Chest chest = lootReward.chest;
			int numChests = lootReward.numChests;
			int xp = lootReward.xp;
			if (!completedOnce && encounterReward.firstTimeLootReward != null)
			{
				if (chest == null)
				{
					chest = encounterReward.firstTimeLootReward.chest;
				}
				numChests += encounterReward.firstTimeLootReward.numChests;
				xp += encounterReward.firstTimeLootReward.xp;
			}

			InitChest(chest, universe);
			SetTexts(xp, numChests, chest != null ? chest.tierText : string.Empty, chest != null ? chest.qualityText : string.Empty);
		}
	}
}
