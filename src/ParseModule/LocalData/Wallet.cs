/*
 * The local twin of ServerData.Wallet: the coin balance and the receipts of the purchases made
 * with real and with virtual money.
 */
using System;
using System.Collections.Generic;

namespace ParseModule.LocalData
{
    [Serializable]
    public class Wallet
    {
        public int Currency;
        public List<string> FiatReceipts;
        public List<string> VirtualReceipts;

        /// <summary>
        /// Changes made since the last server save.
        /// </summary>
        public int Changes;
    }
}
