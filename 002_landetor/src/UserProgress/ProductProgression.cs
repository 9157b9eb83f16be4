/*
 * Spends gold and hard currency on products and grants their rewards. PurchaseProduct checks
 * affordability and whether the product needs to be online, deducts the cost at once, and then
 * sends the purchase through GameEventService. Online purchases finish in the service callback,
 * granting rewards on success and refunding on failure. Offline purchases finish straight after
 * the send, using a locally generated seed. numPendingPurchases counts purchases that have not yet
 * reached that outcome.
 */
using TeltaRex.Core;
using landetor.Client.Services;
using landetor.Client.Response;
using landetor.Content;
using landetor.Game;
using landetor.Game.Events;
using landetor.Game.Loot;
using landetor.Products;
using landetor.UserProgress.Data;
using TeltaRex.Core.Logging;
using TeltaRex.Client.API.DataTypes;

namespace landetor.UserProgress
{
    public class ProductProgression
    {
        readonly UserProgressionData userProgressionData;
        readonly StandardItems standardItems;
        readonly UserProgression userProgression;
		readonly GameEventService gameEventService;
		readonly Product endGamePurchase;

        int numPendingPurchases;

        public ProductProgression(UserProgression userProgression, UserProgressionData userProgressionData,
            GameEventService gameEventService, StandardItems standardItems, Product endGamePurchase)
        {
			this.gameEventService = gameEventService;
            this.userProgression = userProgression;
            this.standardItems = standardItems;
            this.userProgressionData = userProgressionData;
			this.endGamePurchase = endGamePurchase;
        }

        public bool IsPurchasesPending()
        {
            return numPendingPurchases > 0;
        }

        public bool CanAffordProduct(Product product)
        {
            // Each currency is checked only when its cost is positive. For example, a cost of 100
            // gold and 0 hc with 150 gold owned is affordable whatever hc balance is held.
            return !(product.cost.gold > 0 && userProgressionData.GetAmountOf(standardItems.goldItem.id) < product.cost.gold) && !(product.cost.hc > 0 && userProgressionData.GetAmountOf(standardItems.hcItem.id) < product.cost.hc);
        }

        public bool IsAllowedToPurchase(Product product, bool cheatForceOffline = false)
        {
            // cheatForceOffline waives the online requirement.
            bool requiredOnline = (product.content.requiresOnline && !cheatForceOffline);
            if (requiredOnline && !gameEventService.IsOnline())
            {
                return false;
            }

            return true;
        }

        public bool CanPurchaseProduct(Product product, bool cheatForceOffline = false)
        {
            if (!CanAffordProduct(product))
            {
                return false;
            }
            return IsAllowedToPurchase(product, cheatForceOffline);
			
        }

        /// <summary>
        /// A failed consume is only logged, and the purchase carries on.
        /// </summary>
        void ConsumeProductCost(Product product)
        {
			if (product.cost.gold > 0 && !userProgressionData.TryConsumeItem(standardItems.goldItem.id, product.cost.gold,false))
			{
				SPLogger.LogError("Failed to purchase product which we should have been able to do.");
			}
			if (product.cost.hc > 0 && !userProgressionData.TryConsumeItem(standardItems.hcItem.id, product.cost.hc,false))
			{
				SPLogger.LogError("Failed to purchase product which we should have been able to do.");
			}
        }

		/// <summary>
		/// Adds the deducted currencies back and saves progression; this is used when an online
		/// purchase fails.
		/// </summary>
		void ReturnProductCost(Product product){
			if (product.cost.gold > 0)
			{
				userProgressionData.AddItem(standardItems.goldItem.id, product.cost.gold);
			}
			if (product.cost.hc > 0)
			{
				userProgressionData.AddItem(standardItems.hcItem.id, product.cost.hc);
			}
			userProgressionData.Save ();
		}

		public enum PurchaseContext{ Store, EndGame, PreGame, TopBar}

		public delegate void OnPurchaseComplete(bool error);
		/// <summary>
		/// Returns false and reports failure through the callback when the product cannot be
		/// bought. Otherwise it returns true even before an online purchase has finished, so the
		/// callback carries the real outcome.
		/// </summary>
		public bool PurchaseProduct(Product product, PurchaseContext purchaseContext, bool addDelayedLoot = false, Location location = null, bool cheatForceOffline = false, OnPurchaseComplete purchaseCompletedCallback = null)
        {
            if (!CanPurchaseProduct(product,cheatForceOffline))
            {
                PurchaseCallback (purchaseCompletedCallback, true);
                return false;
            }

			bool isOnline = product.content.requiresOnline && !cheatForceOffline;
            // Incremented before sending. It is decremented in the callback for online purchases,
            // or right after the send for offline ones.
            numPendingPurchases++;
            ConsumeProductCost(product);
			// Only offline purchases use a local seed. Online ones use the rewardSeed returned by
			// the service.
			int? seed = isOnline ? default(int?) : SeedGenerator.GetSeed();

			// For offline purchases the callback body is skipped, and completion happens below.
			gameEventService.PurchaseProduct(product.productId, TimeManager.ServerTimeUtc(), seed, isOnline, cheatForceOffline, location != null ? location.id : null, purchaseContext, delegate (PurchaseProductResponse response, GameEventFailure failure) {
				if(isOnline)
				{
					numPendingPurchases--;
					if (failure == null)
					{
						HandlePurchaseProductResponse(product, response.rewardSeed, addDelayedLoot, purchaseCompletedCallback);
					}
					else
					{
						ReturnProductCost(product);
						PurchaseCallback (purchaseCompletedCallback, true);
					}
				}
			});
			if (!isOnline)
			{
				numPendingPurchases--;
				HandlePurchaseProductResponse(product, seed.Value, addDelayedLoot, purchaseCompletedCallback);
			}

            return true;
        }

		/// <summary>
		/// The argument is a failure flag, so true means the purchase failed. The callback is
		/// invoked only when DelegateHelper accepts it.
		/// </summary>
		static void PurchaseCallback(OnPurchaseComplete purchaseCompletedCallback, bool failed){
			if (DelegateHelper.IsValidCallback(purchaseCompletedCallback))
			{
				purchaseCompletedCallback(failed);
			}
		}

		/// <summary>
		/// Loot is generated from the seed and added, optionally also queued as delayed loot, and
		/// energy is added at client time. Progression is saved before the success callback and the
		/// red-dot update request.
		/// </summary>
		void HandlePurchaseProductResponse(Product product, int rewardSeed, bool addDelayedLoot, OnPurchaseComplete purchaseCompletedCallback)
        {
			LootRewardResult lootResult = this.userProgression.itemProgression.GenerateAndAddLootLocally(product.content.lootReward, rewardSeed, "product");

			if (addDelayedLoot) {
				userProgression.rewardInboxProgression.AddDelayedLoot (lootResult);
			}

			if (product.content.energy > 0) {
				userProgression.energyProgression.AddEnergy(product.content.energy, TimeManager.CurrentClientTimeUtc());
			}

            userProgressionData.Save();

			PurchaseCallback (purchaseCompletedCallback, false);
            GlobalEvents.RequestRedDotUpdate();
        }

		/// <summary>
		/// Buys the configured end-game product in the EndGame context, tied to the given location,
		/// and returns the PurchaseProduct result.
		/// </summary>
		public bool EndGamePurchasePlayOn(Location location, string levelId)
		{
			Location parentLocation = location;

			if(PurchaseProduct(this.endGamePurchase, PurchaseContext.EndGame, false, parentLocation)){
				return true;
			}
			return false;
		}
    }
}
