/*
 * A match rule that finds a match at a grid cell, applies it to the board, or resolves it quickly
 * on a MatchGrid.
 */
namespace landetor.GameLogic.Match
{
    public interface MatchType
    {
        Match FindMatch(MatchGrid grid, int posX, int posY, int latestActionColumn);
        void OnMatch(Match match, Board.Board board);
        void QuickMatch(Match match, MatchGrid grid);
    }
}
