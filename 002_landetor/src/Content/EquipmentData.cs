using System;
using landetor.Game.Skills;

namespace landetor.Content
{
    /// <summary>
    /// Hero equipment data of an item: its slot, the hero level it needs, the hero stats it adds
    /// and an optional skill at a given rank.
    /// </summary>
    [Serializable]
    public class EquipmentData
    {
        [Serializable]
        public class EquipmentStats
        {
            public int health;
            public int mana;
            public int spellPower;
        }

        public EquipmentSlot slot;
        public int levelRequirement;
        public EquipmentStats stats = new EquipmentStats();
        public SkillDefinition skill;
        public int skillRank;
    }
}
