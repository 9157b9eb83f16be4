/*
 * The two statue positions, with Left as 0 and Right as 1.
 */
namespace landetor.Content
{
    public enum StatueSlot
    {
        Left = 0, Right = 1
    }
}
