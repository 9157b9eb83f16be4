/*
 * Picks a unit level for a difficulty from per-difficulty levels and bumps, optionally raised by a
 * crusade tier.
 */
namespace landetor.Game
{
    public class DifficultyLevelCalculator
    {
        public static int GetDifficultyLevel(Difficulty difficulty, int normalDifficultyLevel, int eliteDifficultyLevel,
                                         int heroicDifficultyLevel, int eliteDifficultyBump, int heroicDifficultyBump,
                                         int crusadeTier, bool crusade)
        {
            int level = 1;
            switch(difficulty)
            {
                case Difficulty.Easy:
                    level = normalDifficultyLevel;
                    break;
                case Difficulty.Medium:
                    // The explicit elite level is used only if it exceeds the normal one;
                    // otherwise the bump is added. For example, normal 10, elite 0 and bump 3 give
                    // 13. Any other difficulty value leaves the level at 1.
                    level = eliteDifficultyLevel > normalDifficultyLevel ? 
                        eliteDifficultyLevel : normalDifficultyLevel + eliteDifficultyBump;
                    break;
                case Difficulty.Hard:
                    level = heroicDifficultyLevel > normalDifficultyLevel ?
                        heroicDifficultyLevel : normalDifficultyLevel + heroicDifficultyBump;
                    break;
            }

            //if we are in crusade make it harder
            if(crusade)
            {
                level += crusadeTier;
            }
            return level;
        }
    }
}
