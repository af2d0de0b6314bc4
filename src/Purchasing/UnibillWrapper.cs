/*
 * Adapts Unibiller to the game's IBill interface. Init stores the caller's callback, subscribes
 * handlers to Unibiller's static events, and starts it with each product mapped to a consumable or
 * non-consumable type. When the biller reports ready, the stored callback receives the state and a
 * price table, then is cleared. Purchase keeps one pending callback, which the completion or
 * failure handler invokes and then clears.
 */
namespace Purchasing
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	internal class UnibillWrapper : IBill
	{
		Action<BillerState, Dictionary<string, string>> initialisationCallBack;
		Action<PurchaseResult, string> purchaseCallBack;
		
		public UnibillWrapper() {}

		public void Init(List<ProductDefinition> products, Action<BillerState, Dictionary<string, string>> callback)
		{
			initialisationCallBack = callback;
			Unibiller.onBillerReady += new Action<UnibillState>(onBillerReady);
			Unibiller.onPurchaseFailed += new Action<Unibill.PurchaseFailedEvent>(onFailed);
			Unibiller.onPurchaseComplete += new Action<PurchasableItem>(onPurchased);
			Unibiller.Initialise(GetProductDefinitions(products));
		}

		private List<Unibill.ProductDefinition> GetProductDefinitions(List<ProductDefinition> input)
		{
			List<Unibill.ProductDefinition> output = new List<Unibill.ProductDefinition>();
			for (int i = 0; i < input.Count; i++)
			{
				output.Add(new Unibill.ProductDefinition(input[i].id, input[i].isConsumable ? PurchaseType.Consumable : PurchaseType.NonConsumable));		
			}
			return output;
		}
		
		// CALLBACKS
		private void onBillerReady(UnibillState state)
		{
			BillerState state_ = BillerState.Failed;
			Dictionary<string, string> prices = new Dictionary<string, string>();
			// SUCCESS_WITH_ERRORS still counts as Ready; any other state yields Failed with an
			// empty price table. Prices are keyed by item Id, so a duplicate Id would make Add
			// throw.
			if (UnibillState.SUCCESS == state || UnibillState.SUCCESS_WITH_ERRORS == state)
			{
				state_ = BillerState.Ready;
				for (int i = 0; i < Unibiller.AllPurchasableItems.Length; i++)
				{
					prices.Add(Unibiller.AllPurchasableItems[i].Id, Unibiller.AllPurchasableItems[i].localizedPriceString);
				}
			}
			initialisationCallBack(state_, prices);
			initialisationCallBack = null;

		}

		public void Purchase(string productId, Action<PurchaseResult, string> callback)
		{
			// Only one purchase callback is held; a second Purchase before the first resolves
			// replaces it.
			purchaseCallBack = callback;
			Unibiller.initiatePurchase(productId);
		}

		public string GetCurrencyCode()
		{
			PurchasableItem[] items = Unibiller.AllPurchasableItems;
			// The code reads only the first item's currency; with no items it returns an empty
			// string.
			return items != null && items.Length > 0 ?
				items[0].isoCurrencySymbol :
				string.Empty;
		}
		private void onPurchased(PurchasableItem item)
		{
			// The completed item is ignored; success goes to whichever purchase is pending.
			purchaseCallBack(PurchaseResult.Succeeded, string.Empty);
			purchaseCallBack = null;
		}
		
		private void onFailed(Unibill.PurchaseFailedEvent item)
		{
            if (item == null)
            {
                purchaseCallBack(PurchaseResult.Failed, "Returned item was null");
            }
            else
            {
                Debug.Log(string.Format("Purchasing {0} Failed - Reason: {1} \n Message: {2}", item.PurchasedItem, item.Reason, item.Message));
                purchaseCallBack(PurchaseResult.Failed, item.Reason + " " + item.Message);
            }
			purchaseCallBack = null;
		}
	}
}
