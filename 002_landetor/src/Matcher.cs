/*
 * Builds a MatchFinder whose match types depend on the player's unlocks, then finds the matches on
 * a board, highlights them, counts them in the game stats and applies each match's effect. Each
 * match that is not a wall merge also adds one mana bonus. The finder receives the match types in
 * the fixed order written here.
 */
using landetor.Game;
using landetor.Game.Board;
using landetor.Game.Events;
using landetor.GameLogic.Board;
using landetor.GameLogic.Core;
using landetor.GameLogic.Match;
using landetor.GameLogic.Match.MatchTypes;
using landetor.UserProgress;
using landetor.UserProgress.Data;

public class Matcher
{
    readonly MatchFinder finder = new MatchFinder();

    /// <summary>
    /// Color bomb, TL, 2x2 and row matches are added only when the lock progression has unlocked
    /// them; the other types are always present.
    /// </summary>
    public Matcher(UnitType matchFiveUnit, UserProgression userProgression)
    {
        if (userProgression.lockProgression.GetLockProgressionData().unlockedColorBomb)
        {
            finder.AddMatchType(new MatchTypeRow5(matchFiveUnit));
        }

        finder.AddMatchType(new MatchTypeMerge2X2());
        finder.AddMatchType(new MatchTypeFuse2X2());
        finder.AddMatchType(new MatchTypeMergeWalls());
        finder.AddMatchType(new MatchTypeMergeColumn());
        
        if (userProgression.lockProgression.GetLockProgressionData().unlockedTL)
        {
            finder.AddMatchType(new MatchTypeTL());
        }
        if (userProgression.lockProgression.GetLockProgressionData().unlocked2x2)
        {
            finder.AddMatchType(new MatchType2x2());
        }

        finder.AddMatchType(new MatchTypeFuseColumn());
        finder.AddMatchType(new MatchTypeColumn());
        
        if (userProgression.lockProgression.GetLockProgressionData().unlockedWalls)
        {
            finder.AddMatchType(new MatchTypeRow());
        }
    }
    
    public MatchFinder GetFinder()
    {
        return finder;
    }

    public MatchResult TryMatch(Board board, GameStats gameStats)
    {
        var result = new MatchResult();
        // Matches are searched in the unit grid, with the board's latest action column passed
        // along.
        var matches = finder.FindMatches(board.unitGrid, board.GetLatestActionColumn());

        result.didMatch = matches.Count > 0;
        foreach (var match in matches)
        {
            // key starts at 0 for each match and goes to AddTileHighlight by reference; its value
            // afterwards is not used here.
            int key = 0;
            var tileData = TileHighlightConfig.MakeList(match.coordsInvolved);
            // The highlight takes its element from the unit at the first involved coordinate, so
            // each match needs at least one coordinate.
            ViewEvents.AddTileHighlight(board.GetUnit(match.coordsInvolved[0]).type.data.element, tileData, board.side, false, ref key);
            RecordMatch(match, gameStats);

            // For two column matches and one wall merge, manaBonus ends at 2.
            if (match.matchType.GetType() != typeof(MatchTypeMergeWalls))
            {
                result.manaBonus++;
            }

            // The effect runs after highlighting and stats, so both see the board before this
            // match changes it.
            match.matchType.OnMatch(match, board);
        }

        return result;
    }

    /// <summary>
    /// Uses exact type comparisons, so a subclass of a match type is not counted under that type.
    /// numMatches leaves out wall merges in the same way as the mana bonus, and both fuse and merge
    /// variants are counted as merges.
    /// </summary>
    void RecordMatch(Match match, GameStats gameStats)
    {
        System.Type matchType = match.matchType.GetType();

        gameStats.numMatches += matchType != typeof(MatchTypeMergeWalls) ? 1 : 0;
        gameStats.numWalls += matchType == typeof(MatchTypeRow) ? 1 : 0;
        gameStats.numColumnMatches += matchType == typeof(MatchTypeColumn) ? 1 : 0;
        gameStats.numMerges += matchType == typeof(MatchTypeFuseColumn) || matchType == typeof(MatchTypeMergeColumn) ? 1 : 0;
        gameStats.num2x2Matches += matchType == typeof(MatchType2x2) ? 1 : 0;
        gameStats.num2x2Merges += matchType == typeof(MatchTypeFuse2X2) || matchType == typeof(MatchTypeMerge2X2) ? 1 : 0;
        gameStats.numColorBombs += matchType == typeof(MatchTypeRow5) ? 1 : 0;
        gameStats.numTlMatches += matchType == typeof(MatchTypeTL) ? 1 : 0;
    }
    
    /// <summary>
    /// Each overload hands the check to the finder; the board version passes in its unit grid.
    /// </summary>
    public bool WillMatchAfterMove(MatchGrid grid, Vector2i from, Vector2i to)
    {
        return finder.WillMatchAfterMove(grid, from, to);
    }

    public bool WillMatchAfterMove(Board board, Vector2i from, Vector2i to)
    {
        return finder.WillMatchAfterMove(board.unitGrid, from, to);
    }

    public bool WillMatchAfterDelete(MatchGrid grid, Vector2i delete)
    {
        return finder.WillMatchAfterDelete(grid, delete);
    }
}
