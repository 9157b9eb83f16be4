/*
 * Response body for a purchase, echoing the product id with a reward seed.
 */
namespace landetor.Client.DTO.Events.GameEvents.Response
{
    public class PurchaseProductResponseDto
    {
        public string productId;
        public int rewardSeed;
    }
}
