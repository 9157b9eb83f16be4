/*
 * Request payload using a recipe by id; the [Preserve] parameterless constructor leaves recipeId
 * and the type tag unset.
 */
using TeltaRex.Client.Web.DTO;
using TeltaRex.Core;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class UseRecipeEventData : EventRequestData
    {
        public string recipeId;

        [Preserve]
        public UseRecipeEventData()
        {
        }

        public UseRecipeEventData(string recipeId)
        {
            this.type = "UseRecipeEventData";
            this.recipeId = recipeId;
        }
    }
}
