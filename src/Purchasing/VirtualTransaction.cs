/*
 * Sells a booster for in-game currency. Purchase builds a receipt from the product's virtual price
 * and asks Bank to debit that amount. If the debit succeeds, it shows a success popup, stores the
 * serialized receipt in the wallet, reports Succeeded and fires analytics. If not, it opens the
 * gold store and reports Failed.
 */
namespace Purchasing
{
	using UnityEngine;


	public class VirtualTransaction : Transaction
	{
		public BoosterProduct _product;

		public VirtualTransaction(Product product)
		{
			// The as cast leaves _product null for any non-BoosterProduct, and Purchase reads it
			// unchecked, so only BoosterProduct instances work here.
			_product = product as BoosterProduct;
		}

		public override Product Product { get { return _product; } }

		protected override void RecordPurchase(Receipt receipt)
		{
			ParseModule.WalletController.AddVirtualReceipt(FileIO.Serialize(receipt));
		}

		/// <summary>
		/// This initiates a virtual item transaction.
		/// </summary>
		public override void Purchase(System.Action<PurchaseResult> callback)
		{
			Receipt receipt = new Receipt(_product.id, _product.virtualPrice.ToString(), _product.currency, string.Empty);
			if (Bank.DebitBalance(_product.virtualPrice))
			{
				SuccessPopup();
				RecordPurchase(receipt);
				callback.Invoke(PurchaseResult.Succeeded);
				AnalyticsEventHandler.virtualPurchase.FireEvent(_product.id);
			}
			else
			{
				FailurePopup();
                AnalyticsEventHandler.purchaseFailed.FireEvent(_product.id, "Didn't have enough Acorns");
				callback.Invoke(PurchaseResult.Failed);
			}
		}

	    /// <summary>
	    /// Displays a PurchaseSuccessPopup for the purchased product.
	    /// </summary>
	    public void SuccessPopup()
	    {
	        UserInterface.System.PopupMachine.Spawn(new PurchaseSuccessPopup(Product.id, Product.GetProductName()));
	    }

	    /// <summary>
	    /// Opens the gold store.
	    /// </summary>
	    public void FailurePopup()
	    {
	        UserInterface.Store.StorePopup.SpawnGoldStore();
	    }
	}
}
