/*
 * Defines the transaction base, the purchase receipt, and the real-money transaction.
 * FiatTransaction builds a receipt, asks Biller to charge the product's id, and on success saves
 * the serialized receipt to the wallet, shows a success popup and fires an analytics event; on
 * failure it stores the receipt with the error as a failed purchase and shows a failure popup.
 */
using System;
using Purchasing;

namespace Purchasing
{
    public abstract class Transaction
    {
        protected abstract void RecordPurchase(Receipt receipt);

        public abstract Product Product { get; }
        public abstract void Purchase(Action<PurchaseResult> callback);

    }

    public struct Receipt
    {
        public string productId;
        public DateTime datePurchased;
        public string price;
        public Currency currency;
        public string versionAtPurchase;
        public string payload;

        public int failedPings;
        public float averagePing;

        /// <summary>
        /// Version and network statistics are captured at construction, so a receipt reflects the
        /// moment it is created.
        /// </summary>
        public Receipt(string id, string price, Currency currency, string payload = "")
        {
            productId = id;
            this.price = price;
            this.currency = currency;
            versionAtPurchase = Version.GetVersionInfo().version;
            datePurchased = DateTime.UtcNow;
            this.payload = payload;

            failedPings = Reachability.FailChecks;
            averagePing = Reachability.AverageTime;
        }
    }

    public class FiatTransaction : Transaction
    {
        public readonly AcornProduct _product;
        public FiatTransaction(Product product)
        {
            // Casts with as, so a product that is not an AcornProduct leaves _product null; Store
            // routes only Fiat-currency products here.
            _product = product as AcornProduct;
        }

        public override Product Product { get { return _product; } }


        protected override void RecordPurchase(Receipt receipt)
        {
            string purchase = FileIO.Serialize(receipt);
            ParseModule.WalletController.AddFiatReceipt(purchase);
        }

        public override void Purchase(Action<PurchaseResult> callback)
        {
            // The receipt is made before the billing call, so its date and ping figures describe
            // the request, not the store's reply.
            Receipt receipt = new Receipt(_product.id, _product.price, _product.currency);

            Biller.Purchase(_product.id, (result, error) =>
            {
                switch (result)
                {
                    case PurchaseResult.Succeeded:
                        RecordPurchase(receipt);
                        SuccessPopup();
                        AnalyticsEventHandler.purchase.FireEvent(_product.id, Biller.GetCurrencyCode(), _product.amount);
                        break;
                    case PurchaseResult.Failed:
                        // The error text goes into the receipt's payload before it is serialized
                        // as the failed-purchase record.
                        receipt.payload = error;
                        ParseModule.SupportController.RecordFailedPurchase(FileIO.Serialize(receipt), null);
                        FailurePopup();
                        AnalyticsEventHandler.purchaseFailed.FireEvent(_product.id, error);
                        break;
                }
                // Runs for every result, including any that neither case handles.
                callback(result);
            });

        }
        
        public void SuccessPopup()
        {
            UserInterface.System.PopupMachine.Spawn(new PurchaseSuccessPopup(Product.id, Product.GetProductName()));
        }

        public void FailurePopup()
        {
            string title = I2.Loc.ScriptLocalization.Get("GSTORE_Fail");
            string message = I2.Loc.ScriptLocalization.Get("GSTORE_FailTxt");
            string okay = I2.Loc.ScriptLocalization.Get("GSTORE_Okay");
            UserInterface.System.PopupMachine.Spawn(new GenericTextPopup(title, message, okay, null));
        }
    }
}
