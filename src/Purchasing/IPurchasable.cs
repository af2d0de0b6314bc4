/*
 * Marks anything that carries a settable Product for the purchasing code.
 */
namespace Purchasing
{
	internal interface IPurchasable
	{
		Product Product { get; set; }
    }
}
