using System.Collections.Generic;
using landetor.Content;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	/// <summary>
	/// A quest's reward: an icon per item it gives or can give, and its xp.
	/// </summary>
	public class QuestRewardView : MonoBehaviour
	{
		public Transform itemGrid;
		public Text xpText;

		public void PopulateReward(Quest quest, MenuSetup menuSetup, ItemCard itemCardPopup)
		{
			var itemReward = new Dictionary<Item, int>();
			var itemMax = new Dictionary<Item, int>();
			UIUtils.GetLootPreview(quest.reward.lootReward, itemReward, itemMax);
			UIUtils.PopulateLootGrid(menuSetup, itemGrid.gameObject, itemReward, itemMax, false, itemCardPopup, false);

			int xp = quest.reward.lootReward.xp;
			xpText.gameObject.SetActive(xp > 0);
			xpText.text = xp + " XP";
		}
	}
}
