/*
 * Unit shapes; Invalid is 0, so a default-initialised value never names a real form.
 */
namespace landetor.GameLogic.Board.Unit
{
    public enum UnitForm
    {
        Invalid = 0,
        Base = 1,
        Wall = 2,
        Column = 3,
        TorL = 4,
        Large2x2 = 5
    }
}
