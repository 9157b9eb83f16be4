/*
 * Crest kinds used in menus, numbered 0 to 5.
 */
namespace landetor.Menu
{
    public enum CrestType
    {
        Normal = 0,
        Elite = 1,
        Boss = 2,
        Bonus = 3,
        Dungeon = 4,
        Bounty = 5
    }
}
