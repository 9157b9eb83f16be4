/*
 * Builds the four lookup databases from a single Universe in the constructor. The fields are
 * readonly and there is no rebuild method, so a different universe needs a new UniverseDatabase.
 */
using landetor.Game;

namespace landetor.Content
{
    /// <summary>
    /// The lookup tables built once from the universe at start-up.
    /// </summary>
    public class UniverseDatabase
    {
        public readonly ItemDatabase itemDatabase;
        public readonly UnitDatabase unitDatabase;
        public readonly RecipeDatabase recipeDatabase;
        public readonly LocationDatabase locationDatabase;

        /// <summary>
        /// Every database is built from the same universe instance, one after another, in the order
        /// of the fields.
        /// </summary>
        public UniverseDatabase(Universe universe)
        {
            itemDatabase = new ItemDatabase(universe);
            unitDatabase = new UnitDatabase(universe);
            recipeDatabase = new RecipeDatabase(universe);
            locationDatabase = new LocationDatabase(universe);
        }
    }
}
