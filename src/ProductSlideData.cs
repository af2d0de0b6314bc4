/*
 * Pairs a store product with a currency and a store type.
 */
using Purchasing;
using UserInterface;
using UserInterface.Store;

public struct ProductSlideData {
	public StoreProduct product;
	public Purchasing.Currency currency;
	public StoreType type;
}
