/*
 * One entry of the coin store's product list, as the server's FiatProducts class gives it and as
 * the list is cached on the device.
 */
using System;

namespace ParseModule.LocalData
{
    [Serializable]
    public class FiatProduct
    {
        public string ProductId;
        public int Amount;
        public string DisplayType;
        public int Order;
    }
}
