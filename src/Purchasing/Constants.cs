/*
 * Small enums for the purchase flow: product badges, purchase outcomes, payment currency kinds and
 * biller states.
 */
using UserInterface.Store;

namespace Purchasing
{
	public enum ProductDisplayStatus
	{
		None,
		Popular,
		BestValue
	}

	public enum PurchaseResult
	{
		Succeeded,
		Failed,
		Cancelled
	}

	public enum Currency
	{
		Virtual,
		Fiat,
		Advertisment
	}

	public enum BillerState
	{
		Uninitialised,
		Loading,
		Ready,
		Failed
	}
}
