/*
 * Pairs a product id with whether it is consumable, for handing to the billing layer.
 */
namespace Purchasing
{
    public struct ProductDefinition
    {
        public string id;
        public bool isConsumable;

        public ProductDefinition(string id, bool isConsumable)
        {
            this.id = id;
            this.isConsumable = isConsumable;
        }
    }
}
