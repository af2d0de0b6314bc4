/*
 * Grants a product in return for watching a rewarded ad. Purchase hands AdVendor a callback, and
 * the ad's outcome is handled inside it. Only a finished ad shows the success popup and records
 * the receipt in the wallet. Failed, skipped or unavailable ads show a localized failure popup and
 * report Failed to the caller.
 */
namespace Purchasing
{
    using System;

    using UserInterface.System;

    public class AdTransaction : Transaction
    {
        public Product _product;
        public AdTransaction(Product product)
        {
            _product = product;
        }

        public override Product Product { get { return _product; } }

		protected override void RecordPurchase(Receipt receipt)
		{
			ParseModule.WalletController.AddVirtualReceipt(FileIO.Serialize(receipt));
		}

        /// <summary>
        /// This initiates an ad-rewarded transaction.
        /// </summary>
        public override void Purchase(System.Action<PurchaseResult> callback)
        {
            AdVendor.IncentivisedAd(delegate(AdResult result)
            {
                // The receipt carries the literal "time" where a price would go. It is built for
                // every outcome but is stored in the wallet only on Finished and sent to support
                // only on Failed.
                Receipt receipt = new Receipt(_product.id, "time", _product.currency, string.Empty);
                switch (result)
                {
                    case AdResult.Failed:
                        // Only a real ad failure is logged with support; skipped and unavailable
                        // ads leave no backend record.
                        ParseModule.SupportController.RecordFailedPurchase(FileIO.Serialize(receipt), null);
                        FailurePopup(I2.Loc.ScriptLocalization.Get("ADFAIL_Failed"));
                        callback.Invoke(PurchaseResult.Failed);
                        break;
                    case AdResult.Finished:
                        SuccessPopup();
                        RecordPurchase(receipt);
                        callback.Invoke(PurchaseResult.Succeeded);
                        // Analytics here uses fixed labels instead of the product id, so these
                        // events record the outcome, not which product was rewarded.
                        AnalyticsEventHandler.virtualPurchase.FireEvent("Advertisement: Succeeded");
                        break;
                    case AdResult.NoneAvailable:
                        FailurePopup(I2.Loc.ScriptLocalization.Get("ADFAIL_None"));
                        callback.Invoke(PurchaseResult.Failed);
                        AnalyticsEventHandler.virtualPurchase.FireEvent("Advertisement: None Available");
                        break;
                    case AdResult.Skipped:
                        FailurePopup(I2.Loc.ScriptLocalization.Get("ADFAIL_Skip"));
                        callback.Invoke(PurchaseResult.Failed);
                        AnalyticsEventHandler.virtualPurchase.FireEvent("Advertisement: Skipped");
                        break;
                }
            });
        }

        /// <summary>
        /// Displays a PurchaseSuccessPopup for the purchased product.
        /// </summary>
        public void SuccessPopup()
        {
            PopupMachine.Spawn(new PurchaseSuccessPopup(Product.id, Product.GetProductName()));
        }

        /// <summary>
        /// Displays a GenericTextPopup with a failed purchase message.
        /// </summary>
        public void FailurePopup(string message)
        {
            // The title and button text are fixed localized keys; only the body message changes
            // with the outcome.
            PopupMachine.Spawn(new GenericTextPopup(I2.Loc.ScriptLocalization.Get("GSTORE_Fail"), message, I2.Loc.ScriptLocalization.Get("GSTORE_Okay")));
        }
    }
}
