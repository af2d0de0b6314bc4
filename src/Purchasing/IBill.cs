/*
 * Billing contract: initialise with product definitions, then purchase by product id, both
 * answering through callbacks.
 */
using System;
using System.Collections.Generic;

namespace Purchasing
{
	internal interface IBill
	{
		void Init(List<ProductDefinition> products, Action<BillerState, Dictionary<string, string>> callback);
		void Purchase(string productId, Action<PurchaseResult, string> callback);
		string GetCurrencyCode();
	}
}
