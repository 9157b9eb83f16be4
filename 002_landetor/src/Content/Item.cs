using System.Collections.Generic;
using landetor.Game;
using UnityEngine;

namespace landetor.Content
{
    /// <summary>
    /// Designer asset for an item. The category-specific data (summoning stone, equipment, rune,
    /// statue) is kept in lists so an item without that data holds an empty list; only the first
    /// entry of each list is used.
    /// </summary>
    public class Item : SPScriptableObject
    {
        public string id;
        public string displayName;
        [TextArea]
        public string description;
        public ItemCategory category;
        public Rarity rarity;

        public Sprite icon;
        public Sprite icon2;
        public Sprite symbolIcon;
        /// <summary>
        /// Drop shown in battle; items without one drop as their icon, scaled by dropScale.
        /// </summary>
        public GameObject prefab;
        public float dropScale = 1f;

        public List<SummoningStoneData> summoningStoneData = new List<SummoningStoneData>();
        public List<EquipmentData> equipmentData = new List<EquipmentData>();
        public List<RuneData> runeData = new List<RuneData>();
        public List<StatueData> statueData = new List<StatueData>();

        /// <summary>
        /// Falls back to the asset name when no display name key is set.
        /// </summary>
        public string GetDisplayName()
        {
            return LocalizationUtil.GetString(string.IsNullOrEmpty(displayName) ? name : displayName);
        }

        public string GetDescription()
        {
            return string.IsNullOrEmpty(description) ? string.Empty : LocalizationUtil.GetString(description);
        }

        /// <summary>
        /// One line per stat the item adds: hero stats and skill for equipment, the displayed unit
        /// stats for runes and statues. Empty for other items.
        /// </summary>
        public string GetDisplayStats()
        {
            string text = string.Empty;

            EquipmentData equipment = GetEquipmentData();
            if (equipment != null && equipment.stats != null)
            {
                text += StatsUtil.AddStat("Health: ", equipment.stats.health);
                text += StatsUtil.AddStat("Mana: ", equipment.stats.mana);
                text += StatsUtil.AddStat("Ability Power: ", equipment.stats.spellPower);
                if (equipment.skill != null)
                {
                    text += StatsUtil.AddStat("Skill: ", equipment.skill.GetDisplayName());
                }
            }

            RuneData rune = GetRuneData();
            if (rune != null && rune.stats != null)
            {
                text += rune.stats.GetDisplayStats().GetStatsText();
            }

            return text;
        }

        public SummoningStoneData GetSummoningStoneData()
        {
            return summoningStoneData != null && summoningStoneData.Count > 0 ? summoningStoneData[0] : null;
        }

        public EquipmentData GetEquipmentData()
        {
            return equipmentData != null && equipmentData.Count > 0 ? equipmentData[0] : null;
        }

        public RuneData GetRuneData()
        {
            return runeData != null && runeData.Count > 0 ? runeData[0] : null;
        }

        public StatueData GetStatueData()
        {
            return statueData != null && statueData.Count > 0 ? statueData[0] : null;
        }

        public bool IsEquipmentForSlot(EquipmentSlot slot)
        {
            EquipmentData equipment = GetEquipmentData();
            return category == ItemCategory.Equipment && equipment != null && equipment.slot == slot;
        }

        /// <summary>
        /// The item that replaces this one for the player's experiment groups (loot item
        /// mappings), or this item when no assigned group maps it.
        /// </summary>
        public Item GetExperimentItem()
        {
            Item mapped = ExperimentConfiguration.GetActiveMappedItem(this);
            return mapped != null ? mapped : this;
        }
    }
}
