using System;
using System.Collections.Generic;

namespace landetor.Content
{
    /// <summary>
    /// Designer asset for a crafting recipe: the component amounts it consumes and the result
    /// amount it makes.
    /// </summary>
    public class Recipe : SPScriptableObject
    {
        [Serializable]
        public class RecipeItem
        {
            public Item item;
            public int itemAmount = 1;
        }

        public string id;
        public List<RecipeItem> components = new List<RecipeItem>();
        public RecipeItem result = new RecipeItem();
    }
}
