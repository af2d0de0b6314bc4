/*
 * Runs a purchase by choosing a Transaction from the product's currency, applying the product when
 * it succeeds, and reporting the result.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Purchasing
{
    internal static class Store
    {
        public delegate void PurchaseSuccess(Action callback, bool serverSave, bool forceServerSave);

        public static event PurchaseSuccess PurchaseSuccessEvent;

        public static void Purchase(Product product, Action<PurchaseResult> callback = null)
        {
            Transaction transaction = GetTransaction(product);

            transaction.Purchase(result =>
            {
                if (result == PurchaseResult.Succeeded)
                {
                    product.Apply();
                    // Apply runs before the event, and the event is raised with no null check, so
                    // at least one handler must be subscribed before any purchase succeeds.
                    PurchaseSuccessEvent(null, true, true);
                }

                if (callback != null)
                    callback(result);
            });
        }

        static Transaction GetTransaction(Product product)
        {
            switch (product.currency)
            {
                case Currency.Advertisment:
                    return new AdTransaction(product);
                case Currency.Fiat:
                    return new FiatTransaction(product);
                // Virtual currency, and any other value, falls through to a virtual-currency
                // transaction.
                default:
                    return new VirtualTransaction(product);
            }
        }
    }
}
