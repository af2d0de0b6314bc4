/*
 * Store page kinds, and a page's product list with its purchase currency and kind.
 */
using Purchasing;
using System.Collections.Generic;

namespace UserInterface.Store
{
	public enum StoreType
	{
		Gold,
		Booster,
		Hint,
		Totem
	}

	public struct StoreData
	{
		public List<StoreProduct> products;
		public Currency currency;
		public StoreType type;
	}
}
