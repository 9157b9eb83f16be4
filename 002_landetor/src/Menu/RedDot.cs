/*
 * Each Init method records a target kind and its key, then refreshes. GetAmount forwards to the
 * calculator method for that kind. UpdateAmount shows the dot only for a positive amount and
 * writes the number when a text is assigned. OnEnable subscribes and refreshes, and OnDisable
 * unsubscribes, so a disabled dot misses update requests but catches up when enabled again.
 */
using landetor.Content;
using landetor.Game.Events;
using UnityEngine;
using UnityEngine.UI;

namespace landetor.Menu
{
	/// <summary>
	/// Marks a unit, item, recipe or hero slot that has something waiting for the player. The
	/// count comes from Globals' RedDotCalcluator; the dot refreshes whenever a red dot update is
	/// requested while it is enabled.
	/// </summary>
	public class RedDot : MonoBehaviour
	{
		private enum Target
		{
			None,
			Unit,
			Shard,
			Rune,
			Item,
			Recipe,
			HeroItem
		}

		public GameObject dot;
		public Text amountText;

		/// <summary>
		/// Until an Init call, the target stays None and GetAmount returns 0, which keeps the dot
		/// hidden.
		/// </summary>
		private Target target = Target.None;
		private string id;
		private Recipe recipe;
		private EquipmentSlot slot;

		public void InitUnit(string unitId)
		{
			Init(Target.Unit, unitId);
		}

		public void InitShard(string itemId)
		{
			Init(Target.Shard, itemId);
		}

		public void InitRune(string itemId)
		{
			Init(Target.Rune, itemId);
		}

		public void InitItem(string itemId)
		{
			Init(Target.Item, itemId);
		}

		public void InitRecipe(Recipe recipe)
		{
			// Recipe and slot are kept in their own fields because Init only takes a string id.
			// Re-initing for another kind does not clear them, but GetAmount reads each one only
			// for its own kind.
			this.recipe = recipe;
			Init(Target.Recipe, null);
		}

		public void InitHeroItem(EquipmentSlot slot)
		{
			this.slot = slot;
			Init(Target.HeroItem, null);
		}

		private void Init(Target target, string id)
		{
			this.target = target;
			this.id = id;
			UpdateAmount();
		}

		public void UpdateAmount()
		{
			int amount = GetAmount();
			dot.SetActive(amount > 0);
			// Unity's object truth test: the text is optional and is skipped when unassigned or
			// destroyed.
			if (amountText)
			{
				amountText.text = amount.ToString();
			}
		}

		private int GetAmount()
		{
			RedDotCalcluator calculator = Globals.Get().redDotCalcluator;
			switch (target)
			{
				case Target.Unit:
					return calculator.GetUnitAmount(id);
				case Target.Shard:
					return calculator.GetShardAmount(id);
				case Target.Rune:
					return calculator.GetRuneAmount(id);
				case Target.Item:
					return calculator.GetItemAmount(id);
				case Target.Recipe:
					return calculator.GetRecipeAmount(recipe);
				case Target.HeroItem:
					return calculator.GetHeroItemAmount(slot);
				default:
					return 0;
			}
		}

		private void OnEnable()
		{
			GlobalEvents.onRequestRedDotUpdate += UpdateAmount;
			UpdateAmount();
		}

		private void OnDisable()
		{
			GlobalEvents.onRequestRedDotUpdate -= UpdateAmount;
		}
	}
}
