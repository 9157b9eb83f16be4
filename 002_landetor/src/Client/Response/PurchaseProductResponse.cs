/*
 * Holds the reward seed returned for a product purchase, fixed at construction.
 */
using UnityEngine;

namespace landetor.Client.Response
{
    public class PurchaseProductResponse
    {
        public readonly int rewardSeed;

        public PurchaseProductResponse(int rewardSeed)
        {
            this.rewardSeed = rewardSeed;
        }
    }
}
