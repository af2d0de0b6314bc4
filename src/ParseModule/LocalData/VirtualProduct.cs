/*
 * One entry of the booster store's product list, priced in coins, as the server's VirtualProducts
 * class gives it and as the list is cached on the device.
 */
using System;

namespace ParseModule.LocalData
{
    [Serializable]
    public class VirtualProduct
    {
        public string ProductId;
        public int Price;
        public string Name;
        public string DisplayType;
        public string Store;
        public int Order;
    }
}
