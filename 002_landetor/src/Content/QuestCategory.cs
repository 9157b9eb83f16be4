/*
 * Serializable quest categories with fixed ordinals 0 to 3, so reordering the members keeps stored
 * values.
 */
using System;

namespace landetor.Content
{
    [Serializable]
    public enum QuestCategory
    {
        Main = 0,
        Optional = 1,
        Daily = 2,
        Event = 3
    }
}
