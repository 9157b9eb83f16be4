/*
 * String failure codes for game events; each constant's value equals its name.
 */
namespace landetor.Client.Errors
{
    public static class GameEventFailures
    {
        public const string TOO_FEW_ITEMS = "TOO_FEW_ITEMS";
        public const string NOT_ENOUGH_ENERGY = "NOT_ENOUGH_ENERGY";
    }
}
