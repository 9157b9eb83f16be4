using System.Collections.Generic;
using landetor.Game;

namespace landetor.Content
{
    /// <summary>
    /// Recipe lookups over the universe's recipe list, built once. On a duplicate id the earlier
    /// recipe wins.
    /// </summary>
    public class RecipeDatabase
    {
        private readonly List<Recipe> recipes = new List<Recipe>();
        private readonly Dictionary<string, Recipe> recipesById = new Dictionary<string, Recipe>();

        public RecipeDatabase(Universe universe)
        {
            foreach (Recipe recipe in universe.recipes)
            {
                if (recipe == null)
                {
                    continue;
                }

                recipes.Add(recipe);
                if (recipe.id != null && !recipesById.ContainsKey(recipe.id))
                {
                    recipesById.Add(recipe.id, recipe);
                }
            }
        }

        /// <summary>
        /// Null for an unknown or null id.
        /// </summary>
        public Recipe GetRecipe(string recipeId)
        {
            Recipe recipe;
            if (recipeId != null && recipesById.TryGetValue(recipeId, out recipe))
            {
                return recipe;
            }

            return null;
        }

        /// <summary>
        /// The recipes by id, in universe order. This is the database's own dictionary: callers
        /// must not change it.
        /// </summary>
        public Dictionary<string, Recipe> GetAllRecipes()
        {
            return recipesById;
        }

        /// <summary>
        /// The first recipe, in universe order, whose result is the item; null when none makes it.
        /// </summary>
        public Recipe GetRecipeCreatingItem(string itemId)
        {
            foreach (Recipe recipe in recipes)
            {
                if (recipe.result != null && recipe.result.item != null && recipe.result.item.id == itemId)
                {
                    return recipe;
                }
            }

            return null;
        }
    }
}
