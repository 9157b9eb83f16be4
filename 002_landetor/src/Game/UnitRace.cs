/*
 * The seven unit races, with implicit ordinals 0 through 6 in declaration order.
 */
namespace landetor.Game
{
    public enum UnitRace
    {
        Warriors,
        Beasts,
        SmallFolk,
        Spirits,
        Critters,
        Wyrms,
        Wights
    }
}
