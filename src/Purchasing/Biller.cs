/*
 * Holds the one billing handler, records its readiness state, and forwards purchases and
 * currency-code requests to it.
 */
using System;
using System.Collections.Generic;

namespace Purchasing
{
    internal static class Biller
    {
        public static BillerState State { get; private set; }

        public static event Action<BillerState> OnInitialised;

        private static IBill _handler;

        public static void Init(List<ProductDefinition> productDefs, Action<BillerState, Dictionary<string, string>> callback = null)
        {
            // A second Init returns at once and never calls its callback, so only the first caller
            // hears back directly; others must subscribe to OnInitialised before the first Init
            // completes.
            if (_handler != null)
                return;


            _handler = new UnibillWrapper();
            

            State = BillerState.Loading;

            _handler.Init(productDefs, (state, products) =>
            {
                State = state;

                if (OnInitialised != null)
                    OnInitialised(State);

                if (callback != null)
                    callback(state, products);
            });
        }

        /// <summary>
        /// Init must run first, since the handler is only assigned there.
        /// </summary>
        public static void Purchase(string id, Action<PurchaseResult, string> callback)
        {
            _handler.Purchase(id, callback);
        }

        public static string GetCurrencyCode()
        {
            return _handler.GetCurrencyCode();
        }
    }
}
