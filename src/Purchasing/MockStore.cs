/*
 * Implements IBill without a real store: Init reports Ready at once and gives every product the
 * same fixed price text, and every purchase succeeds immediately with an empty error string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Purchasing
{
    internal class MockStore : IBill
    {
        private Dictionary<string, string> _pricedProducts;

        public void Init(List<ProductDefinition> products, Action<BillerState, Dictionary<string, string>> callback)
        {
            Debug.Log("---Using Test Purchases---");

            BillerState state = BillerState.Ready;
            
            _pricedProducts = new Dictionary<string, string>();
            AddProductsToList(products);

            callback(state, _pricedProducts);
        }

        void AddProductsToList(List<ProductDefinition> products)
        {
            for (int i = 0; i < products.Count; i++)
            {
                // Dictionary.Add throws if two definitions share an id.
                _pricedProducts.Add(products[i].id, "$12.34");
            }
        }

        public void Purchase(string productId, Action<PurchaseResult, string> callback)
        {
            // Calls back synchronously, before Purchase returns.
            callback(PurchaseResult.Succeeded, string.Empty);
        }

        public string GetCurrencyCode()
        {
            return "MOCK";
        }

    }

}
