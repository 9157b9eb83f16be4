/*
 * Holds the hero's level, health, mana, spell power and skill list, starting from the level's base
 * stats. AddAllEquipment looks up every equipped item ID in the item database and passes each to
 * AddEquipment, which adds the item's stat bonuses and its skill.
 */
using System.Collections.Generic;
using landetor.Content;
using landetor.Game.Skills.Logic;
using landetor.UserProgress;
using UnityEngine;

namespace landetor.Menu
{
	public class HeroStats
	{
		public readonly int level;
		public int health;
		public int mana;
		public int spellPower;

		public readonly List<SkillData> skills = new List<SkillData>();

		public HeroStats(int level, PlayerLevelStats stats)
		{
			this.level = level;
			this.health = stats.hp;
			this.mana = stats.mana;
			this.spellPower = stats.spellPower;
		}

		public int GetPower()
		{
			const int healthPoints = 10;
			const int manaPoints = 25;
			const int spellPowerPoints = 50;

			// Weighted sum: health 100, mana 10 and spell power 5 give 1000 + 250 + 250 = 1500.
			return this.health * healthPoints + this.mana * manaPoints + this.spellPower * spellPowerPoints;
		}

		public void AddAllEquipment(UserProgression userProgression, ItemDatabase itemDatabase)
		{
			var equipment = userProgression.heroProgression.GetHeroProgress().equipment;
			foreach (var itemId in equipment.Values) {
				var item = itemDatabase.GetItem(itemId);
				AddEquipment(item);
			}
		}

		public bool AddEquipment(Item item)
		{
			if (item != null) {
				EquipmentData data = item.GetEquipmentData();
				// Items that are null, are not equipment, or need a higher level add nothing and
				// return false.
				if (data != null && this.level >= data.levelRequirement) {
					health += data.stats.health;
					mana += data.stats.mana;
					spellPower += data.stats.spellPower;
					if (data.skill != null) {
						var skillData = new SkillData(data.skill, data.skillRank);
						var exists = false;
						// A skill whose ID is already listed is not added again, though the item's
						// stat bonuses still count.
						foreach (var skill in skills) {
							if (skill.id == skillData.id) {
								exists = true;
							}
						}
						if (!exists) {
							skills.Add(skillData);
						}
					}
					return true;
				}
			}

			return false;

		}
	}
}
