namespace landetor.Content
{
    // WARNING! This enum is used in prefabs that may have been patched and since patching is done with mono.cecil
    // the ordinals MUST NOT CHANGE
    public enum ItemCategory
    {
        None = 0,
        Currency = 1,
        Materials = 2,
        Equipment = 3,

        /// <summary>
        /// Kept so that ordinal 4 stays taken, because data already saved may still hold it.
        /// </summary>
        Container_DEPRECATED = 4,

        CreatureStone = 5,
        Rune = 6,
        QuestStarter = 7,
        QuestObjective = 8,
        Statue = 9,
        Key = 10,
        Recipe = 11
    }
}
