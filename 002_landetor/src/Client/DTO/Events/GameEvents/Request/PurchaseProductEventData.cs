/*
 * Request payload for a product purchase, carrying the product id, a start time string, an
 * optional seed and an optional purchase context.
 */
using TeltaRex.Client.Web.DTO;
using TeltaRex.Core;

namespace landetor.Client.DTO.Events.GameEvents.Request
{
    public class PurchaseProductEventData : EventRequestData
    {
        public string productId;
        public string purchaseStartedOn;
        public int? offlineRewardSeed;
        public PurchaseContext purchaseContext;

        /// <summary>
        /// Leaves the type tag and every field unset.
        /// </summary>
        [Preserve]
        public PurchaseProductEventData()
        {
        }

        public PurchaseProductEventData(string productId, string purchaseStartedOn, int? offlineRewardSeed, string locationId)
        {
            this.type = "PurchaseProductEventData";
            this.productId = productId;
            this.purchaseStartedOn = purchaseStartedOn;
            this.offlineRewardSeed = offlineRewardSeed;

            // The context is built only for a non-empty locationId: null or "" leaves
            // purchaseContext null, while any other value yields a context holding that id.
            if (!string.IsNullOrEmpty(locationId))
            {
                purchaseContext = new PurchaseContext();
                purchaseContext.locationId = locationId;
            }
        }

        public class PurchaseContext
        {
            public string locationId;
        }
    }
}
